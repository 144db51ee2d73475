using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Animates the self-illumination value of the object's texture. The texture gets a material of
	/// its own when the animation plays; with revertMaterialAtTheEnd the material it had comes back
	/// at the end.
	/// </summary>
	public class UIAnimationShaderSelflum : UIAnimationBase
	{
		private const string PROPERTY = "_Selflum";

		public bool revertMaterialAtTheEnd = true;

		private Material _original;
		private Material _own;

		protected override void OnPlay()
		{
			UITexture texture = GetComponent<UITexture>();
			if (texture.material == _own)
				return;
			_original = texture.material;
			_own = new Material(_original);
			texture.material = _own;
		}

		protected override void Apply(float value)
		{
			_own.SetFloat(PROPERTY, value);
		}

		protected override void OnFinish()
		{
			if (revertMaterialAtTheEnd)
				GetComponent<UITexture>().material = _original;
		}
	}
}

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Animates the alpha of the object's panel.
	/// </summary>
	public class UIAnimationAlphaPanel : UIAnimationBase
	{
		protected override void Apply(float value)
		{
			GetComponent<UIPanel>().alpha = value;
		}
	}
}

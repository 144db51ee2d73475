using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Fades the weapon model: it holds the model's renderers, taken when it is set up.
	/// </summary>
	public class PlayerWeaponTransparencyController : MonoBehaviour
	{
		private Renderer[] _renderers;

		public void Init()
		{
			_renderers = GetComponentsInChildren<Renderer>(true);
		}

	}
}

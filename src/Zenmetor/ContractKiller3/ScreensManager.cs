using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The menu's screens: the root of the menu scene, there while the menu is loaded. Labels that
	/// a dialog sets up take its font provider.
	/// </summary>
	public class ScreensManager : MonoBehaviour
	{
		private static ScreensManager _instance;

		public UIFont FontProvider;

		public static ScreensManager Instance
		{
			get { return _instance; }
		}

		public static bool Exists()
		{
			return _instance != null;
		}

		private void Awake()
		{
			_instance = this;
		}

		private void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
	}
}

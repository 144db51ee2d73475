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

		/// <summary>
		/// The screen shown.
		/// </summary>
		public MonoBehaviour current { get; private set; }

		/// <summary>
		/// Hides the screen shown and shows the screen of the type, made under the manager the
		/// first time: onSetup runs before it is shown, onShown once it is.
		/// </summary>
		public void SwitchTo<T>(System.Action<T> onSetup = null, System.Action<T> onShown = null) where T : MonoBehaviour
		{
			T screen = GetComponentInChildren<T>(true);
			if (screen == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				go.PlaceUnderAndApplyLayer(transform);
				screen = go.AddComponent<T>();
			}
			if (current != null && current != screen)
				current.gameObject.SetActive(false);
			LangUtils.InvokeEvent(onSetup, screen);
			current = screen;
			screen.gameObject.SetActive(true);
			LangUtils.InvokeEvent(onShown, screen);
		}

		private void Awake()
		{
			_instance = this;
		}

		/// <summary>
		/// The menu is being left: nothing more opens on it while the next scene loads.
		/// </summary>
		public void OnLoadLevel()
		{
			_instance = null;
		}

		private void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
	}
}

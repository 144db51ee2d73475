using System;
using System.Collections.Generic;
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

		private const string SCREENS_PATH = "GUI/Menu/Prefabs/";

		private MonoBehaviour _currentScreen;

		/// <summary>
		/// The ways back: each shows again a screen that was left, the last one left on top.
		/// </summary>
		private readonly Stack<Action> _backs = new Stack<Action>();
		private Action _showCurrent;

		/// <summary>
		/// False while a switch runs, or while the screens are locked.
		/// </summary>
		public bool IsSwitchEnabled { get; set; }

		public MonoBehaviour GetCurrentScreen()
		{
			return _currentScreen;
		}

		/// <summary>
		/// Puts the screen of the type (its prefab under GUI/Menu/Prefabs, named after it) in
		/// place of the current one; onBefore gets it before it starts and onAfter after. The top
		/// bar then leads back to the screen left, under the title "LID_" and the type's name in
		/// capitals, e.g. LID_STORESCREEN.
		/// </summary>
		public void SwitchTo<T>(Action<T> onBefore = null, Action<T> onAfter = null) where T : MonoBehaviour
		{
			if (_showCurrent != null)
				_backs.Push(_showCurrent);
			Show(onBefore, onAfter);
		}

		private void Show<T>(Action<T> onBefore, Action<T> onAfter) where T : MonoBehaviour
		{
			_showCurrent = () => Show(onBefore, onAfter);
			IsSwitchEnabled = false;
			if (_currentScreen != null)
				Destroy(_currentScreen.gameObject);
			GameObject go = Utils.LoadAndInstantiate(SCREENS_PATH + typeof(T).Name);
			go.SetActive(false);
			go.PlaceUnderAndApplyLayer(transform);
			T screen = go.GetComponent<T>();
			_currentScreen = screen;
			if (onBefore != null)
				onBefore(screen);
			go.SetActive(true);
			GetComponentInChildren<TopBoard>().Init(_backs.Count == 0 ? (Action)null : Back, "LID_" + typeof(T).Name.ToUpperInvariant());
			IsSwitchEnabled = true;
			if (onAfter != null)
				onAfter(screen);
		}

		private void Back()
		{
			_backs.Pop()();
		}

		public static bool Exists()
		{
			return _instance != null;
		}

		/// <summary>
		/// The menu opens with no screen: its top bar, set up, has no title and no way back.
		/// </summary>
		private void Awake()
		{
			_instance = this;
			IsSwitchEnabled = true;
			GetComponentInChildren<TopBoard>().Init(null, null);
		}

		/// <summary>
		/// The menu's art, unloaded for gameplay, is loaded again; a rate-me due after the last
		/// mission shows.
		/// </summary>
		private void Start()
		{
			StartCoroutine(Env.resourcesManager.PrepareForMenu());
			Env.rateMe.TryToShow();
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

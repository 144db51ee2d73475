namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The settings of one SKU (a build flavour) of the game.
	/// </summary>
	public class SKUSettings
	{
		public enum UISpecialLocalizationMode
		{
			NONE,
			CHINA,
		}

		public class RuntimeSettings
		{
			public string LOADER_SceneName;
			public string MENU_SceneName;
			public UISpecialLocalizationMode UISpecialLocalizationMode;
		}

		public RuntimeSettings Runtime = new RuntimeSettings();
	}
}

namespace Services
{
	/// <summary>
	/// The elite mode's tutorial while it runs (Env.eliteModeTutorial; null otherwise).
	/// </summary>
	public class EliteModeTutorial
	{
		/// <summary>
		/// Whether dialogs may show over the tutorial.
		/// </summary>
		public bool CanShowDialogs;
	}
}

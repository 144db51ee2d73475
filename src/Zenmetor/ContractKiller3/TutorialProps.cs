namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Which tutorials are running; each tutorial sets its own.
	/// </summary>
	public static class TutorialProps
	{
		public static bool InProgress;
		public static bool DroneTutorialInProgress;
		public static bool SupportDroneTutorialInProgress;
		public static bool EliteModeTutorialInProgress;
		public static bool BankDisabled;
		public static bool StoreLocked;
		public static bool IgnoreEnergyButton;
	}
}

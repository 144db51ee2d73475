namespace Analytics
{
	/// <summary>
	/// Checks of the device the game runs on.
	/// </summary>
	public static class Integrity
	{
		/// <summary>
		/// Only an iOS device can be jailbroken; this build runs on Android, so never.
		/// </summary>
		public static bool IsJailbroken()
		{
			return false;
		}
	}
}

namespace Services
{
	/// <summary>
	/// The reward events running for the player: a free-advertise event per source with its
	/// description. The server stand-in runs none.
	/// </summary>
	public class RewardEvents
	{
		/// <summary>
		/// Whether a free-advertise event runs for the source; its description, else empty.
		/// </summary>
		public bool TestFreeAdvertise(FreeAdvertise.Source source, out string description)
		{
			description = string.Empty;
			return false;
		}
	}
}

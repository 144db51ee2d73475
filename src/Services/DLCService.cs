using DLC;

namespace Services
{
	/// <summary>
	/// The content-pack layer of the game.
	/// </summary>
	public class DLCService : Service
	{
		public DLCManager dlc = new DLCManager();
	}
}

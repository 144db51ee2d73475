namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// An endless-mode ticket for a floor (0-based), sold for a price in the ticket currency once
	/// the player has scored on that floor.
	/// </summary>
	public class TicketRef : EntityRef
	{
		public int floor;
		public long price;
	}
}

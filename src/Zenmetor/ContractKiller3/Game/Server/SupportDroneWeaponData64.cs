namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A support drone weapon the player holds: its id and its place in the inventory, which
	/// tells two copies of the same weapon apart.
	/// </summary>
	public class SupportDroneWeaponData64
	{
		public string Id;
		public int Inventory_index;
		public int Level;
		public long Xp;
		public int Count;
	}
}

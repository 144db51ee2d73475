namespace Zenmetor.ContractKiller3.Model.ClanWars
{
	/// <summary>
	/// The kind of a clan war field cell. Only the entrance is told apart; zero is an ordinary
	/// cell, so a cell that names no type is not an entrance.
	/// </summary>
	public enum CellType
	{
		Entrance = 1
	}
}

using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars
{
	/// <summary>
	/// How a clan war cell is named on screen.
	/// </summary>
	public static class CellGuiUtils
	{
		/// <summary>
		/// The column's letter and the row's number from 1: (2, 4) is "C5". A null coord gives an empty
		/// name.
		/// </summary>
		public static string ToReadableName(Coord coord)
		{
			if (coord == null)
				return string.Empty;
			return (char)('A' + coord.x) + (coord.y + 1).ToString();
		}
	}
}

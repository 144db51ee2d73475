namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The place of a cell on a clan war field: its column and row, from zero.
	/// </summary>
	public class Coord
	{
		public int x;
		public int y;

		public Coord(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}

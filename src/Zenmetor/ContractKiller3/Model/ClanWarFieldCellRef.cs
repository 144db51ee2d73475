using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A cell of a clan war field.
	/// </summary>
	public class ClanWarFieldCellRef : EntityRef
	{
		public CellType type;
	}
}

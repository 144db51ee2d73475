using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	/// <summary>
	/// A hex cell of the clan war map as the attacker sees it: its number, and the rank layer of
	/// the clan member placed on it (none on an empty cell).
	/// </summary>
	public class AttackerHexCellVisualStatus : MonoBehaviour
	{
		public LabelLocalization cellNumberLabel;
		public RankLayers rankLayers = new RankLayers();

		protected Coord _coord;
		private ClanMemberState _member;

		public virtual void InitCoord(Coord coords)
		{
			_coord = coords;
			UpdateRankLayer();
			UpdateCellNumber();
		}

		/// <summary>
		/// Places the clan member on the cell; null empties it.
		/// </summary>
		public void SetMember(ClanMemberState member)
		{
			_member = member;
			UpdateRankLayer();
			UpdateCellNumber();
		}

		/// <summary>
		/// Shows the member's rank layer; true when a member fills the cell.
		/// </summary>
		protected virtual bool UpdateRankLayer()
		{
			if (_member == null)
			{
				rankLayers.Hide();
				return false;
			}
			rankLayers.Show(_member.rank, transform);
			return true;
		}

		/// <summary>
		/// The cell's number, in the label of the view that the cell shows: the member's rank
		/// layer, or with none the cell's own label.
		/// </summary>
		private void UpdateCellNumber()
		{
			LabelLocalization label = rankLayers.currentLayer != null ? rankLayers.currentLayer.cellName : cellNumberLabel;
			if (label != null)
				label.nonLocalizedText = CellGuiUtils.ToReadableName(_coord);
		}
	}
}

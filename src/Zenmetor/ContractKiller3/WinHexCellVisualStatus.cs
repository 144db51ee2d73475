using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.ClanWars;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Sound;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WinHexCellVisualStatus : AttackerHexCellVisualStatus
	{
		public LabelLocalization label;

        public GameObject nonEmpty;
        public GameObject empty;


		public override void InitCoord(Game.Server.Coord coords)
		{
			_coord = coords;
		}
		
		/// <summary>
		/// The base decides whether the cell is filled. An empty cell shows the empty view and
		/// takes its number label from it.
		/// </summary>
		protected override bool UpdateRankLayer()
		{
			bool isCellFilled = base.UpdateRankLayer();
			nonEmpty.SetActive(isCellFilled);
			empty.SetActive(!isCellFilled);
			if(!isCellFilled)
				cellNumberLabel = empty.GetComponentInChildren<LabelLocalization>();
			return isCellFilled;
		}

    }
}

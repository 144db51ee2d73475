using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	/// <summary>
	/// Tracks the total depth added through RegisterAdjustedDepth so that ResetDepth can undo
	/// exactly that amount.
	/// </summary>
	public class RankLayerView : UIElement 
	{
		public LabelLocalization cellName;
		private int _depthAdjustment = 0;

		/// <summary>
		/// Example: after RegisterAdjustedDepth(10) and RegisterAdjustedDepth(5), this shifts depth
		/// by -15 and sets the total back to 0.
		/// </summary>
		public void ResetDepth()
		{
			NGUITools.AdjustDepth(gameObject, -_depthAdjustment);
			_depthAdjustment = 0;
		}
		
		public void RegisterAdjustedDepth(int value)
		{
			_depthAdjustment += value;
		}

        public override void Remove()
        {
            base.Remove();
        }
		
	}

    [Serializable]
    public class RankLayers
    {
        public string memberPrefab;
        public string officerPrefab;
        public string leaderPrefab;
		[NonSerialized]
		public ClanMemberState.Rank currentRank;

        public RankLayerView currentLayer { get; private set; }

        /// <summary>
        /// Showing the same rank again keeps the existing layer. A changed rank, or no current
        /// layer, rebuilds it under parent.
        /// </summary>
        public void Show(ClanMemberState.Rank rank, Transform parent)
        {
            if (currentLayer != null && rank == currentRank)
            {
			    return;
            }
			
			currentRank = rank;
			
			string layerPrefabAddress;
            switch(rank)
            {
                case ClanMemberState.Rank.ClanLeader:
                    layerPrefabAddress = leaderPrefab;
                    break;
                case ClanMemberState.Rank.Officer:
                    layerPrefabAddress = officerPrefab;
                    break;
                // Any rank other than leader or officer uses the member prefab.
                default:
                    layerPrefabAddress = memberPrefab;
                    break;
            }

            // The old layer is removed before the prefab check, so a rank whose prefab address is
            // empty ends with no layer shown.
            if (currentLayer != null)
            {
                currentLayer.Remove();
                currentLayer = null;
            }

            if(string.IsNullOrEmpty(layerPrefabAddress))
                return;

            currentLayer = UIElement.CreateNGUI<RankLayerView>(layerPrefabAddress, parent);
            // Tells every UIRect in the new layer that its parent changed, so they pick up the new
            // parent.
            UIUtil.ExecuteAll<UIRect>(currentLayer.gameObject, "ParentHasChanged", null);
        }

        public void Hide()
        {
            if (currentLayer == null)
                return;
            currentLayer.Remove();
            currentLayer = null;
        }
    }
}

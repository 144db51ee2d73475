using Zenmetor.ContractKiller3.Model;
using
Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class TrapsEditHexLayer : MonoBehaviour
    {
        public UISprite border = null;

        public UISprite nameBG = null;
        public LabelLocalization name = null;

        public LabelLocalization cellName = null;
        
        /// <summary>
        /// Runs Init with no data so the name widgets start hidden and the name background takes
        /// the border colour before any real Init.
        /// </summary>
        void Awake()
        {
            Init(null, null, null);
        }

        public void Init(TrapRef trap, string playerName, Coord coord)
        {
            var addressed = !string.IsNullOrEmpty(playerName);

            nameBG.gameObject.SetActive(addressed);
            // The name background always copies the current border colour.
            nameBG.color = border.color;

            name.gameObject.SetActive(addressed);
            name.nonLocalizedText = playerName;

            cellName.nonLocalizedText = CellGuiUtils.ToReadableName(coord);
        }
    }
}

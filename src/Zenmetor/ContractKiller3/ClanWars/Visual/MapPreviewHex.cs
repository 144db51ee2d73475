using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class MapPreviewHex : NGUIElement
    {
        public UnityEngine.GameObject entranceView;
        public UnityEngine.GameObject defaultView;

        public void Init(Model.ClanWarFieldCellRef cell)
        {
            // Exactly one of the two views is active: entrance cells show entranceView, every
            // other cell type shows defaultView.
            var isEntrance = cell.type == CellType.Entrance;
            entranceView.SetActive(isEntrance);
            defaultView.SetActive(!isEntrance);
        }
    }
}

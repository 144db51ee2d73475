using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// LevelLoader's part that loads the content packs of a level before its rooms.
    /// </summary>
    public partial class LevelLoader
    {
        /// <summary>
        /// Loads, one a frame, the mission's packs, the packs holding its room scenes and those of
        /// the enemy appearances put in place of the usual ones. They are held until the next
        /// scene change.
        /// </summary>
        private IEnumerator LoadNeededPacksCoroutine(List<RoomWaveSetRef> waveSets, Dictionary<InternedString, EnemyAppearanceRef> enemyOverrides)
        {
            List<InternedString> packs = new List<InternedString>();
            if (PrototypeGame.Mission.Ref.pack_id != null)
            {
                packs.AddRange(PrototypeGame.Mission.Ref.pack_id);
            }
            foreach (RoomWaveSetRef waveSet in waveSets)
            {
                packs.Add(Env.dlc.dlc.GetPackIdWithScene(waveSet.Room));
            }
            foreach (EnemyAppearanceRef appearance in enemyOverrides.Values)
            {
                if (appearance.pack_id != null)
                {
                    packs.AddRange(appearance.pack_id);
                }
            }

            HashSet<InternedString> loaded = new HashSet<InternedString>();
            foreach (InternedString pack in packs)
            {
                if (!InternedString.IsNullOrEmpty(pack) && loaded.Add(pack))
                {
                    Env.dlc.dlc.LoadPack(pack, true);
                    yield return null;
                }
            }
        }
    }
}

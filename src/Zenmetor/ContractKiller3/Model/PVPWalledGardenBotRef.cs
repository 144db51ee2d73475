/*
 * A mission entry used as a PvP bot. It overrides CacheCommonData and Refresh with empty bodies,
 * so only the room wave set lookup in MissionRef.CacheReference runs.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class PVPWalledGardenBotRef : MissionRef
    {
        public int order;
        public List<string> names;
        public int level;
        public int VP;
        public string room_set_id;
        public string unit_set_id;

        public int power;

        protected override void CacheCommonData()
        {
        }

        public override void Refresh()
        {
        }
    }
}

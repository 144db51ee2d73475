/*
 * Describes a bot opponent by name, VP, score, room and unit sets, weapons and upgrades; tcSupply
 * and AP are compile-time constants of 0.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class BotRef : EntityRef
    {
        public string name;
        public int VP;
        public int score;
        public const int tcSupply = 0;
        public const int AP = 0;

        public string room_set_id;
        public string unit_set_id;

        public int tcVault;

        public List<string> weapons;

        public List<string> weapon_upgrades;
        public List<string> base_upgrades;
    }
}

/*
 * Holds PvP challenge and drop settings. Both drop classes read their drop group through
 * GetOverrideOrDefault, with the field as the fallback.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class ChallengeRefillRef : EntityRef, IAlwaysAddableRef
    {
    }

    public class ChallengeRewardsRef : EntityRef
    {
        public float base_tier { get; set; }
        public string dropGroup_id { get; set; }

        public string Get_dropGroup_id()
        {
            return GetOverrideOrDefault("dropGroup_id", dropGroup_id);
        }
    }

    /// <summary>
    /// Adds a tier, which is exposed through ITierRef.
    /// </summary>
    public class PVPDropRef : EntityRef, ITierRef
    {
        public float tier { get; set; }
        public string dropGroup_id { get; set; }

        public string Get_dropGroup_id()
        {
            return GetOverrideOrDefault("dropGroup_id", dropGroup_id);
        }
    }
}

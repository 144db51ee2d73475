/*
 * Describes a sentry gun appearance by tag, navmesh and prefab ids, and the packs it belongs to.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class SentryGunAppearanceRef : EntityRef, IMultiplePacksRef
    {
        public string enemy_appearance_tag;
        public string navmesh_id;
        public string prefab_id;

        public List<InternedString> pack_id { get; set; }
    }
}

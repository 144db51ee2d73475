/*
 * Describes how an enemy looks: its appearance tag, navmesh, chapter, the ids of its head, body
 * and leg sets, and the packs it belongs to. After base caching, an empty navmesh_id or chapter_id
 * is turned into null, so later code sees a single value for unset.
 */
using System;
using System.Collections.Generic;

using Zenmetor.StringInterning;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3.Model
{
    public class Bodyparts
    {
        public string Head;
        public string Body;
        public string Legs;
    }

    public class EnemyAppearanceRef : EntityRef, IMultiplePacksRef
    {
        public string enemy_appearance_tag;
        public string navmesh_id;
        public InternedString chapter_id;
        public string heads_set_id;
        public string bodies_set_id;
        public string legs_set_id;

        #region IMultiplePacksRef Members

        public List<InternedString> pack_id { get; set; }

        #endregion

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            MakeNullIfEmpty(ref navmesh_id);
			MakeNullIfEmpty(ref chapter_id);
        }

        /// <summary>
        /// A null string stays null; only the empty string is replaced.
        /// </summary>
        private static void MakeNullIfEmpty(ref string s)
        {
            if (s != null && s.Length == 0)
            {
                s = null;
            }
        }
        
        private static void MakeNullIfEmpty(ref InternedString s)
        {
            if (s == InternedString.Empty)
            {
                s = InternedString.Null;
            }
        }
    }
}

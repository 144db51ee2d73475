/*
 * Describes a player body skin: prefab paths for its models and icons, pack membership, cutscene
 * settings and an optional voiceover. CacheReference parses the cutscene settings from
 * convertedList into cutscenesMap and resolves voiceoverId, leaving voiceover null when the id is
 * empty.
 */
using System.Collections.Generic;

using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class PlayerBodySkinRef : EntityRef, IPackRef
    {
        /// <summary>
        /// One pair of type tag and settings tag read from convertedList.
        /// </summary>
        public class CutsceneSettings
        {
            public string type_tag;
            public string settings_tag;
        }

        public string carcassPrefab;
        public string rendererPrefab;
        public string handsPrefab;

        public bool modelInLanding;
        public string landingModelPrefab;

        public string landingIconPrefab;

        [ConvertedList(typeof(CutsceneSettings))]
        public string convertedList;

        [LocalizableField]
        public string lid_description;

        public InternedString skinAppearance;

        public string skinAsOpponentIconPrefab;

        public string storeBannerPrefab;
        public string mmIconPrefab;
        public string profileIconPrefab;

        #region IPackRef Members

        public InternedString pack_id { get; set; }

        #endregion

        public InternedString profile_pack_id { get; set; }

        public InternedString voiceoverId;
        public List<CutsceneSettings> cutscenesMap;
        public VoiceoverRef voiceover { get; private set; }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            cutscenesMap = RefUtils.ReadAll<CutsceneSettings>(convertedList);
            // No lookup is made when the id is empty.
            voiceover = InternedString.IsNullOrEmpty(voiceoverId) ? null : reference.Get<VoiceoverRef>(voiceoverId);
        }
    }
}

/*
 * Defines the mission data model: MissionRef, MissionsSetRef, which groups missions, and
 * RoomWaveSetRef, which describes a room with its weapon and consumable loadout. Loading runs in
 * two passes. CacheReference resolves id lists into object references and links a mission with its
 * chapter, location, set and damage curve. Refresh then derives values from other loaded entries,
 * such as the room set type, the trial store item, the icon and a set's ordered mission list.
 * Missions named in obsolete_missions are linked both ways, and RoomWaveSetRef.Comparer compares
 * loadouts by value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.StringInterning;
using Attribute = System.Attribute;

namespace Zenmetor.ContractKiller3.Model
{
    public class MissionRef : TreeNodeRef, IMultiplePacksRef, IOverridableRef, IRoomSetRef, IEquatable<MissionRef>
    {
        /// <summary>
        /// Mind id that boss_minds returns when boss_mind_ids is null or empty.
        /// </summary>
        private const string DEFAULT_BOSS_MIND = "boss_assault_lvl5";

        /// <summary>
        /// Ids that CacheReference resolves into room_wave_sets, keeping the same order.
        /// </summary>
        public List<InternedString> room_wave_set_ids;

        [ConvertedList(typeof(RoomWaveSetRef))]
        public string convertedList;

        [LocalizableField]
        public string lid_name;
        public InternedString group_id;
        public InternedString location_id;
        public InternedString missions_set_id;
        public int order_number;
        public int reset_timer = 0;
        public int ai_level;
        public int sentry_gun_level;

        [LocalizableField]
        public string lid_description_full;
        public InternedString chapter_id;
        public string difficulty;

        public ObjectiveType objective;
        public string objective_parameter;
        public string objective_parameter2;

        public int time;
        public int secondary_time;

        public InternedString reward_id_win;
        public InternedString reward_id_lose;

        public string icon_prefab_path_briefing;
        public string icon_prefab_path_result;

        public List<InternedString> boss_mind_ids;

        [LocalizableField]
        public string lid_boss_name;

        public InternedString player_received_damage_curve_id;

        public string intro_cut_scene;

        public int unique_rooms_count;

		// Count of Rooms in Storey
		public int count_rooms_in_storey;

        public string dropGroup_id;

        public string resets_missions;

        public List<InternedString> obsolete_missions;

        public MissionType mission_type;
        /// <summary>
        /// Recomputed by Refresh from the first room wave set; it stays ShortRange until then.
        /// </summary>
        public RoomWaveSetRef.RoomSetType mission_room_set_type = RoomWaveSetRef.RoomSetType.ShortRange;

        public bool hidden = false;
        public bool tutorial = false;
        public bool block_cva = false;
        public bool extra_dlc = false;
        public int intel = 0;
        public int intel_required = 0;
        public WeaponType weapon_required;

        public long weapon_power_required;

        public float min_weapon_tier_required = 0.0f;
        public float max_weapon_tier_required = 0.0f;

        /// <summary>
        /// Ids of missions whose completion blocks this one. Other missions append to this list in
        /// CacheCommonData, so it starts as an empty list rather than null.
        /// </summary>
        public List<InternedString> blocking_completed_missions = new List<InternedString>(0);

        public List<InternedString> blocks_missions_if_completed = new List<InternedString>(0);

        public bool rate_me_trigger;

        public int mission_number;
        public int mission_level;
        public int mission_progress;

        public string boss_head;
        public string boss_body;
        public string boss_legs;

        public List<InternedString> pack_id { get; set; }
        /// <summary>
        /// Set in CacheCommonData from the chapter's elite flag; it is false when the chapter is
        /// missing.
        /// </summary>
        public bool IsElite { get; private set; }

        public List<RoomWaveSetRef> room_wave_sets = new List<RoomWaveSetRef>();
        public ChapterRef chapter_ref;
        public LocationRef location_ref;
        public MissionsSetRef missions_set_ref;
        public StoreItemRef weapon_trial_item;
		public CurveRef player_received_damage_curve_ref;
        public MissionIconRef icon_ref;

        public int enemies_level_min;
        public int enemies_level_max;

        public MissionRef()
            : base()
        {
        }

        /// <summary>
        /// Passes the field name as the key and the field value as the fallback to
        /// GetOverrideOrDefault.
        /// </summary>
        public string Get_dropGroup_id()
        {
            return this.GetOverrideOrDefault("dropGroup_id", dropGroup_id);
        }


        /// <summary>
        /// Never returns null or empty. With no configured ids it builds a fresh one-item list
        /// holding DEFAULT_BOSS_MIND on each call, so changes made to that list are not kept.
        /// </summary>
        public List<InternedString> boss_minds
        {
            get
            {
                if ((boss_mind_ids == null) || (boss_mind_ids.Count == 0))
                {
                    var defaultMinds = new List<InternedString>();
                    defaultMinds.Add(DEFAULT_BOSS_MIND);
                    return defaultMinds;
                }
                return boss_mind_ids;
            }
        }

        /// <summary>
        /// Resolves room wave set ids through the RoomWaveSetRef dictionary, keeping their order
        /// and any duplicates; with no ids it leaves an empty list. Refresh reads the first
        /// element, so a mission that gets refreshed needs at least one id.
        /// </summary>
        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            if ((room_wave_set_ids != null) && (room_wave_set_ids.Count > 0))
            {
                var rwsDict = iReference.GetRefDict<RoomWaveSetRef>();

                room_wave_sets = new List<RoomWaveSetRef>(room_wave_set_ids.Count);
                for (int i = 0; i < room_wave_set_ids.Count; i++)
                {
                    room_wave_sets.Add((RoomWaveSetRef) rwsDict[room_wave_set_ids[i]]);
                }
            }
            else
            {
                room_wave_sets = new List<RoomWaveSetRef>(0);
            }

            // Errors while linking common data are logged rather than thrown, so this entry still
            // finishes loading. Fields set before the failure keep their values.
            try
            {
                CacheCommonData();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            } 
        }

        /// <summary>
        /// Virtual; PVPWalledGardenBotRef overrides it with an empty body. It reads through the
        /// inherited reference field rather than through the iReference argument.
        /// </summary>
        protected virtual void CacheCommonData()
        {
            location_ref = reference.Find<LocationRef>(location_id);
            chapter_ref = reference.Get<ChapterRef>(chapter_id);
            IsElite = chapter_ref != null && chapter_ref.elite;
            // A boss mission registers itself on its chapter. If several boss missions share a
            // chapter, the last one cached is the one kept.
            if (mission_type == MissionType.boss)
            {
                if (chapter_ref != null)
                {
                    chapter_ref.bossMission = this;
                }
            }

            if (!InternedString.IsNullOrEmpty(missions_set_id))
            {
                missions_set_ref = reference.Get<MissionsSetRef>(missions_set_id);
            }

            // Links obsolete missions both ways. Each listed mission gets this id in its
            // blocking_completed_missions, and this mission records that id in
            // blocks_missions_if_completed. For example, if mission B lists A, A's blocking list
            // gains B and B's blocks list gains A.
            if (obsolete_missions != null && obsolete_missions.Count > 0)
            {
                var refs = reference.GetRefDict<MissionRef>();

                for (int i = 0; i < obsolete_missions.Count; i++)
                {
                    var missionIdToBlock = obsolete_missions[i];

                    ((MissionRef)refs[missionIdToBlock]).blocking_completed_missions.Add(id);
                    blocks_missions_if_completed.Add(missionIdToBlock);
                }
            }

			if (!InternedString.IsNullOrEmpty(player_received_damage_curve_id))
			{
				player_received_damage_curve_ref = reference.Get<CurveRef>(player_received_damage_curve_id);
			}
        }

        /// <summary>
        /// Must run after CacheReference, because it reads room_wave_sets[0] and IsElite, which are
        /// set there. For a trial mission it takes the store item of the first OneTimeOfferRef
        /// whose mission id equals this id, and First throws if no such offer exists. The icon is
        /// the first MissionIconRef matching both mission type and elite flag, or null if none
        /// matches.
        /// </summary>
        public virtual void Refresh()
        {
            mission_room_set_type = room_wave_sets[0].GetRoomSetType();

            var missionOffers = reference.GetAll<OneTimeOfferRef>().Where(delegate(OneTimeOfferRef offer) { return offer.Get_mission_id() == id; });
            if (mission_type == MissionType.trial)
            {
                weapon_trial_item = reference.Get<StoreItemRef>(missionOffers.First().Get_store_item_id());
            }

            icon_ref = reference.GetAll<MissionIconRef>().FirstOrDefault(delegate(MissionIconRef i) { return i.mission_type == mission_type && i.elite == IsElite; });
        }

        /// <summary>
        /// Appends _LR for non-boss missions that require the Assault weapon type. For example, a
        /// trial mission needing Assault gives trial_LR, while a boss mission gives boss whatever
        /// the weapon.
        /// </summary>
        public string GetMissionTypeCode()
        {
            string result = "";
            if ((mission_type != MissionType.boss) && (weapon_required == WeaponType.Assault))
                result = mission_type.ToString() + "_LR";
            else
                result = mission_type.ToString();
            return result;
        }

        /// <summary>
        /// Missions in the same non-empty set are ordered by mission_number. Missions from
        /// different sets fall back to the base comparison, and comparing with a non-mission
        /// returns 0.
        /// </summary>
        public override int CompareTo(EntityRef another)
        {
            MissionRef asMission = another as MissionRef;
            if (asMission == null)
                return 0;

            if (!InternedString.IsNullOrEmpty(missions_set_id) && missions_set_id == asMission.missions_set_id)
                return mission_number.CompareTo(asMission.mission_number);
            else
                return base.CompareTo(another);
        }

        /// <summary>
        /// Equality is by id, so two instances with the same id count as equal; GetHashCode also
        /// hashes only the id.
        /// </summary>
        public bool Equals(MissionRef other)
        {
			if (other == null)
			{
				return false;
			}

			if (object.ReferenceEquals (this, other))
			{
				return true;
			}

			return other.id == this.id;
        }
            
        public override bool Equals(object obj) 
        {
            return base.Equals(obj as MissionRef);
        }
                
        public override int GetHashCode() 
        {
            return id.GetHashCode();
        }
            
        public RoomWaveSetRef.RoomSetType GetMissionRoomSetType()
        {
            return mission_room_set_type;
        }
    }


    /// <summary>
    /// Groups the missions that share a missions_set_id; missions stays null until Refresh fills
    /// it.
    /// </summary>
    public class MissionsSetRef : EntityRef, IAlwaysAddableRef, IOverridableRef
    {

        public MissionsSetRef()
            : base()
        {
        }

        /// <summary>
        /// Collects every MissionRef whose missions_set_id equals this id and sorts them. Because
        /// all of them share the set id, MissionRef.CompareTo orders them by mission_number, so
        /// numbers 3, 1, 2 become 1, 2, 3. Each call builds a new list.
        /// </summary>
        public void Refresh()
        {

            missions = new List<MissionRef>(
                                from m in reference.GetAll<MissionRef>()
                                where m.missions_set_id == id
                                select m);
            missions.Sort();
        }
        
        public List<MissionRef> missions { get; private set; }
    }

    /// <summary>
    /// One room with its node set, two weapon slots and two consumable slots.
    /// </summary>
    public class RoomWaveSetRef : EntityRef
    {
        public InternedString Room;
        public string NodeSet;
        public WeaponType Weapon1;
        public WeaponType Weapon2;
        public CountableItemType Consumable1;
        public CountableItemType Consumable2;

        /// <summary>
        /// Shared comparer that treats two sets as equal when the room, node set and all four slots
        /// match, whatever their ids.
        /// </summary>
        public static EqualityComparer Comparer = new EqualityComparer();

        /// <summary>
        /// Returns both slots as they are, so a duplicated weapon appears twice.
        /// </summary>
        public WeaponType[] GetAvailableWeapons()
        {
            return new WeaponType[] { Weapon1, Weapon2 };
        }

        /// <summary>
        /// Equal consumable slots give a one-element array; different slots give two elements in
        /// slot order.
        /// </summary>
        public CountableItemType[] GetAvailableConsumables()
        {
            if (Consumable1 == Consumable2)
                return new CountableItemType[] { Consumable1 };
            else
                return new CountableItemType[] { Consumable1, Consumable2 };
        }

        public enum RoomSetType { ShortRange, LongRange };

        /// <summary>
        /// Only Weapon1 decides the type: Assault maps to ShortRange and any other weapon maps to
        /// LongRange, while Weapon2 is ignored.
        /// </summary>
        public RoomSetType GetRoomSetType()
        {
            if (Weapon1 == WeaponType.Assault)
            {
                return RoomSetType.ShortRange;
            }
            else
            {
                return RoomSetType.LongRange;
            }
        }

        public class EqualityComparer : IEqualityComparer<RoomWaveSetRef>
        {

            public bool Equals(RoomWaveSetRef a, RoomWaveSetRef b)
            {
                return (a.Weapon1 == b.Weapon1)
                    && (a.Weapon2 == b.Weapon2)
                    && (a.Consumable1 == b.Consumable1)
                    && (a.Consumable2 == b.Consumable2)
                    && (a.Room == b.Room)
                    && (a.NodeSet == b.NodeSet);
            }

            /// <summary>
            /// Combines the fields by multiplying by 397 and XORing, wrapping on overflow in the
            /// default unchecked context; a null NodeSet contributes 0. It uses the same fields as
            /// Equals, so equal sets hash alike.
            /// </summary>
            public int GetHashCode(RoomWaveSetRef rws)
            {
                int hCode = rws.Room.GetHashCode();
                hCode = (hCode * 397) ^ (rws.NodeSet == null ? 0 : rws.NodeSet.GetHashCode());
                hCode = (hCode * 397) ^ (int)rws.Weapon1;
                hCode = (hCode * 397) ^ (int)rws.Weapon2;
                hCode = (hCode * 397) ^ (int)rws.Consumable1;
                hCode = (hCode * 397) ^ (int)rws.Consumable2;
                return hCode;
            }
        }
    }
}

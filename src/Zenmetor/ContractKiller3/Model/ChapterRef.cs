/*
 * Describes a chapter and works out which content packs it needs. Reading packs first runs
 * CachePacks. It starts from pack_id and adds the packs of the chapter's missions that are not
 * hidden, extra_dlc or PVPWalledGardenBotRef. It then adds the packs of each room those missions
 * use, and of the enemy, sentry gun and drone appearances matched to each room, and finally the
 * base packs. GetStatus and GetErrors hand that set to DLCDownloadManager. CachePacks uses the
 * reference stored by CacheReference, so packs must not be read earlier. Equality and hashing use
 * id only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLC;
using Zenmetor.StringInterning;
namespace Zenmetor.ContractKiller3.Model
{
  public class ChapterRef : EntityRef, IMultiplePacksRef
  {
    /// <summary>
    /// Seeds the needed-pack set, so it must be non-null when packs is first read, since the
    /// HashSet constructor throws on a null collection.
    /// </summary>
    public List<InternedString> pack_id { get; set; }

    public int order;

    public int episode_id;

    [LocalizableField]
    public string lid_episode;
    [LocalizableField]
    public string lid_main_text;
    [LocalizableField]
    public string lid_size_text;
    [LocalizableField]
    public string lid_content_text;
    [LocalizableField]
    public string lid_badge_text;

    public bool elite;

    public float requiredEliteWeaponTier;

    public bool promo;

    public bool hidden;

    public DateTime unlock_date_utc;

    public InternedString unlock_store_item_id;

    public List<string> unlock_after_mission { get; set; }

    public string chapter_image_path;
    public string chapter_prefab_path;
    public string chapter_map_prefab_path;
    public string name_color;

    public bool use_only_assigned_enemies;

    public MissionRef bossMission;

    public string Get_lid_badge_text()
    {
      return GetOverrideOrDefault(nameof(lid_badge_text), lid_badge_text);
    }

    public bool Get_promo()
    {
      // These keys are literals, not nameof, so renaming promo, hidden or the unlock fields would
      // not rename their override keys.
      return GetOverrideOrDefault("promo", promo);
    }

    public bool Get_hidden()
    {
      return GetOverrideOrDefault("hidden", hidden);
    }

    public DateTime Get_unlock_date_utc()
    {
      return GetOverrideOrDefault("unlock_date_utc", unlock_date_utc);
    }

    public InternedString Get_unlock_store_item_id()
    {
      return GetOverrideOrDefault("unlock_store_item_id", unlock_store_item_id);
    }
    public override void CacheReference(IReference iReference)
    {
      base.CacheReference(iReference);
    }

    /// <summary>
    /// Null until the first read of packs; nothing in this class clears it afterwards.
    /// </summary>
    private IEnumerable<InternedString> _packs;

    public IEnumerable<InternedString> packs
    {
      get
      {
        if (_packs == null)
        {
          CachePacks();
        }
        return _packs;
      }
    }

    public AssetBundlePack.Status GetStatus()
    {
      return DLCDownloadManager.GetPacksStatus(packs);
    }

		public List<Zenmetor.AssetBundles.IndexInfo.Error> GetErrors()
		{
			return DLCDownloadManager.GetPacksErrorState(packs);
		}

		private void CachePacks()
		{
			var neededPacks = new HashSet<InternedString>(pack_id);
			// This is a lazy query that is enumerated twice, here and for rooms, so GetAll and the
			// filter run again each time.
			var missions = reference.GetAll<MissionRef>().Where(m => m.chapter_id == id &&
				!m.extra_dlc && !m.hidden && !(m is PVPWalledGardenBotRef));
			foreach (var mission in missions)
			{
				if (mission.pack_id == null || mission.pack_id.Count <= 0) continue;
				foreach (var pack in mission.pack_id)
				{
					if (!InternedString.IsNullOrEmpty(pack))
					{
						neededPacks.Add(pack);
					}
				}
			}
			var rooms = missions.SelectMany(m => m.room_wave_sets.Select(r => r.Room)).Distinct();
			var dlc = Env.dlc.dlc;
			var enemies = reference.GetAll<EnemyAppearanceRef>();
			var sentryGuns = reference.GetAll<SentryGunAppearanceRef>();
			var droneGuns = reference.GetAll<DroneAppearanceRef>();

			foreach (var room in rooms)
			{
				var roomPack = dlc.GetPackIdWithScene(room);
				if (!InternedString.IsNullOrEmpty(roomPack))
				{
					neededPacks.Add(roomPack);
				}

				var nav = reference.Get<RoomRef>(room);
				var entityPacks = new List<InternedString>();
				foreach (var enemy in enemies)
				{
					// Only enemies assigned to this chapter count, whatever their navmesh, so the
					// same packs are gathered for every room and the set drops the repeats.
					if (use_only_assigned_enemies)
					{
						if (enemy.chapter_id == id)
						{
							entityPacks.AddRange(enemy.pack_id);
						}
						continue;
					}

					// Unassigned enemies match by navmesh. Enemies assigned to this chapter match
					// if their navmesh is null or equals the room's; for example, an enemy with
					// chapter c1 and a null navmesh joins every c1 room.
					if (enemy.chapter_id.IsNull())
					{
						if (enemy.navmesh_id == nav.nav_mesh)
						{
							entityPacks.AddRange(enemy.pack_id);
						}
					}
					else
					{
						if (enemy.navmesh_id == null && enemy.chapter_id == id)
						{
							entityPacks.AddRange(enemy.pack_id);
						}
						else if (enemy.chapter_id == id && enemy.navmesh_id == nav.nav_mesh)
						{
							entityPacks.AddRange(enemy.pack_id);
						}
					}
				}
				// Sentry guns and drones ignore chapter assignment and match by navmesh only.
				foreach (var gun in sentryGuns)
				{
					if (gun.navmesh_id == nav.nav_mesh && gun.pack_id != null && gun.pack_id.Count > 0)
					{
						entityPacks.AddRange(gun.pack_id);
					}
				}
				foreach (var gun in droneGuns)
				{
					if (gun.navmesh_id == nav.nav_mesh && gun.pack_id != null && gun.pack_id.Count > 0)
					{
						entityPacks.AddRange(gun.pack_id);
					}
				}
				foreach (var pack in entityPacks)
				{
					if (!InternedString.IsNullOrEmpty(pack))
					{
						neededPacks.Add(pack);
					}
				}
			}
			// Iterates a snapshot, because adding to a HashSet while enumerating it throws. Base
			// packs expand one level only: if A has base B and B has base C, C is added only when
			// B was already needed.
			foreach (var neededPack in neededPacks.ToList())
			{
				var basePacksForPack = dlc.GetBasePacksForPack(neededPack);
				basePacksForPack?.ForEach(b => { neededPacks.Add(b); });
			}
			_packs = neededPacks;
    }

	  protected bool Equals(ChapterRef other)
	  {
		  if (other == null)
		  {
			  return false;
		  }
		  if (ReferenceEquals(other, this))
		  {
			  return true;
		  }
		  return id == other.id;
	  }

	  public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      return Equals((ChapterRef) obj);
    }

    public override int GetHashCode()
    {
      return id.GetHashCode();
    }
  }
}

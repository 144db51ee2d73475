using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace DLC
{
	/// <summary>
	/// The content packs' index (which pack holds a scene, and which base packs a pack needs), read
	/// from the catalogue's pack records, and the packs loaded as the engine's asset bundles. A
	/// build that ships its content without asset bundles loads each pack as blank content.
	/// </summary>
	public class DLCManager
	{
		private readonly Dictionary<InternedString, AssetBundle> _loadedPacks = new Dictionary<InternedString, AssetBundle>();
		private readonly HashSet<InternedString> _temporaryPacks = new HashSet<InternedString>();
		private readonly HashSet<InternedString> _basePacks = new HashSet<InternedString>();

		/// <summary>
		/// Whether the initial pack (the content needed before any other) is in place; this build
		/// downloads no pack, so no download sets it.
		/// </summary>
		public bool InitialPackReady { get; set; }

		public IEnumerable<InternedString> LoadedPacks
		{
			get { return _loadedPacks.Keys; }
		}

		/// <summary>
		/// Empty when no pack holds the scene.
		/// </summary>
		public InternedString GetPackIdWithScene(InternedString scene)
		{
			PackRef pack = Env.play.reference.GetAll<PackRef>().Find(p => p.scene_ids != null && p.scene_ids.Contains(scene));
			return pack == null ? InternedString.Empty : pack.id;
		}

		/// <summary>
		/// Null when the pack needs no base packs.
		/// </summary>
		public List<InternedString> GetBasePacksForPack(InternedString pack)
		{
			PackRef packRef = Env.play.reference.Find<PackRef>(pack);
			return packRef == null ? null : packRef.base_pack_ids;
		}

		/// <summary>
		/// Loads the pack's bundle from the downloaded packs, once, after its base packs. A pack loaded temporarily is
		/// only kept until the next scene change; loading it for good keeps it.
		/// </summary>
		public void LoadPack(InternedString pack, bool temporarily)
		{
			List<InternedString> basePacks = GetBasePacksForPack(pack);
			if (basePacks != null)
			{
				foreach (InternedString basePack in basePacks)
				{
					LoadPack(basePack, false);
					_basePacks.Add(basePack);
				}
			}
			if (!_loadedPacks.ContainsKey(pack))
			{
				_loadedPacks.Add(pack, AssetBundle.LoadFromFile(Path.Combine(Application.temporaryCachePath, "packs", pack)));
				if (temporarily)
					_temporaryPacks.Add(pack);
			}
			else if (!temporarily)
			{
				_temporaryPacks.Remove(pack);
			}
		}

		public void UnloadTemporarilyLoadedPacks()
		{
			foreach (InternedString pack in _temporaryPacks)
				Unload(pack);
			_temporaryPacks.Clear();
		}

		/// <summary>
		/// Unloads the pack unless a loaded pack needs it as its base.
		/// </summary>
		public void TryUnloadPack(InternedString pack)
		{
			if (!_loadedPacks.Keys.Any(p => (GetBasePacksForPack(p) ?? new List<InternedString>()).Contains(pack)))
			{
				Unload(pack);
				_temporaryPacks.Remove(pack);
			}
		}

		/// <summary>
		/// Unloads the loaded packs that are another pack's base when no loaded pack needs them
		/// any more.
		/// </summary>
		public void TryUnloadPacks()
		{
			var needed = new HashSet<InternedString>(_loadedPacks.Keys.SelectMany(p => GetBasePacksForPack(p) ?? new List<InternedString>()));
			foreach (InternedString pack in _basePacks.Where(p => !needed.Contains(p)).ToList())
			{
				Unload(pack);
				_basePacks.Remove(pack);
			}
		}

		/// <summary>
		/// Frees the assets that the unloaded packs left behind.
		/// </summary>
		public void TryUnloadUnusedPacks()
		{
			Resources.UnloadUnusedAssets();
		}

		private void Unload(InternedString pack)
		{
			AssetBundle bundle;
			if (_loadedPacks.TryGetValue(pack, out bundle))
			{
				bundle.Unload(true);
				_loadedPacks.Remove(pack);
			}
		}
	}
}

using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace DLC
{
	/// <summary>
	/// The content packs' index: which pack holds a scene, and which base packs a pack needs. A
	/// build that ships its content without asset bundles has no packs in it.
	/// </summary>
	public class DLCManager
	{
		/// <summary>
		/// Whether the initial pack (the content needed before any other) is in place; the download
		/// that brings it sets it.
		/// </summary>
		public bool InitialPackReady { get; set; }

		/// <summary>
		/// Empty when no pack holds the scene.
		/// </summary>
		public InternedString GetPackIdWithScene(InternedString scene)
		{
			return InternedString.Empty;
		}

		/// <summary>
		/// Null when the pack needs no base packs.
		/// </summary>
		public List<InternedString> GetBasePacksForPack(InternedString pack)
		{
			return null;
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Zenmetor.AssetBundles;
using Zenmetor.StringInterning;

namespace DLC
{
	/// <summary>
	/// The download state of the content packs. Every pack of this build ships with it, so a pack
	/// is ready unless it has been marked otherwise, with the error that stopped it.
	/// </summary>
	public static class DLCDownloadManager
	{
		private static readonly Dictionary<InternedString, AssetBundlePack.Status> _packStatus = new Dictionary<InternedString, AssetBundlePack.Status>();
		private static readonly Dictionary<InternedString, IndexInfo.Error> _packErrors = new Dictionary<InternedString, IndexInfo.Error>();

		/// <summary>
		/// The least advanced status among the packs; no packs at all are ready.
		/// </summary>
		public static AssetBundlePack.Status GetPacksStatus(IEnumerable<InternedString> packs)
		{
			var status = AssetBundlePack.Status.Ready;
			foreach (var pack in packs)
			{
				AssetBundlePack.Status packStatus;
				if (_packStatus.TryGetValue(pack, out packStatus) && packStatus < status)
					status = packStatus;
			}
			return status;
		}

		public static List<IndexInfo.Error> GetPacksErrorState(IEnumerable<InternedString> packs)
		{
			return packs.Where(p => _packErrors.ContainsKey(p)).Select(p => _packErrors[p]).ToList();
		}
	}
}

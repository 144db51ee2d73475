using System.Collections.Generic;
using Zenmetor.AssetBundles;
using Zenmetor.StringInterning;

namespace DLC
{
	/// <summary>
	/// The download state of the content packs. Every pack of this build ships with it, so packs
	/// are ready and none has failed to download.
	/// </summary>
	public static class DLCDownloadManager
	{
		public static AssetBundlePack.Status GetPacksStatus(IEnumerable<InternedString> packs)
		{
			return AssetBundlePack.Status.Ready;
		}

		public static List<IndexInfo.Error> GetPacksErrorState(IEnumerable<InternedString> packs)
		{
			return new List<IndexInfo.Error>();
		}
	}
}

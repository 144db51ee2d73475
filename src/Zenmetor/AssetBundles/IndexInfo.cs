namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// The index of the content packs, and what can go wrong in fetching one.
	/// </summary>
	public class IndexInfo
	{
		public enum Error
		{
			None,
			NotFound,
			DownloadFailed,
		}
	}
}

namespace DLC
{
	/// <summary>
	/// A content pack of the game's asset bundles.
	/// </summary>
	public class AssetBundlePack
	{
		/// <summary>
		/// Where a pack stands: not on the device, coming down, or ready to load.
		/// </summary>
		public enum Status
		{
			NotDownloaded,
			Downloading,
			Ready,
		}
	}
}

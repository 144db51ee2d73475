namespace DLC
{
	/// <summary>
	/// A content pack of the game's asset bundles.
	/// </summary>
	public class AssetBundlePack
	{
		/// <summary>
		/// Where a pack stands: every pack of this build is ready to load.
		/// </summary>
		public enum Status
		{
			Ready,
		}
	}
}

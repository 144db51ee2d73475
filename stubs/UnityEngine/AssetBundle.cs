// Part of the Unity engine stand-in: asset bundles (packs of content) and static batching. A bundle holds no content (blank);
// nothing is drawn, so batching combines nothing.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public bool unloaded { get; private set; }

		public static AssetBundle LoadFromFile(string path) => new AssetBundle { name = System.IO.Path.GetFileName(path) };

		public void Unload(bool unloadAllLoadedObjects) => unloaded = true;
	}

	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot)
		{
		}
	}
}

using System.Collections;

namespace Services
{
	/// <summary>
	/// Minimal version for G4 (the owner's Services/ResourcesManager.cs takes its place): frees
	/// the menu's assets for gameplay.
	/// </summary>
	public class ResourcesManager : Service
	{
		public IEnumerator UnloadForGameplay()
		{
			yield return null;
		}
	}
}

using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A room scene of the levels, with the nav meshes it is walked on.
	/// </summary>
	public class RoomRef : EntityRef
	{
		/// <summary>
		/// One nav mesh name, or several separated by commas.
		/// </summary>
		public string nav_mesh;

		public IEnumerable<string> GetNavMeshes()
		{
			return string.IsNullOrEmpty(nav_mesh) ? new string[0] : nav_mesh.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}

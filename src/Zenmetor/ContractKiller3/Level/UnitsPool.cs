using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The level's units, cached before play: set up for the level's nav mesh and chapter, then
	/// told which unit types its rooms spawn.
	/// </summary>
	public class UnitsPool
	{
		private readonly List<string> _cachedTypes = new List<string>();

		public string NavMesh { get; private set; }
		public InternedString ChapterId { get; private set; }

		public void Init(string navMesh, InternedString chapterId, bool differentAppearances, IReference reference, Dictionary<InternedString, EnemyAppearanceRef> appearanceOverrides)
		{
			NavMesh = navMesh;
			ChapterId = chapterId;
			_cachedTypes.Clear();
		}

		public void CacheUnits(IEnumerable<string> unitTypes)
		{
			foreach (string type in unitTypes)
			{
				if (!_cachedTypes.Contains(type))
					_cachedTypes.Add(type);
			}
		}
	}
}

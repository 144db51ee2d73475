using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A robot; robotEvolves are its evolution steps named by evolves, in order (index = robot
	/// level), linked at cache time. power is its power before the first step; lid_ability names
	/// what it does.
	/// </summary>
	public class RobotRef : EntityRef
	{
		public List<InternedString> evolves;
		public long power;
		public string lid_ability;

		public List<RobotEvolveRef> robotEvolves { get; private set; }

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			robotEvolves = new List<RobotEvolveRef>();
			if (evolves == null)
				return;
			foreach (var evolveId in evolves)
				robotEvolves.Add(iReference.Get<RobotEvolveRef>(evolveId));
		}
	}
}

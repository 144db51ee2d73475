using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The template a defensive unit is built from in a mission: its power and its enemy class.
	/// </summary>
	public class DefensiveUnitTemplateRef : EntityRef
	{
		public long power;
		public InternedString enemyClass;
	}
}

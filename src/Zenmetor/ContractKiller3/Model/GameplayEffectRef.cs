/*
 * Describes a gameplay effect: its type, per-level values, whether they are relative, a prefab and
 * three localizable text keys.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;
namespace Zenmetor.ContractKiller3.Model
{
	public class GameplayEffectRef : EntityRef
	{
		public GameplayEffectType type;
		public List<float> valuesByLevel;
		[LocalizableField]
		public string lid;
		public bool relative;
		public string prefab;

		[LocalizableField]
		public string lid_parameter;
		[LocalizableField]
		public string lid_hint;
	}
}

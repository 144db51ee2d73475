/*
 * Pairs an enemy class value with a localizable text key.
 */
using Zenmetor.StringInterning;
namespace Zenmetor.ContractKiller3.Model
{
	public class EnemyClassNameRef : EntityRef, ILocRef
	{
		public InternedString enemy_class;

		[LocalizableField]
		public string lid { get; set; }
	}
}

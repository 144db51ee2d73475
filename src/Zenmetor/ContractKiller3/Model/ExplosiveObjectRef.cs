/*
 * Extends the weapon record with an explosive object's prefab path, health, price, type,
 * localization key, level and radius.
 */
using Zenmetor.StringInterning;
namespace Zenmetor.ContractKiller3.Model
{
	public class ExplosiveObjectRef : WeaponRef, ILevelRef, ILocRef
	{
		public string prefab_path;			
		public long health;					
		public int price;					
		public string type;					

		[LocalizableField]
		public string lid { get; set; }		

		public int level { get; set; }		
		public float radius;				
	}
}

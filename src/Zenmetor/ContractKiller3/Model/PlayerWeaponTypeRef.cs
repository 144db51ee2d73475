namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A weapon type with its display name.
	/// </summary>
	public class PlayerWeaponTypeRef : EntityRef, ILocRef
	{
		public WeaponType weapon_type;

		[LocalizableField]
		public string lid { get; set; }
	}
}

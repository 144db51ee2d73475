namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The kind of a support drone weapon. The data names them.
	/// </summary>
	public enum DroneWeaponType
	{
		minigun,
		rocket_launcher,
		heal_gun,
		shield_gun
	}
}

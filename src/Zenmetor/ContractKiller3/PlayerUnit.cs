namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's unit: its weapon behaviour holds the weapon in hand.
	/// </summary>
	public class PlayerUnit : Unit
	{
		public PlayerWeaponBehaviour weaponBehaviour;
	}
}

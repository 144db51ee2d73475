namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The player's weapon classes.
	/// </summary>
	public enum WeaponType
	{
		Assault,
		Sniper,
		Heavy,
		Energy,
	}
}

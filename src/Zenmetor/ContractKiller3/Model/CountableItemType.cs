namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Consumables held as a count.
	/// </summary>
	public enum CountableItemType
	{
		full_energy_recharger,
	}
}

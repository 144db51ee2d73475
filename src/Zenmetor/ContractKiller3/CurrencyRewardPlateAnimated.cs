namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A reward plate of a currency, with the currency's icon.
	/// </summary>
	public class CurrencyRewardPlateAnimated : RewardPlateAnimated
	{
		public CurrencyIcon currencyIcon;
	}
}

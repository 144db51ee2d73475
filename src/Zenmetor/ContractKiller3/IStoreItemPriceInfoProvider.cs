namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The prices of something the store sells: a main price, and a secondary one in another
	/// currency (none when its currency is null).
	/// </summary>
	public interface IStoreItemPriceInfoProvider
	{
		string GetMainPriceCurrency();
		string GetSecondaryPriceCurrency();
		long GetMainPrice();
		long GetSecondaryPrice();
	}
}

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// An amount of one currency, as a converted list holds it.
	/// </summary>
	public class CurrencyAmount
	{
		public string currencyId;
		public long amount;
	}
}

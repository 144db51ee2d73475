namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// How much one currency is worth at a tier, as a converted list holds it.
	/// </summary>
	public class CurrencyConversionRatio
	{
		public string currencyId;
		public float ratio;
	}
}

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A currency ("sc", "hc", "tc", ...); its id is the currency id used in prices and balances.
	/// </summary>
	public class CurrencyRef : EntityRef, ILocRef
	{
		[LocalizableField]
		public string lid { get; set; }
	}
}

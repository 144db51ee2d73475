namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The part of the client that the rules hand their results to (the Play service).
	/// </summary>
	public interface IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// A currency's balance changed to the amount.
		/// </summary>
		void OnCurrencyAmountChanged(string currencyId, long amount);

		/// <summary>
		/// The player's experience changed to the amount.
		/// </summary>
		void OnExperienceChanged(int exp);
	}
}

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// What a duel gave: its outcome, the event points (AP), the victory points, and the third
	/// currency won into the vault and the supply.
	/// </summary>
	public class RewardData
	{
		public bool Win;
		public long AP;
		public long VictoryPoints;
		public long ThirdCurrencyVault;
		public long ThirdCurrencySupply;
	}
}

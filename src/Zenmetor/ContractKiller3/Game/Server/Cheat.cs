namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A cheat the rules apply: an amount of a currency to add.
	/// </summary>
	public class Cheat
	{
		public class ItemCount
		{
			public string item;
			public long count;
		}

		public ItemCount addCurrency = new ItemCount();
	}
}

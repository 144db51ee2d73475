namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// One evolution step of a robot: the robot's power after it, the parts (copies of the robot)
	/// it needs, and its price in one currency or another.
	/// </summary>
	public class RobotEvolveRef : EntityRef, IStoreItemPriceInfoProvider
	{
		public long power;
		public long parts;
		public string mainPriceCurrency;
		public long mainPrice;
		public string secondaryPriceCurrency;
		public long secondaryPrice;

		public string GetMainPriceCurrency()
		{
			return mainPriceCurrency;
		}

		public string GetSecondaryPriceCurrency()
		{
			return secondaryPriceCurrency;
		}

		public long GetMainPrice()
		{
			return mainPrice;
		}

		public long GetSecondaryPrice()
		{
			return secondaryPrice;
		}
	}
}

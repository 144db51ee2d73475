using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	/// <summary>
	/// The real-money purchase an analytics event is about.
	/// </summary>
	public struct IAPContext
	{
		/// <summary>
		/// Where the purchase was started.
		/// </summary>
		public enum Origin
		{
			STORE,
		}

		public IAPRef iap;
		public Origin origin;
		public string transactionId;
	}
}

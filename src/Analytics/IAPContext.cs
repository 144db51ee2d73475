using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	/// <summary>
	/// The real-money purchase an analytics event is about.
	/// </summary>
	public struct IAPContext
	{
		public IAPRef iap;
	}
}

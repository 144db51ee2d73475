namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A messaging alert from the reference data.
	/// </summary>
	public class MessagingAlertRef
	{
	}
}

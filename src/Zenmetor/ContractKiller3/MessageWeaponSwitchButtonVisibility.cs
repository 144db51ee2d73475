namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The weapon switch button is to be shown or hidden.
	/// </summary>
	public class MessageWeaponSwitchButtonVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWeaponSwitchButtonVisibility(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll((m) => (m as ISubscriber).OnWeaponSwitchButtonVisibility(visible));
		}
	}
}

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A record whose fields can be overridden remotely; Refresh applies what changed once the catalogue is linked.
	/// </summary>
	public interface IOverridableRef
	{
		void Refresh();
	}
}

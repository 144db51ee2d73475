namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Base of the records whose fields the player's segment may override; Refresh runs once the
	/// catalogue is linked, and the records built on it refresh their links there.
	/// </summary>
	public class SegmentatedEntityRef : EntityRef
	{
		public virtual void Refresh()
		{
		}
	}
}

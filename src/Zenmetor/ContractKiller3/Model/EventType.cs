namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The kinds of timed event.
	/// </summary>
	public enum EventType
	{
		PVPEvent,
		PVPBracketEvent,
	}
}

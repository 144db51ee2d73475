namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A record played on a set of rooms of some range.
	/// </summary>
	public interface IRoomSetRef
	{
		RoomWaveSetRef.RoomSetType GetMissionRoomSetType();
	}
}

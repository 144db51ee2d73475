using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A set of rooms for the player's base, played as its room wave sets.
	/// </summary>
	public class BaseRoomSetRef : EntityRef, IRoomSetRef
	{
		public List<InternedString> room_wave_set_ids;

		/// <summary>
		/// The range of the first room wave set, as for a mission; ShortRange when there is none.
		/// </summary>
		public RoomWaveSetRef.RoomSetType GetMissionRoomSetType()
		{
			if (room_wave_set_ids == null || room_wave_set_ids.Count == 0)
				return RoomWaveSetRef.RoomSetType.ShortRange;
			var first = reference.Find<RoomWaveSetRef>(room_wave_set_ids[0]);
			return first == null ? RoomWaveSetRef.RoomSetType.ShortRange : first.GetRoomSetType();
		}
	}
}

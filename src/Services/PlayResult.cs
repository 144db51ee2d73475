using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Play's part for the result and VIP dialogs: the mission whose reward a watched video
	/// doubles, the VIP reward of a level and the store category of a weapon type.
	/// </summary>
	public partial class Play
	{
		/// <summary>
		/// The mission whose reward the video being watched doubles.
		/// </summary>
		public string doubleRewardCVAMissionId { get; private set; }

		public void SaveDoubleRewardCVAMission(string missionId)
		{
			doubleRewardCVAMissionId = missionId;
		}

		/// <summary>
		/// The VIP reward reached at the level: the one of the highest level not above it; null
		/// when none is.
		/// </summary>
		public VIPEventRewardRef GetTopVIPRewardForLevel(int level)
		{
			return reference.GetAll<VIPEventRewardRef>().Where(r => r.level <= level).OrderByDescending(r => r.level).FirstOrDefault();
		}

		/// <summary>
		/// The category of the first store item (by order) that sells a weapon of the type.
		/// </summary>
		public CategoryRef GetStoreCategoryForWeaponType(WeaponType type)
		{
			List<StoreItemRef> items = reference.GetAll<StoreItemRef>();
			StoreItemRef first = items.Where(s => s.item is PlayerWeaponRef && ((PlayerWeaponRef)s.item).Get_type() == type).OrderBy(s => s.order).FirstOrDefault();
			return first == null ? null : reference.Get<CategoryRef>(first.Get_category_id());
		}
	}
}

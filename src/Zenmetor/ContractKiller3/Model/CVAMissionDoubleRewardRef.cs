namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A video offer that doubles a mission's reward, for the mission types named in
	/// missionTypes (every type when empty).
	/// </summary>
	public class CVAMissionDoubleRewardRef : CVAOfferRef
	{
		public string missionTypes;
	}
}

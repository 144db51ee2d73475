namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A video offer for the maps that share a flag with mapType.
	/// </summary>
	public class CVAMissionRewardRef : CVAOfferRef
	{
		public CVAMapType mapType;
	}
}

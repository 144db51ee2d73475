namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A video offer of energy, for the energy event it names.
	/// </summary>
	public class CVAEnergyRewardRef : CVAOfferRef
	{
		public CVAEnergyEventType energyEventType;
	}
}

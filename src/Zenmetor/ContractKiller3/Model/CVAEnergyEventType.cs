namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// When an energy video offer applies once the energy has run out: the full-energy offer, or
	/// the revive offer shown until the full-energy offer has been viewed.
	/// </summary>
	public enum CVAEnergyEventType
	{
		FullEnergy,
		FullEnergyRevive
	}
}

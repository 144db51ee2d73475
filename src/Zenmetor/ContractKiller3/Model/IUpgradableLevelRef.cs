namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A level that an item reaches with experience.
	/// </summary>
	public interface IUpgradableLevelRef : ILevelRef
	{
		long xp_req { get; }
	}
}

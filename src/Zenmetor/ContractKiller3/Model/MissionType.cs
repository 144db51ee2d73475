namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The kinds of mission; the name is also used as a code.
	/// </summary>
	public enum MissionType
	{
		regular,
		boss,
		trial,
	}
}

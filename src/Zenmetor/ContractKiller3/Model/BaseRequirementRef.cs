namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The player health a base needs from a weapon tier up for PvP not to be hard.
	/// </summary>
	public class BaseRequirementRef : EntityRef, ITierRef
	{
		public float tier { get; set; }

		public float requirementHP;
	}
}

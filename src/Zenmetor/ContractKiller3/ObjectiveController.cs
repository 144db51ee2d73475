namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Follows the objective of the mission being played.
	/// </summary>
	public class ObjectiveController
	{
		public Objective Objective { get; set; }
	}
}

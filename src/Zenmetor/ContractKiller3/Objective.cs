namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A mission's objective and how it ended.
	/// </summary>
	public class Objective
	{
		public ObjectiveResult Result { get; set; }
	}
}

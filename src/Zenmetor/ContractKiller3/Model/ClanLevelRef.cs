namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A clan level and the clan experience it needs.
	/// </summary>
	public class ClanLevelRef : EntityRef, ILevelRef
	{
		public int level { get; set; }

		public long exp_req;
	}
}

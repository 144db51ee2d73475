namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A clan's state: its name and how players join it.
	/// </summary>
	public class ClanState
	{
		public string name;
		public long exp;

		public enum JoinType
		{
			AnyoneCanJoin,
			ApplicationOnly,
			InviteOnly,
		}
	}
}

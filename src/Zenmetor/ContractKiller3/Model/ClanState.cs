namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A clan's state; so far only how players join it.
	/// </summary>
	public class ClanState
	{
		public enum JoinType
		{
			AnyoneCanJoin,
			ApplicationOnly,
			InviteOnly,
		}
	}
}

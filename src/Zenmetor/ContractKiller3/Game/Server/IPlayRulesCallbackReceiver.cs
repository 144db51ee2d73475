namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The part of the client that the rules hand their results to (the Play service).
	/// </summary>
	public interface IPlayRulesCallbackReceiver
	{
	}
}

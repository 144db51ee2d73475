namespace Zenmetor.ContractKiller3.StateMachine
{
	/// <summary>
	/// One shared instance of an event that carries no data.
	/// </summary>
	public static class BaseEvent<T> where T : class, new()
	{
		public static readonly T Instance = new T();
	}
}

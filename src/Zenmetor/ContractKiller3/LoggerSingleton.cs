namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of the per-class loggers: each nested Logger names itself in its constructor.
	/// </summary>
	public class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
	{
		private static string _loggerName;

		protected static void SetLoggerName(string name)
		{
			_loggerName = name;
		}
	}
}

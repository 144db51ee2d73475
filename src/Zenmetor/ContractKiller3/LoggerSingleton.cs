namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of the per-class loggers: each nested Logger names itself in its constructor, and the
	/// one instance is made on first use.
	/// </summary>
	public class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
	{
		private static T _instance;
		private static string _loggerName;

		public static T Instance
		{
			get
			{
				if (_instance == null)
					_instance = new T();
				return _instance;
			}
		}

		public static string loggerName
		{
			get { return Instance != null ? _loggerName : null; }
		}

		protected static void SetLoggerName(string name)
		{
			_loggerName = name;
		}
	}
}

// Part of the game's server stand-in: the environment (config) request's reply.

/// <summary>
/// The reply to the environment request: the state of the environment the client runs in.
/// </summary>
public class DCPGetEnvironment
{
	public class EnvironmentState
	{
		public string envId;
		public bool crittercismEnabled;
		public string crittercismAppId;
	}

	public class Result
	{
		public EnvironmentState environmentState = new EnvironmentState();
	}
}

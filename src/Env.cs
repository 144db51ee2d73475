using Services;
using Zenmetor.AOps.Coroutines;
using Zenmetor.AOps.MainThreadCallbackPump;

/// <summary>
/// The static locator of the game's services; the boot component creates them.
/// </summary>
public static class Env
{
	public static EnvFlagSet flags = new EnvFlagSet();

	public static RealTime realTime;
	public static PlayTime playTime;
	public static CoroutineStarter coroutineStarter;
	public static CoroutineCallbackPump callbackPump;
}

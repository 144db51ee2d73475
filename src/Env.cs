using Services;

/// <summary>
/// The static locator of the game's services; the boot component creates them.
/// </summary>
public static class Env
{
	public static EnvFlagSet flags = new EnvFlagSet();

	public static RealTime realTime;
	public static PlayTime playTime;
}

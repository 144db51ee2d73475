using System;

/// <summary>
/// The stages of the game's start, set by the boot in this order, and the gameplay flag.
/// </summary>
[Flags]
public enum EnvFlags
{
	EnvRunning = 1 << 0,
	HasValidServerTime = 1 << 1,
	PlayStateLoaded = 1 << 2,
	GameServicesStarted = 1 << 3,
	SessionStarted = 1 << 4,
	GameStarted = 1 << 5,
	GameplayRunning = 1 << 6,
}

/// <summary>
/// The set of EnvFlags that are on.
/// </summary>
public class EnvFlagSet
{
	private EnvFlags _flags;

	public bool Has(EnvFlags flag)
	{
		return (_flags & flag) == flag;
	}

	public void Set(EnvFlags flag)
	{
		_flags |= flag;
	}

	public void Reset(EnvFlags flag)
	{
		_flags &= ~flag;
	}
}

using UnityEngine;

/// <summary>
/// Yield instructions shared by the coroutines, made once.
/// </summary>
public static class YieldWaiters
{
	public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
}

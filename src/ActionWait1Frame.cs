/*
 * Start begins a coroutine on a starter shared by every instance; it yields once and then calls
 * Finish, and Release asks that starter to stop it.
 */
using System.Collections;
using Zenmetor.AOps.Coroutines;

/// <summary>
/// Finishes on the next frame.
/// </summary>
public class ActionWait1Frame : GameAction
{
	private static CoroutineStarter _coroutine = new CoroutineStarter();

	private IEnumerator _wait;

	public override void Start()
	{
		base.Start();
		_wait = Wait();
		_coroutine.StartCoroutine(_wait);
	}

	protected override void Release()
	{
		base.Release();
		if (_wait != null)
			_coroutine.StopCoroutine(_wait);
	}

	private IEnumerator Wait()
	{
		yield return null;
		Finish();
	}
}

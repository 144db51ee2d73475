/// <summary>
/// Finishes when FireSignal is called; a signal fired before the action starts finishes it as
/// soon as it starts.
/// </summary>
public class ActionSignal : GameAction
{
	private bool _fired;

	public override void Start()
	{
		base.Start();
		if (_fired)
			Finish();
	}

	public void FireSignal()
	{
		_fired = true;
		Finish();
	}
}

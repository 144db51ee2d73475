using System;

/// <summary>
/// Makes a new action each time it is asked, as ActionLoop needs for every round.
/// </summary>
public class ActionCreator
{
	private readonly Func<GameAction> _create;

	public ActionCreator(Func<GameAction> create)
	{
		_create = create;
	}

	public GameAction CreateAction()
	{
		return _create();
	}
}

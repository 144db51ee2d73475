using System.Collections.Generic;

/// <summary>
/// Runs its actions one after another, each started when the one before finishes, and finishes
/// after the last. Actions may be added at any time; each runs once, so a sequence started again
/// runs only the actions added since.
/// </summary>
public class ActionSequence : GameAction
{
	private readonly List<GameAction> _actions = new List<GameAction>();
	private GameAction _current;
	private bool _starting;

	public ActionSequence(params GameAction[] actions)
	{
		_actions.AddRange(actions);
	}

	public void Add(GameAction action)
	{
		_actions.Add(action);
	}

	public override void Start()
	{
		base.Start();
		StartNext();
	}

	/// <summary>
	/// Drops the actions not yet run and terminates the one running.
	/// </summary>
	public override void Terminate()
	{
		var current = _current;
		base.Terminate();
		if (actionState != ActionState.Terminated)
			return;

		_actions.Clear();
		if (current != null)
			current.TerminateIfRunning();
	}

	protected override void Release()
	{
		base.Release();
		if (_current != null)
			_current.OnFinish -= HandleFinish;
		_current = null;
	}

	/// <summary>
	/// Loops rather than recursing, so actions that finish inside their own Start do not nest.
	/// </summary>
	private void StartNext()
	{
		_starting = true;
		while (actionState == ActionState.Started && _current == null)
		{
			if (_actions.Count == 0)
			{
				Finish();
				break;
			}

			_current = _actions[0];
			_actions.RemoveAt(0);
			_current.OnFinish += HandleFinish;
			_current.Start();
		}
		_starting = false;
	}

	private void HandleFinish(GameAction action)
	{
		action.OnFinish -= HandleFinish;
		if (action != _current)
			return;

		_current = null;
		if (!_starting)
			StartNext();
	}
}

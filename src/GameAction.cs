using System;
using System.Collections.Generic;

/// <summary>
/// Base of the game's actions. Release runs once the action finishes or is terminated; children
/// added with AddChild are paused, resumed and terminated with their parent.
/// </summary>
public class GameAction
{
	private List<GameAction> _children;

	public ActionState actionState { get; private set; }

	public event Action<GameAction> OnFinish;
	public event Action<GameAction> OnTerminate;

	/// <summary>
	/// A finished action may be started again; it then runs anew.
	/// </summary>
	public virtual void Start()
	{
		actionState = ActionState.Started;
	}

	/// <summary>
	/// Does nothing unless the action is running.
	/// </summary>
	protected void Finish()
	{
		if (actionState != ActionState.Started)
			return;

		actionState = ActionState.Finished;
		Release();
		LangUtils.InvokeEvent(OnFinish, this);
	}

	/// <summary>
	/// Stops an action that has not ended yet, started or not; an ended one is left as it is.
	/// </summary>
	public virtual void Terminate()
	{
		if (actionState == ActionState.Finished || actionState == ActionState.Terminated)
			return;

		actionState = ActionState.Terminated;
		Release();
		LangUtils.InvokeEvent(OnTerminate, this);
	}

	public void TerminateIfRunning()
	{
		if (actionState == ActionState.Started)
			Terminate();
	}

	public virtual void Pause()
	{
		if (_children != null)
			foreach (var child in _children.ToArray())
				child.Pause();
	}

	public virtual void Resume()
	{
		if (_children != null)
			foreach (var child in _children.ToArray())
				child.Resume();
	}

	public void AddChild(GameAction child)
	{
		if (_children == null)
			_children = new List<GameAction>();
		_children.Add(child);
	}

	/// <summary>
	/// Terminates the children that still run.
	/// </summary>
	protected virtual void Release()
	{
		if (_children == null)
			return;

		var children = _children;
		_children = null;
		foreach (var child in children)
			child.TerminateIfRunning();
	}
}

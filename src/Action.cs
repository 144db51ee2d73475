using System;
using System.Collections;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Zenmetor.AOps.Coroutines;
using UnityEngine;
using Zenmetor.ContractKiller3.Profiling;

public class ActionAccord : GameAction
{	
	protected List<GameAction> actions;
	
	private int actionsDone = 0;
	
	public ActionAccord()
	{
		actions = new List<GameAction>();
	}	

	public ActionAccord(GameAction[] actions)
	{
		this.actions = new List<GameAction>(actions);
	}
	
	public ActionAccord(List<GameAction> actions)
	{
		this.actions = actions;
	}

	public ActionAccord(GameAction action)
	{
		this.actions = new List<GameAction> { action };
	}

	public ActionAccord(GameAction action1, GameAction action2)
	{
		this.actions = new List<GameAction> { action1, action2 };
	}

	public ActionAccord(GameAction action1, GameAction action2, GameAction action3) 
	{
		this.actions = new List<GameAction> { action1, action2, action3 };
	}

	public ActionAccord(GameAction action1, GameAction action2, GameAction action3, GameAction action4) 
	{
		this.actions = new List<GameAction> { action1, action2, action3, action4 };
	}
	
	public void Add(GameAction action)
	{
		if (this.actionState >= ActionState.Started) { throw new Exception("Adding new actions to sequences once it started is not supported currenly"); }
		actions.Add(action);
	}
	
	public override void Start()
	{
		base.Start();
		
		if (actions.Count == 0) Finish();
		
		foreach (GameAction action in actions)
		{
			action.OnFinish += ActionDone;
			action.Start();
		}
	}
	
   protected override void Release()
   {
       base.Release();

		foreach(var action in actions)
			action.OnFinish -= ActionDone;
	}
	
	public override void Terminate()
	{
		foreach (var action in actions)
		{
			action.TerminateIfRunning();
		}
		base.Terminate();
	}
	
	public override void Pause()
	{
		foreach (var action in actions)
		{
			action.Pause();
		}
	}

	public override void Resume()
	{
		foreach (var action in actions)
		{
			action.Resume();
		}
	}
	
	private void ActionDone(GameAction action)
	{
		if (actionState == ActionState.Terminated)
			return;
			
		action.OnFinish -= ActionDone;
		
		actionsDone++;
		if (actionsDone == actions.Count)
		{
			Finish();
		}
	}
}

public class ActionAny : GameAction
{	
	protected List<GameAction> actions;
	
	private int actionsDone = 0;
	
	public ActionAny()
	{
		actions = new List<GameAction>();
	}	

	public ActionAny(GameAction[] actions)
	{
		this.actions = new List<GameAction>(actions);
	}
	
	public ActionAny(List<GameAction> actions)
	{
		this.actions = actions;
	}

	public ActionAny(GameAction action)
	{
		this.actions = new List<GameAction> { action };
	}

	public ActionAny(GameAction action1, GameAction action2)
	{
		this.actions = new List<GameAction> { action1, action2 };
	}

	public ActionAny(GameAction action1, GameAction action2, GameAction action3) 
	{
		this.actions = new List<GameAction> { action1, action2, action3 };
	}

	public ActionAny(GameAction action1, GameAction action2, GameAction action3, GameAction action4) 
	{
		this.actions = new List<GameAction> { action1, action2, action3, action4 };
	}
	
	public void Add(GameAction action)
	{
		if (this.actionState >= ActionState.Started) { throw new Exception("Adding new actions to sequences once it started is not supported currenly"); }
		actions.Add(action);
	}
	
	public override void Start()
	{
		base.Start();
		
		if (actions.Count == 0) Finish();
		
		foreach (GameAction action in actions)
		{
			// An action that finished at its start has ended this one: the rest are not started.
			if (actionState != ActionState.Started)
				break;
			action.OnFinish += ActionDone;
			action.Start();
		}
	}
	
	public override void Terminate()
	{
		foreach (var action in actions)
		{
			action.Terminate();
		}
		base.Terminate();
	}
	
	public override void Pause()
	{
		foreach (var action in actions)
		{
			action.Pause();
		}
	}

	public override void Resume()
	{
		foreach (var action in actions)
		{
			action.Resume();
		}
	}
	
	private void ActionDone(GameAction action)
	{
		if (actionState == ActionState.Terminated)
			return;

		foreach (var singleAction in actions)
		{
			// Remove all registered callbacks
			singleAction.OnFinish -= ActionDone;
			
			if (ReferenceEquals(singleAction, action) == false && singleAction.actionState == ActionState.Started)
			{
				// Terminate all other started actions
				singleAction.Terminate();
			}
		}

		Finish();
	}
}

public class ActionCall : GameAction
{
    private readonly Action _toCall;

    public ActionCall(Action toCall)
    {
        _toCall = toCall;
    }

    public override void Start() 
    {
        base.Start();
        
        if (_toCall != null)
            _toCall();

        Finish();
    }
}

public class ActionCallUpdate : GameAction
{
    private IEnumerator _updateCoroutine = null;
    private Action _toCall = null;
    private bool _run = false;
  
    public ActionCallUpdate(Action toCall)
    {
        _toCall = toCall;
    }

    private static CoroutineStarter _coroutine = new CoroutineStarter();

    private IEnumerator HandleUpdate()
    {
        while (_run)
        {
            if (_toCall != null)
                _toCall();
            yield return null;
        }
    }

    public override void Pause()
    {
        base.Pause();
        _run = false;
    }

    public  override void Resume()
    {
        bool wasPaused = !_run;
        base.Resume();
        _run = true;
        // The update loop ends once it sees the pause, so a resumed action starts it again.
        if (wasPaused && actionState == ActionState.Started && _updateCoroutine != null)
        {
            _coroutine.StopCoroutine(_updateCoroutine);
            _updateCoroutine = HandleUpdate();
            _coroutine.StartCoroutine(_updateCoroutine);
        }
    }

    public override void Start()
    {
        base.Start();
        _run = true;
        _updateCoroutine = HandleUpdate();
        _coroutine.StartCoroutine(_updateCoroutine);
    }

    protected override void Release()
    {
        base.Release();
        if (_updateCoroutine != null)
        {
            _toCall = null;
            _coroutine.StopCoroutine(_updateCoroutine);
        }
        _run = false;
    }

    protected void SetActionToCall( Action toCall )
    {
        _toCall = toCall;
    }
}

class ActionConditional : GameAction
{
    private Func<bool> predicate;
    private GameAction trueAction;
    private GameAction falseAction;

    public ActionConditional(Func<bool> predicate, GameAction trueAction, GameAction falseAction)
    {
        this.predicate = predicate;
        this.trueAction = trueAction;
        this.falseAction = falseAction;
    }

    public ActionConditional(Func<bool> predicate, GameAction trueAction)
    {
        this.predicate = predicate;
        this.trueAction = trueAction;
    }

    public override void Start()
    {
        base.Start();
        var toExecute = predicate() ? trueAction : falseAction;
        if (toExecute != null)
        {
            toExecute.OnFinish += (e) => Finish();
            AddChild(toExecute);
            toExecute.Start();
        }
        else
        {
            Finish();
        }
    }
}

public class ActionTrigger : ActionCallUpdate
{
    private readonly Func<bool> predicate;

    public ActionTrigger(Func<bool> predicate)
        : base(null)
    {
        this.predicate = predicate;
        SetActionToCall(() => Check());
    }

    private void Check()
    {
        if (predicate())
        {
            Finish();
		}
	}
}

public class ActionDelayRealtimeSec : ActionCallUpdate
{
	protected float startTime;
	protected float time;

	public ActionDelayRealtimeSec(float timeSec) : base(null) 
	{
		time = timeSec;
		SetActionToCall(OnUpdate);
	}
	
	public override void Start()
	{
		startTime = Time.realtimeSinceStartup;
		base.Start();
	}

	protected virtual void OnUpdate() 
	{
		if((Time.realtimeSinceStartup - startTime) >= time)
		{
			Finish();
		}	
	}
}

public class ActionLoop : GameAction
{
    private GameAction _childAction = null;
    private ActionCreator _actionCreator = null;

    public ActionLoop(ActionCreator actionCreator) 
    {
        _actionCreator = actionCreator;
    }

    public override void Start() 
    {
        base.Start();
        Handle_Finish(null);
    }

    void Handle_Terminate(GameAction cmd)
    {
        Finish();
    }

    void StartAction()
    {
        _childAction = _actionCreator.CreateAction();
        _childAction.OnTerminate += Handle_Terminate;
        _childAction.OnFinish += Handle_Finish;
        _childAction.Start();
    }

    /// <summary>
    /// Handle_Finish
    /// Can be called with null. It's meaning is to start the loop. (cmd==null is first start, as opposed to restart)
    /// </summary>
    /// <param name="cmd"></param>
    void Handle_Finish(GameAction cmd)
    {        
        if (cmd == null)
        {
            StartAction();
            return;
        }
        ActionWait1Frame action = new ActionWait1Frame();
        // A loop ended during the wait starts no new round.
        action.OnFinish += obj =>
        {
            if (actionState == ActionState.Started)
                StartAction();
        };
        action.Start();
    }

    protected override void Release()
    {
        if (_childAction != null)
        {
            if (_childAction.actionState >= ActionState.Started)
            {
                _childAction.OnTerminate -= Handle_Terminate;
                _childAction.OnFinish -= Handle_Finish;
                _childAction.Terminate();
            }
        }
        base.Release();
    }
}

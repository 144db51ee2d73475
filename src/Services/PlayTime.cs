/*
 * Tracks accumulated play time across sessions, drives registered timers and keeps a stack of
 * Unity time scales. Play time starts from the value saved in PlayerPrefs plus real time since
 * startup, and it grows by the real-time delta on each Update. It is written back only when a
 * caller of GetTotalTimeInGame asks for a save and more than ten seconds have passed since the
 * last write.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.StringInterning;

namespace Services
{
	public class PlayTime : Service
	{
		private const int SAVE_TIME_IN_GAME_PERIOD = 10;

		private CachedList<Timer> _timers = new CachedList<Timer>();
		private float _lastRealtimeSinceStartup = 0;

		private float _timeInGame;
		private float _timeInGameInSave;
		private float _startTimeInGameInSave;

		private bool   _saveTimeInGame;

		private Stack<float> _previousTimeScale = new Stack<float>();

		public PlayTime()
		{
		}

		public int GetTimeInGame()
		{
			// Counts only this session: a saved 100.4 and a current 130.6 round to 100 and 131,
			// giving 31.
			return Mathf.RoundToInt(_timeInGame) - Mathf.RoundToInt(_startTimeInGameInSave);
		}

		public int GetTotalTimeInGame(bool save)
		{
			if(save)
			{
				// Only flags the save; Update performs the PlayerPrefs write, so the returned
				// total can run ahead of the stored one.
				if(SAVE_TIME_IN_GAME_PERIOD < _timeInGame - _timeInGameInSave)
				{
					_saveTimeInGame = true;
				}
			}

			return Mathf.RoundToInt(_timeInGame);
		}

		public Timer CreateTimer(float periodMs)
		{
			var timer = new Timer(periodMs);
			_timers.Add(timer);
			return timer;
		}

		public void DestroyTimer(Timer timer)
		{
			_timers.Remove(timer);
		}

		public void PushTimeScale(float newTimeScale)
		{
			if(!Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}

			_previousTimeScale.Push(Time.timeScale);
			Time.timeScale = newTimeScale;
		}
		
		public void SetTimeScale(float newTimeScale)
		{
			if(!Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}

			Time.timeScale = newTimeScale;
		}    
		/// <summary>
		/// Unlike Push, Pop is not gated on GameStarted, and an empty stack falls back to normal
		/// speed 1.0.
		/// </summary>
		public void PopTimeScale()
		{
			Time.timeScale = _previousTimeScale.Count == 0 ? 1.0f : _previousTimeScale.Pop();	
		}

		public void ResetTimeScale()
		{
			_previousTimeScale.Clear();
			Time.timeScale = 1.0f;
		}

		public override void StartUp()
		{
			base.StartUp();
			_lastRealtimeSinceStartup = Env.realTime.SinceStartup;
			_startTimeInGameInSave = PlayerPrefs.GetFloat("timeInGame");
			_timeInGame = _startTimeInGameInSave + _lastRealtimeSinceStartup;
		}
		
		public override void Update()
		{
			base.Update();
			
			// Timers tick in whole milliseconds: a 0.0167 s frame becomes 17.
			int dt = Mathf.RoundToInt(Env.realTime.Delta * 1000);
			_timers.Lock();
			for (int i = 0; i < _timers.Count; i++)
			{
				_timers[i].Tick(dt);
			}
			
			var realtimeSinceStartup = Env.realTime.SinceStartup;
			var delta = realtimeSinceStartup - _lastRealtimeSinceStartup;
			_timeInGame += delta;
			
			_lastRealtimeSinceStartup = realtimeSinceStartup;

			if(_saveTimeInGame)
			{
				PlayerPrefs.SetFloat("timeInGame", _timeInGame);
				_timeInGameInSave = _timeInGame;
				_saveTimeInGame = false;
			}
		}

		public override void OnApplicationPause(bool pause)
		{
			if(!pause)
			{
				// Rebasing on resume keeps the paused interval out of the in-game total.
				_lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			}
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("PlayTime");
			}
		}
	}
}

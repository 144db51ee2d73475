/*
 * Keeps named stopwatches in a static dictionary so timings can accumulate across repeated Start
 * and Stop calls. Every public method carries Conditional("CHEATS"), so calls to it are dropped
 * from callers built without that symbol. Start creates and starts a timer on the first use of an
 * id and resumes it afterwards; Stop and Reset ignore unknown ids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Debug = UnityEngine.Debug;

namespace Zenmetor.ContractKiller3
{
	public static class TimeProfiler
	{
		private static readonly Dictionary<string, Stopwatch> _timers = new Dictionary<string, Stopwatch>();

		[Conditional("CHEATS")]
		public static void Start(string timerId)
		{
			Stopwatch watch = GetTimer(timerId);
			if (watch == null)
			{
				watch = Stopwatch.StartNew();
				_timers.Add(timerId, watch);
			}
			else
				watch.Start();
		}

		[Conditional("CHEATS")]
		public static void Stop(string timerId)
		{
			Stopwatch watch = GetTimer(timerId);
			if (watch != null)
				watch.Stop();
		}

		[Conditional("CHEATS")]
		public static void Reset(string timerId)
		{
			Stopwatch watch = GetTimer(timerId);
			if (watch != null)
				watch.Reset();
		}

		[Conditional("CHEATS")]
		public static void ResetAll()
		{
			// Reset stops each timer and zeros it but keeps its entry, unlike Clear.
			foreach (var watch in _timers)
				watch.Value.Reset();
		}

		[Conditional("CHEATS")]
		public static void StopAll()
		{
			foreach (var watch in _timers)
				watch.Value.Stop();
		}

		[Conditional("CHEATS")]
		public static void Clear()
		{
			_timers.Clear();
		}

		[Conditional("CHEATS")]
		public static void StopAndPrint(string timerId)
		{
		}

		[Conditional("CHEATS")]
		public static void PrintStats(string timerId)
		{
			TimeSpan span = TimeSpan.Zero;
			Stopwatch watch;
			if (_timers.TryGetValue(timerId, out watch))
				span = watch.Elapsed;
		}

		[Conditional("CHEATS")]
		public static void PrintStats()
		{
			var stats = new StringBuilder();
			stats.AppendLine("timerId\ttime");
			// Orders timers with the longest elapsed time first, one tab-separated id and time per
			// line.
			foreach (var timer in _timers.Select(x => x).OrderByDescending(x => x.Value.Elapsed))
			{
				stats.AppendFormat("{0}\t{1}\n", timer.Key, timer.Value.Elapsed);
			}
		}

		private static Stopwatch GetTimer(string timerId)
		{
			Stopwatch watch;
			// Returns null rather than throwing for an unknown id.
			return _timers.TryGetValue(timerId, out watch) ? watch : null;
		}
	}
}

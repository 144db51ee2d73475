using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class Contract
	{
		[Conditional("CHEATS")]
		public static void Violation(string msg)
		{
#if CHEATS
			if (Model.CheatConfiguration.Get().StopOnContract)
			{
				Throw(string.Format("Violation Message: {0}", msg));
			}
#endif
		}

		[Conditional("CHEATS")]
		public static void NotNull(object arg, string msg)
		{
#if CHEATS
			if (arg == null)
			{
				Throw(string.Format("{0} should not be null", msg));
			}
#endif
		}

		[Conditional("CHEATS")]
		public static void IsTrue(bool value, string msg)
		{
#if CHEATS
			if (value == false)
			{
				Throw(string.Format("{0} should be true", msg));
			}
#endif
		}

		[Conditional("CHEATS")]
		public static void IsFalse(bool value, string msg)
		{
#if CHEATS
			if (value == true)
			{
				Throw(string.Format("{0} should be false", msg));
			}
#endif
		}

		[Conditional("CHEATS")]
		public static void IsEqual<T>(T expected, T current)
		{
#if CHEATS
			if (EqualityComparer<T>.Default.Equals(expected, current) == false)
			{
				string msg = "Expecting " + expected + ", but got " + current;
#if UNITY_EDITOR
				UnityEngine.Debug.Log(msg);
#endif
				Throw(msg);
			}
#endif
		}

		[Conditional("CHEATS")]
		private static void Throw(string msg)
		{
			throw new InvalidOperationException(string.Format("Contract violation: {0}", msg));
		}
	}
}

// Part of the Unity engine stand-in: coroutine handles and the objects a coroutine may yield.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal readonly List<IEnumerator> stack = new List<IEnumerator>();
		internal bool done;
		internal object wait;
		internal int resumeFrame;
		internal float until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Add(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// Has no members here, unlike Unity's AsyncOperation, which offers isDone and progress.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
	}
}

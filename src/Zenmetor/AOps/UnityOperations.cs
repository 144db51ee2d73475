using System;
using System.Collections;
using Zenmetor.AOps.Coroutines;

namespace Zenmetor.AOps
{
	public static class UnityOperations
	{
		/// <summary>
		/// An operation that runs the routine on the starter and finishes when it ends, with the
		/// exception it throws, if any.
		/// </summary>
		public static IOperation FromRoutine(IEnumerator routine, CoroutineStarter starter)
		{
			var operation = new RoutineOperation(routine, starter);
			starter.StartCoroutine(operation.Run());
			return operation;
		}

		/// <summary>
		/// A function that finishes with the operation and gives what the selector makes of it.
		/// </summary>
		public static IFunc<T> ToFunc<T>(this IOperation operation, Func<IOperation, T> selector)
		{
			return new SelectFunc<T>(operation, selector);
		}

		private class RoutineOperation : OperationBase.OperationBase
		{
			private readonly IEnumerator _routine;
			private readonly CoroutineStarter _starter;
			private bool _canceled;

			public RoutineOperation(IEnumerator routine, CoroutineStarter starter)
			{
				_routine = routine;
				_starter = starter;
			}

			public IEnumerator Run()
			{
				while (!_canceled)
				{
					object current;
					try
					{
						if (!_routine.MoveNext())
							break;
						current = _routine.Current;
					}
					catch (Exception ex)
					{
						FinishWithException(ex);
						yield break;
					}
					yield return current;
				}
				FinishWithException(_canceled ? new OperationCanceledException() : null);
			}

			protected override void CancelImplementation()
			{
				_canceled = true;
			}
		}

		private class SelectFunc<T> : OperationBase.FuncBase<T>
		{
			private readonly IOperation _operation;

			public SelectFunc(IOperation operation, Func<IOperation, T> selector)
			{
				_operation = operation;
				operation.finished += () =>
				{
					if (operation.exception != null)
						FinishWithException(operation.exception);
					else
						FinishWithResult(selector(operation));
				};
			}

			protected override void CancelImplementation()
			{
				_operation.Cancel();
			}
		}
	}
}

using System;

namespace Zenmetor.AOps
{
	public static class Chaining
	{
		/// <summary>
		/// Runs next once first has finished, handing it the finished operation; the chain
		/// finishes with next's outcome. When first fails, next is not made and the chain fails
		/// with first's exception. Cancel cancels the operation running.
		/// </summary>
		public static IOperation Chain(IOperation first, Func<IOperation, IOperation> next)
		{
			return new ChainOperation(first, next);
		}

		private class ChainOperation : OperationBase.OperationBase
		{
			private IOperation _current;

			public ChainOperation(IOperation first, Func<IOperation, IOperation> next)
			{
				_current = first;
				first.finished += () =>
				{
					if (isFinished)
						return;

					if (first.exception != null)
					{
						FinishWithException(first.exception);
						return;
					}

					IOperation second;
					try
					{
						second = next(first);
					}
					catch (Exception ex)
					{
						FinishWithException(ex);
						return;
					}

					_current = second;
					second.finished += () => FinishWithException(second.exception);
				};
			}

			protected override void CancelImplementation()
			{
				_current.Cancel();
			}
		}
	}
}

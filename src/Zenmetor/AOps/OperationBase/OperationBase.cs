using System;

namespace Zenmetor.AOps.OperationBase
{
	/// <summary>
	/// Base of the operations: finished is raised once, when FinishWithException is first called
	/// (with null for success); later calls are ignored.
	/// </summary>
	public abstract class OperationBase : IOperation
	{
		private Action _finished;
		private bool _isFinished;
		private Exception _exception;

		public event Action finished
		{
			add
			{
				if (_isFinished)
					value();
				else
					_finished += value;
			}
			remove
			{
				_finished -= value;
			}
		}

		public bool isFinished
		{
			get { return _isFinished; }
		}

		public Exception exception
		{
			get { return _exception; }
		}

		public void Cancel()
		{
			if (!_isFinished)
				CancelImplementation();
		}

		protected abstract void CancelImplementation();

		protected virtual void FinishWithException(Exception ex)
		{
			if (_isFinished)
				return;

			_exception = ex;
			_isFinished = true;
			var handlers = _finished;
			_finished = null;
			LangUtils.InvokeEvent(handlers);
		}
	}
}

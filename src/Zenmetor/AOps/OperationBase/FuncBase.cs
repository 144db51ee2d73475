namespace Zenmetor.AOps.OperationBase
{
	/// <summary>
	/// An operation that finishes with a result.
	/// </summary>
	public abstract class FuncBase<T> : OperationBase, IFunc<T>
	{
		public T result { get; private set; }

		protected void FinishWithResult(T value)
		{
			if (isFinished)
				return;

			result = value;
			FinishWithException(null);
		}
	}
}

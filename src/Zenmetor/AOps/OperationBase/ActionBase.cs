namespace Zenmetor.AOps.OperationBase
{
	/// <summary>
	/// An operation that reports its progress as it runs.
	/// </summary>
	public abstract class ActionBase<TProgress> : OperationBase
	{
		public TProgress progress
		{
			get { return CalculateProgress(); }
		}

		protected abstract TProgress CalculateProgress();
	}
}

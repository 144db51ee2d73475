namespace Zenmetor.AOps
{
	/// <summary>
	/// An operation that gives a result when it finishes without an exception.
	/// </summary>
	public interface IFunc<T> : IOperation
	{
		T result { get; }
	}
}

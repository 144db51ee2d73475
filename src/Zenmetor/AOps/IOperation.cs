using System;

namespace Zenmetor.AOps
{
	/// <summary>
	/// An asynchronous operation: it finishes once, with an exception or without one.
	/// </summary>
	public interface IOperation
	{
		/// <summary>
		/// A handler added after the operation has finished runs at once.
		/// </summary>
		event Action finished;

		bool isFinished { get; }
		Exception exception { get; }

		void Cancel();
	}
}

using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A mission's objective and how it ended; those following it are told when it gets a result.
	/// </summary>
	public class Objective
	{
		private ObjectiveResult _result;

		public event Action<Objective> resultSet;

		public ObjectiveResult Result
		{
			get { return _result; }
			set
			{
				_result = value;
				if (value != ObjectiveResult.None)
					resultSet.InvokeEvent(this);
			}
		}
	}
}

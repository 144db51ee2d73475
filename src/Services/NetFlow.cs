using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	/// <summary>
	/// Runs the game's network operations.
	/// </summary>
	public class NetFlow : Service
	{
		/// <summary>
		/// An operation NetFlow runs.
		/// </summary>
		public abstract class Operation
		{
			public abstract void Execute();
		}

		/// <summary>
		/// Each operation runs once as it is executed and none is settled later, so there is no
		/// auto-resolver to turn off or on.
		/// </summary>
		public void DisableAutoResolver()
		{
		}

		public void EnableAutoResolver()
		{
		}

		/// <summary>
		/// Seconds to wait before the operation of that kind is tried again.
		/// </summary>
		public float GetOperationTimeout(OperationCode code)
		{
			return 30f;
		}

		public void ExecuteOperation(Operation operation)
		{
			operation.Execute();
		}

		/// <summary>
		/// Raised as each command to the game's server is queued, before it is answered.
		/// </summary>
		public event System.Action<Cmd> CmdQueued;

		/// <summary>
		/// The game's server client queues here each command it sends.
		/// </summary>
		public void QueueCmd(Cmd cmd)
		{
			if (CmdQueued != null)
				CmdQueued(cmd);
		}

		/// <summary>
		/// Calls back once every operation sent is done. Each operation runs as it is executed, so
		/// none is left queued.
		/// </summary>
		public void FlushOperationsQueue(System.Action onFlushed)
		{
			onFlushed();
		}
	}

	/// <summary>
	/// The kinds of operation that have a timeout of their own.
	/// </summary>
	public enum OperationCode
	{
		ResendRequestLater,
	}
}

using System;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Runs func on a thread-pool worker through Future. Finish runs on the main thread, where
    /// reading Value rethrows any exception from func.
    /// </summary>
    public class ThreadFunc<T> : Zenmetor.AOps.OperationBase.FuncBase<T>
    {
        private readonly Future<T> _future;

		public ThreadFunc(Func<T> func)
		{
            _future = new Future<T>(func);
            // If the future is already done, Future's add invokes Finish immediately.
            _future.finished += Finish;
            Env.callbackPump.CallOnMainThread(() => Env.crittercism.LeaveBreadcrumb("thread_func_started"));
		}

        protected override void CancelImplementation()
        {
            _future.Dispose();
        }
        
        private void Finish()
        {
			try
			{
                FinishWithResult(_future.Value);
                Env.callbackPump.CallOnMainThread(() => Env.crittercism.LeaveBreadcrumb("thread_func_finished_with_result"));
			}
			catch(Exception ex)
			{
                Env.callbackPump.CallOnMainThread(() => Env.crittercism.LeaveBreadcrumb("thread_func_finished_with_exception"));
                FinishWithException(ex);
			}
        }
    }
}

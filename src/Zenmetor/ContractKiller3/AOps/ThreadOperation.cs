using System;

namespace Zenmetor.ContractKiller3.AOps
{
    public class ThreadOperation : Zenmetor.AOps.OperationBase.OperationBase
    {
        private readonly Future<Object> _future;
        
		public ThreadOperation(Action action)
		{
            // The action is wrapped as a function returning null so Future<Object> can run it. The
            // null result is ignored.
            _future = new Future<Object>(() =>
            {
                LangUtils.InvokeEvent(action);
                return null;
            });
            Env.callbackPump.CallOnMainThread(() => Env.crittercism.LeaveBreadcrumb("thread_operation_started"));

            // Both branches reach Finish at once when the work is already done, because Future's
            // add also calls a late handler immediately.
            if (_future.IsDone) 
            {
                Finish();
            }
            else
            {
                _future.finished += Finish;
            }
		}

        protected override void CancelImplementation()
        {
            _future.Dispose();
        }

        private void Finish()
        {
			try
			{
                // Reading Value rethrows any exception from the action, which sends it to the
                // catch below.
                var value = _future.Value;
                Env.callbackPump.CallOnMainThread(() => Env.crittercism.LeaveBreadcrumb("thread_operation_finished_with_result"));
                FinishWithException(null);
			}
			catch (Exception ex)
			{
                Env.callbackPump.CallOnMainThread(() => Env.crittercism.LeaveBreadcrumb("thread_operation_finished_with_exception"));
                FinishWithException(ex);
			}
        }
    }
}

using System;
using System.Threading;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Runs a function once on a ThreadPool thread. IsDone and the finished event change only on
    /// the main thread through callbackPump, so handlers run there.
    /// </summary>
    internal class Future<T> : IDisposable
    {
        /// <summary>
        ///  Function to execute
        /// </summary>
        private readonly Func<T> _func;

        /// <summary>
        /// Exception raised on worker thread
        /// </summary>
        private Exception _except;

        /// <summary>
        /// Function result
        /// </summary>
        private T _value;

        /// <summary>
        /// The ManualResetEvent to signal when Function has completed.
        /// </summary>
        private ManualResetEvent _mre;

        /// <summary>
        /// Set by the worker once the function has returned or thrown, before it looks for a
        /// waiter to wake.
        /// </summary>
        private volatile bool _ended;

        /// <summary>
        /// To be invoked once value is calculated.
        /// </summary>
        private Action _finished;

        /// <summary>
        /// Create the Future<typeparamref name="T"/> class to execute Function on a ThreadPool
        /// thread and retrieve the function result (or exception) later
        /// by reading Value property.
        /// </summary>
        /// <param name="func">
        /// Function<typeparamref name="T"/> which will be called from another thread.
        /// </param>
        public Future(Func<T> func)
        {
            _func = func;
            ThreadPool.QueueUserWorkItem(Worker);
        }

        /// <summary>
        /// Handlers added after completion run at once. Earlier ones run from the main-thread
        /// callback queued by Worker.
        /// </summary>
        public event Action finished
        {
            add
            {
                if (IsDone)
                    value();
                else
                    _finished += value;
            }
            remove
            {
                _finished -= value;
            }
        }

        public bool IsDone { get; private set; }

        /// <summary>
        /// Function result - will be block if worker thread has not finished yet.
        /// </summary>
        public T Value
        {
            get
            {
                // Blocks the caller until the worker signals, unless the worker has already ended
                // (it may then still be setting the event, which is left to it). An exception
                // thrown by the function is rethrown on every read.
                if (!IsDone)
                {
                    _mre = new ManualResetEvent(false);
                    System.Threading.Thread.MemoryBarrier();
                    if (_ended)
                    {
                        _mre = null;
                    }
                    else
                    {
                        _mre.WaitOne();
                    }
                }
                if (_except != null) throw _except;
                return _value;
            }
        }

        /// <summary>
        /// Release any system resources owned by this object.
        /// </summary>
        public void Dispose()
        {
            if (_mre != null)
            {
                _mre.Close();
                _mre = null;
            }

            // Dispose also raises finished on the main thread, so subscribers are told even when
            // the work is abandoned: once, as cancelled, without waiting for the worker, whose own
            // end then finds nobody left to tell.
            var finished = _finished;
            _finished = null;
            _except = new OperationCanceledException();
            IsDone = true;
            Env.callbackPump.CallOnMainThread(() => LangUtils.InvokeEvent(finished));
        }

        /// <summary>
        /// Called on Worker thrad by CLR
        /// </summary>
        /// <param name="obj">Not used</param>
        private void Worker(object obj)
        {
            try
            {
                _value = _func();
            }
            catch (Exception e)
            {
                _except = e;
            }
            finally
            {
                // The barrier publishes _value or _except, and _ended, before the wait event is
                // looked for and set and before IsDone is marked.
                _ended = true;
                System.Threading.Thread.MemoryBarrier();
                if (_mre != null) _mre.Set();

                // IsDone is set on the main thread, so it stays false until the callback pump runs
                // this, even after the worker has ended.
                Env.callbackPump.CallOnMainThread(() =>
                {
                    IsDone = true;
                    LangUtils.InvokeEvent(_finished);
                });
            }
        }
    }
}

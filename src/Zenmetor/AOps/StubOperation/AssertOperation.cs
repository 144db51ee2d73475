using System;
using System.Collections.Generic;

namespace Zenmetor.AOps.StubOperation
{
    /// <summary>
    /// Every factory below finishes the operation before returning it, so finished handlers added
    /// afterwards run at once.
    /// </summary>
    public class AssertOperation : IOperation
    {
        protected System.Action _onFinish = () => {};

        protected bool _isFinished = false;
        protected Exception _exception = null;

        protected AssertOperation() {}

        #region IOperation implementation
        /// <summary>
        /// Once Finish has cleared the delegate, late subscribers are invoked immediately instead
        /// of being stored.
        /// </summary>
        public event Action finished
        {
            add
            {
                if (!isFinished)
                    _onFinish += value;
                else
                    value();
            }
            remove
            {
                _onFinish -= value;
            }
        }

        /// <summary>
        /// Call fixOperationFactory if result is false, else return a finished operation (without exception)
        /// </summary>
        /// <param name="result"></param>
        /// <param name="fixOperationFactory"></param>
        public static IOperation CheckAndFix(bool result, Func<IOperation> fixOperationFactory)
        {
            // On success this returns an already finished operation. On failure the fix operation
            // is returned as is, so its outcome decides the result.
            return result ? AssertOperation.Check(result) : fixOperationFactory();
        }
        
        public static IOperation CheckEqualAndFix<T>(T expected, T current, Func<IOperation> fixOperationFactory)
        {
            return EqualityComparer<T>.Default.Equals(expected, current) ?
                AssertOperation.Check(true) : fixOperationFactory();
        }
        
        /// <summary>
        /// Return AssertOperation that if passed result is true will complete in Finished state without exceptions, otherwise Faulted and InvalidOperationException exception.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reason"></param>
        public static IOperation Check(bool result, string reason = "")
        {
            var op = new AssertOperation();
            op.CheckImpl(result, reason);
            return op;
        }

        public static IOperation CheckEqual<T>(T expected, T current)
        {
            var op = new AssertOperation();
            op.CheckEqualImpl(expected, current);
            return op;
        }

        public void Cancel()
        {
            if (!isFinished) 
                FinishWithException(new OperationCanceledException());
        }

        /// <summary>
        /// Finished is tracked by _onFinish being null. Finish clears it.
        /// </summary>
        public bool isFinished
        {
            get { return _onFinish == null; }
        }

        public Exception exception
        {
            get { return _exception; }
        }
        #endregion

        protected void CheckImpl(bool result, Exception ex)
        {
            if (!result)
                FinishWithException(ex);
            else
                FinishWithException(null);
        }
        
        /// <summary>
        /// The exception is built even when result is true, but it is stored only when result is
        /// false.
        /// </summary>
        protected void CheckImpl(bool result, string reason = "")
        {
            CheckImpl(result, new InvalidOperationException(reason));
        }

        protected void CheckEqualImpl<T>(T expected, T current, Exception ex)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, current))
                FinishWithException(ex);
            else
                FinishWithException(null);

        }
        
        protected void CheckEqualImpl<T>(T expected, T current)
        {
            CheckEqualImpl(expected, current, new InvalidOperationException(String.Format("Expected value {0}, but got {1}", expected, current)));
        }

        /// <summary>
        /// Passing null finishes without an error.
        /// </summary>
        protected void FinishWithException(Exception ex)
        {
            _exception = ex;
            Finish();
        }

        protected void Finish()
        {
            _isFinished = true;

            // The delegate is cleared before it is invoked. Handlers then see isFinished as true,
            // and a handler subscribing during the call runs immediately.
            var action = _onFinish;
            _onFinish = null;

            action();
        }
    }
}

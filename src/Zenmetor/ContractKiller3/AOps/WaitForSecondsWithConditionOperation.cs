using System;
using System.Collections;
using Zenmetor.AOps.OperationBase;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Like WaitForSecondsOperation, but ends early without an exception once closeCondition
    /// returns true. A null condition just waits out the time.
    /// </summary>
    public class WaitForSecondsWithConditionOperation : ActionBase<float>
    {
        private float _currentTime = 0;
        private float _fireTime = 0;

        private readonly Func<bool> _closeCondition;

        private readonly DestructionDetector _detector;
		private readonly bool _destroyOwner;
		private readonly GameObject _owner;
        
        public WaitForSecondsWithConditionOperation(float seconds, GameObject owner, Func<bool> closeCondition)
		{
			_detector = owner != null ? owner.AddComponent<DestructionDetector>() : new GameObject("WaitForSecondsWithConditionOperation").AddComponent<DestructionDetector>();
			_detector.destroy += CancelImplementation;

			_owner = _detector.gameObject;

            _fireTime = seconds;
			_destroyOwner = owner == null;

            _closeCondition = closeCondition;

			// The coroutine always runs on the detector, so destroying its object both stops it
			// and cancels the operation.
			_detector.StartCoroutine(Update());
		}

        protected override float CalculateProgress()
        {
            return Mathf.Clamp01(_currentTime / _fireTime);
        }

        protected override void CancelImplementation()
        {
            if (!isFinished)
                FinishWithException(new OperationCanceledException());
        }

        private IEnumerator Update()
        {
            while (_currentTime < _fireTime)
            {
                // The condition is checked before time advances. A condition that is already true
                // finishes the operation during the constructor.
                if (_closeCondition != null && _closeCondition())
                {
                    FinishWithException(null);
                    yield break;
                }

                _currentTime += Time.deltaTime;
                yield return null;
            }

            FinishWithException(null);
        }

		protected override void FinishWithException(Exception ex)
		{
			base.FinishWithException(ex);
			// Unsubscribed first, so destroying the detector below does not cancel a finished
			// operation.
			_detector.destroy -= CancelImplementation;
			
			if (_destroyOwner)
				UnityEngine.Object.Destroy(_owner);
			else
				UnityEngine.Object.Destroy(_detector);
		}
    }
}

using System;
using System.Collections;
using Zenmetor.AOps.OperationBase;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Finishes after the given number of scaled seconds. Progress is elapsed time divided by the
    /// target, clamped to 0..1.
    /// </summary>
    public class WaitForSecondsOperation : ActionBase<float>
    {
        private float _currentTime = 0;
        private float _fireTime = 0;

		private readonly DestructionDetector _detector;
		private readonly bool _destroyOwner;
		private readonly GameObject _owner;
        
		public WaitForSecondsOperation(float seconds, GameObject owner)
		{
			// With no owner, a temporary GameObject hosts the detector and is destroyed on finish.
			// With an owner, only the detector component is removed.
			_detector = owner != null ? owner.AddComponent<DestructionDetector>() : new GameObject("WaitForSecondsOperation").AddComponent<DestructionDetector>();
			// Destroying the host object cancels the operation.
			_detector.destroy += CancelImplementation;

			_owner = _detector.gameObject;

            _fireTime = seconds;
			_destroyOwner = owner == null;

		    // Prefers the global starter. The fallback runs the coroutine on the detector, so it
		    // stops with the detector's object.
		    if (Env.coroutineStarter != null)
		    {
		        Env.coroutineStarter.StartCoroutine(Update());
		    }
		    else
		    {
                Debug.LogError("Unavailable CoroutineStarter. Coroutine will not start.");
		        _detector.StartCoroutine(Update());
		    }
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
            // Time.deltaTime is scaled, so a timeScale of 0 holds the wait. With seconds <= 0 the
            // loop is skipped and the operation finishes inside the constructor.
            while (_currentTime < _fireTime)
            {
                _currentTime += Time.deltaTime;
                yield return null;
                // Ends the coroutine if a cancel finished the operation during the frame.
                if (isFinished)
                    yield break;
            }
			
			FinishWithException(null);
        }

		protected override void FinishWithException(Exception ex)
		{
			base.FinishWithException(ex);
			// Unsubscribed before the destroy below, so the detector's OnDestroy does not cancel
			// an operation that has already finished.
			_detector.destroy -= CancelImplementation;
			
			if (_destroyOwner)
				UnityEngine.Object.Destroy(_owner);
			else
				UnityEngine.Object.Destroy(_detector);
		}
    }
}

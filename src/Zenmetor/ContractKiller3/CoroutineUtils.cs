/*
 * Coroutine that waits the given seconds, with negatives clamped to zero, then invokes onComplete;
 * because it is an iterator, the null check fires on the first step, not when WaitFor is called.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Zenmetor.ContractKiller3
{
    static class CoroutineUtils
    {
        public static IEnumerator WaitFor(float seconds, System.Action onComplete)
        {
            if (seconds < 0)
                seconds = 0;

            if (onComplete == null)
                throw new ArgumentNullException("onComplete");

            yield return new WaitForSeconds(seconds);
            onComplete();
        }
    }
}

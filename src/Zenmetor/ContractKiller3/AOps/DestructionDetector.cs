using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Raises destroy when this component or its GameObject is destroyed, so plain C# owners can
    /// react.
    /// </summary>
    public class DestructionDetector : MonoBehaviour
    {
        public event Action destroy;

        private void OnDestroy()
        {
            LangUtils.InvokeEvent(destroy);
        }
    }
}

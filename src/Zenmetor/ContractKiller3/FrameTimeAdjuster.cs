/*
 * Lazily created singleton that blocks the main thread in every Update for the selected
 * FRAME_TIMES entry in milliseconds. CycleFrameTime steps through 0, 100, 200 and 500, then wraps
 * back to 0.
 */
namespace Zenmetor.ContractKiller3
{
    using System.Threading;
    using UnityEngine;

    public class FrameTimeAdjuster : MonoBehaviour
    {
        private static FrameTimeAdjuster _instance;
        private int _frameTimeId;
        private int[] FRAME_TIMES = { 0, 100, 200, 500 };

        private void Awake()
        {
            _frameTimeId = 0;
        }

        private void Update()
        {
            if (FRAME_TIMES[_frameTimeId] > 0)
            {
                Thread.Sleep(FRAME_TIMES[_frameTimeId]);
            }
        }

        public static FrameTimeAdjuster GetInstance()
        {
            // Unity's overloaded null check also catches a destroyed instance, so a new GameObject
            // is created in that case.
            if (_instance == null)
            {
                var go = new GameObject("FrameTimeAdjuster");
                _instance = go.AddComponent<FrameTimeAdjuster>();
            }
            return _instance;
        }

        public void CycleFrameTime()
        {
            _frameTimeId = (_frameTimeId + 1) % FRAME_TIMES.Length;
        }
    }
}

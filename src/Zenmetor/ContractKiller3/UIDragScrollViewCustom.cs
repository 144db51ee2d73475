/*
 * Forwards press and drag events to a scroll view while following a single touch, so presses,
 * releases and drags from another finger are ignored while one is held.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [AddComponentMenu("NGUI/Interaction/Drag Scroll View (CK3 Custom)")]
    public class UIDragScrollViewCustom : MonoBehaviour
    {
        public UIScrollView scrollView;

        int _touchId;
        bool _isPressed;

        /// <summary>
        /// Clears the pressed flag so that the next press from any touch is accepted.
        /// </summary>
        public void Reset()
        {
            _isPressed = false;
        }

        void OnPress(bool pressed)
        {
            if (_isPressed == pressed) return;
            if (_isPressed && _touchId != UICamera.currentTouchID) return;
            _isPressed = pressed;
            _touchId = UICamera.currentTouchID;
            if (scrollView && enabled && NGUITools.GetActive(gameObject))
                scrollView.Press(pressed);
        }

        void OnDrag(Vector2 delta)
        {
            if (_touchId != UICamera.currentTouchID)
            {
                return;
            }
            if (scrollView && !scrollView.enabled)
            {
                // If the scroll view is disabled mid-drag, tracking is dropped, and no later drag
                // reaches it until a new press.
                _touchId = -1;
                _isPressed = false;
                return;
            }
            if (scrollView && NGUITools.GetActive(this))
                scrollView.Drag();
        }
    }
}

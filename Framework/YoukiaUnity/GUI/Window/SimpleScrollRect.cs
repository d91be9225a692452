using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace YoukiaUnity.GUI.Window
{
    /// <summary>
    /// Watches the ScrollRect beside it and tells when its content reaches the top (RechTopEvent) or the bottom
    /// (RechDownEvent), and when it leaves them again. InitState tells both anew (after the content changed).
    /// </summary>
    public class SimpleScrollRect : MonoBehaviour
    {
        public class ReachEvent : UnityEvent<bool>
        {
        }

        public ReachEvent RechTopEvent = new ReachEvent();
        public ReachEvent RechDownEvent = new ReachEvent();

        private bool? _atTop;
        private bool? _atBottom;

        public void InitState()
        {
            _atTop = null;
            _atBottom = null;
            Check();
        }

        private void LateUpdate()
        {
            Check();
        }

        private void Check()
        {
            float position = GetComponent<ScrollRect>().verticalNormalizedPosition;
            bool top = position >= 1f;
            bool bottom = position <= 0f;
            if (top != _atTop)
            {
                _atTop = top;
                RechTopEvent.Invoke(top);
            }
            if (bottom != _atBottom)
            {
                _atBottom = bottom;
                RechDownEvent.Invoke(bottom);
            }
        }
    }
}

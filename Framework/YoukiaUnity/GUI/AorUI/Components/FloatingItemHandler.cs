using UnityEngine;
using UnityEngine.Events;

namespace YoukiaUnity.GUI.AorUI.Components
{
    /// <summary>
    /// Keeps a UI item over a scene object (FloatingTarget) as a camera sees it, every frame. It tells (onInvisible)
    /// when the target goes behind the camera, off the screen (unless the item is restricted to the screen's edges)
    /// or farther from the camera than DistanceLimit, and (onVisible) when it comes back.
    /// A "floating big" item grows as the camera comes nearer: its scale is ItemScaleDef over the camera's distance
    /// (or orthographic size).
    /// </summary>
    public class FloatingItemHandler : MonoBehaviour
    {
        public class FloatingEvent : UnityEvent<FloatingItemHandler>
        {
        }

        public Transform FloatingTarget;
        public float ItemScaleDef = 1f;
        public Vector2 SrceenOffset;
        public float DistanceLimit;
        public FloatingEvent onVisible = new FloatingEvent();
        public FloatingEvent onInvisible = new FloatingEvent();

        public bool IsInit { get; private set; }

        private AorUIManager _manager;
        private Camera _camera;
        private Vector3 _worldOffset;
        private bool _isFloatingBig;
        private bool _isRestrict;
        private float _modeScale;
        private bool _visible = true;

        public void Init(AorUIManager manager, Camera camera, Vector3 worldOffset, bool isFloatingBig, bool isRestrict, float modeScale)
        {
            _manager = manager;
            _camera = camera;
            _worldOffset = worldOffset;
            _isFloatingBig = isFloatingBig;
            _isRestrict = isRestrict;
            _modeScale = modeScale;
            IsInit = true;
        }

        private void LateUpdate()
        {
            if (IsInit)
            {
                setPostionOnScreen();
            }
        }

        public void setPostionOnScreen()
        {
            if (FloatingTarget == null || _camera == null)
            {
                return;
            }
            Vector3 world = FloatingTarget.position + _worldOffset;
            Vector3 viewport = _camera.WorldToViewportPoint(world);
            float distance = Vector3.Distance(_camera.transform.position, world);
            if (_isRestrict)
            {
                viewport.x = Mathf.Clamp01(viewport.x);
                viewport.y = Mathf.Clamp01(viewport.y);
            }
            bool visible = viewport.z > 0 && viewport.x >= 0 && viewport.x <= 1 && viewport.y >= 0 && viewport.y <= 1
                && (DistanceLimit <= 0 || distance <= DistanceLimit);
            SetVisible(visible);
            if (!visible)
            {
                return;
            }
            Vector2 stage = _manager.Stage.sizeDelta;
            RectTransform rt = (RectTransform)transform;
            rt.anchoredPosition = new Vector2((viewport.x - 0.5f) * stage.x, (viewport.y - 0.5f) * stage.y) + SrceenOffset;
            float scale = _modeScale;
            if (_isFloatingBig)
            {
                scale *= ItemScaleDef / (_camera.orthographic ? _camera.orthographicSize : distance);
            }
            rt.localScale = new Vector3(scale, scale, 1);
        }

        private void SetVisible(bool visible)
        {
            if (visible == _visible)
            {
                return;
            }
            _visible = visible;
            (visible ? onVisible : onInvisible).Invoke(this);
        }
    }
}

/*
 * Moves an object along a path formed by a Spline's child transforms, once, in a loop or back and
 * forth. Spline spreads t over its child segments evenly, so each segment takes the same share of
 * time whatever its length. SplineAnimation turns a speed or a time into a duration and advances
 * progress by frame time in Update. Move then places the object and can turn it toward the next
 * point. Update does nothing until Play has supplied a spline.
 */
using System;
using UnityEngine;

namespace YoukiaUnity.Splines
{
    /// <summary>
    /// 走样条的方式：走一遍、循环、来回
    /// </summary>
    public enum SplineWalkerMode
    {
        Once,
        Loop,
        PingPong,
    }

    /// <summary>
    /// 样条路径：按子节点的顺序连成的折线，t 从 0 到 1
    /// </summary>
    public class Spline : MonoBehaviour
    {
        public Vector3 GetPoint(float t)
        {
            int count = transform.childCount;
            if (count == 0)
            {
                return transform.position;
            }
            if (count == 1 || t <= 0)
            {
                return transform.GetChild(0).position;
            }
            if (t >= 1)
            {
                return transform.GetChild(count - 1).position;
            }
            // Each segment gets an equal share of t. With 5 children and t = 0.6, f = 2.4, so the
            // point lies 40% of the way from child 2 to child 3. The end cases above keep t below
            // 1, so i + 1 never passes the last child.
            float f = t * (count - 1);
            int i = (int)f;
            return Vector3.Lerp(transform.GetChild(i).position, transform.GetChild(i + 1).position, f - i);
        }

        public float Length
        {
            get
            {
                float length = 0;
                // Sums the straight distances between consecutive children, which gives 0 when
                // there are fewer than two.
                for (int i = 1; i < transform.childCount; i++)
                {
                    length += Vector3.Distance(transform.GetChild(i - 1).position, transform.GetChild(i).position);
                }
                return length;
            }
        }
    }

    /// <summary>
    /// 让物体沿样条移动：value 是速度，valueIsTime 时是走完一遍的时间；走完（Once）后回调
    /// </summary>
    public class SplineAnimation : MonoBehaviour
    {
        Spline _spline;
        SplineWalkerMode _mode;
        Vector3 _offset;
        bool _applyDirection;
        bool _lockUpDirection;
        float _duration;
        float _progress;
        bool _forward;
        Action<object> _onEnd;

        public void Play(Spline spline, SplineWalkerMode mode, Vector3 offsetPos, bool reverse, bool applyLineDirection, bool lockUpDirection, float value, bool valueIsTime, Action<object> onEnd, float runAnimTime = 0f, AnimationCurve easeCurve = null)
        {
            _spline = spline;
            _mode = mode;
            _offset = offsetPos;
            _applyDirection = applyLineDirection;
            _lockUpDirection = lockUpDirection;
            // With a speed, the duration is length over speed: a 10-unit spline at speed 2 takes 5
            // seconds. A speed of 0 or less, or a time of 0 or less, gives a duration Update
            // treats as finishing the whole path in one frame.
            _duration = valueIsTime ? value : (value > 0 ? spline.Length / value : 0);
            _forward = !reverse;
            _progress = _forward ? 0 : 1;
            _onEnd = onEnd;
            enabled = true;
            // Places the object at its starting point straight away rather than waiting for the
            // first Update.
            Move(_progress);
        }

        void Update()
        {
            if (_spline == null)
            {
                return;
            }
            // The step is the share of the path to cover this frame: at duration 5 and deltaTime
            // 0.02 it is 0.004.
            float step = _duration > 0 ? Time.deltaTime / _duration : 1;
            _progress += _forward ? step : -step;
            if (_progress > 1 || _progress < 0)
            {
                if (_mode == SplineWalkerMode.Loop)
                {
                    // Overshoot carries into the next lap, so forward progress 1.03 becomes 0.03.
                    _progress = _forward ? _progress - 1 : _progress + 1;
                }
                else if (_mode == SplineWalkerMode.PingPong)
                {
                    _forward = !_forward;
                    // Reflects the overshoot back and reverses direction: 1.03 becomes 0.97 and
                    // -0.02 becomes 0.02.
                    _progress = _progress > 1 ? 2 - _progress : -_progress;
                }
                else
                {
                    // Once mode snaps to the end, then clears _spline so later Updates return at
                    // once and onEnd fires a single time with this GameObject.
                    Move(Mathf.Clamp01(_progress));
                    _spline = null;
                    if (_onEnd != null)
                    {
                        _onEnd(gameObject);
                    }
                    return;
                }
            }
            Move(_progress);
        }

        void Move(float t)
        {
            Vector3 position = _spline.GetPoint(t) + _offset;
            if (_applyDirection)
            {
                // Facing comes from a point 1% of t further along the direction of travel. At the
                // very end, clamping makes both points equal, and the zero-length check then
                // leaves the rotation unchanged.
                Vector3 direction = _spline.GetPoint(Mathf.Clamp01(t + (_forward ? 0.01f : -0.01f))) + _offset - position;
                if (_lockUpDirection)
                {
                    // Removing the vertical part keeps the object level on slopes.
                    direction.y = 0;
                }
                if (direction.sqrMagnitude > 0)
                {
                    transform.rotation = Quaternion.LookRotation(direction);
                }
            }
            transform.position = position;
        }
    }
}

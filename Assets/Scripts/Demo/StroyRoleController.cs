/*
 * Moves a view's game object along a spline through a SplineAnimation component, and keeps follow
 * settings set by StartFollow and cleared by StopFollow. MoveWithSpline lets only one spline move
 * run at a time. It reuses a SplineAnimation already on the object or adds one, and it removes an
 * added one when the move finishes.
 */
using UnityEngine;
using YoukiaUnity;
using System;
using DG.Tweening;
using YoukiaUnity.Splines;

namespace Demo
{
    public class StroyRoleController : IViewController
    {
        /// <summary>
        /// True while a spline move started by MoveWithSpline is running; it blocks a second move
        /// until the completion callback clears it.
        /// </summary>
        bool _isMoveSpline;

        private Transform _followTarget;
        private float _followSpeed;
        private float _followLimtUpRotate;
        private Action<float> _onFollowLoop;
        public YoukiaUnity.View.ObjectView View { get; set; }

        private bool _isFollow = false;//默认不跟踪

        public void Update()
        {
            

        }

        public void OnEnable()
        {
            
        }

        public void OnDisable()
        {
            
        }

        /// <summary>
        /// 跟踪目标对象
        /// </summary>
        /// <param name="target">目标对象</param>
        /// <param name="speed">追踪速度</param>
        /// <param name="limtUpRotate">追踪时面向角度的最大变化</param>
        public void StartFollow(Transform target, float speed, float limtUpRotate = 0.35f,Action<float> onFollowLoop=null)
        {
            // Only records the follow settings and turns following on; limtUpRotate defaults to
            // 0.35 and onFollowLoop to null.
            _followTarget = target;
            _followSpeed = speed;
            _followLimtUpRotate = limtUpRotate;
            _onFollowLoop = onFollowLoop;
            _isFollow = true;
        }

        /// <summary>
        /// Clears the follow target and callback, then plays "idle" once at speed 1; View must be
        /// set, since it is used here without a null check.
        /// </summary>
        public void StopFollow()
        {
            _isFollow = false;
            _followTarget = null;
            _onFollowLoop = null;
            View.PlayAnimtation("idle", WrapMode.Once, 1f);

        }

        public virtual void MoveWithSpline(Spline spline, SplineWalkerMode mode, Vector3 offsetPos, bool reverse, bool applyLineDrrection, bool lockUpDirection, float value = 0, bool valueIsTime = false,
            Action<YoukiaUnity.View.CallbackEventInfo> onEventCallback = null,float runAnimTime=0f,AnimationCurve EaseCure=null)
        {
            // A call made while a move is running, or before View is assigned, returns without
            // doing anything.
            if (_isMoveSpline)
                return;
            if (View == null)
                return;

            // hasSA records whether the component was already present, so the completion callback
            // destroys only a component this method added.
            bool hasSA;
            SplineAnimation sa =  View.gameObject.GetComponent<SplineAnimation>();
            if (sa == null)
            {
                hasSA=false;
                sa = View.gameObject.AddComponent<SplineAnimation>();

            }
            else
            {
                hasSA = true;
            }

            sa.Play(spline, mode, offsetPos, reverse, applyLineDrrection,lockUpDirection, value, valueIsTime, (obj) =>
            {

                if (onEventCallback != null)
                {
                    // Passes the animation's completion object to the caller, tagged
                    // "MoveWithSpline_runTime".
                    onEventCallback(new YoukiaUnity.View.CallbackEventInfo(obj, "MoveWithSpline_runTime", true));
                }

                if (hasSA == false)
                {
                    // Destroy cannot be used in edit mode, so the editor removes the component
                    // immediately instead.
                    if (Application.isEditor)
                    {
                        UnityEngine.Object.DestroyImmediate(sa);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(sa);
                    }
                }
                _isMoveSpline = false;

            }, runAnimTime, EaseCure);

            // Set once Play has been called, marking the object busy until the completion callback
            // runs.
            _isMoveSpline = true;
        }

        public virtual void JumpWithSpline(Spline spline, float animTime, bool applyDirection, bool lockUPDirection, Action<YoukiaUnity.View.CallbackEventInfo> onJumpEnd = null,bool clearSpline=false)
        {
            if (View == null)
            {
                return;
            }
        }

        public void MoveTo(Vector3 newPos, float value, bool valueIsTime, bool applyDirection,bool lockUPDirection,Action<YoukiaUnity.View.CallbackEventInfo> onMoveEnd=null,Ease ease=Ease.Linear)
        {
            
        }

        public void JumpTo(Vector3 jumpPos,float jumpHeight,float jumpTime,bool b,bool b1)
        {

        }
        
    }
}

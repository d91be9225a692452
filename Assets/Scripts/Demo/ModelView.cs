/*
 * Drives a role view through a Unity Animation component. Create loads the model asynchronously,
 * parents it under the view and picks up the first Animation found in the hierarchy.
 * PlayAnimtation sets speed, wrap mode and start time on the named state and remembers that state.
 * CurrentAnimtation, OnPause and OnPlay all work from this remembered AnimationState rather than
 * from stored names.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Scene;
using System;
using DG.Tweening;

namespace Demo
{
    /// <summary>
    /// 模型实体对象
    /// </summary>
    public class ModelView : RoleView
    {

        /// <summary>
        /// Null until the model loads. While it is null, PlayAnimtation does nothing and keeps no
        /// record of the request.
        /// </summary>
        protected Animation dnt;

        private bool _hasShadow = false;

        /// <summary>
        /// Last state found by PlayAnimtation; a name with no matching state leaves it unchanged.
        /// </summary>
        private AnimationState _nowState;
        private AnimationState _preState;

        public override string CurrentAnimtation
        {
            get
            {
                if (_nowState == null)
                    return "";
                return _nowState.name;
            }
        }

        public override void PlayAnimtation(string anim, WrapMode wrap, float speed, float startTime)
        {
            if (dnt != null)
            {
                try
                {
                    // When no state has this name, setting its speed throws and the catch ends the
                    // call without playing anything.
                    AnimationState state = dnt[anim];
                    if (state != null)
                    {
                        _nowState = state;
                    }
                    state.speed = speed;
                    state.wrapMode = wrap;
                    state.time = startTime;
                    dnt.Play(anim);
                }
                catch (Exception)
                {
                }
            }
        }

        public static ModelView Create(string name, RoleViewConfig roleCfg, CallBack finishCallBack = null)
        {
            GameObject viewObject = new GameObject(name);
            viewObject.transform.position = new Vector3(0, -99999, 0);
            ModelView rvb = viewObject.AddComponent<ModelView>();
            rvb.Config = roleCfg;

            YKApplication.Instance.GetManager<SceneManager>().AddGameObject(null, roleCfg.modelPath, (model) =>
            {
                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";

                model.transform.SetParent(rvb.transform, false);

                // Searches the view and all its children, so the model's Animation is found once
                // it has been parented above.
                rvb.dnt = rvb.gameObject.GetComponentInChildren<Animation>();
                if (finishCallBack != null)
                    finishCallBack();

            });

            return rvb;
        }


        #region 添加阴影
        public virtual void AddShadow()
        {
            // Only sets a flag here; subclasses call this first and add their own shadows
            // afterwards.
            if (_hasShadow)
                return;
            _hasShadow = true;
        }

        #endregion

        public override void OnVictory()
        {
            PlayAnimtation("idle", WrapMode.Loop, 0.7f, UnityEngine.Random.Range(0f, 1f));
        }

        #region 暂停与播放

        public override void OnPause()
        {
            if (CurrentAnimtation == "die")
                return;

            // Stores a reference to the AnimationState, so OnPlay reads its name, wrap mode, speed
            // and time as they are when play resumes.
            _preState = _nowState;

            OnParade();
        }

        public override void OnPlay()
        {
            // A unit whose current state is "die" is left as it is, and a null _preState makes
            // OnPlay do nothing.
            if (CurrentAnimtation == "die")
                return;
            if (_preState != null)
            {
                PlayAnimtation(_preState.name, _preState.wrapMode, _preState.speed, _preState.time);
                _preState = null;
            }
        }
        #endregion
    }
}

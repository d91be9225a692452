/*
 * Base view for battle roles. It adds looping win and parade animations, a run particle effect
 * whose emission can be switched, and audio on every PlayEffect call. It also passes Unity's
 * FixedUpdate on to the active controller when that controller supports it. Subclasses supply the
 * animation members, and other views read Config, as BulletView does with a caster's config name.
 */
using System;
using YoukiaUnity.Misc;
using YoukiaUnity.View;
using YoukiaUnity;
using YoukiaUnity.Assets;
using UnityEngine;
using BattleSystem;
using YoukiaCore;

namespace Demo
{
    public abstract class RoleView : ObjectView
    {
        protected GameObject RunEffect;
        public RoleViewConfig Config;

        private bool _isRunEffectVisible;
        public bool IsRunEffectVisible { get { return _isRunEffectVisible; } }

        public virtual void OnVictory()
        {
            // Loops at half speed from a random start time between 0 and 1.
            PlayAnimtation("win", WrapMode.Loop, 0.5f, UnityEngine.Random.Range(0f, 1f));
        }

        public virtual void OnParade()
        {
            PlayAnimtation("idle", WrapMode.Loop, 0.5f, UnityEngine.Random.Range(0f, 1f));
        }

        protected override void Awake()
        {
            base.Awake();
        }

        public override GameObject PlayEffect(string effect, CallBack<object> callBack = null)
        {
            return base.PlayEffect(effect, (obj) =>
            {
                if (callBack != null)
                {
                    callBack(obj);
                }
                BattleEffectAudioConfig.PlayEffectAudio(effect);
            });
        }



        public void SetRunEffectVisible(bool visible)
        {
            // With no run effect or no particle system the method returns without updating
            // _isRunEffectVisible.
            if (null == RunEffect)
            {
                return;
            }
            var _pas = RunEffect.transform.GetComponentInChildren<ParticleSystem>();

            if (null == _pas)
            {
                return;
            }
            // In either branch emission ends up equal to visible, and the flag records the last
            // value applied.
            if (visible != _isRunEffectVisible)
            {
                if (!visible)
                {
                    _pas.enableEmission = false;

                }
                else
                {
                    _pas.enableEmission = true;
                }
                _isRunEffectVisible = visible;
            }
            else
            {
                _pas.enableEmission = visible;
            }
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnPlay()
        {
        }

        private void FixedUpdate()
        {
            // Only a controller that implements IFixedUpdateViewController gets physics-step
            // callbacks.
            if (ActiveController is IFixedUpdateViewController)
            {
                (ActiveController as IFixedUpdateViewController).OnFixedUpdate();
            }
        }

        public static void ClearEffect()
        {
            // Like BulletView.ClearEffect, this disposes children of the shared static
            // _effectRoot, which includes other views' effects.
            if (_effectRoot.transform.childCount > 0)
            {
                for (int i = 0; i < _effectRoot.transform.childCount; i++)
                {
                    DisposeEffect(_effectRoot.transform.GetChild(i).gameObject);
                }
            }
        }
    }
}

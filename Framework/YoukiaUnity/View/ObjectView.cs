/*
 * Drives how a scene object looks on screen. Each frame it ticks one active controller and
 * advances a fade of the material alpha on every child renderer. Clips play on the first legacy
 * Animation found on this object or its children. Effects spawn under a shared root and outlive
 * the object's movement. Controllers are registered once and then activated by type, and switching
 * disables the old one first. Update does both the controller tick and the fade, so subclasses
 * overriding it must call the base.
 */
using System.Collections.Generic;
using FrameWork;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

namespace YoukiaUnity.View
{
    /// <summary>
    /// 场景对象的表现：模型动画（子节点上的Animation）、特效与控制器
    /// </summary>
    public class ObjectView : MonoBehaviour
    {
        static GameObject s_effectRoot;

        readonly List<IViewController> _controllers = new List<IViewController>();
        float _fadeAlpha = 1f;
        float _fadeSpeed;     // 每秒的透明度变化，淡入>0 淡出<0

        /// <summary>
        /// 所有特效的父节点
        /// </summary>
        protected static GameObject _effectRoot
        {
            get
            {
                // The root is shared by every ObjectView and is made again if it was never created
                // or has been destroyed, since a destroyed GameObject compares equal to null.
                if (s_effectRoot == null)
                {
                    s_effectRoot = new GameObject("EffectRoot");
                }
                return s_effectRoot;
            }
        }

        public IViewController ActiveController { get; private set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
            if (ActiveController != null)
            {
                ActiveController.Update();
            }
            if (_fadeSpeed != 0)
            {
                // Alpha moves by speed times frame time and is clamped, so fading in over 0.5 s
                // adds 2 per second, about 0.033 per frame at 60 fps. The fade stops once alpha
                // reaches 0 or 1.
                _fadeAlpha = Mathf.Clamp01(_fadeAlpha + _fadeSpeed * Time.deltaTime);
                SetAlpha(_fadeAlpha);
                if (_fadeAlpha == 0f || _fadeAlpha == 1f)
                {
                    _fadeSpeed = 0;
                }
            }
        }

        public void AddControllers(IViewController controller)
        {
            // Sets the controller's back-reference before storing it. The same controller added
            // twice is stored twice, and lookups return the first match.
            controller.View = this;
            _controllers.Add(controller);
        }

        public T GetController<T>() where T : class, IViewController
        {
            // Returns the first registered controller that is T or derives from it, or null if
            // there is none.
            return _controllers.Find(c => c is T) as T;
        }

        /// <summary>
        /// 激活T类型的控制器（先停用当前的）
        /// </summary>
        public void SetControllerEnable<T>() where T : class, IViewController
        {
            // The current controller is disabled even when no controller of type T exists, which
            // leaves ActiveController null.
            SetControllerDisable();
            ActiveController = GetController<T>();
            if (ActiveController != null)
            {
                ActiveController.OnEnable();
            }
        }

        public void SetControllerDisable()
        {
            if (ActiveController != null)
            {
                ActiveController.OnDisable();
                ActiveController = null;
            }
        }

        Animation Anim
        {
            // Looked up on every access, and the search includes this object itself, so each call
            // walks the hierarchy.
            get { return GetComponentInChildren<Animation>(); }
        }

        /// <summary>
        /// 模型上的动画名
        /// </summary>
        public virtual string[] Animtations
        {
            get
            {
                List<string> names = new List<string>();
                Animation anim = Anim;
                if (anim != null)
                {
                    foreach (AnimationState state in anim)
                    {
                        names.Add(state.name);
                    }
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// 正在播放的动画名
        /// </summary>
        public virtual string CurrentAnimtation
        {
            get
            {
                Animation anim = Anim;
                if (anim != null)
                {
                    foreach (AnimationState state in anim)
                    {
                        // Returns the first playing state in the Animation's own order, or null
                        // when nothing plays or there is no Animation.
                        if (anim.IsPlaying(state.name))
                        {
                            return state.name;
                        }
                    }
                }
                return null;
            }
        }

        /// <param name="startTime">开始位置（占动画长度的比例）</param>
        public virtual void PlayAnimtation(string anim, WrapMode wrap, float speed = 1f, float startTime = 0f)
        {
            Animation animation = Anim;
            // A missing Animation or an unknown clip name is ignored without any message.
            if (animation == null || animation[anim] == null)
            {
                return;
            }
            AnimationState state = animation[anim];
            state.wrapMode = wrap;
            state.speed = speed;
            animation.Play(anim);
            // The start is a share of the clip length, so startTime 0.5 on a 2-second clip starts
            // at 1 second.
            state.time = startTime * state.length;
        }

        public virtual void SetVisible(bool b)
        {
            // Includes inactive children and only toggles renderers, so the GameObject stays
            // active and its Update, controllers and fades keep running.
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = b;
            }
        }

        /// <summary>
        /// 在time秒内淡入或淡出模型
        /// </summary>
        public virtual void Fade(bool isFadeIn, float time)
        {
            // A time of zero or less applies the end alpha at once and cancels any running fade.
            if (time <= 0)
            {
                _fadeSpeed = 0;
                _fadeAlpha = isFadeIn ? 1f : 0f;
                SetAlpha(_fadeAlpha);
                return;
            }
            // The fade starts from the current alpha, not from 0 or 1: fading out over 2 s from
            // 0.5 takes 1 s.
            _fadeSpeed = (isFadeIn ? 1f : -1f) / time;
        }

        void SetAlpha(float alpha)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                // Reading r.material gives each renderer its own material instance, so materials
                // shared with other objects keep their colour.
                Color c = r.material.color;
                c.a = alpha;
                r.material.color = c;
            }
        }

        /// <summary>
        /// 在本对象处播放特效：返回立即放在特效根节点下的挂点，特效加载后挂在其下并回调
        /// </summary>
        public virtual GameObject PlayEffect(string effect, CallBack<object> callBack = null)
        {
            // The holder takes the effect path as its name and this object's position and
            // rotation. It is parented to the effect root, so it does not follow this object
            // afterwards.
            GameObject holder = new GameObject(effect);
            holder.transform.SetParent(_effectRoot.transform, false);
            holder.transform.position = transform.position;
            holder.transform.rotation = transform.rotation;
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(effect, obj =>
            {
                FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                // The callback runs even when the load failed and receives whatever the loader
                // gave. The holder is returned either way, so passing it to DisposeEffect also
                // removes the effect below it.
                if (keeper != null)
                {
                    keeper.transform.SetParent(holder.transform, false);
                }
                if (callBack != null)
                {
                    callBack(obj);
                }
            });
            return holder;
        }

        public static void DisposeEffect(GameObject effect)
        {
            if (effect != null)
            {
                Destroy(effect);
            }
        }
    }
}

/*
 * Base for a timed or instant effect held by an avatar. Duration 0 keeps it until dispersed or
 * failed, Interval 0 makes it trigger every frame, MaxCount caps how many with the same ID can
 * stack (0 is unlimited), and Cover makes a new one replace the newest held one. A caster must be
 * set through Init or SetCaster before the target's next update. The start and end hooks dispatch
 * events to both the target and the caster, and instances are built through ReflectionUtils.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public abstract class Effect : Avatar.BattleTimer, IReflectionCreatable
    {
        public const long MAX_PRESET_EFFECT_ID = 1000;
        public abstract void SetData(params object[] args);

        public uint MaxCount { get; set; }//允许出现的最大数量
        //此效果如果能覆盖相同效果，则覆盖
        private bool _cover = false;
        private Avatar _caster;
        private uint _effectStatusMask;
        public bool ForceEffect;
        public bool ForceDisplay;
        public bool TimeControl;
        private long _id;
        //持续时间，0表示常驻
        public double Duration;
        //效果触发周期,0表示瞬时效果
        public double Interval;
        //是否可以被驱散
        public bool Disperse;

        private Dictionary<string, object> _processData;
        public Dictionary<string, object> ProcessData
        {
            get
            {
                return _processData;
            }
            protected set
            {
                _processData = value;
            }
        }
        /// <summary>
        /// These bits are OR-ed into the target's status mask for as long as the effect is held.
        /// </summary>
        public virtual uint EffectStatusMask
        {
            get
            {
                return _effectStatusMask;
            }
            set
            {
                _effectStatusMask = value;
            }
        }
        public Avatar Caster
        {
            get
            {
                return _caster;
            }
        }
        internal void SetCaster(Avatar caster)
        {
            _caster = caster;
        }
        public long ID
        {
            get
            {
                return _id;
            }
            protected set
            {
                _id = value;
            }
        }
        public virtual bool Cover
        {
            get
            {
                return _cover;
            }
            set
            {
                _cover = value;
            }
        }
        protected Effect(long id)
        {
            _id = id;
        }
        protected Effect()
        {
        }
        /// <summary>
        /// 初始化
        /// 效果初始化
        /// </summary>
        /// <param name="processData">与木桶相关联的数据</param>
        public void Init(Avatar caster, Dictionary<string, object> processData)
        {
            // Without a caster set here or through SetCaster, the target throws when it drains its
            // effect queue.
            _caster = caster;
            ProcessData = processData;
        }
        /// <summary>
        /// 效果开始触发函数
        /// </summary>
        /// <param name="target">被作用对象</param>
        public virtual void OnEffectStart(Avatar target)
        {
            // The target gets EffectStart, and the caster, if any, gets CasterEffectStart with the
            // target as the sender.
            target.DispatchEvent(EAvatarEvent.EffectStart, target, this);
            if (_caster != null)
                _caster.DispatchEvent(EAvatarEvent.CasterEffectStart, target, this);
        }
        /// <summary>
        /// 效果触发触发函数
        /// </summary>
        /// <param name="target">被作用对象</param>
        /// <returns></returns>
        public virtual bool OnEffectTrigger(Avatar target)
        {
            return true;
        }
        /// <summary>
        /// 效果结束触发函数
        /// </summary>
        /// <param name="target">被作用对象</param>
        public virtual void OnEffectEnd(Avatar target)
        {
            // Called when the effect is removed, covered, dispersed or fails a trigger; the caster
            // gets CasterEffectEnd with the target as the sender.
            target.DispatchEvent(EAvatarEvent.EffectEnd, target, this);
            if (_caster != null)
                _caster.DispatchEvent(EAvatarEvent.CasterEffectEnd, target, this);
        }

        /// <summary>
        /// 效果覆盖触发函数
        /// </summary>
        /// <param name="incomingEffect">试图覆盖的效果</param>
        /// <returns></returns>
        public virtual bool OnEffectCover(Effect incomingEffect)
        {
            // Returning true lets an incoming covering effect replace this one; false discards the
            // incoming effect.
            return true;
        }
        /// <summary>
        /// 反射创建
        /// 避开原始构造函数
        /// </summary>
        public static T CreateEffect<T>(params object[] args) where T : Effect
        {
            // Creation goes through ReflectionUtils with the given arguments instead of calling a
            // constructor directly.
            return ReflectionUtils.Create<T>(args);
        }
        public static T CreateEffect<T>(ReflectionData<T> data) where T : Effect 
        {
            return ReflectionUtils.Create<T>(data);
        }
    }
}

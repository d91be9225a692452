/*
 * Runs a battle character's per-frame logic: one current Behavior on a timeline, plus a set of
 * Effects grouped into lists by effect ID. AddEffects only queues effects. Update first drains
 * that queue into the per-ID lists, applying cover and stack limits. It then ticks every held
 * effect through the remove predicate, rebuilds the status mask when anything was queued or
 * removed, and finally advances the current behavior, switching to the default behavior when it
 * ends. Init must run before Update, because it creates the effect dictionary and starts the first
 * behavior.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public abstract class Avatar : SceneObject
    {
        /// <summary>
        /// Timeline state shared by behaviors and effects: TimePassed is the time since start, and
        /// LastTriggerPassed is the timeline point of the last fired trigger; Avatar resets and
        /// advances both.
        /// </summary>
        public class BattleTimer
        {
            public double TimePassed { get; set; }
            public double LastTriggerPassed { get; set; }
        }
        private class CDInfo
        {
            public double cd;
            public CDInfo(double cd)
            {
                this.cd = cd;
            }
        }
        protected const uint DEFAULT_STATUS_MASK = 0;
        /// <summary>
        /// A change of value first forces a fresh IdleBehavior, so the running behavior gets its
        /// end callback before the base flag flips; setting the same value does nothing extra.
        /// </summary>
        public override bool Enable
        {
            set
            {
                if (value != Enable)
                    DoBehavior(new IdleBehavior(), true);
                base.Enable = value;
            }
        }

        /// <summary>
        /// currentBehavior is the instance ticked each frame; defaultBehavior is one reused
        /// instance that UpdateBehavior switches back to whenever the current one ends.
        /// </summary>
        protected Behavior currentBehavior;
        protected Behavior defaultBehavior;

        //状态的掩码
        protected uint statusMask;
        //效果集合
        protected FastIterationDictionary<long, LinkedList<Effect>> effects;
        //效果队列
        Queue<Effect> effectQueue = new Queue<Effect>();

        //状态信息
        public uint StatusMask { get { return statusMask; } }
        //当前行为
        public Behavior CurrentBehavior { get { return currentBehavior; } }
        // classify
        public int Camp { get; set; }
        private BattleRoleData _data;
        public virtual BattleRoleData Data { get { return _data; } }

        /// <summary>
        /// Created once in Init and passed to RemoveAll every frame, so no new delegate is built
        /// per update.
        /// </summary>
        Predicate<Effect> effectRemoveDelegate;

        protected Avatar(BattleScene scene) : base(scene)
        {
        }
        protected Avatar()
        {

        }
        /// <summary>
        /// 初始化
        /// 战斗角色初始化
        /// </summary>
        /// <param name="defaultBehavior">战斗角色默认行动</param>
        public virtual void Init(Behavior defaultBehavior,BattleRoleData data)
        {
            this.defaultBehavior = defaultBehavior;
            _data = data;
            // The dictionary must exist before the first Update; the forced DoBehavior still fails
            // if the default behavior's StartConditionCheck rejects it or a DeathBehavior is
            // current.
            effects = new FastIterationDictionary<long, LinkedList<Effect>>();
            effectRemoveDelegate = updateEffectRemovePredicate;
            DoBehavior(defaultBehavior, true);
        }
        /// <summary>
        /// 执行行为
        /// 不会强制中断当前进行的行为
        /// </summary>
        /// <param name="behavior">待执行的行为</param>
        /// <returns>
        /// 返回行为是否已经执行
        /// 
        /// true表示行为已经执行或者正在执行
        /// 
        /// false表示行为被执行片段阻止
        /// 
        /// </returns>
        public bool DoBehavior(Behavior behavior)
        {
            return DoBehavior(behavior, false);
        }

        public bool DoDefaultBehavior(bool forceInterrupt)
        {
            return DoBehavior(defaultBehavior, forceInterrupt);
        }

        /// <summary>
        /// 执行行为
        /// 会强制中断当前进行的行为
        /// </summary>
        /// <param name="behavior">待执行的行为</param>
        /// <returns>
        /// 返回行为是否已经执行
        /// 
        /// true表示行为已经执行或者正在执行
        /// 
        /// false表示行为被执行片段阻止
        /// 
        /// </returns>
        public virtual bool DoBehavior(Behavior behavior, bool forceInterrupt)
        {
            // The start condition is checked before the death lock; once a DeathBehavior is
            // current, nothing can replace it here, not even with forceInterrupt.
            if (!behavior.StartConditionCheck(this)) //行动前条件判定
                return false;
            if (currentBehavior != null && currentBehavior is DeathBehavior)
                return false;
            // With nothing running, the new behavior starts at once with zeroed timers, whatever
            // forceInterrupt is.
            if (currentBehavior == null)
            {
                currentBehavior = behavior;
                currentBehavior.TimePassed = 0;
                currentBehavior.LastTriggerPassed = 0;
                currentBehavior.OnBehaviorStart(this);
                DispatchEvent(EAvatarEvent.BehaviorStart, this, currentBehavior);
                return true;
            }
            else if (currentBehavior.GetType() != behavior.GetType())
            {
                // A different type replaces the current one only if forced or if the current
                // behavior's OnBehaviorInterrupt agrees; the base hook returns false. The return
                // value reports whether the switch happened.
                var canDo = forceInterrupt || currentBehavior.OnBehaviorInterrupt(behavior); //当前行动是否允许被中断
                if (canDo)
                {
                    currentBehavior.OnBehaviorEnd(this);
                    DispatchEvent(EAvatarEvent.BehaviorEnd, this, currentBehavior);
                    currentBehavior = behavior;
                    currentBehavior.TimePassed = 0;
                    currentBehavior.LastTriggerPassed = 0;
                    currentBehavior.OnBehaviorStart(this);
                    DispatchEvent(EAvatarEvent.BehaviorStart, this, currentBehavior);
                }
                return canDo;
            }
            else
            {
                // Same type: the running instance is refreshed with the incoming one. Without
                // force it keeps its timers; with force it is ended and the incoming instance
                // restarts from zero, even when both are the same object.
                currentBehavior.OnBehaviorRefresh(this, behavior); //如果当前行动和传入的行动一样,就直接调用行动刷新函数
                if (forceInterrupt)//行动刷新时依然调用强制刷新
                {
                    currentBehavior.OnBehaviorEnd(this);
                    DispatchEvent(EAvatarEvent.BehaviorEnd, this, currentBehavior);
                    currentBehavior = behavior;
                    currentBehavior.TimePassed = 0;
                    currentBehavior.LastTriggerPassed = 0;
                    currentBehavior.OnBehaviorStart(this);
                    DispatchEvent(EAvatarEvent.BehaviorStart, this, currentBehavior);
                }
                return true;
            }
        }
        /// <summary>
        /// 添加效果
        /// </summary>
        /// <param name="effects"></param>
        public virtual void AddEffects(params Effect[] effects)
        {
            // Effects only take hold on the next UpdateEffects, but the added events fire now,
            // before cover or MaxCount rules may still discard the effect.
            for (int i = 0; i < effects.Length; i++)
            {
                Effect e = effects[i];
                effectQueue.Enqueue(e);
                DispatchEvent(EAvatarEvent.EffectBeAdd, this, e);
                if (e.Caster != null)
                    e.Caster.DispatchEvent(EAvatarEvent.EffectAdd, this, e);
            }
        }
        /// <summary>
        /// 刷新效果队列
        /// </summary>
        private void freshEffectQueue()
        {
            LinkedList<Effect> currentEffectList = null;
            Effect currentEffect = null;
            while (effectQueue.Count != 0)
            {
                currentEffect = effectQueue.Dequeue();

                // A caster-less effect aborts the drain with an exception; effects dequeued before
                // it stay applied, and later ones stay in the queue.
                if (currentEffect.Caster == null)
                {
                    throw new Exception("Uninitialized effect:" + currentEffect.ID + " added to Role :" + this + "!");
                }
                currentEffect.TimePassed = 0;
                // Starting one Interval before zero makes the first tick, which runs in this same
                // UpdateEffects call, fire once: with Interval 0.5 and a frame delta under 0.5,
                // floor((delta + 0.5) / 0.5) = 1 and LastTriggerPassed moves back to 0.
                currentEffect.LastTriggerPassed = -currentEffect.Interval;
                if (!effects.TryGetValue(currentEffect.ID, out currentEffectList))
                {
                    currentEffectList = new LinkedList<Effect>();
                    effects.Add(currentEffect.ID, currentEffectList);
                }
                // A covering effect replaces only the first (newest) entry, and only if that
                // entry's OnEffectCover agrees; the old one ends first, so the count is unchanged.
                // If cover is refused, the incoming effect is dropped without any callback. An
                // empty list falls through to the stacking branch.
                if (currentEffect.Cover && currentEffectList.Count != 0)
                {
                    bool cover = currentEffectList.First.Value.OnEffectCover(currentEffect);
                    if (cover)
                    {
                        currentEffectList.First.Value.OnEffectEnd(this);
                        currentEffectList.First.Value = currentEffect;
                        currentEffect.OnEffectStart(this);
                        DispatchEvent(EAvatarEvent.EffectCountChange, this, currentEffect.ID, currentEffectList.Count);
                    }
                }
                else
                {
                    // MaxCount 0 means unlimited stacking; with MaxCount 3 and three entries held,
                    // a fourth is dropped with no start callback or count event.
                    if (currentEffectList.Count < currentEffect.MaxCount || currentEffect.MaxCount == 0)
                    {
                        currentEffectList.AddFirst(currentEffect);
                        currentEffect.OnEffectStart(this);
                        DispatchEvent(EAvatarEvent.EffectCountChange, this, currentEffect.ID, currentEffectList.Count);
                    }
                }
            }
        }
        /// <summary>
        /// 状态查询
        /// </summary>
        /// <param name="statusMask">需要查询的状态掩码组合</param>
        /// <returns>返回是否具有这些状态</returns>
        public bool StatusCheck(uint statusMask)
        {
            // True only if every bit of the argument is set, so a zero argument is always true;
            // held mask 0b0110 passes a query of 0b0010 but fails 0b0011.
            return (this.statusMask & statusMask) == statusMask;
        }
        /// <summary>
        /// 逻辑更新
        /// </summary>
        public override void Update()
        {
            // Effects are updated first, so the behavior update this frame already sees the status
            // mask rebuilt from this frame's effects.
            UpdateEffects();
            UpdateBehavior();
        }

        /// <summary>
        /// 更新效果队列
        /// 如果有效果失效，则删除，并更新效果掩码
        /// </summary>
        protected void UpdateEffects()
        {
            int removeCount = 0;
            // Queued effects count toward removeCount, so any addition also forces a status-mask
            // rebuild even when nothing expires.
            removeCount += effectQueue.Count;
            freshEffectQueue();
            List<long> clists = effects.Keys;
            List<LinkedList<Effect>> idEffectLists = effects.Values;
            // Keys and values are paired by index; lists that become empty stay in the dictionary
            // under their ID.
            for (int i = 0; i < clists.Count; i++)
            {
                long currentEffectKey = clists[i];
                LinkedList<Effect> currentEffectList = idEffectLists[i];
                if (clists.Count != 0)
                {
                    // The predicate advances, triggers and possibly ends each effect it is given,
                    // so every held effect is ticked here; the returned count drives the
                    // count-change event.
                    var removed = currentEffectList.RemoveAll(effectRemoveDelegate);
                    removeCount += removed;
                    if (removed != 0)
                        DispatchEvent(EAvatarEvent.EffectCountChange, this, currentEffectKey, currentEffectList.Count);
                }
            }

            if (removeCount > 0)
                refreshStatusMask();
        }
        /// <summary>
        /// 更新行动
        /// </summary>
        protected void UpdateBehavior()
        {
            //更新时间轴
            currentBehavior.TimePassed += BattleDefine.FRAME_DELTA;
            // Each awake time in the window (LastTriggerPassed, TimePassed] fires in list order,
            // which AddActionEvent keeps ascending. With LastTriggerPassed 0 and TimePassed
            // reaching 0.2, times 0.1 and 0.15 both fire this frame; a time of exactly 0 never
            // fires, because the lower bound is exclusive.
            var awakeTimes = currentBehavior.AwakeTimes;
            //按序执行行动
            if (awakeTimes.Count != 0)
            {
                for (int i = 0; i < awakeTimes.Count; i++)
                {
                    double timeTick = awakeTimes[i];
                    if (timeTick > currentBehavior.LastTriggerPassed && timeTick <= currentBehavior.TimePassed)
                    {
                        currentBehavior.LastTriggerPassed = timeTick;
                        currentBehavior.OnBehaviorActivity(this, currentBehavior.LastTriggerPassed);
                    }
                }
            }
            //更新行动时间轴            
            if (!currentBehavior.OnBehaviorUpdate(this) ||
                currentBehavior.Duration != 0 && currentBehavior.TimePassed >= currentBehavior.Duration)
            {
                // A behavior ends when OnBehaviorUpdate returns false or when a nonzero Duration
                // is reached; Duration 0 never ends by time. The switch bypasses DoBehavior, so
                // StartConditionCheck is skipped, and an ending DeathBehavior is replaced too.
                currentBehavior.OnBehaviorEnd(this);
                DispatchEvent(EAvatarEvent.BehaviorEnd, this, currentBehavior);
                // Overshoot carries into the default behavior's timeline: Duration 1.0 and
                // TimePassed 1.05 start it at 0.05, while an end through OnBehaviorUpdate starts
                // it at 0.
                defaultBehavior.TimePassed = currentBehavior.Duration != 0 && currentBehavior.TimePassed >= currentBehavior.Duration ? currentBehavior.TimePassed - currentBehavior.Duration : 0;
                defaultBehavior.LastTriggerPassed = 0;
                currentBehavior = defaultBehavior;
                currentBehavior.OnBehaviorStart(this);
                DispatchEvent(EAvatarEvent.BehaviorStart, this, currentBehavior);
            }
        }
        /// <summary>
        /// 刷新状态掩码
        /// </summary>
        void refreshStatusMask()
        {
            //记录状态掩码，用于分发事件
            uint preStatusMask = statusMask;

            // The mask is rebuilt from scratch by OR-ing the masks of every held effect, so a bit
            // stays set while any effect carrying it remains; StatusChanged fires only when the
            // result differs.
            statusMask = 0;
            effects.Foreach((key, item) =>
            {
                if (item != null)
                {
                    foreach (var e in item)
                    {
                        statusMask |= e.EffectStatusMask;
                    }
                }
                return true;
            });
            if (preStatusMask != statusMask)
            {
                DispatchEvent(EAvatarEvent.StatusChanged, this, statusMask);
            }

        }
        /// <summary>
        /// 更新效果列表
        /// </summary>
        protected virtual bool updateEffectRemovePredicate(Effect effect)
        {
            // Runs once per frame for each held effect and returns true when the effect has ended
            // and must be removed.
            effect.TimePassed += BattleDefine.FRAME_DELTA;         //计算已经生存的时间
            // Interval 0 counts as one trigger per frame; otherwise the number due is floor(gap /
            // Interval), so Interval 1 with TimePassed 2.5 and LastTriggerPassed 0 gives 2.
            uint triggerTime = effect.Interval == 0 ? 1 : (uint)Math.Floor((effect.TimePassed - effect.LastTriggerPassed) / effect.Interval); //计算应该触发的次数，瞬发 
            // For instant effects the loop below adds zero, so this keeps LastTriggerPassed moving
            // one frame at a time.
            effect.LastTriggerPassed += effect.Interval == 0 ? BattleDefine.FRAME_DELTA : 0;

            // A dispersed effect ends before any trigger runs this frame.
            if (effect.Disperse) //驱散，结束整个效果
            {
                effect.OnEffectEnd(this);
                return true;
            }

            for (uint i = 0; i < triggerTime; i++) //须判定时间范围问题
            {
                effect.LastTriggerPassed += effect.Interval; //计算上次触发时间距离开始的时间长度
                //如果是时间类效果，则强制取消掉持续时间结束之前的那次触发
                if (effect.Duration != 0 && effect.LastTriggerPassed > effect.Duration) //经历总时间不能超过效果设置需持续时间
                {
                    if (effect.LastTriggerPassed < 0)
                        effect.OnEffectTrigger(this);
                    effect.OnEffectEnd(this);
                    return true;
                }
                else //否则就认为正式开始进入了生效阶段，并产生效果
                {
                    // A trigger returning false ends the effect early; the base hook always
                    // returns true.
                    if (!effect.OnEffectTrigger(this))
                    {
                        effect.OnEffectEnd(this);
                        return true;

                    }
                }

            }

            // Duration 2 with Interval 1 fires at timeline points 0, 1 and 2, then ends on the
            // first frame where TimePassed exceeds 2; Duration 0 never expires by time.
            if (effect.Duration != 0 && effect.TimePassed > effect.Duration)
            {
                effect.OnEffectEnd(this);
                return true;
            }

            return false;
        }
    }
}

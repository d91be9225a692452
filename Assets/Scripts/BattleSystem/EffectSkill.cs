/*
 * Base for area skills that apply effects and bullets to filtered targets. OnEvent gathers avatars
 * by RelationType, narrows them by squared AttackRange, formation mask and object mask, then hands
 * the list to the subclass's TargetFilter, which may remove, reorder or replace entries. The first
 * MaxHitCount survivors (all when 0) each pass a probability roll. Each survivor then receives
 * SkillEffects immediately or wrapped in a DelayEffect, plus one bullet per Bullets entry aimed at
 * it. GetTargets runs the same selection and rolls without applying anything.
 * EffectSkillConfig.SetData fills the public fields.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public abstract class EffectSkill : BattleSkill
    {
        /// <summary>
        /// 命中掩码
        /// </summary>
        public uint HitObjectMask = uint.MaxValue;

        /// <summary>
        /// 最大击中数
        /// </summary>
        public uint MaxHitCount;

        /// <summary>
        /// 命中效果特效 
        /// </summary>
        public readonly List<ReflectionData<Effect>> SkillEffects = new List<ReflectionData<Effect>>();
        /// <summary>
        /// Bullet recipes; every hit target gets new bullets built from them.
        /// </summary>
        public readonly List<ReflectionData<Bullet>> Bullets = new List<ReflectionData<Bullet>>();

        /// <summary>
        /// 命中概率
        /// </summary>
        public double EffectProbability = 1;

        /// <summary>
        /// 特效起效间隔
        /// </summary>
        public double EffectInterval;

        /// <summary>
        /// 命中范围，使用指定半径的圆进行查找
        /// 当设置为负数是时使用场景的体积鞋筛选目标
        /// </summary>
        private double _attackRangeSquared;

        /// <summary>
        /// Only the square is stored, so filters compare squared distances; the config default of
        /// 50 is stored as 2500.
        /// </summary>
        public double AttackRange
        {
            get { return Math.Sqrt(this._attackRangeSquared); }
            set { this._attackRangeSquared = value * value; }
        }

        public double AttackRangeSquared
        {
            get { return this._attackRangeSquared; }
        }

        /// <summary>
        /// 目标筛选
        /// </summary>
        public ERoleRelationType RelationType = ERoleRelationType.Enemy;

        /// <summary>
        /// 目标阵列
        /// </summary>
        public uint TargetPosLimit = uint.MaxValue;

        /// <summary>
        /// Runs after the shared range and mask filter, on the same list. Subclasses decide the
        /// final target list and its order here.
        /// </summary>
        protected abstract void TargetFilter(BattleRole caster, List<SceneObject> targets);

        /// <summary>
        /// Scratch list shared by OnEvent and GetTargets and emptied at the end of each.
        /// </summary>
        readonly List<SceneObject> _cache = new List<SceneObject>();

        public override void OnEvent(Avatar avatar, Dictionary<string, object> processData)
        {
            BattleRole caster = (BattleRole)avatar;

            caster.GetInteractiveAvatars(this.RelationType, this._cache, true);
            BattleUtils.BattleTargetFliter(avatar, this._cache, this.AttackRangeSquared, this.TargetPosLimit, this.HitObjectMask);
            this.TargetFilter(caster, this._cache);

            uint hitCount = 0;
            for (int i = 0; i < _cache.Count; i++)
            {
                var target = (BattleRole)_cache[i];
                // Checked before counting, so the loop stops once MaxHitCount targets have been
                // taken; 0 leaves it uncapped.
                if (this.MaxHitCount != 0 && hitCount >= this.MaxHitCount)
                {
                    break;
                }
                hitCount++;

                // A failed roll has already used up its hit slot, so misses reduce how many
                // targets are affected.
                if (this.EffectProbability != 1 && ((BattleRole)avatar).Battle.Random.randomDouble() >= this.EffectProbability)
                {
                    continue;
                }

                // A nonzero EffectInterval staggers the targets instead of applying everything at
                // once.
                if (this.EffectInterval != 0)
                {
                    // The DelayEffect is built with 0 and receives effect recipes, not created
                    // effects; its real delay is set below.
                    var delayEffect = new DelayEffect(0);
                    delayEffect.Init(caster, processData);
                    delayEffect.Effects.AddRange(SkillEffects);
                    // hitCount is already incremented, so the first target waits one full
                    // interval: an interval of 0.2 gives delays of 0.2, 0.4 and 0.6 for the first
                    // three targets.
                    delayEffect.DelayTime = this.EffectInterval * hitCount;
                    target.AddEffects(delayEffect);
                }
                else
                {
                    foreach (var cfg in this.SkillEffects)
                    {
                        var e = Effect.CreateEffect(cfg);
                        e.Init(caster, processData);
                        target.AddEffects(e);
                    }
                }

                for (int j = 0; j < this.Bullets.Count; j++)
                {
                    var cfg = this.Bullets[j];
                    ReflectionData<Bullet> cfgLocal = cfg;
                    BattleRole targetLocal = target;
                    if (this.EffectInterval != 0)
                    {
                        // The delay is converted to frames by dividing by FRAME_DELTA, and any
                        // fractional frame is dropped. For example, with a frame delta of 0.125,
                        // an interval of 0.25 and the second target give 0.5 / 0.125 = 4 frames.
                        caster.Battle.Trigger.WaitForTrigger((int)(this.EffectInterval * hitCount / BattleDefine.FRAME_DELTA), () =>
                        {
                            var blt = Bullet.CreateBullet(cfgLocal);
                            if (blt is ITargetLock)
                            {
                                ((ITargetLock)blt).LockedTarget = targetLocal;
                            }
                            blt.Init(caster, processData);
                            blt.TargetType = this.RelationType;
                            blt.HitObjectMask = this.HitObjectMask;
                            // LookAt runs when the trigger fires, so the bullet aims at the
                            // target's position at that moment. MoveDir then copies the new facing
                            // so the bullet travels the way it faces.
                            blt.LookAt(targetLocal.Position);
                            blt.MoveDir = blt.Direction;
                            caster.Scene.AddObject(blt);
                        });
                    }
                    else
                    {
                        var blt = Bullet.CreateBullet(cfgLocal);
                        if (blt is ITargetLock)
                        {
                            ((ITargetLock)blt).LockedTarget = targetLocal;
                        }
                        blt.Init(caster, processData);
                        blt.TargetType = this.RelationType;
                        blt.HitObjectMask = this.HitObjectMask;
                        blt.LookAt(targetLocal.Position);
                        blt.MoveDir = blt.Direction;
                        caster.Scene.AddObject(blt);
                    }
                }
            }
            _cache.Clear();
        }


        /// <summary>
        /// Preview of the hit list. It applies the same selection, cap and probability rolls as
        /// OnEvent but applies nothing, and appends results to targetObjects.
        /// </summary>
        internal void GetTargets(Avatar avatar, ref List<SceneObject> targetObjects)
        {
            _cache.Clear();

            BattleRole caster = (BattleRole)avatar;
            caster.GetInteractiveAvatars(this.RelationType, this._cache, true);
            BattleUtils.BattleTargetFliter(avatar, this._cache, this.AttackRangeSquared, this.TargetPosLimit, this.HitObjectMask);
            this.TargetFilter(caster, this._cache);

            // Each roll below draws from the battle's random source just as OnEvent does. A
            // preview therefore advances that sequence, and its result need not match a later
            // OnEvent.
            int targetCnt = MaxHitCount == 0 ? this._cache.Count : Math.Min((int)MaxHitCount, this._cache.Count);
            for (int i = 0; i < targetCnt; i++)
            {
                if (this.EffectProbability == 1 || caster.Battle.Random.randomDouble() < this.EffectProbability)
                {
                    // Comparing UUIDs lets several skills merge their targets into one list
                    // without listing a target twice.
                    if (!targetObjects.Exists(obj => obj.UUID == _cache[i].UUID))
                    {
                        targetObjects.Add(_cache[i]);
                    }
                }
            }
            _cache.Clear();
        }
    }
}

/*
 * Ring-shaped area skill: a target must be within AttackRange and no closer than AttackInnerRange.
 * OnEvent repeats the EffectSkill flow with its own cache and no sorting, capped by MaxHitCount
 * and gated by the EffectProbability roll. The delays differ from the base flow. Effects on a
 * target wait EffectInterval times its distance from the caster, while its bullets are scheduled
 * through TimerManager after EffectInterval times the target's hit number.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 禹贡1技能
    /// </summary>
    public class CircleSkill : EffectSkill
    {
        private double _attackInnerRangeSquared;

        /// <summary>
        /// Stored squared, like AttackRange. An inner range of 0 excludes nothing, because no
        /// squared distance is below 0.
        /// </summary>
        public double AttackInnerRange
        {
            get { return Math.Sqrt(this._attackInnerRangeSquared); }
            set { this._attackInnerRangeSquared = value * value; }
        }

        public double AttackInnerRangeSquared
        {
            get { return this._attackInnerRangeSquared; }
        }

        protected override void TargetFilter(BattleRole caster, List<SceneObject> targets)
        {
            // Keeps targets whose distance d satisfies inner ≤ d ≤ outer. With ranges 2 and 5,
            // distances 1 and 6 are removed, while 2, 3 and 5 stay.
            targets.RemoveAll(role => caster.Position.DistanceSquared(role.Position) > this.AttackRangeSquared || caster.Position.DistanceSquared(role.Position) < this.AttackInnerRangeSquared);
        }

        /// <summary>
        /// A separate cache, because EffectSkill's own cache is private and cannot be reached here.
        /// </summary>
        private readonly List<SceneObject> _cache = new List<SceneObject>();
        public override void OnEvent(Avatar avatar, Dictionary<string, object> processData)
        {
            BattleRole caster = (BattleRole)avatar;

            caster.GetInteractiveAvatars(this.RelationType, this._cache, true);
            BattleUtils.BattleTargetFliter(avatar, this._cache, this.AttackRangeSquared, this.TargetPosLimit, this.HitObjectMask);
            this.TargetFilter(caster, this._cache);

            uint hitCount = 0;
            foreach (BattleRole target in _cache)
            {
                // The hit slot is used up before the probability roll, so failed rolls still
                // count: with a cap of 2, two failed rolls end the loop with no target affected.
                if (this.MaxHitCount != 0 && hitCount >= this.MaxHitCount)
                {
                    break;
                }
                hitCount++;

                // With a probability of 0.25, only draws below 0.25 pass. A probability of exactly
                // 1 skips the draw, so no random value is used.
                if (this.EffectProbability != 1 && caster.Battle.Random.randomDouble() >= this.EffectProbability)
                {
                    continue;
                }
                if (this.EffectInterval != 0)
                {
                    var delayEffect = new DelayEffect(0);
                    delayEffect.Init(caster, processData);
                    delayEffect.Effects.AddRange(SkillEffects);

                    // The delay grows with distance: an interval of 0.1 and a target 30 away give
                    // a delay of 3, so effects spread outward from the caster.
                    double dis = target.Position.Distance(caster.Position);
                    delayEffect.DelayTime = this.EffectInterval * dis;
                    target.AddEffects(delayEffect);
                }
                else
                {
                    foreach (var effectConfig in this.SkillEffects)
                    {
                        var e = Effect.CreateEffect(effectConfig);
                        e.Init(caster, processData);
                        target.AddEffects(e);
                    }
                }
                foreach (var bulletConfig in this.Bullets)
                {
                    // Copied into locals so each deferred action keeps its own bullet config and
                    // target.
                    ReflectionData<Bullet> cfgLocal = bulletConfig;
                    BattleRole targetLocal = target;
                    Action action = () =>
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
                    };

                    if (this.EffectInterval != 0)
                    {
                        // The delay uses the hit number, not distance: with an interval of 0.5,
                        // the first target's bullets wait 0.5 and the third target's wait 1.5.
                        TimerManager.AddTimer((float)this.EffectInterval * hitCount, action);
                    }
                    else
                    {
                        action();
                    }
                }
            }

            _cache.Clear();
        }
    }
}

/*
 * Battle effect that gives its target a shield. SetData copies the shield settings from a
 * ShieldEffectConfig and adds the Shield status bit. OnEffectStart computes the total, resets the
 * remaining amount and count, registers the shield on the target and raises ShieldAdd.
 * OnEffectTrigger reports whether the shield is still alive, and OnEffectEnd unregisters it and
 * raises ShieldRemove. Nothing in this class lowers RealShield or RealCount; it only resets them.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class ShieldEffect : BattleEffect
    {
        /// <summary>
        /// 护盾总量
        /// </summary>
        public double sumShield;
        /// <summary>
        /// 固定护盾值
        /// </summary>
        public double FixShield;
        /// <summary>
        /// 护盾数值相关属性
        /// </summary>
        public ERoleProperty[] ExtraProp;
        /// <summary>
        /// 护盾数值相关属性系数
        /// </summary>
        public double[] ExtraPropFactor;
        /// <summary>
        /// 开始的时候加什么类型护盾
        /// </summary>
        public EAttackType ShieldType;
        /// <summary>
        /// 总次数
        /// </summary>
        public int AllCount;
        /// <summary>
        /// 剩余次数
        /// </summary>
        public int RealCount;
        /// <summary>
        /// 剩余护盾量
        /// </summary>
        public double RealShield;
        /// <summary>
        /// 破盾时候的光效
        /// </summary>
        public string ShieldBreakEffect;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            // Expects args[0] to be a ShieldEffectConfig; any other value fails the cast.
            ShieldEffectConfig cfg = (ShieldEffectConfig)args[0];
            FixShield = cfg.FixedShield;
            ExtraProp = cfg.ExtraProp;
            ExtraPropFactor = cfg.ExtraPropFactor;
            AllCount = cfg.ShieldCount;
            EffectStatusMask |= (uint)ERoleStatus.Shield;
            ShieldType = cfg.ShieldType;
            ShieldBreakEffect = cfg.ShieldBreakEffect;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);

            // The total is computed once at start from the caster and target, the shield type, the
            // property list with its factors, and the fixed value.
            sumShield = BattleUtils.CalculateShield((BattleRole)Caster, (BattleRole)target, ShieldType, ExtraProp, ExtraPropFactor, FixShield);
            RealCount = AllCount;
            RealShield = sumShield;

            ((BattleRole)target).Shields().Add(this);

            target.DispatchEvent(EBattleRoleEvent.ShieldAdd, target, this);
        }

        public override bool OnEffectTrigger(Avatar target)
        {
            // AllCount 0 means no count limit, so only the remaining amount matters. If a count is
            // set but the total is 0, only the remaining count matters; otherwise both must be
            // positive. Duration 0 ends the shield in every case. For example, AllCount 3,
            // sumShield 100, RealShield 40 and RealCount 0 give false.
            if (AllCount == 0)
            {
                return Duration != 0 && RealShield > 0;
            }
            else
            {
                if (sumShield == 0)
                {
                    return Duration != 0 && RealCount > 0;
                }
                else
                {
                    return Duration != 0 && RealShield > 0 && RealCount > 0;
                }
            }
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);

            ((BattleRole)target).Shields().Remove(this);

            target.DispatchEvent(EBattleRoleEvent.ShieldRemove, target, this);
        }
    }
}

/*
 * Restores HP to a target. OnEffectStart computes the heal amount once from the caster, the target
 * and the configured properties. Each trigger then adds that amount to the target's HP, capped at
 * RealMaxHp, and reports the amount actually restored.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class HealEffect : BattleEffect
    {
        public HealEffect(long id) : base(id) { }
        private double healResult;

        // 固定血量
        public double FixedHeal;

        // 对自已伤害公式中所使用的属性
        public ERoleProperty[] SkillProperties;

        // 技能属性对应的系数
        public double[] SkillFactors;

        // 攻击类型
        public EAttackType HealType;

        public HealEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (HealEffectConfig)args[0];

            FixedHeal = config.FixedHeal;
            SkillProperties = config.SkillProperties;
            SkillFactors = config.SkillFactors;
            HealType = config.HealType;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            // Truncated toward zero, so a computed 123.9 is stored as 123 and reused by every
            // trigger.
            healResult = (int)BattleUtils.CalculateHeal((BattleRole)Caster, (BattleRole)target, HealType, SkillProperties, SkillFactors, FixedHeal);
        }

        /// <summary>
        /// 触发效果
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override bool OnEffectTrigger(Avatar target)
        {
            // Targets with the Injured status or with HP at or below zero receive nothing, and no
            // RoleHealed event is raised.
            if (!target.StatusCheck((uint)ERoleStatus.Injured) && target.Data[ERoleProperty.Hp] > 0)
            {
                double healValue = target.Data[ERoleProperty.Hp];
                double realHealValue = healResult;
                healValue += (int)healResult;
                // Example: HP 900, RealMaxHp 1000 and a heal of 250 give 1150, which is capped to
                // 1000, so the event reports 100 rather than 250.
                if (healValue > target.Data.RealMaxHp)
                {
                    healValue = target.Data.RealMaxHp;
                    realHealValue = target.Data.RealMaxHp - target.Data[ERoleProperty.Hp];
                }
                target.Data[ERoleProperty.Hp] = healValue;
                target.DispatchEvent(EBattleRoleEvent.RoleHealed, target, this, (int)realHealValue);
            }
            return Duration != 0;
        }

    }
}

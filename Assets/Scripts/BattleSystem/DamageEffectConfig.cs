/*
 * Holds the inputs of a damage calculation: a fixed part, a fixed reduction rate, caster and
 * target property bonuses with their factors, an attack type and three flags. DamageEffect is the
 * runtime type made from it.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class DamageEffectConfig : BattleEffectConfig
    {
        

        [ConfigComment("固定伤害")]
        public readonly double FixedDamage;

        [ConfigComment("固定减伤率")]
        public readonly double FixedReduceDamageRate;

        [ConfigComment("技能属性加成")]
        public readonly ERoleProperty[] SkillProperties;

        [ConfigComment("技能加成系数")]
        public readonly double[] SkillFactors;

        [ConfigComment("受击者技能属性加成")]
        public readonly ERoleProperty[] TargetProperties;

        [ConfigComment("受击者技能加成系数")]
        public readonly double[] TargetFactors;

        [ConfigComment("伤害类型： Attack 普攻伤害；StrengthSkill 物理技能伤害； IntellectSkill 法系技能伤害； 军械伤害 ： Armament")]
        public readonly EAttackType AttackType;
        
        [ConfigComment("是否无视防御")]
        public readonly bool IsIgnoreDef;

        [ConfigComment("是否被击退")]
        public readonly bool IsRepelled;

        [ConfigComment("是否受兵力数量影响")]
        public readonly bool IsAffectedByTroops=true;

        protected override Type GetEffectType()
        {
            return typeof (DamageEffect);
        }
    }
}

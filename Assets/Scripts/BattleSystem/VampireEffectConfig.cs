/*
 * Holds an attack type, a trigger case and a ratio for VampireEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class VampireEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (VampireEffect);
        }

        [ConfigComment("伤害类型： Attack 普攻伤害；StrengthSkill 物理技能伤害； IntellectSkill 法系技能伤害； 军械伤害 ： Armament")]
        public readonly EAttackType AttackType;

        [ConfigComment("触发吸血的情况,Hurt 造成伤害时吸血;BeHurt 被攻击时吸收伤害回血")]
        public readonly EVampireConditionType conditionType;

        [ConfigComment("吸血比例，百分比")]
        public readonly double VampireValue;

    }
}

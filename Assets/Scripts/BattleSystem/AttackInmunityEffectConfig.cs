/*
 * Holds the data for an attack-immunity effect and names AttackInmunityEffect as the runtime type
 * to create from it.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class AttackInmunityEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (AttackInmunityEffect);
        }

        [ConfigComment("伤害类型： Attack 普攻伤害；StrengthSkill 物理技能伤害； IntellectSkill 法系技能伤害； 军械伤害 ： Armament")]
        public readonly List<EAttackType> AttackType;

        [ConfigComment("是否自己是被施加效果的角色")]
        public readonly bool IsForSelf;
        [ConfigComment("免疫攻击次数(为0时为不限，以时间为主)")]
        public readonly double InmunityTime;

        /// <summary>
        /// Defaults to 1.0 when nothing overrides it.
        /// </summary>
        [ConfigComment("生效概率，默认为百分百")]
        public readonly double Probility=1.0;
    }
}

/*
 * Holds a trigger condition, a target relation, attack types and a ratio for ThornsEffect.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{

    [Serializable]
    public class ThornsEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (ThornsEffect);
        }

        [ConfigComment("触发条件类型")]
        public readonly EThornsConditionType ConditionType;

        [ConfigComment("作用目标")]
        public readonly EThornsRelationType RelationType;

        [ConfigComment("反弹的伤害类型")]
        public readonly List<EAttackType> AttackTypes;

        [ConfigComment("反伤比例")]
        public readonly double ThornValue;
    }
}

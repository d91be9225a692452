/*
 * Holds comparer conditions, all-or-any matching and one effect group for each outcome, for
 * ConditionActiveEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class ConditionActiveEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (ConditionActiveEffect);
        }


        [ConfigComment("条件组")]
        public readonly BattleComparerConfig[] Conditions;

        [ConfigComment("是否同时满足条件，如果是，则必须满足所有状态条件，如果否，则满足至少一个即可")]
        public readonly bool IsCombine;

        [ConfigComment("满足状态条件所附加的效果组")]
        public readonly BattleEffectConfig[] WorkingEffects;

        [ConfigComment("不满足状态条件所附加的效果组")]
        public readonly BattleEffectConfig[] LoseEffects;
    }
}

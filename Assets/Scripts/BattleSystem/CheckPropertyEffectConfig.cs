/*
 * Describes a branch on role properties for CheckPropertyEffect. IsCombine chooses between
 * all-match and any-match, and there is one effect group for each outcome.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class CheckPropertyEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (CheckPropertyEffect);
        }

        [ConfigComment("指定属性条件")]
        public readonly ERoleProperty[] Properties;

        [ConfigComment("是否同时满足条件，如果是，则必须满足所有属性条件，如果否，则满足至少一个即可")]
        public readonly bool IsCombine;

        [ConfigComment("满足属性条件所附加的效果组")]
        public readonly BattleEffectConfig[] WorkingEffects;

        [ConfigComment("不满足属性条件所附加的效果组")]
        public readonly BattleEffectConfig[] LoseEffects;
    }
}

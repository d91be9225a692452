/*
 * Describes a branch on the effect types present on a role, for CheckTypeEffect. It has all-or-any
 * matching, a side flag, and one effect group for each outcome.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class CheckTypeEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (CheckTypeEffect);
        }


        [ConfigComment("指定施加效果的类型")]
        public readonly EEffectType[] WorkingTypes;

        [ConfigComment("是否同时满足条件，如果是，则必须满足所有状态条件，如果否，则满足至少一个即可")]
        public readonly bool IsCombine;

        [ConfigComment("是否自己是被施加效果的角色")]
        public readonly bool IsForSelf;

        [ConfigComment("满足状态条件所附加的效果组")]
        public readonly BattleEffectConfig[] WorkingEffects;

        [ConfigComment("不满足状态条件所附加的效果组")]
        public readonly BattleEffectConfig[] LoseEffects;
    }
}

/*
 * Treasure config record: a name, the effect configs it triggers, the effects that show its active
 * state, and the sid of its exclusive hero.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class TreasureConfig : Config
    {
        [ConfigCommentAttribute("名称")]
        public readonly string Name;
        [ConfigCommentAttribute("触发的效果组")]
        public readonly BattleEffectConfig[] Effects;
        [ConfigCommentAttribute("需要展现宝物激活状态的效果")]
        public readonly BattleEffectConfig[] ActiveEffects;
        [ConfigCommentAttribute("专属宝物对应的专属武将sid")]
        public readonly int ExclusiveRoleSid;
    }
}

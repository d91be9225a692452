/*
 * Holds a trigger event type and three effect groups split by recipient, for SceneEventEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class SceneEventEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (SceneEventEffect);
        }

        [ConfigComment("触发条件类型")]
        public readonly EActionEvent ConditionType = EActionEvent.BeHit;

        [ConfigComment("触发效果组")]
        public readonly BattleEffectConfig[] WorkingEffects;

        [ConfigComment("释放者触发效果组")]
        public readonly BattleEffectConfig[] CasterWorkingEffects;

        [ConfigComment("敌人触发效果组")]
        public readonly BattleEffectConfig[] AggroWorkingEffects;

    }
}

/*
 * Holds a behavior type and a replacement behavior config for SwitchSkillEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class SwitchSkillEffectConfig : BattleEffectConfig
    {

        protected override Type GetEffectType()
        {
            return typeof (SwitchSkillEffect);
        }

        [ConfigComment("改变的行为类型")]
        public readonly EBehaviorType BehaviorType=EBehaviorType.Attack;

        [ConfigComment("改变的行为")]
        public readonly BattleBehaviorConfig SwitchBehavior;
    }
}

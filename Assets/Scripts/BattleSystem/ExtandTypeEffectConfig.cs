/*
 * Names effect types, a side flag and an extra duration for ExtandTypeEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class ExtandTypeEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (ExtandTypeEffect);
        }

        [ConfigComment("指定延长效果类型")]
        public readonly EEffectType[] TargetTypes;

        [ConfigComment("是否自己是被施加效果的角色")]
        public readonly bool IsForSelf;

        [ConfigComment("延长时间")]
        public readonly double OverTime;
    }
}

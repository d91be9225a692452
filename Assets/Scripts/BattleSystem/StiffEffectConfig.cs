/*
 * Maps to StiffEffect and adds no fields of its own to BattleEffectConfig.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class StiffEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (StiffEffect);
        }

    }
}

/*
 * Maps to TauntEffect and adds no fields beyond those of BattleEffectConfig.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class TauntEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof (TauntEffect);
        }

    }
}

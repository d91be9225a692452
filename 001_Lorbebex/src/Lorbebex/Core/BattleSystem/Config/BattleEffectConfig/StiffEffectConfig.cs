using System;
using LorbebexCore;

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

using System;
using LorbebexCore;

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

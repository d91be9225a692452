/*
 * Lists statuses and effect types for InmunityEffect.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class InmunityEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof(InmunityEffect);
        }

        /// <summary>
        /// Both arrays lack ConfigComment attributes and initializers, so they are null when unset.
        /// </summary>
        public readonly ERoleStatus[] InmunityStatus;
        public readonly EEffectType[] InmunityTypes;

    }
}

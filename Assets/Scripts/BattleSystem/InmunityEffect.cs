/*
 * Gives a role immunity while the effect lasts. The target's RefreshInmunityMask is called at both
 * start and end. A non-zero type mask is turned into a filter predicate that is registered on the
 * target at start and removed at end.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    public class InmunityEffect : BattleEffect
    {
        public uint InmunityStatusMask;
        public uint InmunityTypeMask;
        public InmunityEffect(long id) : base(id) { }

        public InmunityEffect() { }

        /// <summary>
        /// Kept so OnEffectEnd removes the same delegate instance that OnEffectStart registered; it
        /// stays null when the type mask is zero.
        /// </summary>
        private System.Func<Effect, bool> _inmunityTypeFunc;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (InmunityEffectConfig)args[0];
            InmunityStatusMask = YKUtils.CombineMask<ERoleStatus>(config.InmunityStatus);
            InmunityTypeMask = YKUtils.CombineMask<EEffectType>(config.InmunityTypes);
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            ((BattleRole)target).RefreshInmunityMask();
            if (InmunityTypeMask != 0)
            {
                _inmunityTypeFunc = (effect) =>
                {
                    // True only for BattleEffects whose type mask shares no bit with
                    // InmunityTypeMask; other Effect kinds yield false.
                    return effect is BattleEffect && (((BattleEffect)effect).EffectTypeMask & InmunityTypeMask) == 0;
                };
                ((BattleRole)target).AddEffectFilter(_inmunityTypeFunc);
            }
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);
            ((BattleRole)target).RefreshInmunityMask();
            if (_inmunityTypeFunc != null)
            {
                ((BattleRole)target).RemoveEffectFilter(_inmunityTypeFunc);
            }
        }
    }
}

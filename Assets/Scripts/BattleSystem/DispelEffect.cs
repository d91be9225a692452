/*
 * Removes effects from a target at the moment this effect starts. SetData folds the configured
 * status and effect-type lists into two bit masks, and OnEffectStart passes both masks to the
 * target's ClearEffects.
 */
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 驱散效果
    /// </summary>
    public class DispelEffect : BattleEffect
    {
        public DispelEffect(long id) : base(id) { }

        public uint DispelEffectStatusMask;
        public uint DispelEffectTypeMask;

        public DispelEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (DispelEffectConfig)args[0];
            // Both masks are built once here and reused on every start.
            DispelEffectStatusMask = YKUtils.CombineMask<ERoleStatus>(config.DispelEffectStatus);
            DispelEffectTypeMask = YKUtils.CombineMask<EEffectType>(config.DispelEffectTypes);

        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            ((BattleRole)target).ClearEffects(true, true, DispelEffectStatusMask, DispelEffectTypeMask);
        }
    }
}

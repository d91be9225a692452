/*
 * Changes a target's rage on each trigger by RageValue truncated to an int, so 2.7 adds 2. Nothing
 * is added while the target has Calm or while this effect's own status mask includes Calm.
 */
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 加怒气值效果
    /// </summary>
    public class RageEffect : BattleEffect
    {
        public double RageValue;

        public override bool OnEffectTrigger(Avatar target)
        {
            if (!target.StatusCheck((uint)ERoleStatus.Calm) && ((EffectStatusMask & (uint)ERoleStatus.Calm) == 0))
            {
                target.Data[ERoleProperty.Rage] += (int)RageValue;
            }
            // Returns true for any non-zero Duration, and also at Duration 0 when this effect
            // carries Calm.
            return (Duration == 0 && (EffectStatusMask & (uint)ERoleStatus.Calm) != 0) || Duration != 0;
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (RageEffectConfig)args[0];
            RageValue = config.RageValue;
        }
    }
}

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
            if (!target.StatusCheck(524288u) && ((EffectStatusMask & 524288u) == 0))
            {
                target.Data[ERoleProperty.Rage] += (int)RageValue;
            }
            return (Duration == 0 && (EffectStatusMask & 524288u) != 0) || Duration != 0;
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (RageEffectConfig)args[0];
            RageValue = config.RageValue;
        }
    }
}

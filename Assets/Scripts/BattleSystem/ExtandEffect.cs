/*
 * Reads a combined role-status mask and an overtime value from its config; the class shown only
 * stores them and adds no start, trigger or end behaviour.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class ExtandEffect : BattleEffect
    {
        public ExtandEffect(long id) : base(id) { }

        public uint TargetStatus;
        public double Overtime;

		public ExtandEffect(){}

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (ExtandEffectConfig)args[0];
            TargetStatus = YKUtils.CombineMask<ERoleStatus>(config.TargetStatus);
            Overtime = config.OverTime;
        }
    }
}

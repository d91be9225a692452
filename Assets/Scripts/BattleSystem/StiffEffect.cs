/*
 * Puts a role into its stiff behaviour. On start, this effect's duration and interrupt flag are
 * copied onto the target's StiffBehavior, which is then run. The run is forced when ForceInterrupt
 * is set or the target is already in a StiffBehavior.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class StiffEffect : BattleEffect
    {
        public bool ForceInterrupt = false;
        public bool BeenInterrupted = true;
        public StiffEffect() { }

        public StiffEffect(long id)
            : base(id)
        {
            // Only this constructor sets the 0.6 default; the parameterless one leaves Duration as
            // the base class sets it.
            Duration = 0.6f;
        }

        public override bool Cover
        {
            get
            {
                return true;
            }
        }

        public override uint EffectStatusMask
        {
            get
            {
                return (uint)ERoleStatus.Stiff;
            }
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            var behavior = (StiffBehavior)(((BattleRole)target).BattleBehaviors[EBehaviorType.Stiff]);
            behavior.Duration = Duration;
            behavior.BeenInterrupted = BeenInterrupted;
            target.DoBehavior(behavior, ForceInterrupt || target.CurrentBehavior is StiffBehavior);
        }
    }
}

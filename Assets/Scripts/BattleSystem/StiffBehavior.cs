/*
 * A 0.6-second stiffness that any non-idle behavior may interrupt while BeenInterrupted stays
 * true.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class StiffBehavior : Behavior
    {
		public bool BeenInterrupted = true;
        public StiffBehavior()
        {
            Duration = 0.6f;
        }

		public override bool OnBehaviorInterrupt(Behavior incomingBehavior)
        {
			return BeenInterrupted && !(incomingBehavior is IdleBehavior);
        }
    }
}

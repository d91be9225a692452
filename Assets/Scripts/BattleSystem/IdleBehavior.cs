/*
 * Idle behavior that yields to any incoming behavior.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class IdleBehavior : Behavior
    {
        public override bool OnBehaviorInterrupt(Behavior incomingBehavior)
        {
            return true;
        }
    }
}

/*
 * Has a fixed Duration of zero and rejects every incoming behavior as an interruption.
 */
namespace BattleSystem
{
    public class UncontrollableBehavior : Behavior
    {
        public override double Duration
        {
            get { return 0; }
        }

		public override bool OnBehaviorInterrupt(Behavior incomingBehavior)
        {
            return false;
        }
    }
}

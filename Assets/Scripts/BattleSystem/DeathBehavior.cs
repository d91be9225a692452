/*
 * On start, raises RoleDead with the avatar as the payload, and declines every interruption
 * request.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class DeathBehavior : Behavior
    {
        public override void OnBehaviorStart(Avatar avatar)
        {
            base.OnBehaviorStart(avatar);
            avatar.DispatchEvent(EBattleRoleEvent.RoleDead, avatar);
        }

		public override bool OnBehaviorInterrupt(Behavior incomingBehavior)
        {
            return false;
        }
    }
}

/*
 * Walks an avatar in a straight line toward Destination and ends on arrival. Any behavior may
 * interrupt it, and a refresh retargets it with the incoming move's settings.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class MoveToBehavior : Behavior
    {
        // 移动速度
        public double Speed = 7.0;
        // 是否转向
        public bool TurnRound = true;
        public YKVector2d Destination = YKVector2d.Zero;
        public bool SpeedOverride = false;

        public override void OnBehaviorRefresh(Avatar avatar, Behavior incomingBehavior)
        {
            SpeedOverride = ((MoveToBehavior)incomingBehavior).SpeedOverride;
            Speed = ((MoveToBehavior)incomingBehavior).Speed;
            TurnRound = ((MoveToBehavior)incomingBehavior).TurnRound;
            Destination = ((MoveToBehavior)incomingBehavior).Destination;
            this.OnBehaviorStart(avatar);
        }

        public override bool OnBehaviorUpdate(Avatar avatar)
        {
            YKVector2d dir = Destination - avatar.Position;
            double distance = avatar.Position.Distance(Destination);
            dir /= distance;

            // Without SpeedOverride, Speed is overwritten with the avatar's MoveSpeed every frame.
            Speed = SpeedOverride ? Speed : avatar.Data[ERoleProperty.MoveSpeed];
            double deltaDistance = Speed * BattleDefine.FRAME_DELTA;
            // Arrival happens when the remaining distance is under one frame's step. For example,
            // speed 7 and a 0.1 delta give a 0.7 step, so an avatar 0.5 away snaps to Destination
            // and the behavior ends.
            if (distance < deltaDistance)
            {
                avatar.Position = Destination;
                return false; // end
            }
            else
            {
                if (TurnRound)
                {
                    avatar.Direction = dir;
                }
                avatar.Position += dir * deltaDistance;
                return true;
            }
        }

		public override bool OnBehaviorInterrupt(Behavior incomingBehavior)
        {
            return true;
        }
    }
}

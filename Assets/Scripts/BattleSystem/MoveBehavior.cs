/*
 * Moves an avatar each frame along Dir, or along its current facing when Dir is zero, and never
 * ends on its own. Speed comes from the avatar's MoveSpeed unless SpeedOverride is set. A refresh
 * copies every setting from the incoming move and reapplies the facing.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class MoveBehavior : Behavior
    {
        public YKVector2d Dir = YKVector2d.Zero;
        // 移动速度
        public double Speed = 7.0;
        // 是否转向
        public bool TurnRound = true;
        public bool SpeedOverride = false;

        public override void OnBehaviorStart(Avatar avatar)
        {
            if (TurnRound && Dir != YKVector2d.Zero)
            {
                avatar.Direction = Dir;
            }
        }

        public override void OnBehaviorRefresh(Avatar avatar, Behavior incomingBehavior)
        {
            Dir = ((MoveBehavior)incomingBehavior).Dir;
            SpeedOverride = ((MoveBehavior)incomingBehavior).SpeedOverride;
            Speed = ((MoveBehavior)incomingBehavior).Speed;
            TurnRound = ((MoveBehavior)incomingBehavior).TurnRound;
            this.OnBehaviorStart(avatar);
        }

        public override bool OnBehaviorUpdate(Avatar avatar)
        {
            // A zero Dir means the avatar keeps walking in whatever direction it faces.
            YKVector2d dir = Dir == YKVector2d.Zero ? avatar.Direction : Dir;
            Speed = SpeedOverride ? Speed : avatar.Data[ERoleProperty.MoveSpeed];

            avatar.Position.Add(dir * Speed * BattleDefine.FRAME_DELTA);
            return true;
        }

		public override bool OnBehaviorInterrupt(Behavior incomingBehavior)
        {
            return true;
        }
    }
}

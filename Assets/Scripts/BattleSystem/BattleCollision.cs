/*
 * Pushes a battle role away when it overlaps the nearest other object. CollisionCheck stores the
 * nearest object from the supplied list. update then measures the overlap from both radii and,
 * while the role's AI decision is ABD_Attack or ABD_GetClose, moves the role a fixed 0.06 along
 * the push direction on each call. The role only yields to a neighbour whose collision weight is
 * at least its own.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class BattleCollision
    {
        protected BattleRole role;
        protected double CollisionRadius;
        protected double CollisionWeight;

        private YKVector2d forceDir;
        private double forceDis;
        private Avatar nearby;
        private double _near;
        /// <summary>
        /// Reflects the last direction update assigned; it is cleared only when no neighbour
        /// qualifies, not when the overlap drops to zero.
        /// </summary>
        public bool IsActive { get { return forceDir != YKVector2d.Zero; } }

        private ulong queryHash = ulong.MaxValue;

        public BattleCollision(BattleRole role)
        {
            this.role = role;
            // A radius of 0 in the role data falls back to 1.1.
            CollisionRadius = role.Data.CollisionRadius == 0 ? 1.1f : role.Data.CollisionRadius;
            CollisionWeight = role.Data.CollisionWeight;
        }

        public void CollisionCheck(List<SceneObject> avatarCache)
        {
            //读取按照距离排好的表，返回最近的一个目标对象
            nearby = (Avatar)BattleUtils.getNearest(role, avatarCache);
        }

        private bool nearestFilter(SceneObject obj)
        {
            if (role.UUID == obj.UUID)
                return false;
            BattleRole other = obj as BattleRole;
            if (!role.CheckDeath() && role.Position.DistanceSquared(other.Position) < _near)
            {
                _near = role.Position.DistanceSquared(other.Position);
                return true;
            }
            return false;
        }
        public void update()
        {
            if (nearby != null && CollisionWeight <= nearby.Data.CollisionWeight)
            {
                // Overlap depth: two radii of 1.1 at a distance of 2.0 give 0.2, which is above
                // zero, so a push applies.
                forceDis = nearby.Data.CollisionRadius + CollisionRadius - role.Position.Distance(nearby.Position);
                if (forceDis > 0)
                {
                    // Against its aggro target the role backs straight off along its reversed
                    // facing. Otherwise it sidesteps along the perpendicular of its facing that
                    // points away from the neighbour: a negative dot with the right vector means
                    // the neighbour is on the left, so it moves right.
                    if (nearby == role.Aggro.Target)
                    {
                        forceDir = new YKVector2d(-role.Direction.x, -role.Direction.y);
                    }
                    else
                    {
                        YKVector2d differ = (nearby.Position - role.Position).Normalized;
                        YKVector2d rightVec = new YKVector2d(role.Direction.y, -role.Direction.x);
                        YKVector2d leftVec = new YKVector2d(-role.Direction.y, role.Direction.x);

                        forceDir = differ.Dot(rightVec) < 0 ? rightVec : leftVec;

                    }
                    if (role.AI.Decision == "ABD_Attack" || role.AI.Decision == "ABD_GetClose")
                    {
                        role.Position += forceDir * 0.06f; //固定修正数值
                        forceDis -= 0.06f;
                    }
                }
            }
            else
            {
                forceDir = YKVector2d.Zero;
            }
        }

        /// <summary>
        /// Orders avatars by squared distance from this role, nearer first; Math.Sign maps the
        /// difference to -1, 0 or 1.
        /// </summary>
        private int distanceComparer(Avatar a1, Avatar a2)
        {
            double d1 = role.Position.DistanceSquared(a1.Position);
            double d2 = role.Position.DistanceSquared(a2.Position);
            double d = (d1 - d2);
            return Math.Sign(d);//按距离差取符号：1、0、-1
        }
    }
}

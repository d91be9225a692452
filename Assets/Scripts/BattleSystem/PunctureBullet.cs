/*
 * Bullet set up with MaxHitCount 0, a two-second timeout and a 1.5 collision radius that moves in
 * a straight line along MoveDir at Speed on each update before the base bullet update runs.
 */
using YoukiaCore;
namespace BattleSystem
{
    /// <summary>
    /// 不受攻击次数限制的穿透型子弹
    /// </summary>
    public class PunctureBullet : Bullet
    {
        public PunctureBullet()
        {
            MaxHitCount = 0;
            TimeOut = 2;
            CollisionRadius = 1.5;
        }

        protected override bool OnDummyRoleUpdate()
        {
            Position += MoveDir * Speed * LateUpdateManager.UpdateInterval;
            return base.OnDummyRoleUpdate();
        }
    }
}

/*
 * Spawns every configured bullet along the caster's facing. Target-locking bullets lock onto the
 * caster's current aggro target and are dropped when there is none; other bullets always fly.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class BulletSkill : BattleSkill
    {
        public override void OnEvent(Avatar avatar, Dictionary<string, object> processData)
        {
            var caster = (BattleRole)avatar;
            foreach (var cfg in this.Bullets)
            {
                var blt = Bullet.CreateBullet(cfg);
                if (blt is ITargetLock)
                {
                    // 必须要有目标
                    if (caster.Aggro.Target == null)
                    {
                        continue;
                    }
                    ((ITargetLock)blt).LockedTarget = caster.Aggro.Target;
                }
                blt.Init((BattleRole)avatar, processData);
                // Facing and movement direction both copy the caster's facing, even for locked
                // bullets.
                blt.Direction = avatar.Direction;
                blt.MoveDir = avatar.Direction;
                avatar.Scene.AddObject(blt);
            }
        }

        public List<ReflectionData<Bullet>> Bullets = new List<ReflectionData<Bullet>>();
    }
}

/*
 * Keeps targets inside a circular sector centred on the caster's facing, with total opening Angle
 * and radius AttackRange; a range of 0 leaves distance unchecked.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class SectorSkill : EffectSkill
    {
        /// <summary>
        /// Stored in radians; Angle converts degrees in and out, so setting Angle to 90 stores π/2.
        /// </summary>
        protected double AngleRadian = 90;

        public double Angle
        {
            get { return this.AngleRadian / Math.PI * 180; }
            set { this.AngleRadian = value / 180 * Math.PI; }
        }

        protected override void TargetFilter(BattleRole caster, List<SceneObject> targets)
        {
            targets.RemoveAll(target =>
            {
            // 距离的平方
                double targetDisSquared = caster.Position.DistanceSquared(target.Position);
            // 到目标的单位向量
                YKVector2d toTargetDirection = (target.Position - caster.Position).Normalized;

            //  得到被攻击目标方向和扇形方向的夹角余弦值
                double cosAngle = caster.Direction.Dot(toTargetDirection);
                // 角度AngleRadian的余弦值
                double cosAngleRadianHalf = Math.Cos(this.AngleRadian / 2.0);

                // A target is removed when it is at or beyond a nonzero range, or when its angle
                // from the facing is at least half the opening. For example, with a 90-degree
                // sector, a target exactly 45 degrees off has a cosine equal to cos 45 and is
                // removed.
                return (this.AttackRangeSquared != 0 && targetDisSquared >= this.AttackRangeSquared) || cosAngle <= cosAngleRadianHalf;
            });
        }
    }
}

/*
 * Hits targets lying in a straight band ahead of the caster. A target stays when its sideways
 * distance from the facing line is under half of Width and its distance along that line is within
 * AttackRange; a range of 0 removes the length limit.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 射线技能
    /// </summary>
    public class RaySkill : EffectSkill
    {
        /// <summary>
        /// 射线的初始宽度
        /// </summary>
        public double Width = 1;
        protected override void TargetFilter(BattleRole caster, List<SceneObject> targets)
        {
            targets.RemoveAll(target =>
            {
                double targetDis = caster.Position.Distance(target.Position);

                YKVector2d toTargetDirection = target.Position - caster.Position;
                toTargetDirection /= targetDis;

                    //  得到被攻击目标方向和射线方向的夹角余弦值
                double cosAngle = Math.Min(caster.Direction.Dot(toTargetDirection),1); //Prevent Cos>1 
                // 目标在施法者方向,施法者可以选到180度以内（包括180度）
                if (cosAngle > 0)
                {
                    // Example with Width 2 and a target 5 away. At cosine 0.8, the sine is 0.6 and
                    // the sideways distance 3 is not under 1, so the target is removed. At cosine
                    // 0.99, the sideways distance is about 0.71, and the target stays when 4.95²
                    // (24.5) is below the squared range.
                    double cosY = cosAngle; // 角度Y的余弦值
                    double sinY = Math.Sqrt(1 - cosY * cosY); // 角度Y的正弦值

                    // 距离目标点的距离D * 角度所对的高度H < Width / 2 且 距离目标点的距离D < 技能的范围
                    if (targetDis * sinY < this.Width / 2 && (this.AttackRangeSquared == 0 || (targetDis * cosY * targetDis * cosY) < this.AttackRangeSquared))
                    {
                        // 目标在射线上
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                // Reached when the cosine is 0 or less, meaning the target is level with or behind
                // the caster; such targets are always removed.
                return true;
            });
        }
    }
}

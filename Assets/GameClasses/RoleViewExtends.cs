/*
 * Extension that subtracts a clip's damage from the battle role's Hp, clamped at zero; Hp 30 hit
 * for 50 becomes 0.
 */
using System;
using BattleSystem;

namespace Demo
{
    public static class RoleViewExtends
    {
        /// <summary>
        /// 剧情片段里的受击：按片段给出的数值扣角色的兵力（不低于 0）
        /// </summary>
        public static void DecrHPByClip(this RoleView view, int hp)
        {
            BattleRoleData data = view.GetController<BattleRoleController>().BattleRole.Data;
            data[ERoleProperty.Hp] = Math.Max(0, data[ERoleProperty.Hp] - hp);
        }
    }
}

/*
 * Runs a one-second attack that fires a TestSkill at its hit time. It may start only while
 * cooldown slot 1000 reads zero. Starting resets that slot and turns the role toward its aggro
 * target, if it has one.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 用来测试的攻击行为.
    /// 默认持续1秒,在0.55秒的时候释放一个TestSkill.
    /// 冷却时间通过cd manager实现
    /// </summary>
    public class AttackBehavior : Behavior
    {
        public AttackBehavior(double duration = 1, double hitTime = 0.55f)
        {
            Duration = duration;
            AddActionEvent(hitTime, new TestSkill());
        }

        public override bool StartConditionCheck(Avatar avatar)
        {
            var roleAvatar = (BattleRole)avatar;
            return roleAvatar.CdManager.GetCd(1000) == 0;
        }

        public override void OnBehaviorStart(Avatar avatar)
        {
            base.OnBehaviorStart(avatar);
            var roleAvatar = (BattleRole)avatar;
            // The cooldown is 1.5 seconds plus a random double; for example, a roll of 0.3 gives
            // 1.8 seconds.
            roleAvatar.CdManager.SetCd(1000, 1.5 + roleAvatar.Battle.Random.randomDouble());
            if (((BattleRole)avatar).Aggro.Target != null)
            {
                avatar.LookAt(((BattleRole)avatar).Aggro.Target.Position);
            }
        }
    }
}

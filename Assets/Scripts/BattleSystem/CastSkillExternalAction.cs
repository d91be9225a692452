/*
 * Casts one role's super skill on the player's request, naming the role by UUID, which is sent as
 * its decimal text. Nothing happens while auto fight is on.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 外部行动处理者：玩家攻击
    /// </summary>
    public class CastSkillExternalAction : BattleExternalAction
    {
        private ulong _uuid;
        public CastSkillExternalAction(){}
        public CastSkillExternalAction(ulong uuid)
        {
            _uuid = uuid;
        }

        protected override string OnSerialize()
        {
            return _uuid.ToString();
        }

        protected override void OnUnserialize(string data)
        {
            _uuid = ulong.Parse(data);
        }

        public override bool OnAction(Battle battle)
        {
            ThreeKingdomsBattle tkBattle = (ThreeKingdomsBattle)battle;
            if (tkBattle.AutoFight)       //自动战斗的时候禁止玩家主动技能释放
            {
                return false;
            }
            List<BattleRole> roles = battle.Scene.Query<BattleRole>(null, (role) =>
            {
                return role.UUID == _uuid;
            });
            // Zero matches and several matches on the UUID both return false without casting.
            // Otherwise the result is whatever DoBehavior reports.
            if (roles.Count == 1)
            {
                BattleRole role = roles[0];
                return role.DoBehavior(role.BattleBehaviors[EBehaviorType.SuperSkill], true);
            }
            return false;
        }
    }
}

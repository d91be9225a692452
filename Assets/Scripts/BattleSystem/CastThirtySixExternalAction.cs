/*
 * Passes an integer index, sent as decimal text, to the battle's CastThirtySixStratagems and
 * reports that call's result. The request is refused while auto fight is on.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class CastThirtySixExternalAction : BattleExternalAction
    {
        private int _index;
        public CastThirtySixExternalAction() { }
        public CastThirtySixExternalAction(int index)
        {
            _index = index;
        }
        protected override string OnSerialize()
        {
            return _index.ToString();
        }

        protected override void OnUnserialize(string data)
        {
            // int.Parse throws on text that is not a whole number.
            _index = int.Parse(data);
        }

        public override bool OnAction(Battle battle)
        {
            ThreeKingdomsBattle tkBattle = (ThreeKingdomsBattle)battle;
            if (tkBattle.AutoFight)       //自动战斗的时候禁止玩家主动技能释放
            {
                return false;
            }
            return tkBattle.CastThirtySixStratagems(_index);
        }
    }
}

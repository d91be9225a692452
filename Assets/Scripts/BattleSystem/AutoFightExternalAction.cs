/*
 * Turns the battle's auto-fight flag on or off from an external action, carrying the wanted state
 * as the text of a bool.
 */
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 外部行动处理者：主要处理自动战斗的开关
    /// </summary>
    public class AutoFightExternalAction : BattleExternalAction
    {
        private bool _isAuto = false;
        public AutoFightExternalAction()
        {
        }
        public AutoFightExternalAction(bool isAuto)
        {
            _isAuto = isAuto;
        }
        protected override string OnSerialize()
        {
            return _isAuto.ToString();
        }
        protected override void OnUnserialize(string data)
        {
            _isAuto = bool.Parse(data);
        }
        /// <summary>
        /// Only a real change is applied and announced with BattleModeChange. Asking for the state
        /// the battle already has returns false and dispatches nothing.
        /// </summary>
        public override bool OnAction(Battle battle)
        {
            ThreeKingdomsBattle tkBattle = (ThreeKingdomsBattle)battle;
            if (tkBattle.AutoFight != _isAuto)
            {
                tkBattle.AutoFight = _isAuto;
                tkBattle.Scene.DispatchEvent(EBattleEvent.BattleModeChange, _isAuto);
                return true;
            }
            return false;
        }
    }
}

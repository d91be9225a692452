/*
 * Runs at most one duel per battle, between the strongest living, enabled, duel-capable role of
 * the attackers and of the current defender wave. Check counts its own calls as frames since the
 * wave started. Once 450 have passed while the battle is in Fight state, it picks the
 * highest-Strength eligible role on each side and returns true if both sides have one. The caller
 * then runs DoDuel, which switches the battle to Duel state, disables skills and rolls the winner
 * from the Strength gap. Through Trigger.WaitForTrigger it then applies the duel skill to the
 * winner, raises the win, lose and end events, and re-enables skills.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class BattleDuel
    {
        private ThreeKingdomsBattle _battle;
        private BattleSkill _duelSkill;
        private List<BattleRole> _myTeam;
        private List<BattleRole> _enemyTeam;
        /// <summary>
        /// Last seen BattleIndex; a change means a new defender wave, which resets the frame count
        /// and both picks.
        /// </summary>
        private int _battleIndex;
        private int _currentFrame;
        private int _duelTime = 450;
        private int _startFrameCount;
        private BattleRole _leftRole;
        private BattleRole _rightRole;
        /// <summary>
        /// Set by DoDuel and never cleared, so once a duel has happened later waves get none.
        /// </summary>
        private bool _isOnce;
        private bool _isWin;

        public BattleDuel(ThreeKingdomsBattle battle)
        {
            _battle = battle;
            _duelSkill = ConfigManager.Instance.GetConfigFromDic<BattleSkillConfig>(23001).GetObject();
            _myTeam = _battle.Attackers;
            _enemyTeam = _battle.Defensers[0];
        }

        public bool Check()
        {
            if (_battleIndex != _battle.BattleIndex)
            {
                _battleIndex = _battle.BattleIndex;
                _enemyTeam = _battle.Defensers[_battleIndex];
                _currentFrame = 0;
                _leftRole = null;
                _rightRole = null;
            }
            _currentFrame++;
            if (_currentFrame < _duelTime || _battle.State != EBattleState.Fight)
            {
                return false;
            }

            if (_isOnce)
            {
                return false;
            }

            // Strict greater-than keeps the first of equally strong roles, and a pick from an
            // earlier call stays unless a stronger eligible role appears.
            for (int j = 0; j < _myTeam.Count; j++)
            {
                if (_myTeam[j].IsCanDuel && _myTeam[j].Data[ERoleProperty.Hp] > 0 && _myTeam[j].Enable)
                {
                    if (_leftRole == null || (_leftRole != null &&
                        _myTeam[j].Data[ERoleProperty.Strength] > _leftRole.Data[ERoleProperty.Strength]))
                    {
                        _leftRole = _myTeam[j];
                    }
                }
            }
            
            for (int k = 0; k < _enemyTeam.Count; k++)
            {
                if (_enemyTeam[k].IsCanDuel && _enemyTeam[k].Data[ERoleProperty.Hp] > 0 && _enemyTeam[k].Enable)
                {
                    if (_rightRole == null || (_rightRole != null &&
                        _enemyTeam[k].Data[ERoleProperty.Strength] > _rightRole.Data[ERoleProperty.Strength]))
                    {
                        _rightRole = _enemyTeam[k];
                    }
                }
            }

            if (!_isOnce && _leftRole != null && _rightRole != null)
            {
                return true;
            }
            return false;
        }

        private bool GetDuelResult(BattleRole myTeamFlag, BattleRole enemyTeamFlag)
        {
            // Dummy battles always give the win to the attacking side's role.
            if (_battle.BattleType == EBattleType.Dummy)
            {
                return true;
            }

            // Logistic chance on the Strength gap: a gap of 0 gives 0.5, a gap of 200 gives
            // 1/(1+0.1), about 0.91, and a gap of -200 gives about 0.09.
            double ss = myTeamFlag.Data[ERoleProperty.Strength] - enemyTeamFlag.Data[ERoleProperty.Strength];
            double pp = 1 / (1 + Math.Pow(10, -1 * (ss / 200)));
            double r = _battle.Random.randomDouble();
            return r <= pp;
        }

        /// <summary>
        /// Precondition: Check has just returned true, because both picks are used without null
        /// checks here and inside the delayed callback.
        /// </summary>
        public void DoDuel()
        {
            _isOnce = true;
            _battle.SkillUsable = false;
            _battle._state = EBattleState.Duel;
            _isWin = GetDuelResult(_leftRole, _rightRole);
            _battle.Scene.DispatchEvent(EBattleEvent.DuelStart, _battle, _leftRole, _rightRole, _isWin);
            _battle.Trigger.WaitForTrigger(1, delegate
            {
                if (_isWin)
                {
                    _duelSkill.OnEvent(_leftRole, new Dictionary<string, object>());
                    _leftRole.DispatchEvent(EActionEvent.DuelWin, _leftRole);
                    _rightRole.DispatchEvent(EActionEvent.DuelLose, _rightRole);
                }
                else
                {
                    _duelSkill.OnEvent(_rightRole, new Dictionary<string, object>());
                    _rightRole.DispatchEvent(EActionEvent.DuelWin, _rightRole);
                    _leftRole.DispatchEvent(EActionEvent.DuelLose, _leftRole);
                }

                _battle.Scene.DispatchEvent(EBattleEvent.DuelEnd);
                _rightRole.DispatchEvent(EActionEvent.Duel, _rightRole);
                _leftRole.DispatchEvent(EActionEvent.Duel, _leftRole);
                _battle.SkillUsable = true;
            });
        }
    }
}

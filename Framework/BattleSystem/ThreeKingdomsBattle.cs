using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// A battle of one attacking army against one or more defending waves (the army starts at Battlefields[0], Defensers[i] stands at Battlefields[i + 1]).
    /// A round ends when its wave is dead; the next wave then starts; the battle ends when the attackers or the last wave are dead.
    /// </summary>
    public class ThreeKingdomsBattle : Battle
    {
        /// <summary>What the battle's viewers count for one role; the battle itself only creates the table (BattleRecord).</summary>
        public class RoleBattleRecord
        {
            public BattleRole Role;
            public string RoleName;
            public int Camp;
            public int AttackDamage;
            public int SkillDamage;
            public int AffectedDamage;
            public int RecoverNum;
            public int LossTroopNum;
            public int FightInjured;
            public int InjuredTroopNum;
            public int OriginHp;
            public int OriginMaxHp;
            public int OriginTroopHp;

            public RoleBattleRecord(BattleRole role)
            {
                Role = role;
                RoleName = role.Name;
                Camp = role.Camp;
                OriginHp = (int)role.Data[ERoleProperty.Hp];
                OriginMaxHp = (int)role.Data[ERoleProperty.MaxHp];
                OriginTroopHp = Math.Max(1, OriginMaxHp / Math.Max(1, (int)role.Data[ERoleProperty.MaxTroops]));
            }
        }

        public readonly List<BattleRole> Attackers = new List<BattleRole>();
        public readonly List<List<BattleRole>> Defensers = new List<List<BattleRole>>();
        /// <summary>The centre of the army's start, then of each defending wave's position (as BattlePointsConfig numbers them).</summary>
        public readonly YKVector2d[] Battlefields;
        public readonly Dictionary<BattleRole, RoleBattleRecord> BattleRecord = new Dictionary<BattleRole, RoleBattleRecord>();
        public readonly FrameTrigger Trigger = new FrameTrigger();

        public EBattleType BattleType;
        public bool IsCanManual;
        public bool AutoFight;
        public bool powerComparer;
        public bool IsRecordSettlement;
        public bool isDebug;
        public bool SkillUsable = true;
        public EBattleState _state = EBattleState.Run;
        public ThirtySixStratagemsCaster ThirtySixStratagems;
        public ThirtySixStratagemsCaster ThirtySixStratagems2;
        public BattleDuel DuelListener;
        public BattleSynchronousTool BattleRecordListener;

        int _battleIndex;
        int _victorCamp = -1;

        public ThreeKingdomsBattle(BattleScene scene, YKVector2d attackCenter, YKVector2d[] defenseCenters) : base(scene)
        {
            Battlefields = new YKVector2d[defenseCenters.Length + 1];
            Battlefields[0] = attackCenter;
            defenseCenters.CopyTo(Battlefields, 1);
            // skipping the battle (the battle page's Pass dispatches Over): the frames left run at once, to the end that frame by frame would reach
            scene.AddEvent(EBattleEvent.Over, args =>
            {
                while (IsStart && !IsEnd)
                    Update();
            });
        }

        public EBattleState State
        {
            get { return _state; }
        }

        /// <summary>The wave being fought.</summary>
        public int BattleIndex
        {
            get { return _battleIndex; }
        }

        /// <summary>The winning camp (0 attackers, 1 defenders), -1 until the battle ends.</summary>
        public int VictorCamp
        {
            get { return _victorCamp; }
        }

        public void AddAttacks(BattleRole role)
        {
            role.Battle = this;
            Attackers.Add(role);
            Scene.AddObject(role);
            Scene.DispatchEvent(EBattleEvent.AddRole, this, role, 0);
        }

        /// <summary>Adds role to wave index; waves after the first wait disabled for their round.</summary>
        public void AddDefensers(int index, BattleRole role)
        {
            while (Defensers.Count <= index)
                Defensers.Add(new List<BattleRole>());
            role.Battle = this;
            Defensers[index].Add(role);
            Scene.AddObject(role);
            if (index > 0)
                role.Enable = false;
            Scene.DispatchEvent(EBattleEvent.AddRole, this, role, index);
        }

        /// <summary>The player's cast of his own stratagem number index.</summary>
        public bool CastThirtySixStratagems(int index)
        {
            return ThirtySixStratagems.Cast(index);
        }

        protected override void OnBattleStart()
        {
            _StartRound(0);
        }

        protected override void OnBattleUpdate()
        {
            Scene.CountTimers(_Update);
            // the end is told outside the battle's frames, which stop with it: what its listeners start (the result window's loading) runs on the game's time
            if (_victorCamp >= 0)
                End();
        }

        void _Update()
        {
            Trigger.Update();
            List<BattleRole> wave = Defensers.Count > _battleIndex ? Defensers[_battleIndex] : new List<BattleRole>();
            if (_state == EBattleState.Run && (_HasTarget(Attackers) || _HasTarget(wave)))
            {
                _state = EBattleState.Fight;
                Scene.DispatchEvent(EBattleEvent.BattleFight, this, _battleIndex);
            }
            else if (_state == EBattleState.Skill && !_IsCastingSuperSkill(Attackers) && !_IsCastingSuperSkill(wave)
                || _state == EBattleState.Duel && SkillUsable)
            {
                _state = EBattleState.Fight;
            }
            if (DuelListener != null && DuelListener.Check())
                DuelListener.DoDuel();
            if (_state == EBattleState.Fight && SkillUsable)
            {
                if (AutoFight)
                    ThirtySixStratagems.AutoCast();
                ThirtySixStratagems2.AutoCast();
            }

            if (_IsAllDead(Attackers))
            {
                _victorCamp = 1;
            }
            else if (_IsAllDead(wave))
            {
                if (_battleIndex + 1 < Defensers.Count)
                {
                    _StartRound(_battleIndex + 1);
                }
                else
                {
                    _victorCamp = 0;
                }
            }
        }

        protected override void OnBattleEnd()
        {
            if (BattleRecordListener != null)
                summaryList.AddRange(BattleRecordListener.Summary);
        }

        void _StartRound(int index)
        {
            _battleIndex = index;
            _state = EBattleState.Run;
            if (index < Defensers.Count)
            {
                for (int i = 0; i < Defensers[index].Count; i++)
                    Defensers[index][i].Enable = true;
            }
            if (index > 0)
            {
                // the army keeps its formation and marches as far as the new wave stands from the first
                YKVector2d offset = Battlefields[index + 1] - Battlefields[index];
                for (int i = 0; i < Attackers.Count; i++)
                {
                    BattleAI ai = Attackers[i].AI as BattleAI;
                    if (ai != null)
                        ai.SetDestination(ai.Destination + offset);
                }
            }
            Scene.DispatchEvent(EBattleEvent.BattleRoundReady, index);
            Scene.DispatchEvent(EBattleEvent.BattleRoundStart, index);
            Scene.DispatchEvent(EActionEvent.BattleStart, this, index);
        }

        static bool _HasTarget(List<BattleRole> roles)
        {
            for (int i = 0; i < roles.Count; i++)
            {
                if (!roles[i].CheckDeath() && roles[i].Aggro.Target != null)
                    return true;
            }
            return false;
        }

        static bool _IsCastingSuperSkill(List<BattleRole> roles)
        {
            for (int i = 0; i < roles.Count; i++)
            {
                Behavior skill;
                if (roles[i].BattleBehaviors.TryGetValue(EBehaviorType.SuperSkill, out skill) && skill != null && roles[i].CurrentBehavior == skill)
                    return true;
            }
            return false;
        }

        static bool _IsAllDead(List<BattleRole> roles)
        {
            for (int i = 0; i < roles.Count; i++)
            {
                if (!roles[i].CheckDeath())
                    return false;
            }
            return true;
        }
    }
}

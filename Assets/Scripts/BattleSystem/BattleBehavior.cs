/*
 * A configurable action a role can perform, such as its basic attack or its super skill.
 * StartConditionCheck allows it to start only if seal statuses permit, the Enable flag is set and
 * its cooldown is zero. On start, any behavior other than the role's super skill enters cooldown.
 * The super skill instead spends all rage, previews its targets, announces them through events and
 * puts the battle into the skill state. Lookup helpers find a skill action by id among the
 * behavior's action events, or an effect config among its config references.
 */
using YoukiaCore;
using System.Collections.Generic;
using System;

namespace BattleSystem
{
    public class BattleBehavior : Behavior, IConfigurable<BattleBehaviorConfig>
    {
        public long ID;
        public string BehaviorAnim;
        public float[] EffectTimes;
        public string[] BehaviorEffect;
        public string[] ArmyEffect;
        public float[] ArmyDelayTime;
        public long AudioId;
        public float AudioDelayTime;
        public float FocusTime;
        public double Cd;
        public bool Enable = true;

        /// <summary>
        /// Reused buffer for the super skill's target preview, cleared after each use.
        /// </summary>
        private List<SceneObject> _targets = new List<SceneObject>();

        BattleBehaviorConfig _config;
        public BattleBehaviorConfig Config { get { return _config; } }
        public void SetConfig(BattleBehaviorConfig config)
        {
            _config = config;
        }

        public override void OnBehaviorStart(Avatar avatar)
        {
            base.OnBehaviorStart(avatar);
            // A new dictionary on every start, so data from an earlier run is not carried over.
            ProcessData = new Dictionary<string, object>();
            BattleRole Role = avatar as BattleRole;
            Behavior SkillBehavior;
            Role.BattleBehaviors.TryGetValue(EBehaviorType.SuperSkill, out SkillBehavior);
            // Identity comparison: only the exact object registered as this role's super skill
            // takes the skill path.
            if (this != SkillBehavior)
            {
                // Only non-skill behaviors get a cooldown here; the super-skill path sets none.
                Role.CdManager.SetCd(ID, Cd);
            }
            else
            {
                Role.Data[ERoleProperty.Rage] = 0;
                PreGetTargets(Role, ref _targets);
                for (int i = 0; i < _targets.Count; ++i)
                {
                    _targets[i].DispatchEvent((System.Enum)EBattleRoleEvent.RoleSkillHit, FocusTime);
                }
                Role.DispatchEvent((System.Enum)EActionEvent.CastSkill, Role, _targets.Count);
                List<SceneObject> TargetRoleList = new List<SceneObject>();
                // A copy is stored because _targets is cleared just below and reused on the next
                // cast.
                TargetRoleList.AddRange(_targets);
                ProcessData.Add("SkillChooseRoleList", TargetRoleList);
                _targets.Clear();

                avatar.DispatchEvent((System.Enum)EBattleRoleEvent.RoleSkillCast, avatar, this);
                Role.Battle._state = EBattleState.Skill;
            }
        }

        public override bool StartConditionCheck(Avatar avatar)
        {
            BattleRole Role = avatar as BattleRole;
            // Silence blocks the role's basic attack, and SkillSilence below blocks its super
            // skill. Any other behavior is gated only by Enable and its cooldown.
            if (true == Role.StatusCheck((UInt32)EBattleRoleSealStatus.Silence))
            {
                if (Role.BattleBehaviors.ContainsKey(EBehaviorType.Attack) && this == Role.BattleBehaviors[EBehaviorType.Attack])
                {
                    return false;
                }
            }
            if (true == Role.StatusCheck((UInt32)EBattleRoleSealStatus.SkillSilence))
            {
                if (Role.BattleBehaviors.ContainsKey(EBehaviorType.SuperSkill) && this == Role.BattleBehaviors[EBehaviorType.SuperSkill])
                {
                    return false;
                }
            }
            return Enable && Role.CdManager.GetCd(ID) == 0;
        }

        public override void OnBehaviorEnd(Avatar avatar)
        {
            base.OnBehaviorEnd(avatar);
            BattleRole Role = avatar as BattleRole;
            Behavior SkillBehavior;
            Role.BattleBehaviors.TryGetValue(EBehaviorType.SuperSkill, out SkillBehavior);
            if (this == SkillBehavior)
            {
                avatar.DispatchEvent((System.Enum)EBattleRoleEvent.RoleSkillEnd, avatar, this);
            }
        }
        internal void PreGetTargets(BattleRole role, ref List<SceneObject> targetObjects)
        {
            // The seed is read before the target queries and written back afterwards. Any random
            // draws made while previewing targets are rewound.
            int seed = role.Battle.Random.getSeed();
            foreach (List<IActionEvent> skillList in _actionEvents.Values)
            {
                for (int j = 0; j < skillList.Count; ++j)
                {
                    if (skillList[j] is EffectSkill)
                    {
                        (skillList[j] as EffectSkill).GetTargets(role, ref targetObjects);
                    }
                    if (skillList[j] is BombSkill)
                    {
                        (skillList[j] as BombSkill).GetTargets(role, ref targetObjects);
                    }
                }
            }
            role.Battle.Random.setSeed(seed);
        }

        /// <summary>
        /// Returns the first BattleSkill in any event list whose config id matches, or null if none
        /// does.
        /// </summary>
        internal BattleSkill GetSkillById(long id)
        {
            foreach (List<IActionEvent> skillList in _actionEvents.Values)
            {
                for (int j = 0; j < skillList.Count; ++j)
                {
                    if (skillList[j] is BattleSkill && (skillList[j] as BattleSkill).Config.id == id)
                    {
                        return skillList[j] as BattleSkill;
                    }
                }
            }
            return null;
        }

        internal BattleEffectConfig GetEffectById(long id)
        {
            // Searches the config's references in order and returns the first effect config with
            // this id, or null.
            for (int i = 0; i < Config.ConfigRef.Count; ++i)
            {
                if (Config.ConfigRef[i] is BattleEffectConfig && Config.ConfigRef[i].id == id)
                {
                    return Config.ConfigRef[i] as BattleEffectConfig;
                }
            }
            return null;
        }
    }
}

/*
 * Event identifiers for avatars, battle flow, scene objects, bullets, combat actions and battle
 * roles. Each enum takes implicit sequential values, so inserting or reordering members renumbers
 * the members after them, and any value already stored as a number then names a different event.
 */
namespace BattleSystem
{
    public enum EAvatarEvent
    {
        /// <summary>
        /// The explicit 0 is also the default, and the members after it count up by one:
        /// BehaviorStart is 1 and BehaviorEnd is 3.
        /// </summary>
        BehaviorReady = 0,
        BehaviorStart,
        BehaviorActivity,
        BehaviorEnd,
        EffectStart,
        EffectTrigger,
        EffectEnd,
        EffectAdd,
        EffectBeAdd,
        CasterEffectStart,
        CasterEffectEnd,
        StatusChanged,
        RgbChanged,
        EffectCountChange,
        ShowEffectChange,
        Enable,
        Disable,
    }

    public enum EBattleEvent
    {
        BattleStart,
        BattleEnd,
        BattleViewEnd,
        BattleRoundStart,
        BattleRoundReady,
        BattleFight,
        ThirtySixSkillCast,
        DuelStart,
        DuelReady,
        DuelFinish,
        DuelPass,
        DuelEnd,
        AddRole,
        BattleModeChange,
        ShowCardView,
        DuelShowAttack,
        Over,
        BeginSolo,
        StartSolo,
        EndSolo,
        EndInit,
        RunStart,
    }

    public enum ESceneEvent
    {
        ObjectAdd,
        ObjectRemove,
    }

    public enum EBulletEvent
    {
        BulletAdd,
        BulletDispose,
    }

    /// <summary>
    /// BattleStart is the last member and has value 35, so a new member placed anywhere before it
    /// changes BattleStart's number.
    /// </summary>
    public enum EActionEvent
    {
        BeHurt,
        Hurt,
        Dodge,
        BeCrit,
        BeHit,
        BeKilledByAtk,
        AtkBeHit,
        AtkBeDodge,
        AtkBeCrit,
        AtkBeKill,
        DodgeBySkill,
        BeCritBySkill,
        BeHitBySkill,
        BeKilledBySkill,
        SkillBeHit,
        SkillBeDodge,
        SkillBeCrit,
        SkillBeKill,
        SkillChooseTarget,
        SkillChooseMyTeam,
        SkillChooseEnemyTeam,
        Kill,
        BeKilled,
        CastSkill,
        CastStrategy,
        TeamCastStrategy,
        EnemyCastStrategy,
        BeHurtByStrategy,
        TeamMemberDead,
        EnemyTeamMemberDead,
        RoleDead,
        DuelWin,
        DuelLose,
        Duel,
        BattleFight,
        BattleStart,
    }

    /// <summary>
    /// ShowRoleOutLine is 13, and every member takes its position as its value.
    /// </summary>
    public enum EBattleRoleEvent
    {
        RoleDead,
        RoleDamaged,
        RoleDodge,
        RoleSkillCast,
        RoleSkillEnd,
        RoleHealed,
        RoleBuffed,
        RoleSkillHit,
        ShieldAdd,
        ShieldRemove,
        ShieldConsume,
        ShieldBreak,
        RoleTotalAvoidence,
        ShowRoleOutLine,
    }
}

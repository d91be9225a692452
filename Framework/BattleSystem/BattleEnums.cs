namespace BattleSystem
{
    /// <summary>Status mask bits named with their values (ERoleStatus.Shield, ERoleStatus.IgnoreRestraint).</summary>
    public enum EStatusMask : uint
    {
        Shield_262144 = 262144,
        NullCounteractEffect_2097152 = 2097152,
    }

    /// <summary>What went unusual with a hit (EAttackCorrectionMask.Dodge, Crit).</summary>
    public enum EBattleBriefErrorKind : uint
    {
        Dodge_1 = 1,
        Crit_2 = 2,
    }

    /// <summary>Status bits that forbid a behaviour: Silence the attack (ERoleStatus.Silence), SkillSilence the super skill.</summary>
    public enum EBattleRoleSealStatus : uint
    {
        Silence = 1 << 16,
        SkillSilence = 1 << 6,
    }

    public enum TrackBulletType
    {
        TrackBullet_0,
        TrackBullet_1,
        TrackBullet_2,
    }
}

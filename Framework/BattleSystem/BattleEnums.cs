namespace BattleSystem
{
    /// <summary>Status bits that forbid a behaviour: Silence the attack (ERoleStatus.Silence), SkillSilence the super skill.</summary>
    public enum EBattleRoleSealStatus : uint
    {
        /// <summary>
        /// Single bits that can be combined into one mask, so test them with &amp;.
        /// </summary>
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

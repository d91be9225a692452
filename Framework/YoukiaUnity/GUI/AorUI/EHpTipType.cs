namespace YoukiaUnity.GUI.AorUI
{
    /// <summary>The kind of a number that floats over a unit in battle.</summary>
    public enum EHpTipType
    {
        Normal,
        Damage,
        Crit,
        Critical,
        DoubleCrit,
        DoubleDamage,
        Heal,
        Dodge,
        TotalAvoidence,
        Skill,
        SkillCrit,
        DamageSkill,
        CritDamageSkill,
        FireDamageSkill,
        CritFireDamageSkill,
    }
}

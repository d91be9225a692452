/*
 * Three kinds of death. Attack is 0, so an unset value reads as Attack.
 */
namespace YoukiaCore.Battle
{
    /// <summary>
    /// 小兵的死法：普攻、技能、器械
    /// </summary>
    public enum ETroopDeath
    {
        Attack,
        Skill,
        Ordnance,
    }
}

// commanderType of the role config; weapon sid / 1000 (order as BattleSystem.EArmsType: foot, lancer, rider, archer).
public enum SoldierType
{
    /// <summary>
    /// Integer division, for example sid 3005 / 1000 = 3, which is Cavalryman.
    /// </summary>
    None,
    Tank,
    Pikeman,
    Cavalryman,
    Archer
}

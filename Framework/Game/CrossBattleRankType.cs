// The rank window's tabs 0..2 are the person ranks; the group ranks follow.
public enum CrossBattleRankType
{
    Score,
    AttackCity,
    Feats,
    GroupScore,
    GroupAttackCity,
    GroupFeats
}

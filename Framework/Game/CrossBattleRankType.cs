public enum CrossBattleRankType
{
    GroupScore,
    Score,
    AttackCity,
    Feats,
    GroupAttackCity,
    GroupFeats
}

public enum eSceneType
{
    PVE,
    Sociaty,
    BattleReport,
    end
}

/// <summary>
/// The loading's scene type; a report's replay is 0: BattleStage starts its battle after a loading of PVE, Sociaty or 0
/// </summary>
public enum eSceneType
{
    /// <summary>
    /// BattleReport is 0, PVE 1, Sociaty 2 and end 3.
    /// </summary>
    BattleReport,
    PVE,
    Sociaty,
    end
}

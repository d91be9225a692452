/// <summary>
/// CrossBattle states, numbered 0 (Closed) to 7 (preparing) in declaration order.
/// </summary>
public enum CrossBattleState
{
    Closed,
    RestClearData,
    ClearState,
    Rest,
    SynData,
    SynData2,
    Opened,
    preparing
}

/// <summary>
/// Mail button tabs numbered zero to two; the trailing end member equals their count, three.
/// </summary>
public enum MailBtnType
{
    BattleReport,
    System,
    Normal,
    end,
}

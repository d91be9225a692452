namespace YoukiaUnity.GUI.Binders
{
    /// <summary>What a battle report's title is about.</summary>
    public enum BattleReportType
    {
        Null,
        Battle,
        Collection,
        Investigation,
        Garrision,
        LookFor,
    }
}

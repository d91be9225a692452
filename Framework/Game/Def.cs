// The members of Def that the files read but the first-commit Def.cs does not hold.
public partial class Def
{
    // AorUIManager.GetLayerById ids: 0 holds the pages (TS_MainPage, MapViewPage ...).
    public enum LayerID
    {
        UIPanelLayer = 0
    }

    /// <summary>
    /// Path of the union row prefab. Moving or renaming that prefab breaks loading.
    /// </summary>
    public const string PATH_CROSS_RANK_UNION_ITEM = "TSUprefabs/CrossBattleView/CrossBattleRankWindow/CrossBattleRank_UnionItem";
}

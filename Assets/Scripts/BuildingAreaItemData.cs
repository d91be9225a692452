/// <summary>
/// Holds one building area slot: its id, the building placed on it and the area's config. It
/// answers questions about that slot: its display order, whether it is empty, whether it can be
/// built or upgraded, and which model path to render. Building is gated on the lord mansion's level
/// against the config's precondition. Upgrading needs both the building's own level check and
/// enough bag items for its upgrade cost.
/// </summary>
public class BuildingAreaItemData
{
    public long BuildingAreaSID;
    public BuildingItemData BuildingItemData;
    public BuildingAreaConfig BaseConfig;

    public BuildingAreaItemData(long _BuildingAreaSID, BuildingItemData _BuildingItemData, BuildingAreaConfig _BaseConfig)
    {
        this.BuildingAreaSID = _BuildingAreaSID;
        this.BaseConfig = _BaseConfig;
        this.BuildingItemData = _BuildingItemData;

    }

    /// <summary>
    /// Returns a sort key for the building type. Types listed in the switch return at once, so the
    /// category checks below only run for other types. For example, Barrack sorts first with 1 and
    /// WeaponFactory gets 11.
    /// </summary>
    public int GetBuildingLinkSortID()
    {
        BuildingSID buildSID = (BuildingSID)BuildingItemData.SID;
        switch (buildSID)
        {
            case BuildingSID.Invalides:
                return 2;
            case BuildingSID.Barrack:
                return 1;
            case BuildingSID.Armoury:
                return 3;
            case BuildingSID.StrategyAcademy:
                return 5;
            case BuildingSID.TechnologyAcademy:
                return 4;
            case BuildingSID.DefensiveWall:
                return 6;
            case BuildingSID.Mintage:
                return 7;
            case BuildingSID.WeaponFactory:
                return 11;
            case BuildingSID.Treasury:
                return 10;
            case BuildingSID.WareHouse:
                return 8;
            case BuildingSID.BlackMarket:
                return 9;

        }
        // Cropland, sawmill, stone pit, iron mine and house buildings get 13 to 17 in that order,
        // and anything else gets 18.
        if (BuildingManager.Inst.IsCroplandBuilding(buildSID))
            return 13;
        if (BuildingManager.Inst.IsSawmillBuilding(buildSID))
            return 14;
        if (BuildingManager.Inst.IsStonePitBuilding(buildSID))
            return 15;
        if (BuildingManager.Inst.IsIronMineBuilding(buildSID))
            return 16;
        if (BuildingManager.Inst.IsHouseBuilding(buildSID))
            return 17;
        return 18;
    }
    public bool IsEmptyArea()
    {
        // An SID of -1 marks an area with no building on it.
        return BuildingItemData.SID == -1;
    }
    public bool IsCanBuild()
    {
        var mansionInfo = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.LordMansion);
        // Buildable once the mansion level reaches the precondition; for example, LV 5 with
        // Precondition 5 passes.
        return mansionInfo.LV >= BaseConfig.Precondition;
    }
    public bool IsCanUpgrade()
    {
        string errorInfo;
        int errorCode;
        // The resource cost is checked only after the level check passes, and the error outputs
        // are discarded.
        if (BuildingItemData.IsCanPromoteLV(out errorInfo, out errorCode))
        {
            if (BagManager.Inst.CheckItemCountEnough(BuildingItemData.GetUpgradeResourceCost(), false, 1))
            {
                return true;
            }
        }
        return false;
    }

    public string GetRenderModelAddr()
    {
        // Areas whose config still needs building render the config's scene model instead of the
        // building's own model.
        if (BaseConfig.IsNeedBuild)
            return BaseConfig.SceneModePath;
        return BuildingItemData.GetRenderModelAddr();
    }

    public string GetRenderModelAddrTail()
    {
        // Buildings outside these five categories get an empty tail.
        if (BuildingManager.Inst.IsHouseBuilding((BuildingSID)BuildingItemData.SID))
            return "minju";
        if (BuildingManager.Inst.IsCroplandBuilding((BuildingSID)BuildingItemData.SID))
            return "nongtian";
        if (BuildingManager.Inst.IsIronMineBuilding((BuildingSID)BuildingItemData.SID))
            return "kuangchang";
        if (BuildingManager.Inst.IsSawmillBuilding((BuildingSID)BuildingItemData.SID))
            return "famuchang";
        if (BuildingManager.Inst.IsStonePitBuilding((BuildingSID)BuildingItemData.SID))
            return "caishichang";
        return "";
    }
}

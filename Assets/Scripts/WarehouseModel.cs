/*
 * Lazy singleton that answers warehouse questions for the UI. Each call reads the warehouse
 * building's data fresh from BuildingManager, forwards limit queries to it, and computes overflow
 * from the player's counts.
 */
using System;
using YoukiaUnity.GUI;

public class WarehouseModel : ModelBase
{
    static WarehouseModel instance;

    public static WarehouseModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new WarehouseModel();
            }
            return instance;
        }
    }

    public WarehouseData Data
    {
        get {
            // The building model is cast with as, so a result that is not WarehouseData gives
            // null.
            return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WareHouse) as WarehouseData;
        }
    }

    #region 两类上限
    /// <summary>
    /// 保护上限
    /// </summary>
    public long GetNowLvProtectedLimit(ResType type) {
        return Data.GetProtectedLimit(type);
    }

    /// <summary>
    /// 溢出量
    /// </summary>
    public long GetNowLvOverflowLimit(ResType type)
    {
       return Data.GetOverFlow(type);
    }

    /// <summary>
    /// 存储上限
    /// </summary>
    public long GetNowLvStorageLimit(ResType type)
    {
        return Data.GetStorageLimit(type);
    }
    
    /// <summary>
    /// 超出仓库存储上限量
    /// </summary>
    public long OverflowCount(ResType type)
    {     
        // Same split as the warehouse rows: the count minus the count of the type from
        // GetSafeResType, minus the storage limit. For example, 12000 and 2000 with a limit of
        // 10000 give 0.
        long safeCount = PlayerModel.Inst.GetCoinCount(type);
        ResType safeType = GameUtils.GetSafeResType(type);
        long count = PlayerModel.Inst.GetCoinCount(safeType);
        long lSafeNum = safeCount - count;
        long lStorageLimit = GetNowLvStorageLimit(type);
        return lSafeNum - lStorageLimit;
    }

    /// <summary>
    /// 是否超出仓库存储上限
    /// </summary>
    public bool IsOverflow(ResType type)
    {
        // Zero counts as overflow, so reaching the limit exactly already returns true.
        return OverflowCount(type) >= 0;
    }

    #endregion

    public void OpenPanel()
    {
        // At level 0, a floating message is shown instead of the window.
        if (Data.LV == 0)
        {
             PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"));
             return;
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.WarehouseWindow);
    }
    /// <summary>
    /// 是否强制溢出检测
    /// </summary>
    /// <returns>The need overflow check.</returns>
    /// <param name="type">Type.</param>
    public bool IsNeedOverflowCheck(ResType type){
        return Data.IsNeedOverflowCheck (type);
    }
}

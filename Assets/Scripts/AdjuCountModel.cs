/*
 * Holds the shared state for an add/subtract count window. OpenPanel passes its six arguments to
 * InitData, which fills in the shown item, the count limit, the button text, the confirm callback,
 * the cost item and the cost function. It then opens the window, which can read these back through
 * Inst. ClearData empties most of them.
 */
using System;
using YoukiaCore;
using YoukiaCore.Cocos;

/// <summary>
/// 加减操作符窗口
/// </summary>
public class AdjuCountModel
{
    private static AdjuCountModel instance;

    /// <summary>
    /// 要显示的物品
    /// </summary>
    private ItemData showdata;

    /// <summary>
    /// 可以操作的数量
    /// </summary>
    private int maxCount;

    /// <summary>
    /// //花费的物品
    /// </summary>
    private ItemData costData;

    public static AdjuCountModel Inst
    {
        get
        {
            if (AdjuCountModel.instance == null)
                AdjuCountModel.instance = new AdjuCountModel();
            return AdjuCountModel.instance;
        }
    }

    /// <summary>
    /// 确定按钮显示文字
    /// </summary>
    public string btnName;

    public ItemData ShowData
    {
        get { return this.showdata; }
    }

    public int MaxCount
    {
        get { return this.maxCount; }
    }

    public ItemData CostData
    {
        get { return this.costData; }
    }

    public Func<int, int> CostFunc;

    public Action<ItemData, int> sureClick;

    public int nowChooseCount;

    public void InitData(params object[] arg)
    {
        // This is set to 1 before the argument check, so even a call with no arguments restarts
        // the choice at one.
        this.nowChooseCount = 1;

        if (arg == null || arg.Length == 0)
            return;

        // A first argument of the wrong type is only logged; the as-cast below then stores null.
        if (!(arg[0] is ItemData))
            Log.Warning("传入参数错误！");

        this.showdata = arg[0] as ItemData;

        if (arg.Length > 1)
            this.maxCount = (int)arg[1];

        if (arg.Length > 2)
        {
            this.btnName = arg[2] as string;
        }

        if (arg.Length > 3)
        {
            this.sureClick = arg[3] as Action<ItemData, int>;
        }

        if (arg.Length > 4)
        {
            this.costData = arg[4] as ItemData;
        }

        if (arg.Length > 5)
        {
            this.CostFunc = arg[5] as Func<int, int>;
        }
    }

    public void ClearData()
    {
        this.showdata = null;
        this.maxCount = 0;
        this.costData = null;
        this.CostFunc = null;
        this.sureClick = null;
    }

    public void OpenPanel(ItemData data, int count, string btnName, Action<ItemData, int> sureBtn, ItemData ShowItem = null, Func<int, int> calcCost = null)
    {
        // ShowItem lands in slot four, so it becomes CostData.
        InitData(data, count, btnName, sureBtn, ShowItem, calcCost);
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.AdjuCountWindow);
    }
}

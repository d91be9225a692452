using System;
using YoukiaCore;

/// <summary>
/// One row per shop. Its showType is a single int, while ShopGoodsConfig.showType is an Int32
/// array.
/// </summary>
[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员丁", false)]
public class ShopConfig : Config
{
    #region 配置格式
    /// <summary>
    /// 商店名
    /// </summary>
    [YoukiaCore.ConfigComment("商店名")]
    public readonly string title;                //商店名
    
    /// <summary>
    /// 显示位置 1:市场 2:商城
    /// </summary>
    [YoukiaCore.ConfigComment("显示位置 1:市场 2:商城")]
    public readonly int showType;                
    /// <summary>
    /// 显示的标签分类
    /// </summary>
    [YoukiaCore.ConfigComment("显示的标签分类")]
    public readonly int[] showTagType;
    /// <summary>
    /// 商店图标
    /// </summary>
    [YoukiaCore.ConfigComment("商店图标")]
    public readonly string shopIcon;      

    /// <summary>
    /// 更新时间
    /// </summary>
    [YoukiaCore.ConfigComment("更新时间")]
    public readonly string[] refreshTime;     

    /// <summary>
    /// 刷新消耗
    /// </summary>
    [YoukiaCore.ConfigComment("刷新消耗")]
    public readonly int[] spend;

    /// <summary>
    /// 持续(开放)时间
    /// </summary>
    [YoukiaCore.ConfigComment("持续(开放)时间")]
    public readonly int DurationTime;              
    
    /// <summary>
    /// 使用货币
    /// </summary>
    [YoukiaCore.ConfigComment("使用货币")]
    public readonly int useResType;
    #endregion
}

/// <summary>
/// One sellable entry. Per its note, price is an array keyed by purchase count, so repeated buys
/// read different entries.
/// </summary>
[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员丁", false)]
public class ShopGoodsConfig : Config
{
    #region 配置格式
    /// <summary>
    /// 道具id
    /// </summary>
    [YoukiaCore.ConfigComment("道具id")]
    public readonly Int64 goodsId;

    /// <summary>
    /// 商品数量
    /// </summary>
    [YoukiaCore.ConfigComment("商品数量")]
    public readonly Int32 count;

    /// <summary>
    /// 商品分类
    /// </summary>
    [YoukiaCore.ConfigComment("商品分类")]
    public readonly Int32[] showType;

    /// <summary>
    /// 花费货币类型
    /// </summary>
    [YoukiaCore.ConfigComment("花费货币类型")]
    public readonly Int32 priceType;

    /// <summary>
    /// 购买次数对应的价格
    /// </summary>
    [YoukiaCore.ConfigComment("购买次数对应的价格")]
    public readonly Int32[] price;

    /// <summary>
    /// 限购次数
    /// </summary>
    [YoukiaCore.ConfigComment("限购次数")]
    public readonly Int32[] limitCount;

    /// <summary>
    /// 排序Id
    /// </summary>
    [YoukiaCore.ConfigComment("排序Id")]
    public readonly Int32 sort;

    /// <summary>
    /// 默认折扣
    /// </summary>
    [YoukiaCore.ConfigComment("默认折扣")]
    public readonly Int32 discount;

    /// <summary>
    /// Stored in ten-thousandths: 8000 gives 0.8 and 10000 gives 1.0. Float division avoids integer
    /// truncation.
    /// </summary>
    public float Discount
    {
        // No clamping, so values above 10000 give a factor above 1.
        get { return discount / 10000f; }
    }

    /// <summary>
    /// VIP限购等级
    /// </summary>
    [YoukiaCore.ConfigComment("VIP限购等级")]
    public readonly Int32 vipLevelLimit;

    #endregion
}

/*
 * Holds plain data for the treasure screens. TreasureShowPair groups TreasurePair entries under a
 * level. TreasurePair bundles the configs and the owned blueprint data behind one craftable
 * treasure. TreasureQualityPair groups owned treasures by quality and derives a colored display
 * name and an icon sprite name from that quality.
 */
using System.Collections.Generic;

/// <summary>
/// Treasure展示界面组页面用的Show类 和TreasurePair组合 肉眼对应配置
/// </summary>
public class TreasureShowPair
{
    /// <summary>
    /// Level this group is shown under.
    /// </summary>
    public int LV;
    public List<TreasurePair> ContainTreasure;

    // 创建时默认持有一个空列表
    public TreasureShowPair(int _LV)
    {
        LV = _LV;
        ContainTreasure = new List<TreasurePair>();
    }

}

/// <summary>
/// 某件宝物的配置包括 宝物本身的 配置 以合成的配置。
/// 以及右侧合成描述需要的 BluePrint图的 配置和玩家当前拥有状况的数据
/// </summary>
public class TreasurePair
{
    // 宝物的配置
    public EquipConfig Treasure;
    // 合成配置
    public CompoundConfig ThisCompoundConfig;
    // 合成此Item需要的蓝图Item 的配置
    public ItemConfig BluePrint;
    // 玩家拥有的此蓝图物品的数据
    public ItemData CurBluePrintOwnData;

    /// <summary>
    /// Not set by the constructor; null until other code assigns a row widget.
    /// </summary>
    public ItemPref ShowItemPref;

    /// <summary>
    /// Takes its parameters in a different order from the fields it sets: compound config first,
    /// then treasure, blueprint and owned data.
    /// </summary>
    public TreasurePair(CompoundConfig _CompoundConfig , EquipConfig _EquipConfig , ItemConfig _BluePrint , ItemData _CurOwnData)
    {
        this.Treasure = _EquipConfig;
        this.BluePrint = _BluePrint;
        this.CurBluePrintOwnData = _CurOwnData;
        this.ThisCompoundConfig = _CompoundConfig;
    }
}

/// <summary> 宝物系统用到的类 宝物按照品质分类 
/// 此类存合成用的类型   key值是 宝物品质(int) value是拥有该品质宝物的数据
/// </summary>
public class TreasureQualityPair
{
    public int Quality;
    public List<EquipData> TheQualityTreasures;

    public TreasureQualityPair(int _Quality)
    {
        this.Quality = _Quality;
        this.TheQualityTreasures = new List<EquipData>();
    }

    public string Name
    {
        // The localization key is built from the number: quality 3 looks up
        // "TreasureNameByIntQuality3". The result is then wrapped in that quality's color.
        get { return ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(Quality) , Lang.Get("TreasureNameByIntQuality" + Quality)); }
    }

    public string GetLoadIconName
    {
        get
        {
            string tempText = "";
            // Qualities without a case here leave the result as an empty string.
            switch (Quality)
            {
                case (int)eEquipmentQuality.purple:
                    tempText = "Treasury_Red";
                    break;
                case (int)eEquipmentQuality.gold:
                    tempText = "Treasury_Yelloow";
                    break;
                case (int)eEquipmentQuality.orange:
                    tempText = "Treasury_Purse";
                    break;
                case (int)eEquipmentQuality.blue:
                    tempText = "Treasury_Blue";
                    break;
                case (int)eEquipmentQuality.green:
                    tempText = "Treasury_Green";
                    break;
                case (int)eEquipmentQuality.white:
                    tempText = "Treasury_Red";
                    break;
            }
            return tempText;
        }
    }

}

/// <summary>
/// Reads a VIP-limited lottery's config and hands it to WineShopModel under
/// LotteryType.Hero_GoldLottery_High. InitActivityInfo takes six integers in a fixed order from
/// config element [0][1]: two award item ids, the single and ten-draw costs, and two VIP
/// thresholds. It then registers the activity sid and the first award item with the model and
/// refreshes the model's activity state. InitActivityUserInfo passes user element [1] to the model
/// as lottery timing data, and the two Desc methods describe the award items for display.
/// </summary>
public class ActivityDataVipLimitLottery : ActivityDataBase
{
    public int m_nLotteryAwardItem_1;
    public int m_nLotteryAwardItem_2;
    public int m_nVipLimit_Watch;
    public int m_nVipLimit_Use;
    public int m_nLotteryOnceCost;
    public int m_nLotteryTenTimesCost;
    public ActivityDataVipLimitLottery()
    {

    }

    public override void InitActivityInfo(ErlArray _erlArray)
    {
        YoukiaCore.Log.Warning("ActivityDataVipLimitLottery InitActivityInfo:" + _erlArray.getValueString());
        
        base.InitActivityInfo(_erlArray);

        ErlArray Erlarray_config = _erlArray.Value[0] as ErlArray;
        ErlArray Erlarray_config_1 = Erlarray_config.Value[1] as ErlArray;
        // The post-incremented index reads elements 0 to 5 in turn, so the order of these
        // assignments must match the server layout.
        int __index = 0;
        m_nLotteryAwardItem_1 = GameUtils.Str2Int(Erlarray_config_1.Value[__index++].getValueString());
        m_nLotteryAwardItem_2 = GameUtils.Str2Int(Erlarray_config_1.Value[__index++].getValueString());
        m_nLotteryOnceCost = GameUtils.Str2Int(Erlarray_config_1.Value[__index++].getValueString());
        m_nLotteryTenTimesCost = GameUtils.Str2Int(Erlarray_config_1.Value[__index++].getValueString());
        m_nVipLimit_Watch = GameUtils.Str2Int(Erlarray_config_1.Value[__index++].getValueString());
        m_nVipLimit_Use = GameUtils.Str2Int(Erlarray_config_1.Value[__index++].getValueString());

        WineShopModel.Instance.UpdateLotteryDataSid(LotteryType.Hero_GoldLottery_High, sid);
        WineShopModel.Instance.UpdateLotteryDataGiftSid(LotteryType.Hero_GoldLottery_High, m_nLotteryAwardItem_1);
        WineShopModel.Instance.UpdateWineShopActivity();
    }

    public override void InitActivityUserInfo(ErlArray _erlArray)
    {
        base.InitActivityUserInfo(_erlArray);

        ErlArray Erlarray_UserData = _erlArray.Value[1] as ErlArray;

        WineShopModel.Instance.UpdateLotteryDataTime(LotteryType.Hero_GoldLottery_High, Erlarray_UserData);
    }

    /// <summary>
    /// Builds a throwaway ItemData of count 1 for the first award item and puts its name, coloured
    /// by quality, into the localized description; GetLotteryGetItemDesc_2 does the same for the
    /// second item under its own text key.
    /// </summary>
    public string GetLotteryGetItemDesc_1()
    {
        ItemData data = ItemData.GetNewItemData(m_nLotteryAwardItem_1, null, 1);
        return Lang.get("WineShop_HighQualityAwardDesc_1", ColorTools.HandlerTextAddColorForquality(data.baseData.quality, data.baseData.name));
    }

    public string GetLotteryGetItemDesc_2()
    {
        ItemData data = ItemData.GetNewItemData(m_nLotteryAwardItem_2, null, 1);
        return Lang.get("WineShop_HighQualityAwardDesc_2", ColorTools.HandlerTextAddColorForquality(data.baseData.quality, data.baseData.name));
    }
}

/*
 * Row for one recharge option: name, rate and amount as strings, description texts, first double
 * and visibility flags, platform type, gift count and starter gift type.
 */
using YoukiaCore;

public class RechargeConfig : Config {
    public readonly string name;
    public readonly string rate;
    public readonly string amount;
    public readonly string desc1;
    public readonly string desc2;

    public readonly bool firstDouble;
    public readonly bool visible;
    public readonly bool chargedVisible;

    /// <summary> 平台类型 </summary>
    public readonly int type;

    public readonly int giftCount;

    /// <summary>　新手礼包类型 </summary> 
    public readonly int groomType;

    public readonly string desc3;
} // RechargeConfig

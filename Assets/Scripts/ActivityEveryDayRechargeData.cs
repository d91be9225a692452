/*
 * One daily recharge tier, parsed from a five-element tuple: sid, total amount, then the optional,
 * fixed and extra award lists. The constructor does not set State, so it stays 0 until something
 * assigns it.
 */
using System.Collections.Generic;
using YoukiaCore;

public class ActivityEveryDayRechargeData
{
    public int Sid;
    /// <summary>
    /// 总共充值金额
    /// </summary>
    public int AllCount;
    //0不能领取 1可领取 2已领取
    public int State;
    /// <summary>
    /// 可选择奖励列表
    /// </summary>
    public List<AwardData> OptionalPreAwardDataList;
    /// <summary>
    /// 固定奖励列表
    /// </summary>
    public List<AwardData> FixedPreAwardDataList;
    /// <summary>
    /// 额外获得奖励
    /// </summary>
    public List<AwardData> ExtraPreAwardDataList;
    public ActivityEveryDayRechargeData(ErlArray erlArray)
    {
        Sid = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        AllCount = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        OptionalPreAwardDataList = PlayerModel.Inst.ParseAward(erlArray.Value[2] as ErlArray, PlayerBagType.Object);
        FixedPreAwardDataList = PlayerModel.Inst.ParseAward(erlArray.Value[3] as ErlArray, PlayerBagType.Object);
        ExtraPreAwardDataList = PlayerModel.Inst.ParseAward(erlArray.Value[4] as ErlArray, PlayerBagType.Object);
    }
}

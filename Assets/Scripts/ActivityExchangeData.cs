/*
 * One exchange entry: sid, the required items, the exchange limit, a list of target award lists
 * (one per element of [3]), and an optional discount. The constructor does not set CurrentCount,
 * so it stays 0 until assigned.
 */
using System.Collections.Generic;
using YoukiaCore;
using System;
public class ActivityExchangeData
{
    public int Sid;
    /// <summary>
    /// 兑换条件
    /// </summary>
    public List<AwardData> ConditionList;
    /// <summary>
    /// 兑换目标列表
    /// </summary>
    public List<List<AwardData>> TargetPreAwardDataList;
    /// <summary>
    /// 折扣
    /// </summary>
    public int Discount;
    //当前兑换次数
    public int CurrentCount;
    //总共兑换次数
    public int AllCount;
    public ActivityExchangeData(ErlArray erlArray)
    {
        Sid = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        ConditionList = PlayerModel.Inst.ParseAward(erlArray.Value[1] as ErlArray, PlayerBagType.Object);
        AllCount = GameUtils.Str2Int(erlArray.Value[2].getValueString());
        TargetPreAwardDataList = new List<List<AwardData>>();
        ErlArray targetList = erlArray.Value[3] as ErlArray;
        for (int i = 0, max = targetList.Value.Length; i < max; i++)
        {
            List<AwardData> targetPreAwardData = PlayerModel.Inst.ParseAward(targetList.Value[i] as ErlArray, PlayerBagType.Object);
            TargetPreAwardDataList.Add(targetPreAwardData);
        }
        // The discount is read only when a fifth element exists. A value of 100 is stored as 0, so
        // 100 and a missing value both end up as 0, while 80 stays 80.
        if(erlArray.Value.Length>4)
        {
            Discount = GameUtils.Str2Int(erlArray.Value[4].getValueString());
            if(Discount==100)
            {   
                Discount = 0;
            }
        }
    }
}

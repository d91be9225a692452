/*
 * One cumulative recharge tier: sid, threshold amount and award list, read from positions 0 to 2.
 * ItemState starts at 1, since the constructor does not set it.
 */
using System.Collections.Generic;
using YoukiaCore;

public class TotalActivityRechargeData
{
    public int Sid;
    /// <summary>
    /// 总共充值金额
    /// </summary>
    public int AllCount;
    /// <summary>
    /// 物品奖励列表
    /// </summary>
    public List<AwardData> PreAwardDataList;
    /// <summary>
    /// 物品的状态，
    /// </summary>
    public int ItemState = 1;

    public TotalActivityRechargeData(ErlArray erlArray)
    {
        Sid = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        AllCount = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        PreAwardDataList = PlayerModel.Inst.ParseAward(erlArray.Value[2] as ErlArray, (int)PlayerBagType.Object);
    }
}

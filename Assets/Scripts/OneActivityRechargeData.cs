/*
 * One single-recharge tier: sid, per-payment amount, award list, and allowed claim count, read
 * from positions 0 to 3. GotTimes and CurrentCount are not set by the constructor. ItemState
 * starts at 1.
 */
using System.Collections.Generic;
using YoukiaCore;

public class OneActivityRechargeData
{
    public int Sid;
    /// <summary>
    /// 单笔充值金额
    /// </summary>
    public int RMB;
    //已领取的单笔充值次数
    public int GotTimes;
    //已经充值的金额
    public int CurrentCount;
    //总共单笔充值次数
    public int AllCount;
    /// <summary>
    /// 物品奖励列表
    /// </summary>
    public List<AwardData> PreAwardDataList;
    /// <summary>
    /// 物品的状态，
    /// </summary>
    public int ItemState = 1;

    public OneActivityRechargeData(ErlArray erlArray)
    {
        Sid = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        RMB = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        PreAwardDataList = PlayerModel.Inst.ParseAward(erlArray.Value[2] as ErlArray, (int)PlayerBagType.Object);
        AllCount = GameUtils.Str2Int(erlArray.Value[3].getValueString());
    }
}

/*
 * One sign-in entry, made of a sid and an award list read from positions 0 and 1. ItemState starts
 * at eItemstate.CANNOT until changed.
 */
using System.Collections.Generic;
using YoukiaCore;

public class TimeSignInActivityRechargeData
{
    public int Sid;
    /// <summary>
    /// 物品奖励列表
    /// </summary>
    public List<AwardData> PreAwardDataList;
    /// <summary>
    /// 等于eItemstate.CANNOT不能领取，等于eItemstate.CAN;可以领取，等于eItemstate.HAVE_HAD;已经领取
    /// </summary>
    public eItemstate ItemState = eItemstate.CANNOT;
    public TimeSignInActivityRechargeData(ErlArray erlArray)
    {
        Sid = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        PreAwardDataList = PlayerModel.Inst.ParseAward(erlArray.Value[1] as ErlArray, (int)PlayerBagType.Object);
    }
}

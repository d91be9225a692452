/*
 * One level-banded drop entry. Order and type come from the caller. The low and high level bounds
 * and the award list are read from positions 0, 1 and 2 of the tuple, with awards parsed as
 * object-bag items.
 */
using System.Collections.Generic;
using YoukiaCore;

public class ActivityDropData
{
    // 排序
    public int Order;
    public int Type;
    public int LowLevel;
    public int HightLevel;
    /// <summary>
    /// 物品奖励列表
    /// </summary>
    public List<AwardData> PreAwardDataList;

    public ActivityDropData(int order, int type, ErlArray erlArray)
    {
        Order = order;
        Type = type;
        LowLevel = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        HightLevel = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        PreAwardDataList = PlayerModel.Inst.ParseAward(erlArray.Value[2] as ErlArray, PlayerBagType.Object);
    }
}

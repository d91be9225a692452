/*
 * A numeric band Num0..Num1 with one or two award lists. It is built either from a server tuple or
 * from a config array whose positions 2 and 3 are AwardConfig ids. The second list is filled only
 * when a fourth element exists and stays null otherwise. ActivityDataLottery reads Num0 and Num1
 * as an inclusive order range.
 */
using System.Collections.Generic;
using YoukiaCore;

public class ActivityRankData
{
    public int Num0;
    public int Num1;
    /// <summary>
    /// 物品奖励列表
    /// </summary>
    public List<AwardData> PreAwardDataList;
    /// <summary>
    /// 物品奖励列表2
    /// </summary>
    public List<AwardData> PreAwardDataList2;

    public ActivityRankData(ErlArray erlArray)
    {
        Num0 = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        Num1 = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        PreAwardDataList = PlayerModel.Inst.ParseAward(erlArray.Value[2] as ErlArray, PlayerBagType.Object);
        if (erlArray.Value.Length > 3)
        {
            PreAwardDataList2 = PlayerModel.Inst.ParseAward(erlArray.Value[3] as ErlArray, PlayerBagType.Object);
        }
    }
    public ActivityRankData(long[] _configArray)
    {
        // In a default unchecked context, the long-to-int casts drop high bits instead of
        // throwing.
        Num0 = (int)_configArray[0];
        Num1 = (int)_configArray[1];
        PreAwardDataList = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(_configArray[2]).ParseItemToAwardData();
        if(_configArray.Length>3)
        {   
            PreAwardDataList2 = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(_configArray[3]).ParseItemToAwardData();
        }
    }
}

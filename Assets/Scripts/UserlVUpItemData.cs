/*
 * Holds the old and new player levels together with the awards granted for that level-up.
 */
using System.Collections.Generic;

/// <summary>
/// 玩家等级vip礼包显示
/// </summary>
public class UserlVUpItemData
{
    public int OldLV;
    public int NowLV;
    public List<AwardData> GetAward;
    public UserlVUpItemData(int _OldLV, int _NowLV, List<AwardData> _GetAward)
    {
        OldLV = _OldLV;
        NowLV = _NowLV;
        GetAward = _GetAward;
    }
}

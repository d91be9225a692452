using UnityEngine;
/// <summary>
/// 加速物品的数据
/// </summary>
public class SpeedItemTypeData
{
    /// <summary>
    /// 主键
    /// </summary>
    public ItemData ThisItemData;

    /// <summary>
    /// 用的类型
    /// </summary>
    public MSGQueueType SpeedType;

    /// <summary>
    /// 加速时间
    /// </summary>
    public int SpeedTime;

    /// <summary>
    /// Argument order is type, time, item, unlike the field order above.
    /// </summary>
    public SpeedItemTypeData(MSGQueueType _Type, int _SpeedTime, ItemData _Itemdata)
    {
        ThisItemData = _Itemdata;
        SpeedType = _Type;
        SpeedTime = _SpeedTime;
    }
}

using UnityEngine;
using YoukiaCore;

/// <summary>
/// 占城任务数据
/// </summary>
public class TownTaskData : TaskItemData, System.ICloneable
{
    /// <summary>
    /// 是否领取任务
    /// </summary>
    public bool IsGetTask = false;

    /// <summary>
    /// 占领城池Sid
    /// </summary>
    public long TownSid;

    /// <summary>
    /// 任务结束时间
    /// </summary>
    public long EndTime;

    /// <summary>
    /// 获取在小地图中的数据对象
    /// </summary>
    public MiniMapTownData TownData
    {
        get
        {
            // Read afresh on every access, so it reflects the model's current entry for TownSid.
            return MapTownModel.Inst.TownDataS[TownSid];
        }
    }

    #region ICloneable成员

    public object Clone()
    {
        // Shallow copy: value fields are duplicated, while reference-type fields stay shared with
        // the original.
        return MemberwiseClone();
    }

    #endregion
}

/*
 * Task record with type, sort order, name, reward rows, required level, condition and go-to
 * arrays, description, icon, the taskIntegral value, a step task list, offline sweep time, display
 * group, and start and end times.
 */
using System;


using System.Xml.Xsl;
using YoukiaCore;

//配置表格式
//变量名
//类型
//用户保护标记
//注释

namespace YoukiaCore
{
}

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员己")]
public class TaskSystemConfig : Config
{
    public readonly int TaskType;
    public readonly int TaskSortID;
    public readonly string TaskName;

    public readonly Int64[][] rewardArr;
    public readonly int Level;
    public readonly int[] TaskCondition;
    public readonly string TaskDescription;
    public readonly string TaskIcon;
    public readonly int[] TaskGoTo;
    public readonly int taskIntegral;
    public readonly int[] stepTaskArr;
    public readonly int OfflineCostTime;//离线扫荡时间
    public readonly int TaskChildType;//每日任务显示在（1：全国）（2：帮会国家）（3：出名天下）四个界面中的一个或多个；活动则在活动界面显示
    public readonly int TaskStartTime;//开始时间
    public readonly int TaskEndTime;//结束时间
}

using System;
using YoukiaCore;

//配置表格式
//变量名
//类型
//用户保护标记
//注释

namespace YoukiaCore
{

}

/// <summary>
/// The attribute passes the path and false but no name, unlike most configs here.
/// </summary>
[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, false)]
public class UserIconConfig : Config
{
    public readonly string icon;
    public readonly string miniIcon;
    public readonly int unlockLv;       //解锁等级
    public readonly int vipLv;          //VIP等级解锁
    public readonly string[] condition; //其他解锁条件  1成功名 2关卡ID 3坐骑品质
    public readonly Int64 cost;         //花费
    public readonly string[] motto;     //座右铭
    public readonly string[] halfBodyIconInfo;//半身头像信息
    [ConfigComment("语音")]
    public readonly string Voice;       //语音
}

using YoukiaCore;
using UnityEngine;


/// <summary>
/// Unlock requirements for one function; FunctionModel treats a zero requirement field as no
/// requirement of that kind.
/// </summary>
public class FuncOpenConfig : Config
{
    /// <summary>
    /// 名称
    /// </summary>
    public readonly string name;

    /// <summary>
    /// 展示图标
    /// </summary>
    public readonly string showIcon;

    /// <summary>
    /// 解锁描述
    /// </summary>
    public readonly string unlockDesc;

    /// <summary>
    /// 掉落描述
    /// </summary>
    public readonly string dropDesc;

    /// <summary>
    /// 用户等级
    /// </summary>
    public readonly int userLv;

    /// <summary>
    /// PVE战斗Id
    /// </summary>
    public readonly long pveId;

    /// <summary>
    /// 任务Id
    /// </summary>
    public readonly long taskId;

    /// <summary>
    /// 军团等级
    /// </summary>
    public readonly int unionLv;

    /// <summary>
    /// 都城等级
    /// </summary>
    public readonly int mainCityLv;

    public static FuncOpenConfig GetFuncOpenConfig(FUNCTION_ID functionId)
    {
        // Key is the enum value cast to long; reads ConfigManager directly, not FunctionModel's
        // cache.
        return ConfigManager.Instance.GetConfigFromDic<FuncOpenConfig>((long)functionId);
    }
}

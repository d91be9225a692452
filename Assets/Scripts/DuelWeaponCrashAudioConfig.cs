/*
 * Maps a pair of duel weapon types, in either order, to a clash sound id.
 */
using System;
using YoukiaCore;

/// <summary>
/// DuelWeaponCrashAudioConfig.cs
/// 单挑武器碰撞音效配置数据
/// 2016/03/29
/// </summary>
public class DuelWeaponCrashAudioConfig : Config
{ 
    [ConfigCommentAttribute("左方武将单挑武器类型")]
    public readonly int LeftWeaponType;

    [ConfigCommentAttribute("右方武将单挑武器类型")]
    public readonly int RightWeaponType;

    [ConfigCommentAttribute("武器碰撞音效ID")]
    public readonly long WeaponCrashId;

    /// <summary>
    /// Sorts the pair first, so (3, 1) and (1, 3) both match a row with Left 1 and Right 3. Only
    /// rows whose left type is not larger than their right type can match. Returns 0 when no row
    /// matches.
    /// </summary>
    public static long GetWeaponCrashId(int leftType,int rightType)
    {
        int lType = Math.Min(leftType, rightType);
        int rType = Math.Max(leftType, rightType);
        var configs = ConfigManager.Instance.GetConfigDic<DuelWeaponCrashAudioConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            if (lType==configs[i].LeftWeaponType && rType==configs[i].RightWeaponType)
            {
                return configs[i].WeaponCrashId;
            }
        }
        return 0;
    }
	
}

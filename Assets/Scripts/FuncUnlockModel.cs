/*
 * Looks up function-unlock rows from the FuncUnlockByUserLvConfig table, scanning the whole array
 * on every call with no caching. Two lookups collect all rows matching a user level or an unlock
 * type, one returns a single row matching both type and value type, and IsUnlockWithType checks
 * that row against the player's level.
 */
using System.Collections.Generic;
using YoukiaCore;

public class FuncUnlockModel
{
    public static List<FuncUnlockByUserLvConfig> GetUnlockConfigsByLv(int lv)
    {
        List<FuncUnlockByUserLvConfig> datas = new List<FuncUnlockByUserLvConfig>();
        FuncUnlockByUserLvConfig[] configs = ConfigManager.Instance.GetConfigDic<FuncUnlockByUserLvConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            if (configs[i].userlv == lv)
            {
                datas.Add(configs[i]);
            }
        }
        return datas;
    }

    public static List<FuncUnlockByUserLvConfig> GetUnlockConfigsByType(UnlockWithType type)
    {
        List<FuncUnlockByUserLvConfig> datas = new List<FuncUnlockByUserLvConfig>();
        FuncUnlockByUserLvConfig[] configs = ConfigManager.Instance.GetConfigDic<FuncUnlockByUserLvConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            if (configs[i].type == (int)type)
            {
                datas.Add(configs[i]);
            }
        }
        return datas;
    }

    /// <summary>
    /// Returns the first match in table order, so a later duplicate (type, valueType) row is
    /// ignored; returns null when no row matches.
    /// </summary>
    public static FuncUnlockByUserLvConfig GetUnlockConfigWithType(UnlockWithType type, int valuetype)
    {
        FuncUnlockByUserLvConfig[] configs = ConfigManager.Instance.GetConfigDic<FuncUnlockByUserLvConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            if (configs[i].type == (int)type && configs[i].valueType == valuetype)
            {
                return configs[i];
            }
        }
        return null;
    }

    public static bool IsUnlockWithType(UnlockWithType type, int valuetype)
    {
        var config = GetUnlockConfigWithType(type, valuetype);
        // A missing row counts as unlocked; otherwise the player's level must reach the row's
        // userlv, e.g. userlv 10 with player level 12 gives true, and level 9 gives false.
        return config == null || config.userlv <= PlayerModel.Inst.Lv;
    }
}

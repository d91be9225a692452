/*
 * Holds two data classes. StageConfig is a block of read-only, annotated settings for a stage, two
 * of which default to enum member names. TileMapData stores a tile map as one byte per cell plus a
 * sparse table of per-cell sprite bytes keyed by packed u and v coordinates. It writes and reads
 * both as one byte array. Its static helpers sort tile type codes into categories and map them to
 * sprite names, footprint sizes and sorting orders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using Vector3 = UnityEngine.Vector3;


public class StageConfig : YoukiaCore.Config
{
    //关联逻辑类
    [ConfigCommentAttribute("关联逻辑")]
    public readonly string ParentComponent;

    //关联类(类名，可选)
    [ConfigCommentAttribute("关联类")]
    public readonly string StageClass;

    //缓冲列表(叠加窗口的)
    [ConfigCommentAttribute("缓冲列表")]
    public readonly string[] CacheList;

    //主UI路径
    [ConfigCommentAttribute("主UI")]
    public readonly string MainUIPath;
    [ConfigCommentAttribute("场景类型")]
    public readonly int SceneType;
    [ConfigCommentAttribute("UI类型")]
    public readonly int UIViewType;
    //使用反应UI类型
    [ConfigCommentAttribute("切换类型")]
    public readonly string UiSwitchType = EUiSwitchType.CloseParent.ToString();

    //使用相机backui功能
    public readonly int UseBackType;

    //场景资源
    [ConfigCommentAttribute("场景资源")]
    public readonly string MainSceneObjPath;

    //背景音乐
    [ConfigCommentAttribute("背景音乐")]
    public readonly string[] BackGroundMusicPath;

    //背景图
    [ConfigCommentAttribute("背景图")]
    public readonly string BackGroundTexture;

    //背景适配
    [ConfigCommentAttribute("背景适配")]
    public readonly string BackGroundScaleType = ScaleModeType.ScaleAndCrop.ToString();
}


public class TileMapData
{

    /// <summary>
    /// These are default dimensions; data stays null until LoadDefault or ReadFromBinary runs, and
    /// both serializers size the grid part from these fields.
    /// </summary>
    public int ulength = 1000;
    public int vlength = 1000;

    //压缩存储，地块信息8位uint
    public byte[] data;

    //资源图标
    public Dictionary<int, byte> tilebackSprite;

    //默认加载1000*1000
    public void LoadDefault(int ulength, int vlength)
    {
        // Creates a new zero-filled grid of one byte per cell, for example 1,000,000 bytes for
        // 1000×1000.
        data = new byte[ulength * vlength];
        this.ulength = ulength;
        this.vlength = vlength;
    }

    public bool ReadFromBinary(byte[] data)
    {
        // The grid size comes from the current ulength and vlength, not from the bytes, so these
        // fields must match the writer's. Shorter input returns false and changes nothing.
        if (data.Length < ulength * vlength) return false;

        // Keeps a reference to the passed array, trailer included, as the grid.
        this.data = data;
        // The trailer after the grid is a 2-byte count, then a 2-byte u, v and type for each
        // entry, all little-endian. A truncated trailer makes ReadShort index past the end and
        // throw.
        int position = ulength * vlength;
        int tipCount = ReadShort(data, ref position);
        tilebackSprite = new Dictionary<int, byte>(tipCount);
        for (int i = 0; i < tipCount; i++)
        {
            int tip_u = ReadShort(data, ref position);
            int tip_v = ReadShort(data, ref position);
            int tip_t = ReadShort(data, ref position);
            // The key packs u into the high 16 bits and v into the low 16, so u = 3 and v = 7 give
            // 196615. Add throws on a repeated key, and the type is truncated to a byte.
            tilebackSprite.Add(tip_u << 16 | tip_v, (byte)tip_t);
        }

        return true;
    }

    public byte[] WriteToBinary()
    {
        if (tilebackSprite == null)
        {
            // An empty table still writes a zero count, so the output is never shorter than the
            // grid plus 2 bytes.
            tilebackSprite = new Dictionary<int, byte>();
        }

        // The length is grid bytes + 6 per entry + 2 for the count; 1000×1000 with 5 entries gives
        // 1,000,032.
        int length = ulength * vlength + tilebackSprite.Count * 3 * 2 + 2;
        byte[] outData = new byte[length];
        // data must hold at least ulength·vlength bytes.
        Array.Copy(data, 0, outData, 0, ulength * vlength);

        int position = ulength * vlength;
        WriteShort(outData, ref position, tilebackSprite.Count);
        int[] kys = new int[tilebackSprite.Count];
        tilebackSprite.Keys.CopyTo(kys, 0);

        for (int i = 0; i < kys.Length; i++)
        {
            int id = kys[i];
            int t = tilebackSprite[kys[i]];

            // Unpacks the key built in ReadFromBinary and GetTileBackSprite; v comes back intact
            // only if it fit in 16 bits.
            int u = (id >> 16);
            int v = id & 0xFFFF;
            WriteShort(outData, ref position, u);
            WriteShort(outData, ref position, v);
            WriteShort(outData, ref position, t);
        }

        return outData;
    }

    public byte GetTileBackSprite(int u, int v)
    {
        int id = (u << 16) | v;
        // Returns 0 both for cells without an entry and when no table has been loaded.
        if (tilebackSprite != null && tilebackSprite.ContainsKey(id))
        {
            return tilebackSprite[id];
        }
        return 0;
    }

    public static int ReadShort(byte[] data, ref int position)
    {
        // Reads little-endian unsigned 16 bits: bytes 44 and 1 read as 44 + 256 = 300. The range
        // is 0 to 65535.
        int tmp = (int)data[position];
        tmp += (int)data[position + 1] << 8;
        position += 2;
        return tmp;
    }

    public static void WriteShort(byte[] data, ref int position, int value)
    {
        // Only the low 16 bits are kept, so 70000 is written as 4464, and −1 reads back as 65535.
        uint tmp = (uint)value;
        data[position] = (byte)(tmp & 0xFF);
        data[position + 1] = (byte)((tmp >> 8) & 0xFF);
        position += 2;
    }
    public static string GetDataSpriteName(int type)
    {
        // Ranges are tested in order and the first match wins; for example, type 33 gives
        // "map_xiaoshan4" from 33 − 30 + 1.
        if (type >= 1 && type <= 15)
        {
            return "map_" + type;
        }
        else if (type >= 20 && type <= 23)
        {
            return "map_cao" + (type - 20 + 1);
        }
        else if (type >= 30 && type <= 38)
        {
            return "map_xiaoshan" + (type - 30 + 1);
        }
        else if (type >= 45 && type <= 46)
        {
            return "map_shanmai" + (type - 45 + 1);
        }
        else if (type >= 40 && type <= 41)
        {
            return "map_shui" + (type - 40 + 1);
        }
        else if (IsConfigResPoint(type))
        {
            var config =
                ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(type);
            return config.icon;
        }
        else if (type == 239)
        {
            return "map_1X1npccity-1";
        }
        else if (type == 250 || type == 240)
        {
            return "map_2X2npccity-1";
        }
        else if (type == 99)
        {//资源站
            return "MapBuilding_RoleStation";
        }
        else if (type == 241)
        {
            return "map_2X2npccity-2";
        }
        else if (type == 242)
        {
            return "map_2X2npccity-3";
        }
        else if (type == 243)
        {
            return "map_2X2npccity-4";
        }
        else if (type == 252)
        {
            return "map_3X3npccity";
        }
        else if (type == 253)
        {
            return "map_4X4npccity";
        }
        else if (type == 251)
        {
            return "map_4X4npccity_2";
        }
        else if (type == 254)
        {
            return "map_5X5npccity";
        }
        else if (type == 249)
        {
            return "map_bianjieyun";
        }
        else if (type == 246)
        {
            return "map_3X3_Granary";
        }
        else if (type == 247)
        {
            return "map_4X4_Granary";
        }

        // Any code not matched above, such as 0, 244 or 245, falls back to this name.
        return "map_2X2npccity-1";

    }

    public static int GetDataSpriteAreaSize(int type)
    {
        var typeSize = GetDataSpriteSize(type);
        // Returns the footprint in cells, the square of the side length; for example, 253 gives 4
        // × 4 = 16.
        return typeSize * typeSize;
    }

    public static int GetDataSpriteSize(int type)
    {

        // Returns the side length in tiles, first match winning; resource codes 51–88 are caught
        // here before any later check.
        if (type >= 51 && type <= 88)
        {
            return 1;
        }
        else if (IsMountainPoint(type))
        {
            return 2;
        }
        else if (type >= 40 && type <= 41)
        {
            return 2;
        }
        else if (type >= 45 && type <= 46)
        {
            return 4;
        }
        else if (IsCrossServerPlayerCity(type))
        {
            return 1;
        }
        else if (IsPlayerCity(type))
        {
            return 2;
        }
        else if (IsMapTown3x3(type))
        {
            return 3;
        }
        else if (IsMapTown4x4(type))
        {
            return 4;
        }
        else if (IsMapTown5x5(type))
        {
            return 5;
        }
        else if (type == 249)
        {
            return 2;
        }
        else if (type == 99)
        {//资源站
            return 1;
        }
        else if (IsMapBuilding(type))
        {
            return 1;
        }
        else if (type == 239)
        {
            return 1;
        }
        else if (type == 245)
        {
            return 2;
        }
        else if (type == 246)
        {
            return 3;
        }
        else if (type == 247)
        {
            return 4;
        }
        else if (type == 248)
        {
            return 5;
        }
        else if (YoukiaUnity.App.YKApplication.Instance == null && type == 250)
        {
            return 2;
        }

        // Everything else, including 1–15, 20–23 and the 201–228 resource codes, is one tile wide.
        return 1;
    }


    public static bool IsMapBuilding(int type)
    {
        // True for 90, 91, 92 and 255.
        return IsTownBuilding(type)
            || IsSociatyBuilding(type)
            || IsMapRoleBuilding(type)
            || IsMapEventStationBuilding(type);
    }

    public static bool IsTownBuilding(int type)
    {
        return type == 90;
    }

    public static bool IsMapRoleBuilding(int type)
    {
        return type == 92;
    }

    public static bool IsSociatyBuilding(int type)
    {
        return type == 91;
    }

    public static bool IsMapEventStationBuilding(int type)
    {
        return type == 255;
    }

    //野怪点
    public static bool IsMonstor(int type)
    {
        // 105 is also the code IsMapBoss tests for.
        return IsMonstor1(type) || IsMonstor2(type);
    }

    public static bool IsMonstor1(int type)
    {
        return type == 100;
    }

    public static bool IsMonstor2(int type)
    {
        return type == 105;
    }

    //是否是可领取资源点
    public static bool IsConfigResPoint(int type)
    {
        // This is the union of the three ranges below: 51–88, 201–218 and 221–228.
        return IsLocalResPoint(type) || IsRes2Point(type) || IsSociatyResPoint(type);
    }

    //是否是本服资源点
    public static bool IsLocalResPoint(int type)
    {
        return type >= 51 && type <= 88;
    }

    //是否是跨服资源点
    public static bool IsRes2Point(int type)
    {
        return type >= 201 && type <= 218;
    }

    //是否是行会资源点
    public static bool IsSociatyResPoint(int type)
    {
        return type >= 221 && type <= 228;
    }

    //是否是资源站
    public static bool IsRoleResBuilding(int type)
    {
        // This is the same test as IsMapRoleBuilding.
        return type == 92;
    }

    //是否是水域
    public static bool IsWaterPoint(int type)
    {
        return type >= 1 && type <= 15;
    }

    //是否是小山
    public static bool IsMountainPoint(int type)
    {
        return type >= 30 && type <= 38;
    }

    //是否是草地
    public static bool IsCaodiPoint(int type)
    {
        return type >= 20 && type <= 23;
    }

    //是否是树林
    public static bool IsShuKenPoint(int type)
    {
        return type >= 40 && type <= 41;
    }

    //是否是大山
    public static bool IsMountain2Point(int type)
    {
        return type >= 45 && type <= 46;
    }

    //是否是无
    public static bool IsNonePoint(int type)
    {
        // IsCanBuildCity uses this same test, so these three codes are exactly the buildable ones.
        return type == 0 || type == 237 || type == 250;
    }

    /// <summary>
    ///   //是否是地形
    /// </summary>
    public static bool IsTerrainPoint(int type)
    {
        // Covers 1–15, 20–23, 30–38, 40–41 and 45–46.
        return IsWaterPoint(type) ||
        IsMountainPoint(type) ||
        IsCaodiPoint(type) ||
        IsShuKenPoint(type) ||
            IsMountain2Point(type);
    }

    //是否是玩家城池市民城市
    public static bool IsPlayerCity(int type)
    {
        return type == 244
            || type == 240
            || type == 241
            || type == 242
            || type == 243;
    }


    //是否是跨服城
    public static bool IsCrossServerPlayerCity(int type)
    {
        return type == 239;
    }

    /// <summary>
    /// 是否是粮仓
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsGranary(int type)
    {
        return type == 245
            || type == 246
            || type == 247
            || type == 248;
    }

    //是否是怪物城
    public static bool IsMapBoss(int type)
    {
        return type == 105;
    }

    //是否是城镇
    public static bool IsMapTown(int type)
    {
        return IsMapTown3x3(type) || IsMapTown4x4(type) || IsMapTown5x5(type);
    }

    //是否是三级城镇
    public static bool IsMapTown3x3(int type)
    {
        return type == 252;
    }

    //是否是四级城镇
    public static bool IsMapTown4x4(int type)
    {
        return type == 253 || type == 251;
    }

    //是否是五级城
    public static bool IsMapTown5x5(int type)
    {
        return type == 254;
    }

    /// <summary>
    ///   //是否是玩家可建城点
    /// </summary>
    public static bool IsCanBuildCity(int type)
    {
        return IsNonePoint(type);
    }

    /// <summary>
    /// 是否是玩家资源站
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsRoleStation(int type)
    {
        return type == 99;
    }

    /// <summary>
    /// 地块资源配置
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static MapResourseConfig GetResConfig(int type)
    {
        if (IsConfigResPoint(type))
        {
            return ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(type);
        }
        // Non-resource codes get null without a lookup.
        return null;
    }

    /// <summary>
    /// 是否是玩家地图-侦查所
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsSpyStation(int type)
    {
        return type == 93;
    }

    public static byte GetIdForCityLv(int cityLv)
    {
        // The global definition is a '|'-separated list of "level+id" pairs scanned from the end,
        // and the first pair whose level is at most cityLv supplies the id. For example,
        // "1+10|5+20|9+30" with cityLv 7 skips 9 and returns 20.
        var defs = GameUtils.GetGlobalDef(GlobalDef.CityLvUseTileDataType).Split('|');
        for (int i = defs.Length - 1; i >= 0; i--)
        {
            var defStr = defs[i].Split('+');
            if (GameUtils.Str2Int(defStr[0]) <= cityLv)
            {
                return (byte)GameUtils.Str2Int(defStr[1]);
            }
        }
        // Reached when no pair qualifies, such as a cityLv below every listed level.
        return (byte)TileDataType.ChengZhen;
    }

    private static byte GetResTypeForId(byte id)
    {
        // Thresholds are checked from the top: 8 and up give 5, 7 gives 4, 6 gives 3, 4–5 give 2,
        // and 0–3 give 1.
        if (id >= 8) return 5;
        if (id >= 7) return 4;
        if (id >= 6) return 3;
        if (id >= 4) return 2;

        return 1;
    }

    /// <summary>
    /// 地图摆件
    /// </summary>
    public static string GetPalyerCityIcon(int type)
    {
        SeasonConfig seasonCfg = SeasonModel.Instance.GetCurSeasonConfig();
        // The current season's icon path is prefixed to the sprite name for this code.
        string path = seasonCfg.mapIconPath;
        return path + GetDataSpriteName(type);
    }

    public static int GetTileSortingOrder(TileDataType type)
    {
        return GetTileSortingOrder((int)type);
    }

    public static int GetTileSortingOrder(int type)
    {
        // Towns (251–254) sort at 3000 and 249 at 9000, though both exceed 46. Every other code
        // above 46, such as 99, gets 1000, and codes up to 46 get 0.
        if (IsMapTown(type))
        {
            return 3000;
        }
        else if (type == 249)
        {
            return 9000;
        }
        else if (type > 46)
        {
            return 1000;
        }
        return 0;
    }
}

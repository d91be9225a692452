/*
 * Static, stateless helpers for the map grid. They convert a tile between (u, v), a single
 * row-major index built on MapModel.uvLength, and that index's string form. They also list the
 * tiles around an object of a given footprint, give each tile of a region an edge type, and look
 * up a footprint and a night gray layer by type. The area helpers chain: GetMapInfoAreaPosList
 * turns the Vector2 list into indices, and GetMapBuildingAreaTypeList turns indices back into UVs
 * and keys its result by index again.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

/// <summary>
/// 地图坐标换算：点号 = v * MapModel.uvLength + u（与 MapModel.GetAreaIdForUV 的格子排列相同）
/// </summary>
public static class MapUtils
{
    public static int UVToInt(int u, int v)
    {
        // With a width of 10, (u 3, v 2) gives 2*10+3 = 23; a u outside 0..uvLength-1 spills into
        // a neighbouring row.
        return v * MapModel.uvLength + u;
    }

    public static int UVToInt(Vector2 uv)
    {
        return UVToInt((int)uv.x, (int)uv.y);
    }

    public static Vector2 IntToUV(int pos)
    {
        // Inverse of UVToInt for non-negative indices: with width 10, 23 gives (3, 2).
        return new Vector2(pos % MapModel.uvLength, pos / MapModel.uvLength);
    }

    public static string UVToStr(int u, int v)
    {
        return UVToInt(u, v).ToString();
    }

    public static Vector2 StrToUV(string pos)
    {
        return IntToUV(GameUtils.Str2Int(pos));
    }

    /// <summary>
    /// 逻辑坐标：以 basesize 为边长的格子块的序号
    /// </summary>
    public static Vector2 GetLogicPos(int u, int v, int basesize)
    {
        // Floors rather than truncates: with basesize 5, u 12 gives block 2, and u -1 gives -1
        // rather than 0.
        return new Vector2(Mathf.FloorToInt((float)u / basesize), Mathf.FloorToInt((float)v / basesize));
    }

    /// <summary>
    /// 城池内坐标的位置名：城池左上点(UVCoord)起，按 GetCityAllPos 的顺序编号
    /// </summary>
    public static string GetTownDiamondPosName(MapAreaTownConfig config, int u, int v)
    {
        if (config == null)
            return string.Empty;
        // Counts column by column from UVCoord, with config.type cells per column and v going
        // down. With type 3 and UVCoord (10, 20), (10, 20) is 1 and (11, 19) is 1*3+1+1 = 5.
        return ((u - config.UVCoord[0]) * config.type + (config.UVCoord[1] - v) + 1).ToString();
    }

    public static string GetTownDiamondPosName(long townSid, int u, int v)
    {
        return GetTownDiamondPosName(ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(townSid), u, v);
    }

    public static string GetTownDiamondPosName(long townSid, string pos)
    {
        Vector2 uv = StrToUV(pos);
        return GetTownDiamondPosName(townSid, (int)uv.x, (int)uv.y);
    }

    /// <summary>
    /// 占 size×size 格的物体（u..u+size-1, v-size+1..v）四周扩 areaSize 格的全部坐标；containSelf 为假时去掉物体本身
    /// </summary>
    public static List<Vector2> GetMapInfoAreaVector2PosList(int u, int v, int areaSize, int size = 1, bool containSelf = false)
    {
        List<Vector2> list = new List<Vector2>();
        // The bounds are the footprint u..u+size-1 by v-size+1..v, widened by areaSize on every
        // side. For example, u 5, v 5, size 2, areaSize 1 gives u 4..7 by v 3..6, 16 tiles; the 4
        // inside the footprint are dropped unless containSelf, leaving 12.
        for (int i = u - areaSize; i <= u + size - 1 + areaSize; i++)
        {
            for (int j = v - size + 1 - areaSize; j <= v + areaSize; j++)
            {
                if (containSelf || i < u || i > u + size - 1 || j < v - size + 1 || j > v)
                    list.Add(new Vector2(i, j));
            }
        }
        return list;
    }

    public static List<int> GetMapInfoAreaPosList(int u, int v, int areaSize, int size = 1, bool containSelf = false)
    {
        List<int> list = new List<int>();
        foreach (Vector2 uv in GetMapInfoAreaVector2PosList(u, v, areaSize, size, containSelf))
            list.Add(UVToInt(uv));
        return list;
    }

    public static Dictionary<int, MapBuildingTileAreaType> GetMapBuildingAreaTypeList(List<int> posList)
    {
        List<Vector2> uvList = new List<Vector2>();
        foreach (int pos in posList)
            uvList.Add(IntToUV(pos));
        Dictionary<int, MapBuildingTileAreaType> dic = new Dictionary<int, MapBuildingTileAreaType>();
        // Edges and corners are always marked here; repeated indices collapse into one key.
        foreach (KeyValuePair<Vector2, MapBuildingTileAreaType> kv in GetMapBuildingAreaTypeListForKeyWithVector2(uvList, true, true))
            dic[UVToInt(kv.Key)] = kv.Value;
        return dic;
    }

    /// <summary>
    /// 区域每个点的边界类型：按上下左右哪边没有同区域的邻点而定；withEdge/withCorner 为假时不标边/角
    /// </summary>
    public static Dictionary<Vector2, MapBuildingTileAreaType> GetMapBuildingAreaTypeListForKeyWithVector2(List<Vector2> uvList, bool withEdge, bool withCorner)
    {
        HashSet<Vector2> set = new HashSet<Vector2>(uvList);
        Dictionary<Vector2, MapBuildingTileAreaType> dic = new Dictionary<Vector2, MapBuildingTileAreaType>();
        foreach (Vector2 p in uvList)
        {
            bool top = !set.Contains(new Vector2(p.x, p.y + 1));
            bool down = !set.Contains(new Vector2(p.x, p.y - 1));
            bool left = !set.Contains(new Vector2(p.x - 1, p.y));
            bool right = !set.Contains(new Vector2(p.x + 1, p.y));
            MapBuildingTileAreaType type = MapBuildingTileAreaType.Middle;
            // The test order decides the type. Missing neighbours on opposite sides (a strip one
            // tile thick) give Piont first, and two adjacent missing sides give a corner before
            // any single side gives an edge. With withCorner false, a corner tile stays Middle
            // instead of falling through to an edge. In a 2×2 block, (0, 1) lacks its top and left
            // neighbours and becomes LeftTop.
            if ((top && down) || (left && right))
                type = MapBuildingTileAreaType.Piont;
            else if (top && right)
                type = withCorner ? MapBuildingTileAreaType.RightTop : type;
            else if (right && down)
                type = withCorner ? MapBuildingTileAreaType.RightDown : type;
            else if (down && left)
                type = withCorner ? MapBuildingTileAreaType.LeftDown : type;
            else if (left && top)
                type = withCorner ? MapBuildingTileAreaType.LeftTop : type;
            else if (top)
                type = withEdge ? MapBuildingTileAreaType.Top : type;
            else if (right)
                type = withEdge ? MapBuildingTileAreaType.Right : type;
            else if (down)
                type = withEdge ? MapBuildingTileAreaType.Down : type;
            else if (left)
                type = withEdge ? MapBuildingTileAreaType.Left : type;
            dic[p] = type;
        }
        return dic;
    }

    /// <summary>
    /// 地图点类型占的边长（玩家主城 2×2，其余 1 格）
    /// </summary>
    public static int GetMapInfoTypeSize(MapInfoType type)
    {
        return type == MapInfoType.role_show ? 2 : 1;
    }

    /// <summary>
    /// 地块图类型对应的夜晚灰度层
    /// </summary>
    public static MapNightGrayLevel TileDataTypeChangeGrayLevel(int type)
    {
        // The first matching group wins; a type matching none of the tests below falls to
        // BackGround.
        if (TileMapData.IsPlayerCity(type) || TileMapData.IsCrossServerPlayerCity(type))
            return MapNightGrayLevel.PlayerCity;
        if (TileMapData.IsMapTown(type) || TileMapData.IsMapTown3x3(type) || TileMapData.IsMapTown4x4(type) || TileMapData.IsMapTown5x5(type))
            return MapNightGrayLevel.MapCity;
        if (TileMapData.IsMapBuilding(type) || TileMapData.IsRoleStation(type) || TileMapData.IsGranary(type))
            return MapNightGrayLevel.MapBuilding;
        if (TileMapData.IsConfigResPoint(type) || TileMapData.IsRes2Point(type))
            return MapNightGrayLevel.MapRes;
        if (TileMapData.IsMonstor(type))
            return MapNightGrayLevel.MapMonster;
        if (type == 249)
            return MapNightGrayLevel.BirdAndCloud;
        return MapNightGrayLevel.BackGround;
    }
}

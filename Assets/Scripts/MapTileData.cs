/*
 * Base type for map tile data, plus factories that turn a sprite id or a MapInfoType into the
 * matching tile subclass. The sprite-id factory tries the TileMapData predicates in a fixed order,
 * takes the first match, then stamps u, v and spriteId onto the new object. Role stations get a
 * local or cross-server type depending on MapModel's current map type. Subclasses override the
 * virtual members for name, level, icon, menu functions and server parsing, while the base keeps
 * neutral defaults and a lazily looked-up area town config.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using System;

public class MapTileData : TileMapData45R
{
    public long InfoSid;
    /// <summary>
    /// 队伍信息
    /// </summary>
    public MapArmyData armyData;

    private MapAreaTownConfig areaTownconfig;

    /// <summary>
    /// Protected, so code outside the hierarchy must build tiles through the static factories.
    /// </summary>
    protected MapTileData()
    { 
    }

    public static MapTileData Create(int u, int v, int spriteId, int infoSid)
    {
        MapTileData data = CreateData(u, v, spriteId);
        data.InfoSid = infoSid;
        return data;
    }

    public static MapTileData CreateData(TileMapData45R _tile)
    {
        return CreateData(_tile.u, _tile.v, _tile.spriteId);
    }

    public static MapTileData CreateData(int u, int v, int spriteId, bool neefNotice = true)
    {
        MapTileData data = null;
		
        // Order matters: a sprite id satisfying several predicates gets the type of the first one
        // tested.
        if (TileMapData.IsConfigResPoint(spriteId))
        {
            data = new MapTileResourceData();
        }
        else if (TileMapData.IsMonstor1(spriteId))
        {
            data = new MapTileMonsterData();
        }
        else if (TileMapData.IsMonstor2(spriteId))
        {
            data = new MapTileMonster2Data();
        }
        else if (TileMapData.IsPlayerCity(spriteId))
        {
            data = new MapTileRoleData();
        }
        else if (TileMapData.IsMapTown(spriteId))
        {
            data = new MapTileTownData();
        }
        else if (TileMapData.IsTownBuilding(spriteId))
        {
            data = new MapTileTownBuildingData();
        }
        else if (TileMapData.IsMapRoleBuilding(spriteId))
        {
            data = new MapTileRoleResBuildingData();
        }
        else if (TileMapData.IsSociatyBuilding(spriteId))
        {
            data = new MapTileSocBuildingData();
        }
        else if (TileMapData.IsMapEventStationBuilding(spriteId))
        {
            data = new MapTileYuanshaoStationData();
        }
        else if (TileMapData.IsRoleStation(spriteId))
        {
            if (MapModel.Inst.currMapType == MapType.Local)
            {
                data = new MapTileStationData();
            }
            else
            {
                MapTileCrossServerRoleData _roleData = new MapTileCrossServerRoleData();
                data = _roleData;
            } 
        }
        else
        {
            // With neefNotice false an unknown sprite still yields a plain MapTileData, just
            // without the warning.
            if (neefNotice == true)
            {
                Log.Warning("未定义的数据块类型" + spriteId);
            }
            data = new MapTileData();
        }

        data.u = u;
        data.v = v;
        data.spriteId = spriteId;
        return data;
    }

    /// <summary>
    /// Unknown types log a warning and return null, so callers must check the result.
    /// </summary>
    public static MapTileData CreateData(MapInfoType _type)
    {
        switch (_type)
        {
            case MapInfoType.None:
                return new MapTileData();
            case MapInfoType.role_show:
            {
                if (MapModel.Inst.currMapType == MapType.Local)
                {
                    return new MapTileRoleData();
                }
                else
                {
                    return new MapTileCrossServerRoleData();
                }
            }
            case MapInfoType.resource:
            case MapInfoType.resource2:
                return new MapTileResourceData();
            case MapInfoType.monster:
                return new MapTileMonsterData();
            case MapInfoType.mapcity:
                return new MapTileTownData();
            case MapInfoType.monster2:
                return new MapTileMonster2Data();
            case MapInfoType.RoleStation:
                return new MapTileStationData();
            case MapInfoType.SociatyBuilding:
                return new MapTileSocBuildingData();
            case MapInfoType.TownBuilding:
                return new MapTileTownBuildingData();
            case MapInfoType.RoleResBuilding:
                return new MapTileRoleResBuildingData();
            case MapInfoType.CrossServerYuanshaoStation:
                return new MapTileYuanshaoStationData();
            case MapInfoType.SpyStation:
                return new MapTileSpyStationData();
            default:
                Log.Warning("未定义的初始化数据块类型" + _type);
                return null;
        }
    }

    #region 地图tile移动逻辑

    public Vector2 LogicPos
    {
        get
        {
            // Fixed base size of 5; GetLogicPos lets callers pass another size.
            return MapUtils.GetLogicPos(u, v, 5);
        }
    }
    public Vector2 GetLogicPos(int basesize)
    {
        return MapUtils.GetLogicPos(u, v, basesize);
    }

    #endregion

    #region 数据来源于服务端数据
    public virtual MapInfoType Type
    {
        get
        {
            return MapInfoType.None;
        }
    }
    public virtual string Name
    {
        get
        {
            return "";
        }
    }
    public virtual int Lv
    {
        get
        {
            return 0;
        }
    }
    public virtual string Icon
    {
        get
        {
            return "";
        }
    }
    #endregion

    public long GetAreaTownSid
    {
        get
        {
            if (GetAreaTownConfig == null)
            {
                return 0;
            }
            return GetAreaTownConfig.id;
        }
    }

    public MapAreaTownConfig GetAreaTownConfig
    {
        get
        {
            // A found config is cached for the tile's lifetime, but a null lookup is repeated on
            // every read. GetAreaTownSid reports 0 in that case.
            if (areaTownconfig == null)
            {
                areaTownconfig = MapModel.Inst.GetUVFromMapAreaTown(u, v);
            }
            return areaTownconfig;
        }
    }

    public virtual void HandleServceData(ErlArray arr)
    {
        // The first array element is parsed as a "u,v"-style position string by MapUtils.StrToUV.
        Vector2 uv = MapUtils.StrToUV(arr.Value[0].getValueString());
        u = (int)uv.x;
        v = (int)uv.y;
    }

    public virtual List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        return new List<PlayerMapFunc>();
    }

    public virtual bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
    {
        return true;
    }

    public virtual string GetNightLightSpriteName()
    {
        return string.Empty;
    }

    public virtual bool IsMySociatyData
    {
        get
        {
            return false;
        }
    }

    public virtual string GetMapTileFuncIcon(PlayerMapFunc type)
    {
        return "MapView_Collect";
    }

    public virtual bool NeedClearForCrosServer
    {
        get
        {
            return true;
        }
    }

}

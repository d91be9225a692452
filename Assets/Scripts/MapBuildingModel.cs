/*
 * Holds map building state as a singleton that is created lazily and fetched from the server
 * through MapBuildingNet. Server replies arrive as nested ErlArray values and are parsed into
 * MapBuildingData: legion buildings are keyed by building sid, and town buildings are keyed by
 * town sid and then building sid. The model answers placement questions by combining area configs,
 * enemy watch tower ranges, town build positions and tile occupancy. It also sends build, destroy,
 * cancel-destroy, garrison-check, recall and cannon-attack requests, and several of their
 * callbacks end in DisEventForBuildUi. Fight state is shared through a stored raw array, a list of
 * fighting town ids and counters that UpdateFightingBuildingData publishes with a
 * MapBuildingUpdate event.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using YoukiaCore;
using YoukiaUnity.App;


public class MapBuildingModel
    : ModelBase
{
    /// <summary>
    /// Backing field for Inst. The first Inst access creates the model, and Dispose sets this field
    /// back to null so that the next access builds a fresh model with empty dictionaries.
    /// </summary>
    private static MapBuildingModel instance;
    /// <summary>
    /// Town config ids currently under attack. Ids are only added when a MapAreaTownConfig exists
    /// for them, so unknown ids from the server are dropped.
    /// </summary>
    private List<long> m_nFightMapBuildingList = new List<long>();
    public static MapBuildingModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new MapBuildingModel();
            }
            return instance;
        }
    }

    /// <summary>
    /// Nothing in this class adds to this list. GetP_listdataAll and GetPersonal_listdata read it
    /// as is, so its contents depend entirely on outside callers.
    /// </summary>
    public List<MapTileRoleResBuildingData> GetPersonal_listdata1 = new List<MapTileRoleResBuildingData>();
    public List<MapTileSocBuildingData> GetArmyGroup_listdata = new List<MapTileSocBuildingData>();
    public List<MapTileTownBuildingData> GetCity_listdata = new List<MapTileTownBuildingData>();
    /// <summary>
    /// The constructor is private, so Inst is the only way to get an instance, and both building
    /// dictionaries start empty.
    /// </summary>
    private MapBuildingModel()
    {
        //建筑物
        MySociatyBuildList = new Dictionary<long, MapBuildingData>();
        MyTownBuildDic = new Dictionary<long, Dictionary<long, MapBuildingData>>();
    }

    //储存物
    Dictionary<long, MapBuildingData> MySociatyBuildList;
    /// <summary>
    /// Outer key is the town sid and inner key is the building sid. ParseTownData replaces inner
    /// entries on every fetch, and this class never removes them.
    /// </summary>
    Dictionary<long, Dictionary<long, MapBuildingData>> MyTownBuildDic;
    /// <summary>
    /// Points at the tile list of the last legion building parsed with at least one tile. It is the
    /// same list object stored in MySociatyBuildList, not a copy.
    /// </summary>
    List<MapTileBuildingData> m_MyRoleBuildList;


    /// <summary>
    /// 获取地图建筑信息
    /// </summary>
    /// <param name="bconfig"></param>
    public void GetInfoDataForServce(MapBuildingConfig bconfig, int tsid, CallBack _callBack)
    {
        // The reply is read as an ErlArray. Which parser runs depends on bconfig.IsTownBuilding,
        // and _callBack runs only after parsing has stored the data, so callers can read
        // GetBuildData inside it.
        GameNetBase.getNet<MapBuildingNet>().GetBuildingList(tsid, (int)bconfig.id, delegate(object arr)
        {
            if (bconfig.IsTownBuilding)
            {
                ParseTownData(bconfig, tsid, arr as ErlArray);
            }
            else
            {
                ParseSocData(bconfig, arr as ErlArray);
            }
            if (_callBack != null)
            {
                _callBack();
            }
        }
        );
    }
    /// <summary>
    /// Expects the reply as [donateValue, [[uvString, level, [state, stateTime, repairTimes,
    /// repairHp]], ...]]. An empty top-level array goes to ParseSocDataTest instead, so the cache
    /// still gets an entry for this sid.
    /// </summary>
    public void ParseSocData(MapBuildingConfig bconfig, ErlArray arr)
    {
        if (arr.Value.Length == 0)
        {
            ParseSocDataTest(bconfig);
            return;
        }
        MapBuildingData data = new MapBuildingData((int)bconfig.id, 0);
        //建筑捐献进度
        data.currDonateValue = GameUtils.Str2Int(arr.Value[0].getValueString());
        // Each element of bArr describes one tile the building occupies. Its first value is a
        // position string that MapUtils.StrToUV turns into u and v.
        ErlArray bArr = (ErlArray)arr.Value[1];
        for (int i = 0; i < bArr.Value.Length; i++)
        {
            ErlArray sArr = (ErlArray)bArr.Value[i];
            MapTileBuildingData tileData = new MapTileBuildingData();
            Vector2 vec = MapUtils.StrToUV(sArr.Value[0].getValueString());
            // InfoSid records which config produced the tile, and GetRoleBuildDataList later
            // matches on it.
            tileData.InfoSid = (int)bconfig.id;
            tileData.u = (int)vec.x;
            tileData.v = (int)vec.y;
            tileData.spriteId = bconfig.spriteId;
            //建筑等级
            tileData.ServerLv = GameUtils.Str2Int(sArr.Value[1].getValueString());

            ErlArray stateArr = (ErlArray)sArr.Value[2];
            //建筑状态
            tileData.buildingServceState = (MapBuildingState)GameUtils.Str2Int(stateArr.Value[0].getValueString());
            //建筑处理时间
            tileData.buildingServceStateTime = GameUtils.Str2Int(stateArr.Value[1].getValueString());

            // The repair fields are read only in a cross-server battle and only when the state
            // array has at least four entries. Otherwise RepairNeedTimes and RepairAllHp keep
            // whatever MapTileBuildingData starts with.
            if (CrossBattleModel.Inst.IsInServer && stateArr.Value.Length > 3)
            {
                //总共所需修复次数
                tileData.RepairNeedTimes = GameUtils.Str2Int(stateArr.Value[2].getValueString());
                //总共应该修复的HP
                tileData.RepairAllHp = GameUtils.Str2Int(stateArr.Value[3].getValueString());
            }
            data.mapBuildList.Add(tileData);

            // This is assigned inside the loop, so a reply with no tiles leaves m_MyRoleBuildList
            // pointing at the previous building's list.
            m_MyRoleBuildList = data.mapBuildList;
        }
        // Overwrites any earlier entry with the same sid, so each fetch fully replaces the cached
        // legion building.
        MySociatyBuildList[data.sid] = data;
    }
    /// <summary>
    /// Used when the server returns an empty reply. It logs an error and stores a MapBuildingData
    /// with donate value 0, plus mNum placeholder tiles at (0,0), level 0, Idle and stamped with
    /// the current time. With mNum at 0 the loop adds no tiles, so the stored entry has an empty
    /// list.
    /// </summary>
    public void ParseSocDataTest(MapBuildingConfig bconfig)
    {
        Log.Error("正在使用地图建筑列表获取测试数据");
        MapBuildingData data = new MapBuildingData((int)bconfig.id, 0);
        //建筑捐献进度
        data.currDonateValue = 0;

        int mNum = 0;       //测试守方士兵数
        for (int i = 0; i < mNum; i++)
        {
            MapTileBuildingData tileData = new MapTileBuildingData();
            Vector2 vec = new Vector2(0, 0);
            tileData.u = (int)vec.x;
            tileData.v = (int)vec.y;
            tileData.spriteId = bconfig.spriteId;
            //建筑等级
            tileData.ServerLv = 0;

            //建筑状态
            tileData.buildingServceState = MapBuildingState.Idle;
            //建筑处理时间
            tileData.buildingServceStateTime = TimeKit.GetSecondTime();

            data.mapBuildList.Add(tileData);
        }
        MySociatyBuildList[data.sid] = data;
    }

    /// <summary>
    /// Same reply shape as ParseSocData, without the repair fields and without the empty-reply
    /// branch. Unlike ParseSocData it does not touch m_MyRoleBuildList, and the data is built with
    /// the town sid.
    /// </summary>
    public void ParseTownData(MapBuildingConfig bconfig, int tsid, ErlArray arr)
    {
        MapBuildingData data = new MapBuildingData((int)bconfig.id, tsid);
        //建筑捐献进度
        data.currDonateValue = GameUtils.Str2Int(arr.Value[0].getValueString());
        ErlArray bArr = (ErlArray)arr.Value[1];
        for (int i = 0; i < bArr.Value.Length; i++)
        {
            ErlArray sArr = (ErlArray)bArr.Value[i];
            MapTileBuildingData tileData = new MapTileBuildingData();
            Vector2 vec = MapUtils.StrToUV(sArr.Value[0].getValueString());
            tileData.InfoSid = (int)bconfig.id;
            tileData.u = (int)vec.x;
            tileData.v = (int)vec.y;
            tileData.spriteId = bconfig.spriteId;
            //建筑等级
            tileData.ServerLv = GameUtils.Str2Int(sArr.Value[1].getValueString());

            ErlArray stateArr = (ErlArray)sArr.Value[2];
            //建筑状态
            tileData.buildingServceState = (MapBuildingState)GameUtils.Str2Int(stateArr.Value[0].getValueString());
            //建筑处理时间
            tileData.buildingServceStateTime = GameUtils.Str2Int(stateArr.Value[1].getValueString());

            data.mapBuildList.Add(tileData);
        }
        // Creates the per-town dictionary the first time a building of that town is parsed. Later
        // fetches reuse it and overwrite by building sid.
        if (!MyTownBuildDic.ContainsKey(tsid))
        {
            MyTownBuildDic[tsid] = new Dictionary<long, MapBuildingData>();
        }
        MyTownBuildDic[tsid][data.sid] = data;
    }


    /// <summary>
    /// 获取上个界面的建筑数据
    /// </summary>
    /// <returns></returns>
    public MapBuildingData GetBuildData(int bsid)
    {
        // Returns null whenever the player has no legion, even if cached data for bsid still
        // exists from an earlier fetch.
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return null;
        }
        if (!MySociatyBuildList.ContainsKey(bsid))
        {
            return null;
        }
        return MySociatyBuildList[bsid];
    }

    /// <summary>
    /// Town lookup. It returns null when the player has no legion, when the town was never fetched,
    /// or when that town has no entry for bsid.
    /// </summary>
    public MapBuildingData GetBuildData(long townSid, long bsid)
    {
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return null;
        }
        if (!MyTownBuildDic.ContainsKey(townSid))
        {
            return null;
        }
        if (!MyTownBuildDic[townSid].ContainsKey(bsid))
        {
            return null;
        }
        return MyTownBuildDic[townSid][bsid];
    }


    /// <summary>
    /// 玩家的建筑（还需判断）
    /// </summary>
    /// <returns></returns>
    public List<MapTileBuildingData> GetRoleBuildDataList(int sid)
    {
        // Returns the cached list only if its first tile came from config sid. Otherwise it
        // returns a new empty list, so callers can rely on a non-null result. The cached list is
        // returned by reference, so changes to it also change the entry in MySociatyBuildList.
        if (m_MyRoleBuildList != null && m_MyRoleBuildList.Count > 0 && m_MyRoleBuildList[0].InfoSid == sid)
        {
            return m_MyRoleBuildList;
        }
        return new List<MapTileBuildingData>();
    }
    public List<MapTileData> GetNowAreaTownBuildList()
    {
        // Filters all tile data on the current map by runtime type. The result is a new list from
        // FindAll, so removing items from it leaves MapModel untouched.
        List<MapTileData> tileList = MapModel.Inst.GetAllTileDataMap();
        tileList = tileList.FindAll((MapTileData _data) =>
        {
            return _data is MapTileTownBuildingData;
        });
        return tileList;
    }
    public List<MapTileData> GetNowAreaBuildList()
    {
        // Uses an is-test, so every tile whose type is MapTileBuildingData or derives from it is
        // kept.
        List<MapTileData> tileList = MapModel.Inst.GetAllTileDataMap();
        tileList = tileList.FindAll((MapTileData _data) =>
        {
            return _data is MapTileBuildingData;
        });
        return tileList;
    }

    /// <summary>
    /// 更新地图区域显示
    /// </summary>
    /// <param name="key"></param>
    public void RefreshTileDataShowForMapBuilingArea(int key)
    {

        // Works on the tile last selected in the function menu. It returns without drawing
        // anything if that selection is not a TileMapData45R or if no building data sits at its
        // position.
        TileMapData45R data = MapFuncMenuManage.Inst.lastSelectData as TileMapData45R;
        if (data == null)
        {
            return;
        }
        MapTileBuildingData buildingData = MapModel.Inst.GetMapTileData(data.GetPosInt, true) as MapTileBuildingData;
        if (buildingData == null)
        {
            return;
        }

        // Draws nothing unless key is one of the building's area points. When it is, the effect
        // for that point's area type is created, and a Middle effect is also added whenever the
        // type is not already Middle. This means a non-middle point ends up with two effects.
        if (buildingData.GetCurrAreaPointList.Exists((int _value) =>
        {
            return _value == key;
        }))
        {
            var dic = buildingData.GetCurrareaTypeDic;
            MapEffectManage.Inst.CreateMapBuildingArea(buildingData.GetPosInt, key, dic[key], buildingData.IsOurBuilding);
            if (dic[key] != MapBuildingTileAreaType.Middle)
            {
                MapEffectManage.Inst.CreateMapBuildingArea(buildingData.GetPosInt, key, MapBuildingTileAreaType.Middle, buildingData.IsOurBuilding);
            }
        }

    }


    /// <summary>
    /// 按军团判定
    /// 检查此位置是否可用(我的国地图部分)
    /// </summary>
    /// <returns></returns>
    public bool CanUsePosForMe(int u, int v)
    {
        // Packs u and v into the single int key that the area point lists use.
        return CanUsePosForMe(MapUtils.UVToInt(u, v));
    }

    /// <summary>
    /// Starts at true and turns false as soon as pos falls inside the area of any town building
    /// that is not ours and is a WatchTower. The loop then stops, so a single hostile tower is
    /// enough to block the position.
    /// </summary>
    public bool CanUsePosForMe(int pos)
    {
        bool ret = true;
        List<MapTileData> tileList = GetNowAreaTownBuildList();
        for (int i = 0; i < tileList.Count; i++)
        {
            MapTileBuildingData data = tileList[i] as MapTileBuildingData;
            //是否是敌对的警戒塔
            if (!data.IsOurBuilding)
            {
                if (data.BuildingType.Equals(MapBuildingEffectType.WatchTower))
                {
                    List<int> posTInt = data.GetCurrAreaPointList;
                    ret = !posTInt.Exists((int _pos) =>
                    {
                        return _pos == pos;
                    });
                    if (!ret) break;
                }
            }
        }
        return ret;
    }


    /// <summary>
    /// 按军团判定
    /// 是否可以升级军团建筑（包含当前点是否可建造）
    /// </summary>
    /// <returns></returns>
    public bool CanBuildSociatyBuilding(MapTileView mapView, int u, int v)
    {
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return false;
        }

        // Positions are compared as enum values. Any position numerically greater than
        // Vice_President is refused, so only Vice_President and values below it may build.
        if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President)
        {
            return false;
        }
        // Looks at every town in the area of (u, v) that is not owned by the player's legion. With
        // isTownBuilding false, CanBuildMapBuilding does not use the town, so the result is true
        // when the area has at least one such town and the tile is blank and unoccupied. This
        // overload does not check watch towers.
        MapAreaConfig config = MapModel.Inst.GetAreaForUV(u, v);
        for (int i = 0; i < config.ContainTown.Length; i++)
        {
            MiniMapTownData data = MapTownModel.Inst.TownDataS[config.ContainTown[i]];
            if (data.SociatyUid == SociatySystemModel.Inst.GetMySociatyUid())
            {
                continue;
            }
            if (CanBuildMapBuilding(mapView, data, u, v, false))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 军团建筑是否可建造
    /// </summary>
    /// <param name="mapView"></param>
    /// <param name="_town"></param>
    /// <param name="u"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    public bool CanBuildSociatyBuilding(MapTileView mapView, MiniMapTownData _town, int u, int v)
    {
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return false;
        }
        if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President)
        {
            return false;
        }

        // This overload checks the given town directly and then rejects the tile if it lies inside
        // the range of a WatchTower owned by another legion. Ownership is compared by SocUid here,
        // while CanUsePosForMe uses IsOurBuilding.
        bool ret = CanBuildMapBuilding(mapView, _town, u, v, false);
        //判识是否有敌方警戒塔
        if (ret)
        {
            List<MapTileData> tileList = GetNowAreaTownBuildList();
            for (int j = 0; j < tileList.Count; j++)
            {
                MapTileBuildingData data = tileList[j] as MapTileBuildingData;
                if (data.BuildingType.Equals(MapBuildingEffectType.WatchTower))
                {
                    if (data.SocUid == SociatySystemModel.Inst.GetMySociatyUid())
                    {
                        continue;
                    }
                    List<int> posTInt = data.GetCurrAreaPointList;
                    ret = !posTInt.Exists((int _pos) =>
                    {
                        // The key is recomputed for each area point tested. It equals
                        // MapUtils.UVToInt(u, v), the same key CanBuildMapBuilding uses.
                        return _pos == MapUtils.UVToInt(u, v);
                    });
                    if (!ret) break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// 按城镇判定
    /// 是否可以升级城镇建筑（包含当前点是否可建造）
    /// </summary>
    /// <returns></returns>
    public bool CanBuildTownBuilding(MapTileView mapView, int u, int v)
    {
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return false;
        }
        if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President)
        {
            return false;
        }
        // The mirror of the legion version: it only considers towns that the player's legion owns
        // and passes isTownBuilding true, so the town's own build positions also apply.
        MapAreaConfig config = MapModel.Inst.GetAreaForUV(u, v);
        for (int i = 0; i < config.ContainTown.Length; i++)
        {
            MiniMapTownData data = MapTownModel.Inst.TownDataS[config.ContainTown[i]];
            if (data.SociatyUid != SociatySystemModel.Inst.GetMySociatyUid())
            {
                continue;
            }
            if (CanBuildMapBuilding(mapView, data, u, v, true))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 城镇建筑是否可建造
    /// </summary>
    /// <param name="mapView"></param>
    /// <param name="_town"></param>
    /// <param name="u"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    public bool CanBuildTownBuilding(MapTileView mapView, MiniMapTownData _town, int u, int v)
    {
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return false;
        }
        if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President)
        {
            return false;
        }
        // Refuses towns owned by another legion before any tile checks run, in addition to the
        // legion and rank checks above.
        if (_town.SociatyUid != SociatySystemModel.Inst.GetMySociatyUid())
        {
            return false;
        }
        return CanBuildMapBuilding(mapView, _town, u, v, true);
    }

    /// <summary>
    /// 根据类型管理建筑
    /// </summary>
    /// <param name="mapView"></param>
    /// <param name="_town"></param>
    /// <param name="u"></param>
    /// <param name="v"></param>
    /// <param name="isTownBuilding"></param>
    /// <returns></returns>
    public bool CanBuildMapBuilding(MapTileView mapView, MiniMapTownData _town, int u, int v, bool isTownBuilding)
    {
        // For town buildings the key must be in the town's current build position list and the
        // town must be IsMineTown. For example, with a key in GetNowCanBuildPosList on an owned
        // town, blank sprite and no tile data, the result is true. If any one of these fails, the
        // result is false.
        int _key = MapUtils.UVToInt(u, v);
        if (isTownBuilding)
        {
            if (!_town.IsMineTown || !_town.GetNowCanBuildPosList().Exists((int _value) =>
            {
                return _value == _key;
            }))
            {
                return false;
            }
        }
        //是否找到模板数据
        TileMapData45R tileData = MapModel.Inst.FindTileMapData(mapView, u, v);
        //图形模板必须是空白的
        if (!TileMapData.IsNonePoint(tileData.spriteId) && tileData.spriteId != 250) return false;
        //空白地图信息，即没有其他建筑
        MapTileData blankMapTileData = MapModel.Inst.GetMapTileData(tileData.GetPosInt, true);
        // A position passes only when MapModel has no tile data for it, so any existing building,
        // city or resource there blocks the build.
        if (blankMapTileData == null)
        {
            return true;        //有头，有图形，没有建筑物
        }

        return false;
    }


    /// <summary>
    /// 建造建筑
    /// </summary>
    /// <param name="args"></param>
    public void BuildMapBuilding(params object[] args)
    {
        // Expects args in the order U, V, MapBuildingConfig, MiniMapTownData. A null town means a
        // legion building and is sent to the server as town sid 0. The reply callback is empty, so
        // nothing local changes until other updates arrive.
        int U = (int)args[0];
        int V = (int)args[1];
        MapBuildingConfig config = (MapBuildingConfig)args[2];
        MiniMapTownData townData = (MiniMapTownData)args[3];    //null时为军团建筑

        string socUid = SociatySystemModel.Inst.GetMySociatyUid();
        GameNetBase.getNet<MapBuildingNet>().CreateMapBuilding(MapUtils.UVToInt(U, V), (int)config.id, (townData == null) ? 0 : (int)townData.SID,
            delegate(object arr)
            {
            }
        );
    }
    /// <summary>
    /// 拆除建筑
    /// </summary>
    /// <param name="args"></param>
    public void DestroyMapBuilding(params object[] args)
    {
        // The confirm text shows the building's current destroy cooldown. The request is sent by
        // tile position only after the player confirms, and the build UI refresh runs after the
        // reply.
        MapTileBuildingData building = (MapTileBuildingData)args[0];
        PopViewManager.Instance.ShowConfirmView(Lang.get("MapBuilding_Tip_18",
            GameUtils.GetTimeFormatForChinese(building.CurrentDestroyCd, 4, 1)),
            "", "",
            delegate(object[] info)
            {

                GameNetBase.getNet<MapBuildingNet>().DestroyMapBuilding(
                    building.GetPosInt,
                    delegate(object arr)
                    {
                        DisEventForBuildUi();
                    }
                );
            }
        );



    }
    /// <summary>
    /// 取消拆除建筑
    /// </summary>
    /// <param name="args"></param>
    public void CancelDestroyMapBuilding(params object[] args)
    {
        PopViewManager.Instance.ShowConfirmView(Lang.get("MapBuilding_Tip_19"), "", "",
            delegate(object[] info)
            {
                // Permission checks run inside the confirm callback, so the player confirms first
                // and may then see a refusal tip. Role buildings skip both checks.
                MapTileBuildingData building = (MapTileBuildingData)args[0];
                if (!building.Config.IsRoleBuilding)
                {
                    //不属于玩家帮派，不能操作
                    if (!SociatySystemModel.Inst.HasSociaty())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_21"));
                        return;
                    }
                    //军团建筑取消拆除时的权限不足
                    if (building.GiveupPlayerPosition < (int)SociatySystemModel.Inst.MySelf.Position)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_20"));
                        return;
                    }
                }

                GameNetBase.getNet<MapBuildingNet>().CancelDestroyMapBuilding(
                    building.GetPosInt,
                    delegate(object arr)
                    {
                        DisEventForBuildUi();
                    }
                );
            }
        );
    }

    /// <summary>
    /// 检查建筑物内守兵 或 驻扎军队
    /// </summary>
    /// <param name="pos"></param>
    public void CheckMapBuilding(int pos, int sindex, CallBack<List<MapFormationInfoData>> callBack)
    {
        // Reply shape: [[[roleUid, roleName, duty, maxPower], ...], giveupPosition, defArmyNum,
        // defArmyPageNum, donateValue, donateRepairValue]. The garrison list is always built and
        // handed to callBack, while the extra fields are stored only if the tile at pos is a
        // building.
        GameNetBase.getNet<MapBuildingNet>().GetBuildingInfo(pos, sindex, delegate(object arr)
        {
            ErlArray aArr = arr as ErlArray;
            ErlArray bArr = aArr.Value[0] as ErlArray;
            List<MapFormationInfoData> dataList = new List<MapFormationInfoData>();
            for (int i = 0; i < bArr.Value.Length; i++)
            {
                ErlArray sArr = bArr.Value[i] as ErlArray;

                MapFormationInfoData mData = new MapFormationInfoData();
                mData.RoleUid = sArr.Value[0].getValueString();
                mData.RoleName = sArr.Value[1].getValueString();
                mData.UnionDuty = GameUtils.Str2Int(sArr.Value[2].getValueString());
                mData.MaxPower = GameUtils.Str2Int(sArr.Value[3].getValueString());

                dataList.Add(mData);
            }

            MapTileBuildingData data = MapModel.Inst.GetMapTileData(pos, true) as MapTileBuildingData;
            if (data != null)
            {
                data.GiveupPlayerPosition = GameUtils.Str2Int(aArr.Value[1].getValueString());
                data.defArmyNum = GameUtils.Str2Int(aArr.Value[2].getValueString());
                data.defArmyPageNum = GameUtils.Str2Int(aArr.Value[3].getValueString());
                data.servceDonateValue = GameUtils.Str2Int(aArr.Value[4].getValueString());
                data.servceDonateValueRepaie = GameUtils.Str2Int(aArr.Value[5].getValueString());
                // The same list object goes both to the tile and to callBack, so changes made by
                // the callback are visible on the tile.
                data.mapDefArmyDataList = dataList;
            }

            if (callBack != null)
            {
                callBack(dataList);
            }
        });
    }
    /// <summary>
    /// 召回留守军队
    /// </summary>
    /// <param name="formationSid"></param>
    public void MapBuildingArmyRecall(int formationSid)
    {
        // Does nothing if the formation has no queue entry. endPos is captured as a string before
        // the dialog so that the recall view can be refreshed for that spot afterwards.
        MSGQueueItemData item = MSGQuequeManager.Inst.GetMSGQueue(formationSid, MSGQueueType.Formation);
        if (item != null)
        {
            MapArmyData _ArmyData = (MapArmyData)item.Arg;
            string endPos = _ArmyData.endPosInt.ToString();

            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Recall_Tip_3"), "", "", delegate(object[] objs)
            {
                GameNetBase.getNet<MapBuildingNet>().MapArmyRecall(_ArmyData.armySid, _ArmyData.endPosInt,
                    delegate(object msg)
                    {
                        GameAudioManager.Inst.PlaySoundWithConfigID(94);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"));
                        // The queue is read again after the reply because its state may have
                        // changed while the request was pending. The entry is removed only if it
                        // is still in building-defense state.
                        MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
                        if (itemData != null)
                        {
                            MapArmyData recallData = (MapArmyData)itemData.Arg;
                            if (recallData.State == FormationState.MapBuidingDefense)
                            {
                                MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
                            }
                        }
                        // If no other own armies remain defending the same spot, the recall view
                        // closes; otherwise it is refreshed with the remaining ids.
                        List<int> armyIds = MapFuncMenuManage.Inst.GetMineArmyIds(endPos, FormationState.MapBuidingDefense);
                        if (armyIds.Count <= 0)
                        {
                            FormationRecallModel.Instance.CloseView();
                        }
                        else
                        {
                            FormationRecallModel.Instance.RefreshView(armyIds);
                        }
                        DisEventForBuildUi();
                    }
                );
            }, null, 0);

        }
    }

    #region 军团远程
    public void SocArmamentAtk(MapTileBuildingData _buildData, MapTileRoleData roledata, CallBack _callback)
    {
        // Sends the cannon building's position and the target city's position. The callback runs
        // on any reply without reading it.
        GameNetBase.getNet<MapBuildingNet>().AtkFlyOtherCity(_buildData.GetPosInt, roledata.GetPosInt,
            delegate(object msg)
            {
                if (_callback != null)
                {
                    _callback();
                }
            }
        );
    }
    public void SocArmamentAtk(MapTileBuildingData _buildData, MapTileStationData _data, CallBack _callback)
    {
        // Same request as the city overload, aimed at a station tile position.
        GameNetBase.getNet<MapBuildingNet>().AtkFlyOtherCity(_buildData.GetPosInt, _data.GetPosInt,
            delegate(object msg)
            {
                if (_callback != null)
                {
                    _callback();
                }
            }
        );
    }
    /// <summary>
    /// 军团建筑处理时间结束,刷新界面使用
    /// </summary>
    public void DisEventForBuildUi()
    {
        // Outside a cross-server battle this does nothing, so destroy, cancel and recall callbacks
        // refresh no UI in that case.
        if (CrossBattleModel.Inst.IsInServer)
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CrossBattleBuildView_UpdateDataList);
        }
    }

    /// <summary>
    /// 判断部队是或否位于军团建筑集结区域
    /// </summary>
    /// <param name="armySid"></param>
    /// <returns></returns>
    public bool IsInSocMustereArea(int armySid)
    {
        // Returns true only if the army's position lies inside the area of a legion building whose
        // config effect is 4 and whose SocUid is the player's legion.
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return false;
        }
        string mySocaityUid = SociatySystemModel.Inst.GetMySociatyUid();
        List<MapTileData> bdataList = GetNowAreaBuildList().FindAll((MapTileData _bdata) =>
        {
            MapTileSocBuildingData d = _bdata as MapTileSocBuildingData;
            if (d == null) return false;
            if (d.Config.effect != 4) return false;
            if (!d.SocUid.Equals(mySocaityUid)) return false;
            return true;
        });
        if (bdataList.Count == 0) return false;

        List<int> tPos = new List<int>();
        Vector2 citySize = MapModel.Inst.myCityMapPos;
        // armySid must be a key in FormationDic, and for station armies also in
        // RoleStationPointDic, because both are read with the indexer.
        FormationData data = FormationManager.Instance.FormationDic[armySid];
        // An idle army counts as being at home, so every tile of the player's city is tested. A
        // stationed army is tested only at its station point. Any other state leaves tPos empty
        // and the method returns false.
        if (data.CurrentState == FormationState.Idle)
        {
            tPos = MapModel.Inst.GetCityAllPosInt(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
        }
        else if (data.CurrentState == FormationState.RoleStation)
        {
            MapRoleStationPointInfo info = MapRoleStationModel.Instance.RoleStationPointDic[armySid];
            tPos.Add(info.Position);
        }
        for (int i = 0; i < tPos.Count; i++)
        {
            int _tpos = tPos[i];
            for (int j = 0; j < bdataList.Count; j++)
            {
                List<int> conList = (bdataList[j] as MapTileBuildingData).GetCurrAreaPointList;
                if (conList.Exists((int _v) =>
                {
                    return _v == _tpos;
                }))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 查计是否处于加农炮攻打城池模式
    /// </summary>
    public bool IsInSocArmamentAtk
    {
        get
        {
            // Cannon attack mode is active exactly while selectSocArmamentData is non-null.
            // EnterSocArmamentAtk sets it and QuiteSocArmamentAtk clears it.
            return selectSocArmamentData != null;
        }
    }
    public MapTileBuildingData selectSocArmamentData
    {
        get;
        private set;
    }
    /// <summary>
    /// 进入加农炮攻城模式
    /// </summary>
    /// <param name="_data"></param>
    public void EnterSocArmamentAtk(MapTileBuildingData _data)
    {
        // Ignores null data and any building whose type is not SocArmament, so the mode and its
        // effects are never entered for other buildings.
        if (_data == null || _data.BuildingType != MapBuildingEffectType.SocArmament)
        {
            return;
        }
        selectSocArmamentData = _data;
        MapEffectManage.Inst.EnterSocArmamentAtk(selectSocArmamentData);
    }
    /// <summary>
    /// 退出加农炮攻城模式
    /// </summary>
    public void QuiteSocArmamentAtk()
    {
        // The effect manager receives the current selection, which may be null if the mode was not
        // active, before it is cleared.
        MapEffectManage.Inst.QuiteSocArmamentAtk(selectSocArmamentData);
        selectSocArmamentData = null;
    }
    /// <summary>
    /// 加农模式下鼠标单击地图点时的处理
    /// </summary>
    /// <param name="_mapview"></param>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public void OnTileClick(MapTileView _mapview, int u, int v)
    {
        // Requires cannon mode to be active, since selectSocArmamentData is read without a null
        // check. A click outside the cannon's range, or on a tile that is not a player city,
        // cross-server city or role station, leaves the mode.
        int key = MapUtils.UVToInt(u, v);
        List<int> rangeList = selectSocArmamentData.GetCurrAreaPointList;
        if (!rangeList.Exists((int _v) =>
        {
            return _v == key;
        }))
        {
            QuiteSocArmamentAtk();
            return;
        }
        TileMapData45R _tileData = MapModel.Inst.FindTileMapData(_mapview, u, v);
        if (!TileMapData.IsPlayerCity(_tileData.spriteId) && !TileMapData.IsCrossServerPlayerCity(_tileData.spriteId)
            && !TileMapData.IsRoleStation(_tileData.spriteId))
        {
            QuiteSocArmamentAtk();
            return;
        }
        MapTileData _tiledata = MapModel.Inst.GetMapTileData(_tileData.GetPosInt, true);
        // && binds tighter than ||, so this reads as a friendly role tile or a friendly station
        // tile. Either one shows a tip and keeps the mode active.
        if (_tiledata is MapTileRoleData && (_tiledata as MapTileRoleData).OtherplayerInfo.IsFriend
            || _tiledata is MapTileStationData && (_tiledata as MapTileStationData).IsFriendArmy)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_7"));
            return;
        }
        PopViewManager.Instance.ShowConfirmView(Lang.get("MapBuilding_Tip_6"), "",
            "",
            delegate (object[] _args)
            {
                // The tile is read again after confirmation because the target may have left while
                // the dialog was open. A missing tile shows a tip and keeps the mode active.
                _tiledata = MapModel.Inst.GetMapTileData(_tileData.GetPosInt, true);
                if (_tiledata == null)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_8"));
                    return;
                }
                // The cannon data is captured first because QuiteSocArmamentAtk in the reply
                // callback sets the property to null.
                MapTileBuildingData buildData = selectSocArmamentData;
                if (_tiledata is MapTileRoleData)
                {
                    this.SocArmamentAtk(buildData, _tiledata as MapTileRoleData, delegate ()
                    {
                        QuiteSocArmamentAtk();
                    });
                }
                else if (_tiledata is MapTileStationData)
                {
                    this.SocArmamentAtk(buildData, _tiledata as MapTileStationData, delegate ()
                    {
                        QuiteSocArmamentAtk();
                    });
                }
            }
        );
    }

    #endregion

    public void UpdateFightSids(ErlArray array)
    {
        // Only stores the array. UpdateFightingSids must run afterwards for the fight list and
        // counters to change.
        _tempArray = array;
    }
    public bool CheckIsDefencing()
    {
        // Unlike the Check methods below, this ignores whether the player has a legion.
        return m_bIsSociatyBuildingFighting || m_nFightMapBuildingList.Count > 0;
    }
    public void UpdateFightingSids()
    {
        // Rebuilds the state from _tempArray. Each entry equal to the player's legion uid sets the
        // legion flag, and any other entry is parsed as an int and kept only if a town config
        // exists for it. A null array leaves everything cleared and publishes a count of 0.
        m_bIsSociatyBuildingFighting = false;
        m_nFightMapBuildingList.Clear();
        if (_tempArray != null)
        {
            for (int i = 0; i < _tempArray.Value.Length; i++)
            {
                string sid = _tempArray.Value[i].getValueString();
                if (sid == SociatySystemModel.Inst.GetMySociatyUid())
                {
                    m_bIsSociatyBuildingFighting = true;
                }
                else
                {
                    int tempInt = GameUtils.Str2Int(sid);
                    if (ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(tempInt))
                    {
                        m_nFightMapBuildingList.Add(tempInt);
                    }
                }
            }
        }
        UpdateFightingBuildingData(m_nFightMapBuildingList.Count);
    }

    /// <summary>
    /// Sets only the legion flag, then republishes the unchanged town count so listeners refresh.
    /// </summary>
    public void UpdateSociatyFightingState(bool state)
    {
        m_bIsSociatyBuildingFighting = state;
        UpdateFightingBuildingData(m_nFightMapBuildingList.Count);
    }

    public bool CheckMapBuildingIsFightingByCitySid(long sid)
    {
        // Matches against ids added by UpdateFightingSids or UpdateMapBuildingFightState.
        return m_nFightMapBuildingList.Contains(sid);
    }

    public void UpdateMapBuildingFightState(long id, bool state)
    {
        // Adding does not check for an existing entry, so two true calls for one id store it twice
        // and the count grows by two. A false call removes only one occurrence.
        if (state)
        {
            if (ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(id))
            {
                m_nFightMapBuildingList.Add(id);
            }
        }
        else if (m_nFightMapBuildingList.Contains(id))
        {
            m_nFightMapBuildingList.Remove(id);
        }
        UpdateFightingBuildingData(m_nFightMapBuildingList.Count);
    }

    public void UpdateFightingBuildingData(int num)
    {
        // Without a legion, the counters keep their old values and no event is sent. With one, the
        // defence count becomes num and the attack count is reset to 0.
        if (SociatySystemModel.Inst.HasSociaty())
        {
            m_nDefenceNum = num;
            m_nAttackNum = 0;
            Main.Inst.GlobalEvent.DispatchEvent(eName.MapBuildingUpdate);
        }
    }

    public void ClearFightCityDefenceRedPoint()
    {
        // Clears both counters and sends the event even without a legion, unlike
        // UpdateFightingBuildingData.
        m_nDefenceNum = 0;
        m_nAttackNum = 0;
        Main.Inst.GlobalEvent.DispatchEvent(eName.MapBuildingUpdate);
    }

    public bool CheckHasDefenceBuilding()
    {
        // The counter is read only while the player has a legion; without one the result is false
        // whatever the stored value.
        if (SociatySystemModel.Inst.HasSociaty())
        {
            return m_nDefenceNum > 0;
        }
        else
        {
            return false;
        }
    }

    public bool CheckHasAttackBuilding()
    {
        if (SociatySystemModel.Inst.HasSociaty())
        {
            return m_nAttackNum > 0;
        }
        else
        {
            return false;
        }
    }

    public bool CheckUnionBuildingIsFighting()
    {
        if (SociatySystemModel.Inst.HasSociaty())
        {
            return m_bIsSociatyBuildingFighting;
        }
        else
        {
            return false;
        }
    }

    public bool CheckHasFightingBuilding()
    {
        // True if either counter is above zero, with both gated on legion membership.
        return CheckHasAttackBuilding() || CheckHasDefenceBuilding();
    }
    bool m_bIsSociatyBuildingFighting;

    private ErlArray _tempArray;
    private int m_nDefenceNum;
    private int m_nAttackNum;
    public int CurSelectId;

    /// <summary>
    /// Builds a new list from the player's personal resource buildings followed by
    /// MapResCheckModel.HaveRes2List. The elements are the same objects, not copies.
    /// </summary>
    public List<MapTileData> GetP_listdataAll()
    {
        List<MapTileData> mapTileDataList = new List<MapTileData>();
        MapTileData data = null;
        for (int i = 0; i < GetPersonal_listdata1.Count; i++)
        {
            data = GetPersonal_listdata1[i];
            mapTileDataList.Add(data);
        }
        for (int i = 0; i < MapResCheckModel.Inst.HaveRes2List.Count; i++)
        {
            data = MapResCheckModel.Inst.HaveRes2List[i];
            mapTileDataList.Add(data);
        }
        return mapTileDataList;
    }

    /// <summary>
    /// 个人建筑
    /// </summary>
    /// <returns></returns>
    public List<MapTileRoleResBuildingData> Person_list()
    {
        // Scans all tile data on the map for MapTileRoleResBuildingData marked IsMineBuilding. The
        // result is a new list and does not update GetPersonal_listdata1.
        List<MapTileRoleResBuildingData> list = new List<MapTileRoleResBuildingData>();

        List<MapTileData> mapDataList = MapModel.Inst.GetAllTileDataMap();
        MapTileRoleResBuildingData mapData;
        for (int i = 0; i < mapDataList.Count; i++)
        {
            mapData = mapDataList[i] as MapTileRoleResBuildingData;
            if (mapData != null && mapData.IsMineBuilding)
            {
                list.Add(mapData);
            }
        }

        return list;
    }

    public List<MapTileRoleResBuildingData> GetPersonal_listdata()
    {
        // Returns the live public list, so changes made by callers affect the model.
        return GetPersonal_listdata1;
    }


    /// <summary>
    /// 获取某一图块的功能
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public List<PlayerMapFunc> GetTileFuncList(MapTileData data)
    {
        // Three candidate lists are built on every call. When ChooseBuildType is None, resource
        // tiles get mineMapStagList if the owner is the player and OtherMapStagList otherwise. Any
        // other tile, and every tile while a build type is chosen, gets otherList.
        List<PlayerMapFunc> otherList = new List<PlayerMapFunc>();
        otherList.Add(PlayerMapFunc.ChaKan);
        otherList.Add(PlayerMapFunc.CuiHui_DiTuJianZhu);
        otherList.Add(PlayerMapFunc.Shengji_DiTuJianZhu);
        otherList.Add(PlayerMapFunc.MapBuildXiuFu);
        otherList.Add(PlayerMapFunc.ZhuFang_DiTuJianZhu);

        List<PlayerMapFunc> OtherMapStagList = new List<PlayerMapFunc>();
        OtherMapStagList.Add(PlayerMapFunc.ZhuShouZiYuanDian);

        List<PlayerMapFunc> mineMapStagList = new List<PlayerMapFunc>();
        mineMapStagList.Add(PlayerMapFunc.ZhaoHuiZiYuanDian);
        mineMapStagList.Add(PlayerMapFunc.FangQiZiYuanDian);

        if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.None)
        {
            if (data is MapTileResourceData)
            {
                MapTileResourceData myData = data as MapTileResourceData;
                if (myData.OwnerInfo.IsMe)
                {
                    return mineMapStagList;
                }
                return OtherMapStagList;
            }
            return otherList;
        }
        return otherList;
    }

    public override void Dispose()
    {
        // Clearing instance after base disposal means the next Inst access builds a new model,
        // dropping all cached buildings and fight state.
        base.Dispose();
        instance = null;
    }

}

/// <summary>
/// Plain data holder for one role building. The fields are filled by callers, and the config is
/// looked up by Sid on demand.
/// </summary>
public class MapRoleBuildingData
{
    public MapBuildingAttributeType ResType;
    public int Level;
    public int Sid;
    public int State;
    public int StartTime;
    public int Position;
    private MapBuildingConfig config;
    public MapBuildingConfig Config
    {
        get
        {
            // The config is looked up once and then cached, so changing Sid after the first Config
            // read does not change the returned config.
            if (config == null)
            {
                config = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(Sid);
            }
            return config;
        }
    }
}

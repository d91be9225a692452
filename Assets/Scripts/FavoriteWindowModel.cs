/*
 * Holds the cached list of favorite map positions as a lazily created singleton that is fetched
 * from the server and then reused. It also defines the per-entry data type. GetNetInfo calls
 * MapNet.GetFavoriteInfo until a reply sets isInit, and after that runs the callback at once.
 * OpenFavoritePanel opens the favorite window only after that step and passes the map view as its
 * first start argument. Dispose clears the singleton, so the next Inst read builds a fresh model
 * with isInit false and an empty list.
 */
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.ConfigBean;
using UnityEngine;
using YoukiaCore;


public class FavoriteWindowModel : ModelBase
{
    private static FavoriteWindowModel instance;
    public static FavoriteWindowModel Inst
    {
        get {
            if (instance == null)
                instance = new FavoriteWindowModel();
            return instance;
        }
    }

    public bool isInit = false;

    List<FavoriteMapPosData> dataList;
    /// <summary>
    /// The getter never returns null. If null is assigned, the next read replaces it with a new
    /// empty list.
    /// </summary>
    public List<FavoriteMapPosData> FavoriteDataList
    {
        get
        {
            if (dataList == null)
                dataList = new List<FavoriteMapPosData>();

            return dataList;
        }
        set
        {
            this.dataList = value;
        }
    }

    /// <summary>
    /// 判断收藏列表内是否包含某个坐标数据
    /// </summary>
    public bool PosInFavorite(int u, int v)
    {
        // Both u and v must match and null entries are skipped. An empty list gives false.
        FavoriteMapPosData data = FavoriteDataList.Find(data1 => data1 != null ? data1.u == u && data1.v == v : false);
        return data != null;
    }

    public void OpenFavoritePanel(MapTileView mapView)
    {
        GetNetInfo(() => {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FavoriteWindow, mapView);
        });
    }

    public void GetNetInfo(YoukiaCore.CallBack callback = null)
    {
        if (isInit)
        {
            if (callback != null)
                callback();
        }
        else
        {
            // isInit is set only in the reply, so calls made while a request is pending each send
            // their own request.
            GameNetBase.getNet<MapNet>().GetFavoriteInfo(() =>
            {
                isInit = true;
                if (callback != null)
                    callback();
            });
        }
    }

    /// <summary>
    /// The collect window receives u, v, info and mapview as start arguments in that order.
    /// </summary>
    public void OpenCollectePanel(int u, int v, TileMapData45R info, MapTileView mapview)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CollectWindow, u, v, info, mapview);
    }

    public override void Dispose()
    {
        base.Dispose();
        instance = null;
    }
}

public class FavoriteMapPosData
{
    public FavoriteType fType;
    public int u;
    public int v;
    public string info;
    public string name;

    public int posType;
    public int posLv;
    /// <summary>
    /// Packed form of u and v, used as the server key for delete and rename.
    /// </summary>
    public int GetPosInt
    {
        get {
            return MapUtils.UVToInt(u, v);
        }
    }

    public MapTileData GetPosInfo
    {
        get {
            return MapModel.Inst.GetMapTileData(GetPosInt, true);
        }
    }

    /// <summary>
    /// Checks posType against categories in a fixed order and returns the first match. Player
    /// cities return their icon without the season prefix. Every other result starts with the
    /// season's mapIconPath. The monster and building branches fall through when info is empty and
    /// then end at the "_None" fallback unless a later branch matches. For 238 the icon is "Mine"
    /// when u and v equal the first two values of our start point, and "Enemy" otherwise.
    /// </summary>
    public string IconPath()
    {
		SeasonConfig seasonConfig = SeasonModel.Instance.GetCurSeasonConfig ();
		if (TileMapData.IsPlayerCity(posType) || TileMapData.IsCrossServerPlayerCity(posType))
        {
            return TileMapData.GetPalyerCityIcon(posType);
        }
        if (TileMapData.IsConfigResPoint(posType))
        {
			return seasonConfig.mapIconPath + TileMapData.GetResConfig(posType).UIIcon;
        }
        if (TileMapData.IsMonstor(posType))
        {
            if (!string.IsNullOrEmpty(info))
            {
                // info holds the config id as text.
                int monsterID = GameUtils.Str2Int(info);
				return seasonConfig.mapIconPath + ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(monsterID).icon;
            }
        }
        if (TileMapData.IsMapTown(posType) || TileMapData.IsGranary(posType))
        {
            MapAreaTownConfig mapArea = MapModel.Inst.GetMapAreaTownForUV(u, v, false);
			return seasonConfig.mapIconPath + mapArea.cityIcon;
        }
        if (TileMapData.IsMapBuilding(posType) || posType == 255)
        {
            if (!string.IsNullOrEmpty(info))
            {
                int buindingId = GameUtils.Str2Int(info);
				return seasonConfig.mapIconPath + ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(buindingId).GetMapIconPathByLevel(posLv);
            }
        }
        if (posType == 93)
        {
            int buindingId = GameUtils.Str2Int(info);
			return seasonConfig.mapIconPath + ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(buindingId).GetMapIconPathByLevel(posLv);
        }
        if (posType == 238)
        {
            var grids = CrossBattleModel.Inst.GetOurSocStartPoint;
            string buindingName = "MapStartPoint_Enemy";
            if (grids[0] == u && grids[1] == v)
                buindingName = "MapStartPoint_Mine";
			return seasonConfig.mapIconPath + buindingName;
        }
		return seasonConfig.mapIconPath + "_None";
    }
}

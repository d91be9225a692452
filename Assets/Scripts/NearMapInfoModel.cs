/*
 * Collects map tiles around a viewed tile for the nearby-resources window. OpenPanel fetches extra
 * tile info for the view's position and filters MapModel's tiles down to resources. It then asks
 * the server for owner info on resource tiles that lack a nickname, and only after that opens the
 * window. GetExtraPointInfoList throttles the fetch using a cached list plus the last position and
 * time. GetResInfoList scans the tiles around the view for configured resource points within a
 * distance of 2, and RemoveAListSameBListData subtracts one tile list from another by coordinates.
 */
using UnityEngine;
using YoukiaCore;
using System.Collections.Generic;
using System;
using YoukiaUnity.App;
public class NearMapInfoModel : ModelBase 
{
    private static NearMapInfoModel instence;

    public int LastSelectTagIndex = 0;

    /// <summary>
    /// Read from the current VIP config on each access, so it follows VIP level changes at once.
    /// </summary>
    public int SearchResSize
    {
        get { return VIPModel.Inst.GetCurrentBaseConfig().NeedLargerMapInfoSize; }
    }

    public VipConfig GetNextSearchSizeChangeVipConfig()
    {
        // Scans VIP levels from one above the player's up to MaxVIPLV - 1 and returns the first
        // one with a larger search size, or null. Example: at size 5 and VIP 2, level 3 with size
        // 5 is skipped and level 4 with size 7 is returned.
        for (int i = PlayerModel.Inst.VipLv + 1; i < VIPModel.Inst.MaxVIPLV; i++)
        {
            var config = VIPModel.Inst.GetBaseConfigBy(i);
            if (this.SearchResSize < config.NeedLargerMapInfoSize)
            {
                return config;
            }
        }
        return null;
    }

    public static NearMapInfoModel Inst
    {
        get
        {
            if(instence == null)
            {
                instence = new NearMapInfoModel();
            }
            return instence;
        }
    }

    public void OpenPanel(MapTileView _mapView)
    {
        // The window opens only inside the callback, after any owner-info request has replied.
        GetNearResInfo(_mapView, () =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.NearMapWindow, _mapView);
        });
    }

    public static int size = 1;

    //获取资源spirit的附近资源信息
    void GetNearResInfo(MapTileView _mapView, Action _callBack)
    {
        GetNowTypeInfoList(_mapView, MapInfoType.resource, (_NowInfoList) =>
        {
            List<string> noInfoList = new List<string>();
            for (int i = 0; i < _NowInfoList.Count; i++)
            {
                var tiledata = _NowInfoList[i] as MapTileResourceData;
                // A tile lacking OwnerInfo or a nickname has its packed position queued for the
                // lookup.
                if(tiledata.OwnerInfo == null || string.IsNullOrEmpty(tiledata.OwnerInfo.Nickname))
                {
                    noInfoList.Add(_NowInfoList[i].GetPosInt.ToString());
                }
            }

            // With nothing missing, the callback runs at once and no request is sent.
            if (noInfoList.Count == 0)
            {
                _callBack();
            }
            else
            {
                // Positions go to the server as one comma-separated string.
                string pos = GameUtils.StrArray2Str(noInfoList.ToArray(), ',');
                GameNetBase.getNet<MapNet>().GetMapResInfo2(pos, (obj) =>
                {
                    _callBack();
                });
            }

        });
    }

    //获取额外查看的数据
    public void GetExtraPointInfoList(MapTileView _mapview, Action<List<MapTileData>> _callback)
    {
        var pos = MapUtils.UVToInt(_mapview.logicIndexU, _mapview.logicIndexV);

        // A new fetch runs when the search size is above 10 and the position changed, or when at
        // least 5 seconds have passed since the last reply; otherwise the cached list is returned.
        // Example: size 8, reply at second 100, call at second 103 from another tile returns the
        // cached list.
        if(SearchResSize > 10 && pos != this.lastGetExtraInfoPos)
        {
            
        }
        else if(TimeKit.GetSecondTime() - this.lastGetExtraInfoTime < 5)
        {
            _callback(extraInfoList);
            return;
        }

        // Reset before sending, so an empty reply hands back an empty list rather than the old
        // one.
        extraInfoList = new List<MapTileData>();
        GameNetBase.getNet<MapNet>().GetMapInfoExtra(pos, (erlInfo) =>
        {
            var erlArray = erlInfo as ErlArray;
            if(erlArray.Value.Length != 0)
            {
                extraInfoList = MapNet.HandleMapInfo(erlArray, true);
            }
            // Position and time are stored only when the reply arrives, so calls made before that
            // still compare against the previous fetch.
            this.lastGetExtraInfoPos = pos;
            this.lastGetExtraInfoTime = TimeKit.GetSecondTime();
            _callback(extraInfoList);
        });
    }

    //获取想要的类别信息
    public void GetNowTypeInfoList(MapTileView _mapview, MapInfoType nowType, Action<List<MapTileData>> _callback)
    {
        GetExtraPointInfoList(_mapview, (_extraList) =>
        {
            // The result is built from MapModel's full tile data once the extra fetch has
            // returned.
            List<MapTileData> allInfoList = MapModel.Inst.GetAllTileDataMap();

            List<MapTileData> retList = new List<MapTileData>();
            for (int i = 0; i < allInfoList.Count; i++)
            {
                var tileData = allInfoList[i];
                if (tileData.Type == nowType)
                {
                    retList.Add(tileData);
                }
                else if (CrossBattleModel.Inst.IsInServer && nowType == MapInfoType.resource && tileData.Type == MapInfoType.resource2)
                {
                    // On a cross-server map, a request for resource tiles also takes resource2
                    // tiles.
                    retList.Add(tileData);
                }
            }
            _callback(retList);
        });
    }

    public List<MapTileData> GetNowTypeInfoList2(MapTileView _mapview, MapInfoType nowType)
    {
        // Synchronous variant with no extra fetch and no resource2 rule.
        List<MapTileData> allInfoList = MapModel.Inst.GetAllTileDataMap();

        List<MapTileData> retList = new List<MapTileData>();
        for (int i = 0; i < allInfoList.Count; i++)
        {
            var tileData = allInfoList[i];
            if (tileData.Type == nowType)
            {
                retList.Add(tileData);
            }
        }
        return retList;
    }

    //获取资源点资源精灵附近的资源信息
    public List<MapTileData> GetResInfoList(MapTileView _mapview)
    {
        return GetResInfoList(_mapview, SearchResSize);
    }

    /// <summary>
    /// Each (i, j) in [0, _size) checks the four mirrored offsets (+i,+j), (-i,+j), (-i,-j) and
    /// (+i,-j). The i != 0 and j != 0 guards stop cells on an axis being checked twice, so every
    /// cell of the square from -(_size-1) to _size-1 is visited once. Example: _size 3 covers 25
    /// cells and _size 1 only the center.
    /// </summary>
    public List<MapTileData> GetResInfoList(MapTileView _mapview, int _size)
    {
        //打包range1的资源点
        List<MapTileData> retlist = new List<MapTileData>();
        //不从端点取应该从中心点取
        Vector2 nowSpiritUv = new Vector2(_mapview.indexU, _mapview.indexV);
        // Distances are measured from the logic center of the view, not from the sprite index.
        Vector2 centUv = MapUtils.GetLogicPos(_mapview.logicIndexU, _mapview.logicIndexV, 5);

        Vector2 compareUV = Vector3.zero;
        float distance = 0;
        for (int i = 0; i < _size; i++)
        {
            for (int j = 0; j < _size; j++)
            {
                // The origin cell is added without the distance test.
                if (i == 0 && j == 0)
                {
                    var spriteData = _mapview.GetDataForUV((int)nowSpiritUv.x, (int)nowSpiritUv.y);
                    if (TileMapData.IsConfigResPoint(spriteData))
                    {
                        var tileData = MapTileData.CreateData((int)nowSpiritUv.x, (int)nowSpiritUv.y, (int)spriteData);
                        retlist.Add(tileData);
                    }
                    continue;
                }

                if (j != 0)
                {
                    var spriteData = _mapview.GetDataForUV((int)nowSpiritUv.x + i, (int)nowSpiritUv.y + j);

                    compareUV = MapUtils.GetLogicPos((int)nowSpiritUv.x + i, (int)nowSpiritUv.y + j, 5);
                    // Manhattan distance between logic positions; only cells within 2 that are
                    // configured resource points are kept.
                    distance = Mathf.Abs(centUv.x - compareUV.x) + Mathf.Abs(centUv.y - compareUV.y);

                    if (distance <= 2 && TileMapData.IsConfigResPoint(spriteData))
                    {
                        var tileData = MapTileData.CreateData((int)nowSpiritUv.x + i, (int)nowSpiritUv.y + j, (int)spriteData);
                        tileData.spriteId = spriteData;
                        retlist.Add(tileData);
                    }
                }


                if (i != 0)
                {
                    var spriteData = _mapview.GetDataForUV((int)nowSpiritUv.x - i, (int)nowSpiritUv.y + j);

                    compareUV = MapUtils.GetLogicPos((int)nowSpiritUv.x - i, (int)nowSpiritUv.y + j, 5);
                    distance = Mathf.Abs(centUv.x - compareUV.x) + Mathf.Abs(centUv.y - compareUV.y);
                    if (distance <= 2 && TileMapData.IsConfigResPoint(spriteData))
                    {
                        var tileData = MapTileData.CreateData((int)nowSpiritUv.x - i, (int)nowSpiritUv.y + j, (int)spriteData);
                        retlist.Add(tileData);
                    }
                }

                if (j != 0)
                {
                    var spriteData = _mapview.GetDataForUV((int)nowSpiritUv.x - i, (int)nowSpiritUv.y - j);

                    compareUV = MapUtils.GetLogicPos((int)nowSpiritUv.x - i, (int)nowSpiritUv.y - j, 5);
                    distance = Mathf.Abs(centUv.x - compareUV.x) + Mathf.Abs(centUv.y - compareUV.y);
                    if (distance <= 2 && TileMapData.IsConfigResPoint(spriteData))
                    {
                        var tileData = MapTileData.CreateData((int)nowSpiritUv.x - i, (int)nowSpiritUv.y - j, (int)spriteData);
                        retlist.Add(tileData);
                    }
                }

                if (i != 0)
                {
                    var spriteData = _mapview.GetDataForUV((int)nowSpiritUv.x + i, (int)nowSpiritUv.y - j);

                    compareUV = MapUtils.GetLogicPos((int)nowSpiritUv.x + i, (int)nowSpiritUv.y - j, 5);
                    distance = Mathf.Abs(centUv.x - compareUV.x) + Mathf.Abs(centUv.y - compareUV.y);

                    if (distance <= 2 && TileMapData.IsConfigResPoint(spriteData))
                    {
                        var tileData = MapTileData.CreateData((int)nowSpiritUv.x + i, (int)nowSpiritUv.y - j, (int)spriteData);
                        retlist.Add(tileData);
                    }
                }

            }
        }

        return retlist;
    }

    public List<MapTileData> RemoveAListSameBListData(List<MapTileData> aList, List<MapTileData> blist)
    {
        // Works on a copy, so aList is left unchanged and the result keeps its order.
        List<MapTileData> nowList = new List<MapTileData>(aList);
        for (int i = nowList.Count - 1; i >= 0; i--)
        {
            // Tiles match on u and v alone; one match removes the a-entry and stops the inner
            // loop.
            for (int j = 0; j < blist.Count; j++)
            {
                var bData = blist[j];
                var aData = nowList[i];

                if (bData.u == aData.u && bData.v == aData.v)
                {
                    nowList.RemoveAt(i);
                    break;
                }
            }
        }

        return nowList;
    }


    //上一次获取周围开始信息的可是那个
    int lastGetExtraInfoPos = 0;
    private List<MapTileData> extraInfoList;
    /// <summary>
    /// Second of the last reply; it starts at 0, so the first call fetches as soon as the current
    /// time is at least 5.
    /// </summary>
    int lastGetExtraInfoTime = 0;

    public override void Dispose()
    {
        base.Dispose();
        // The cached extra list and the throttle state are dropped along with the old instance.
        instence = null;
    }
}

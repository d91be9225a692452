/*
 * Tracks the map territories the player owns and the timer for collecting their output. Init and
 * OnInfoChange rebuild or edit HaveRes2List from server arrays, creating each entry as a resource
 * tile owned by the player, and both then call SetGetResQueue. That method places a single
 * GetMapRes entry in the message queue, starting at LastGetResTime; when it expires, it asks the
 * server to collect all resources and reschedules itself in the reply. The limit properties
 * compare player-level configs to find how many territories are allowed now and at the next level
 * that raises the limit.
 */
using System;
using System.Collections.Generic;

using YoukiaCore;
using UnityEngine;

/// <summary>
/// 领地
/// </summary>
public class MapResCheckModel : ModelBase
{
    private static MapResCheckModel instance;
    /// <summary>
    /// 距离上次资源获得时间
    /// </summary>
    public long LastGetResTime;

    /// <summary>
    /// 拥有的资源
    /// </summary>
    public List<MapTileResourceData> HaveRes2List;

    public static MapResCheckModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new MapResCheckModel();
            }
            return instance;
        }
    }

    /// <summary>
    /// 拥有领地计数
    /// </summary>
    public int HaveRes2Count
    {
        get
        {
            // The list is null until Init runs, so this logs a warning and reports 0;
            // SetGetResQueue then does nothing.
            if (HaveRes2List == null)
            {
                Log.Warning("领地数据未初始化");
                return 0;
            }
            return HaveRes2List.Count;
        }
    }

    /// <summary>
    /// 现在领地限制
    /// </summary>
    public int NowResLimit
    {
        get
        {
            return PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv).ResCountLimit;
        }
    }

    /// <summary>
    /// 下一个上升领地数量的等级
    /// </summary>
    public int NextLimitLv
    {
        get
        {
            UserConfig cfg;

            // Scans the levels above the current one, stopping before MaxLv, for the first whose
            // ResCountLimit exceeds the current limit. Example: at level 10 with limit 3, if level
            // 12 is the first to allow 4, the result is 12; -1 means no such level was found.
            for (int i = PlayerModel.Inst.Lv + 1; i < PlayerModel.Inst.MaxLv; i++)
            {
                cfg = PlayerModel.Inst.GetUserConfigByLevel(i);
                if (cfg.ResCountLimit > NowResLimit)
                {
                    return i;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// 下一等级能拥有领地数量
    /// </summary>
    public int NextLimitCount
    {
        get
        {
            // When no raising level is found, it falls back to the MaxLv config.
            return PlayerModel.Inst.GetUserConfigByLevel(NextLimitLv > 0 ? NextLimitLv : PlayerModel.Inst.MaxLv).ResCountLimit;
        }
    }

    /// <summary>
    /// 初始化领地数据
    /// </summary>
    public void Init(ErlArray arr)
    {
        // The array holds the last collection time, then a list of [position string, type id]
        // pairs.
        LastGetResTime = GameUtils.Str2Long(arr.Value[0].getValueString());
        HaveRes2List = new List<MapTileResourceData>();
        ErlArray dataArr = (ErlArray)arr.Value[1];
        for (int i = 0; i < dataArr.Value.Length; i++)
        {
            ErlArray item = (ErlArray)dataArr.Value[i];
            Vector2 pos = MapUtils.StrToUV(item.Value[0].getValueString());
            int typeId = GameUtils.Str2Int(item.Value[1].getValueString());
            MapTileResourceData newData = MapTileData.CreateData((int)pos.x, (int)pos.y, typeId, true) as MapTileResourceData;
            newData.OwnerInfo = PlayerModel.Inst.GetPlayerInfoData();
            HaveRes2List.Add(newData);
        }

        SetGetResQueue();
    }

    /// <summary>
    /// 当领地发生改变时触发
    /// </summary>
    public void OnInfoChange(ErlArray arr)
    {
        int type = GameUtils.Str2Int(arr.Value[0].getValueString());
        LastGetResTime = GameUtils.Str2Int(arr.Value[1].getValueString());
        string pos = arr.Value[2].getValueString();
        // Type 1 removes the tile at pos. Any other type adds a new owned tile using the type id
        // in the fourth element.
        if (type == 1)//移除
        {
            RemoveMapRes(pos);
        }
        else
        {
            int typeId = GameUtils.Str2Int(arr.Value[3].getValueString());
            Vector2 posV = MapUtils.StrToUV(pos);
            MapTileResourceData newData = MapTileData.CreateData((int)posV.x, (int)posV.y, typeId, true) as MapTileResourceData;
            newData.OwnerInfo = PlayerModel.Inst.GetPlayerInfoData();
            HaveRes2List.Add(newData);

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapResCheckWindow);
        }

        SetGetResQueue();
    }

    public void RemoveMapRes(string pos)
    {
        for (int i = 0; i < HaveRes2List.Count; i++)
        {
            // Positions compare by their string form. The loop breaks after the match because
            // removing shifts later items. The tile is reset to type 0 and not owned in MapModel,
            // and a map point update is sent. The window refresh fires even when nothing matched.
            if (HaveRes2List[i].GetPosInt.ToString() == pos)
            {

                HaveRes2List.Remove(HaveRes2List[i]);
                Vector2 posV = MapUtils.StrToUV(pos);
                MapTileData mapData = MapTileData.CreateData((int)posV.x, (int)posV.y, 0, false);

                MapModel.Inst.UpdateTileDataMap(mapData);

                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, new List<MapTileData>() { mapData }, true);

                break;
            }
        }

        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapResCheckWindow);
    }

    public void SetGetResQueue()
    {
        if (HaveRes2Count == 0)
        {
            return;
        }

        // Only one GetMapRes entry is kept; if one already exists, it is left in place.
        if (MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.GetMapRes).Count > 0)
        {
            return;
        }
        MSGQueueItemData md = new MSGQueueItemData();
        md.SID = 0;
        md.QueueType = MSGQueueType.GetMapRes;
        md.StartTime = (int)LastGetResTime;
        md.NeedTime = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapResGetInterval));
        md.TimeOverDo = () =>
        {
            if (HaveRes2Count == 0)
            {
                return;
            }
            GameNetBase.getNet<MapNet>().GetMapAllResPointRes((obj) =>
            {
                SetGetResQueue();
            });
        };
        // Updates an existing queue item with the same type and SID 0, or adds a new one if none
        // exists.
        if (!MSGQuequeManager.Inst.UpdateMSGQueueData(md.QueueType, md.SID, md))
        {
            MSGQuequeManager.Inst.AddToMSGQueue(md);
        }
    }

    public bool IsMineMapRes(int pos)
    {
        for (int i = 0; i < HaveRes2List.Count; i++)
        {
            if (HaveRes2List[i].GetPosInt == pos)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 总产量
    /// </summary>
    public List<ItemData> TotalOutput()
    {
        List<ItemData> lists = new List<ItemData>();

        if (HaveRes2List == null)
        {
            return lists;
        }
        List<AddAttrSource> globalAddAttr = AddAttrModel.Instance.GetAllfluenceListForSource();
        for (int i = 0; i < HaveRes2List.Count; i++)
        {
            MapTileResourceData mapData = HaveRes2List[i];
            MapResourseConfig cfg = mapData.Config;
            // output holds the item sid, then the amount. Amounts for the same item sid are
            // summed: two tiles giving [101,5] and one giving [102,3] yield 10 of 101 and 3 of
            // 102.
            int count = (int)cfg.output[1];

            int n = 0;
            for (; n < lists.Count; n++)
            {
                if (lists[n].sid == cfg.output[0])
                {
                    lists[n].count += count;
                    break;
                }
            }
            if (n == lists.Count)
            {
                lists.Add(ItemData.GetNewItemData(cfg.output[0], null, count));
            }
        }

        return lists;
    }

    /// <summary>
    /// Clears the singleton, so the next Inst access creates an empty model.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        instance = null;
    }

}

/*
 * Holds the town and army being viewed on the map and handles recalling formations that are out
 * visiting. OpenWindow stores the town before opening the info window, and NeedDetailedInfo
 * compares both stored values with an incoming town, army and role uid. ShowVisitRecallView hands
 * the recall view three callbacks, and each one reads the formation's queue item from
 * MSGQuequeManager. A confirmed recall sends CollectRecall, drops the army's two queue entries,
 * and then refreshes or closes the recall view.
 */
using UnityEngine;
using YoukiaCore;
using System.Collections.Generic;
using System;
public class MapXunFangInfoModel : ModelBase 
{
    private static MapXunFangInfoModel instence;

    /// <summary>
    /// Set by OpenWindow and read by NeedDetailedInfo.
    /// </summary>
    public MapTileTownData showData;
    public MapArmyData nowShowMapArmyData;

    public static MapXunFangInfoModel Inst
    {
        get
        {
            if(instence == null)
            {
                instence = new MapXunFangInfoModel();
            }
            return instence;
        }
    }

    //在视野范围内查看别人的村庄,需要请求详细数据
    public bool NeedDetailedInfo(long townsid, int armySid, string Roleuid)
    {
        // True only when both fields are set, the role uid equals the player's own uid, and both
        // the town config id and the army sid match.
        if(showData == null || nowShowMapArmyData == null)
            return false;
        if(Roleuid != PlayerModel.Inst.Uid)
            return false;
        return (showData.Config.id == townsid && nowShowMapArmyData.armySid == armySid);
    }

    public void OpenWindow(MapTileTownData _showData)
    {
        showData = _showData;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.XunFangInfoWindow);
    }

    //探访完成回调界面
    public void ShowVisitRecallView(List<int> teams)
    {
        // The three callbacks are the recall sender, the time text and the award text, and each is
        // called with a formation id.
        FormationRecallModel.Instance.ShowRecallView(teams, SendRecallVisitTeam, GetVisitTime, GetVisitAward);
    }

    //获得可召回探访所带的奖励项
    public string GetVisitAward(int formationId)
    {
        // Stays 0 when the formation has no queue item, so the tip still shows a count.
        var count = 0;
        MSGQueueItemData itemdata = MSGQuequeManager.Inst.GetMSGQueue(formationId, MSGQueueType.Formation);
        if(itemdata != null)
        {
            // The queue item's Arg must be a MapArmyData, or the cast throws.
            var item = (MapArmyData)itemdata.Arg;
            count = item.ExploreAwardCount;
        }
        return Lang.get("Map_Visit_Recall_Tips_2", count);
    }

    //获得可召回探访所带的时间项
    public string GetVisitTime(int formationId)
    {
        MSGQueueItemData itemdata = MSGQuequeManager.Inst.GetMSGQueue(formationId, MSGQueueType.Formation);
        return Lang.get("Map_Visit_Recall_Tips_1", GameUtils.GetTimeChineseDescWithDay(itemdata.SpendTime));
    }

    //发送召回探访
    public void SendRecallVisitTeam(int formationSid)
    {
        MSGQueueItemData itemdata = MSGQuequeManager.Inst.GetMSGQueue(formationSid, MSGQueueType.Formation);
        if(itemdata != null)
        {
            MapArmyData _ArmyData = (MapArmyData)itemdata.Arg;
            MapResourseConfig config = TileMapData.GetResConfig((int)_ArmyData.endPosInfo);
            int count = _ArmyData.GetNowCollectCount(itemdata.SpendTime);
            // The point string is taken before the dialog so the reply handler can look up armies
            // still exploring at the same position.
            string point = _ArmyData.endPosInt.ToString();

            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Recall_Tip_3"), "", "", (objs) =>
            {
                GameNetBase.getNet<MapNet>().CollectRecall(_ArmyData.armySid, _ArmyData.endPosInt.ToString(), (msg) => {
                    GameAudioManager.Inst.PlaySoundWithConfigID(94);
                    
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"));
                
                    // Both queue entries are keyed by the army sid, not by the formation sid
                    // passed in.
                    MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.CityXunFangEventRefresh);
                    MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);

                    // If no own army remains exploring at that point the recall view closes;
                    // otherwise it is redrawn with the remaining ids.
                    List<int> ids = MapFuncMenuManage.Inst.GetMineArmyIds(point, FormationState.Map_Explore);
                    if(ids.Count <= 0)
                         FormationRecallModel.Instance.CloseView();
                    else
                        FormationRecallModel.Instance.RefreshView(ids);
                });
                    
            }, null, 0);
        }
    }
}

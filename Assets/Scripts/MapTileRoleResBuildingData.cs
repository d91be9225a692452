/*
 * Models a tile for a resource building owned by a player role. It reads the building from server
 * Erlang data, decides which map menu actions the local player gets, and keeps a countdown entry
 * in the message queue for the building's current state timer. HandleServceData must run first,
 * because GetTileFuncList reads buildingServceState and the ownership fields that it fills in.
 * When the timer ends, the queued callback either replaces the tile with an empty one or redraws
 * this tile.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using ErlLow;
using YoukiaGame;

public class MapTileRoleResBuildingData : MapTileBuildingData
{
    public long RoleUid;
    public string RoleName;

    public override MapInfoType Type
    {
        get { return MapInfoType.RoleResBuilding; }
    }

    /// <summary>
    /// Compares the decimal text of RoleUid with the player's Uid. For example, RoleUid 1001
    /// matches Uid "1001", but any other formatting of the same number would not match.
    /// </summary>
    public bool IsMineArmy
    {
        get
        {
            return RoleUid.ToString() == PlayerModel.Inst.Uid
                 && PlayerModel.Inst.Uid != null;
        }
    }


    public bool IsFriendArmy
    {
        get
        {
            // A player without a sociaty never counts as friendly, so GetMemberByUid is only
            // reached when MySociatyData is in use.
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                return false;
            }

            SociatyMemberData memberData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(RoleUid.ToString());
            return memberData != null;
        }
    }

    public ResType GetOutResType
    {
        get
        {
            // Plain numeric cast, so the values of the BuildingType field must line up with the
            // ResType enum.
            return (ResType)BuildingType;
        }
    }

    /// <summary>
    /// Uses the same test as IsMineArmy. The menu logic below branches on this one.
    /// </summary>
    public bool IsMineBuilding
    {
        get
        {
            return RoleUid.ToString() == PlayerModel.Inst.Uid
                 && PlayerModel.Inst.Uid != null;
        }
    }

    /// <summary>
    /// The own-building branch is tested first, so a building that is both mine and IsOurBuilding
    /// gets the full owner menu. Example: my building on a CrossServer map, with a state other than
    /// Building or Upgrade, not destroyed and with no defense garrison, gives ZhuFang,
    /// MapBuildXiuFu, Shengji and CuiHui.
    /// </summary>
    public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        List<PlayerMapFunc> list = new List<PlayerMapFunc>();
        string posIntStr = MapUtils.UVToStr(_u, _v);
        MapBuildingState state = GetBuildingState();
        if (IsMineBuilding)
        {
            list.Add(PlayerMapFunc.ZhuFang_DiTuJianZhu);

            // Checks two kinds of state. The local state comes from GetBuildingState and the
            // server state from buildingServceState. Both must allow it before repair and upgrade
            // are offered.
            if (MapModel.Inst.currMapType == MapType.CrossServer
                && state != MapBuildingState.Building && state != MapBuildingState.Upgrade && buildingServceState != MapBuildingState.Destory)
            {                
                list.Add(PlayerMapFunc.MapBuildXiuFu);
                list.Add(PlayerMapFunc.Shengji_DiTuJianZhu);
            }

            // The recall action only appears when one of my formations is stationed here in
            // MapBuidingDefense state, matched by the "u,v" position string.
            if (MapFuncMenuManage.Inst.IsAarrisonDispatched(posIntStr, FormationState.MapBuidingDefense))
            {
                list.Add(PlayerMapFunc.ZhaoHui_DiTuJianZhu);
            }

            if (buildingServceState != MapBuildingState.Destory) {
                list.Add(PlayerMapFunc.CuiHui_DiTuJianZhu);
            }

        }
        else if (IsOurBuilding)
        {
            list.Add(PlayerMapFunc.ZhuFang_DiTuJianZhu);
        }
        else
        {
            list.Add(PlayerMapFunc.JingGong_DiTuJianZhu);
        }

        return list;
    }

    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);

        int index = 1;
        // The building payload sits in element 1 of the message. Reading starts at its element 1,
        // so element 0 is skipped. The read order must match the server's field order exactly.
        ErlArray BaseData = arr.Value[1] as ErlArray;
        spriteId = 92;
        RoleUid = BaseData.Value[index++].getValueString().Str2Long();              //角色UID
        InfoSid = BaseData.Value[index++].getValueString().Str2Int();               //建筑类型
        currentServerHP = BaseData.Value[index++].getValueString().Str2Int();       //建筑耐久度
        ServerLv = BaseData.Value[index++].getValueString().Str2Int();              //建筑等级
        // The server sends the speed scaled by 10000. For example, 12000 becomes 1.2f.
        ArmyBuildingSpeed = BaseData.Value[index++].getValueString().Str2Int() * 0.0001f;       //建造速度
        ArmyStartBuildingTime = BaseData.Value[index++].getValueString().Str2Int();  //当前建造开始时间
        ErlArray statedata = BaseData.Value[index++] as ErlArray;
        buildingServceState = (MapBuildingState)statedata.Value[0].getValueString().Str2Int();  //状态
        buildingServceStateTime = statedata.Value[1].getValueString().Str2Int();  //状态结束时间
        statedata = BaseData.Value[index++] as ErlArray;
        buildingServceState2 = (MapBuildingState)statedata.Value[0].getValueString().Str2Int();  //状态2
        buildingServceStateTime2 = statedata.Value[1].getValueString().Str2Int();  //状态2结束时间
        statedata = BaseData.Value[index++] as ErlArray;
        currEffectUseTimes = statedata.Value[0].getValueString().Str2Int();  //跳过了多少次
        lastEffectUseTime = statedata.Value[1].getValueString().Str2Int();  //最后一次行动解决时间
        // The repair pair is optional. It is read only when the third tuple has more than two
        // entries, so older three-field replies leave RepairNeedTimes and RepairAllHp as they
        // were.
        if (statedata.Value.Length > 2)
        {
            RepairNeedTimes = statedata.Value[2].getValueString().Str2Int();  //修复剩余
            RepairAllHp = statedata.Value[3].getValueString().Str2Int();//修复总耐久
        }

        statedata = BaseData.Value[index++] as ErlArray;
        SocUid = statedata.Value[0].getValueString();
        SocName = statedata.Value[1].getValueString();
        SocCountry = (PlayerCountry)statedata.Value[2].getValueString().Str2Int();
        RoleName = statedata.Value[3].getValueString();

        defArmyNum = BaseData.Value[index++].getValueString().Str2Int();
        //开始倒计时
        MSGQueueItemData msgItem = new MSGQueueItemData();
        msgItem.QueueType = MSGQueueType.MapBuidingState;
        msgItem.SID = GetPosInt;
        msgItem.StartTime = buildingServceStateTime;
        // -1 marks "no timer". Only Building, Upgrade and Destory states replace it with a real
        // duration below.
        msgItem.NeedTime = -1;
        // The lambda captures this and reads buildingServceState when the timer fires, not when it
        // is queued. A later HandleServceData call can therefore change which branch runs.
        msgItem.TimeOverDo = () =>
        {
            if (buildingServceState == MapBuildingState.Destory)
            {
                MapTileData _tile = MapTileData.CreateData(u, v, 0);
                MapModel.Inst.UpdateTileDataMap(_tile);
                List<MapTileData> _tiles = new List<MapTileData>() { _tile };
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, _tiles);
            }
            else
            {
                List<MapTileData> _tiles = new List<MapTileData>() { this };
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, _tiles);
            }
        };
        if (buildingServceState == MapBuildingState.Building || buildingServceState == MapBuildingState.Upgrade)
            msgItem.NeedTime = GetUpgradeCostTime(ServerLv);
        else if (buildingServceState == MapBuildingState.Destory)
            msgItem.NeedTime = CurrentDestroyCd;

        // Updates the existing queue entry keyed by type and tile position, or adds one if none
        // exists. States without a timer, or with LeftTime below zero, remove any stale entry
        // instead.
        if (msgItem.LeftTime >= 0 && msgItem.NeedTime != -1)
        {
            if (!MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.MapBuidingState, msgItem.SID, msgItem))
                MSGQuequeManager.Inst.AddToMSGQueue(msgItem);
        }
        else
        {
            MSGQuequeManager.Inst.RemoveFromMSGQueue(msgItem.SID, MSGQueueType.MapBuidingState);
        }
    }

}

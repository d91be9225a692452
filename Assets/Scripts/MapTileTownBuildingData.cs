/*
 * Same parsing and countdown handling as the sociaty building, for a building that belongs to a
 * town. The first field is the parent town sid, looked up in MapTownModel.Inst.TownDataS and kept
 * in parentTown. The tuple after the two state pairs always supplies the repair duration, repair
 * total and patrol reset time at indices 2 to 4, with no server or length check.
 */
using System.Collections.Generic;

public class MapTileTownBuildingData : MapTileBuildingData
{
    public MiniMapTownData parentTown;
	
	public override MapInfoType Type {
		get {
			return MapInfoType.TownBuilding;
		}
	}
    
    public override void HandleServceData(ErlArray arr) {
		base.HandleServceData(arr);
		
		ErlArray buildingArr = arr.Value[1] as ErlArray;
		int i = 1;
		spriteId = 90;
		
		int parentSid = GameUtils.Str2Int(buildingArr.Value[i++].getValueString());
		parentTown = MapTownModel.Inst.TownDataS[parentSid];
		// SocUid is first taken from the parent town, then overwritten by the first element of the
		// donate tuple below, so the tuple's value is the one that remains.
		this.SocUid = parentTown.SociatyUid;
		InfoSid = GameUtils.Str2Int(buildingArr.Value[i++].getValueString());
		currentServerHP = GameUtils.Str2Int(buildingArr.Value[i++].getValueString());
		this.ServerLv = GameUtils.Str2Int(buildingArr.Value[i++].getValueString());
		this.ArmyBuildingSpeed = GameUtils.Str2Int(buildingArr.Value[i++].getValueString()) * 0.0001f;
		this.ArmyStartBuildingTime = GameUtils.Str2Int(buildingArr.Value[i++].getValueString());
		
		ErlArray state1Item = buildingArr.Value[i++] as ErlArray;
		buildingServceState = (MapBuildingState)GameUtils.Str2Int(state1Item.Value[0].getValueString());
		buildingServceStateTime = GameUtils.Str2Int(state1Item.Value[1].getValueString());
		
		ErlArray state2Item = buildingArr.Value[i++] as ErlArray;
		buildingServceState2 = (MapBuildingState)GameUtils.Str2Int(state2Item.Value[0].getValueString());
		buildingServceStateTime2 = GameUtils.Str2Int(state2Item.Value[1].getValueString());
		
		ErlArray repairUse = buildingArr.Value[i++] as ErlArray;
		RepairNeedTimes = GameUtils.Str2Int(repairUse.Value[2].getValueString());
		RepairAllHp = GameUtils.Str2Int(repairUse.Value[3].getValueString());
		// Coming from the server, a nonzero value here means GetBuildingState's local stamp is not
		// applied.
		lastPatrolTime = GameUtils.Str2Int(repairUse.Value[4].getValueString());
		
		ErlArray donateArr = buildingArr.Value[i++] as ErlArray;
		this.SocUid = donateArr.Value[0].getValueString();
		this.SocName = donateArr.Value[1].getValueString();
		this.SocCountry = (PlayerCountry)GameUtils.Str2Int(donateArr.Value[2].getValueString());
		this.defArmyNum = GameUtils.Str2Int(buildingArr.Value[i++].getValueString());
		
		MSGQueueItemData queueData = new MSGQueueItemData();
		queueData.QueueType = MSGQueueType.MapBuidingState;
		queueData.SID = GetPosInt;
		queueData.StartTime = this.buildingServceStateTime;
		queueData.NeedTime = -1;
		queueData.TimeOverDo = delegate()
		{
			if (buildingServceState == MapBuildingState.Destory) {
				MapTileData tempData = MapTileData.CreateData(u, v, 0);		//直接本地创建
				MapModel.Inst.UpdateTileDataMap(tempData);
				List<MapTileData> list = new List<MapTileData>{tempData};
				Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, list);
			} else {
				List<MapTileData> list = new List<MapTileData>{this};
				Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, list);
			}
		};
		
		// Countdown length is the upgrade time for Building/Upgrade and the destroy cooldown for
		// Destory; any other state leaves -1, and the entry is removed.
		if (buildingServceState == MapBuildingState.Building || buildingServceState == MapBuildingState.Upgrade) {
			queueData.NeedTime = this.GetUpgradeCostTime (ServerLv);
		} else if (buildingServceState == MapBuildingState.Destory) {
			queueData.NeedTime = this.CurrentDestroyCd;
		}
		// An expired countdown (negative LeftTime) is also removed. Otherwise an existing entry
		// for this position is updated, or a new one is added.
		if (queueData.LeftTime >= 0 && queueData.NeedTime != -1) {
			if (!MSGQuequeManager.Inst.UpdateMSGQueueData(queueData.QueueType, queueData.SID, queueData)) {
				MSGQuequeManager.Inst.AddToMSGQueue(queueData);
			}
		} else {
			MSGQuequeManager.Inst.RemoveFromMSGQueue(queueData.SID, queueData.QueueType);
		}
    }
}

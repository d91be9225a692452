/*
 * Tracks the player's stationed formations in two maps keyed by formation id: one holds soldier
 * and supply counts, the other holds map positions. Both are filled from server data and then
 * changed by dispatch, refresh and removal calls, and changes to soldier counts dispatch
 * RefreshSoliderNum. Sending a formation moves its idle soldiers out of BarracksModel and its
 * supplies out of WeaponModel into a new entry here. Position lookups scan the point map one entry
 * at a time, while GetStationData reads formation queue items from MSGQuequeManager rather than
 * these maps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using Obnorio;
using YoukiaUnity;

public class MapRoleStationModel:ModelBase
{
	private static MapRoleStationModel _instance;
	
	public static MapRoleStationModel Instance
	{
		get
		{
			// Created on first access; Dispose clears it, so the next access starts with empty
			// maps.
			_instance = _instance ?? new MapRoleStationModel();
			return _instance;
		}
	}

    //服务端返回的驻扎队伍的信息，包括队伍的idleArmyCount&injuredArmyCount（空闲/伤兵数量）和weaponSids（军需Sid）&weaponNums(军需数量)
	private Dictionary<int,MapRoleStationInfo> _roleStationDic = new Dictionary<int, MapRoleStationInfo>();
    public Dictionary<int, MapRoleStationInfo> RoleStationDic
    {
        get
        {
            return _roleStationDic;
        }
    }

    //服务端返回的驻扎队伍的信息，包括队伍的formationIndex（队伍索引）和position（在地图上的位置）
	private Dictionary<int,MapRoleStationPointInfo> _roleStationPointDic = new Dictionary<int, MapRoleStationPointInfo>();
    public Dictionary<int, MapRoleStationPointInfo> RoleStationPointDic
    {
        get
        {
            return _roleStationPointDic;
        }
    }

    public MapRoleStationConfig MapRoleStationConfig
    {
        get
        {
			// Always reads the config with id 1.
			return ConfigManager.Instance.GetConfigFromDic<MapRoleStationConfig>(1, null);
        }
    }

	public void InitPointInfo(ErlArray array)
	{
		// Adds to the existing map without clearing it. Entries are [formation index, position],
		// and an index that is already present makes Add throw.
		for (int i = 0; i < array.Value.Length; i++) {
			ErlArray arr = array.Value [i] as ErlArray;
			MapRoleStationPointInfo info = new MapRoleStationPointInfo ();
			info.FormationIndex = GameUtils.Str2Int (arr.Value [0].getValueString ());
			info.Position = GameUtils.Str2Int (arr.Value [1].getValueString ());
			_roleStationPointDic.Add (info.FormationIndex, info);
		}
	}

    //刷新驻扎队伍坐标信息
	public void RefreshPointInfo(int gid,int pos)
	{
		// Adds the formation if it is unknown, otherwise moves it to pos.
		if (!_roleStationPointDic.ContainsKey (gid)) {
			MapRoleStationPointInfo info = new MapRoleStationPointInfo();
			info.FormationIndex = gid;
			info.Position = pos;
			_roleStationPointDic.Add(gid, info);
		} else {
			_roleStationPointDic[gid].Position = pos;
		}
	}

    //删除驻扎队伍坐标信息
	public void RemovePointInfo(int gid)
	{
		if (_roleStationPointDic.ContainsKey (gid)) {
			_roleStationPointDic.Remove (gid);
		}
	}

    //判断驻扎队伍的坐标是否为指定的position
	public bool IsMainGarrsion(int gid,int pos)
	{
		// Returns false for an unknown gid.
		return _roleStationPointDic.ContainsKey (gid) && _roleStationPointDic [gid].Position == pos;
	}

    //判断驻扎队伍的坐标是否包含指定的position
	public bool HasArmyInRoleStation(int pos)
	{
		// Scans a copy of the values, so it returns true as soon as any stationed formation sits
		// at pos.
		List<MapRoleStationPointInfo> list = new List<MapRoleStationPointInfo>(_roleStationPointDic.Values);
		for (int i = 0; i < list.Count; i++) {
			if (list[i].Position == pos)
			{
				return true;
			}
		}
		return false;
	}

    //获取驻扎在指定position的队伍索引
	public int GetStationArmyId(int pos)
	{
		List<MapRoleStationPointInfo> list = new List<MapRoleStationPointInfo>(_roleStationPointDic.Values);
		for (int i = 0; i < list.Count; i++) {
			if (list[i].Position == pos)
			{
				return list[i].FormationIndex;
			}
		}
		// -1 means no formation is stationed at pos; if several share pos, the first one in
		// dictionary enumeration order is returned.
		return -1;
	}

    //请求驻扎信息
	public void GetGarrsionInfo(int pos,int sindex,CallBack<List<int>,List<MapFormationInfoData>> callBack)
	{
		// The reply layout is [total, current, roster list, total2, current2], where each roster
		// row is [role uid, name, union duty, max power]. The callback receives the four counters
		// in the order total, current, total2, current2, followed by the roster.
		GameNetBase.getNet<MapNet>().GetGarrsionInfo(pos, sindex, delegate(ErlArray arr) 
		                                             {
			int index = 0;
			List<int> ret = new List<int>();
			int total = GameUtils.Str2Int(arr.Value[index++].getValueString());
			int cur = GameUtils.Str2Int(arr.Value[index++].getValueString());
			ret.Add(total);
			ret.Add(cur);
			List<MapFormationInfoData> datas = new List<MapFormationInfoData>();
			ErlArray dataArr = arr.Value[index++] as ErlArray;
			for (int i = 0; i < dataArr.Value.Length; i++) {

				ErlArray arr2 = dataArr.Value[i] as ErlArray;
				MapFormationInfoData data = new MapFormationInfoData();
				data.RoleUid = arr2.Value[0].getValueString();
				data.RoleName = arr2.Value[1].getValueString();
				data.UnionDuty = GameUtils.Str2Int(arr2.Value[2].getValueString());
				data.MaxPower = GameUtils.Str2Int(arr2.Value[3].getValueString());
				datas.Add(data);
			}
			int total2 = GameUtils.Str2Int(arr.Value[index++].getValueString());
			int cur2 = GameUtils.Str2Int(arr.Value[index++].getValueString());
			ret.Add(total2);
			ret.Add(cur2);
                if (callBack != null) {
				callBack(ret, datas);
			}                                             
                                                 });
	}

    //初始化驻扎队伍信息
	public void InitServerData(ErlArray serverData)
	{
		// Entries are [formation sid, idle, injured, [[supply sid, count], ...]]. The map is not
		// cleared first, so a formation that is already stored makes Add throw.
		for (int i = 0; i < serverData.Value.Length; i++) {
			ErlArray arr = serverData.Value[i] as ErlArray;
			MapRoleStationInfo info = new MapRoleStationInfo();
			info.FormationSid = GameUtils.Str2Int(arr.Value[0].getValueString());
			info.IdleArmyCount = GameUtils.Str2Int(arr.Value[1].getValueString());
			info.InjurdArmyCount = GameUtils.Str2Int(arr.Value[2].getValueString());
			ErlArray weaponArr = arr.Value[3] as ErlArray;
			info.WeaponSids = new List<int>();
			info.WeaponNums = new List<int>();
			for (int j = 0; j < weaponArr.Value.Length; j++) {
				ErlArray weaponInfoArr = weaponArr.Value[j] as ErlArray;
				info.WeaponSids.Add(GameUtils.Str2Int(weaponInfoArr.Value[0].getValueString()));
				info.WeaponNums.Add(GameUtils.Str2Int(weaponInfoArr.Value[1].getValueString()));
			}
			_roleStationDic.Add (info.FormationSid, info);
		}
	}

    //清除坐标队伍信息
	public void ClearRoleStationPointData(int gid)
	{
		// Has the same effect as RemovePointInfo.
		if (_roleStationPointDic.ContainsKey (gid)) {
			_roleStationPointDic.Remove (gid);
		}
	}

    #region 驻扎队伍兵力数据
	
	//获得所有驻扎队伍里的士兵总数量（空闲+伤兵）
	public int GetALLRoleStationSoldierNum()
	{
		// Counts idle and injured together; GetIdleSoldierCount and GetInjurdSoldierCount return
		// the two parts separately.
		int count = 0;
		List<MapRoleStationInfo> infos = new List<MapRoleStationInfo>(_roleStationDic.Values);
		for (int i = 0; i < infos.Count; i++) {
			count += infos[i].IdleArmyCount;
			count += infos[i].InjurdArmyCount;
		}
		return count;
	}
    //派遣队伍驻扎时扣除兵力和军需并记录驻扎队伍
    public void CostRoleStationSoldierCount(int gid, int redIfCount, List<SelectRedIfItem> weaponNums)
    {
        // A formation already recorded here is refused with an error log before any soldiers or
        // supplies are deducted.
        if (_roleStationDic.ContainsKey(gid))
        {
            Log.Error("驻扎队伍派遣出去前，该队伍被判定为驻扎队伍！ gid：" + gid);
            return;
        }
        // Idle soldiers leave the barracks count and each chosen supply is removed from
        // WeaponModel, so the new entry holds what left; its injured count starts at 0.
        BarracksModel.Inst.Data.IdleSoldierCount -= redIfCount;
        MapRoleStationInfo roleStationInfo = new MapRoleStationInfo();
        roleStationInfo.FormationSid = gid;
        roleStationInfo.IdleArmyCount = redIfCount;
        roleStationInfo.InjurdArmyCount = 0;
        roleStationInfo.WeaponSids = new List<int>();
        roleStationInfo.WeaponNums = new List<int>();
        for (int i = 0; i < weaponNums.Count; i++)
        {
            WeaponModel.Inst.RemoveKeyWeapons(weaponNums[i].Data.CurrentEquipInfo.equip_sid, weaponNums[i].WeaponCount);
            roleStationInfo.WeaponSids.Add(weaponNums[i].Data.CurrentEquipInfo.equip_sid);
            roleStationInfo.WeaponNums.Add(weaponNums[i].WeaponCount);
        }
        _roleStationDic.Add(roleStationInfo.FormationSid, roleStationInfo);
        //刷新兵力数值界面
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
    }

	//获得驻扎队伍详细信息
	public MapRoleStationInfo GetRoleStationInfo(int gid)
	{
		if (_roleStationDic.ContainsKey (gid)) {
			return _roleStationDic [gid];
		}
		return null;
	}

	//更新驻扎队伍的兵力和军需
	public void SetRoleStationSoldierInfoData(int gid,int idleNum,List<int> weaponSids, List<int> weaponNums)
	{
		// An unknown gid is ignored, but the refresh event is still sent. The lists are stored as
		// given, so later changes the caller makes to them show up here; the injured count is left
		// unchanged.
		if (_roleStationDic.ContainsKey (gid)) {
			_roleStationDic[gid].IdleArmyCount = idleNum;
			_roleStationDic[gid].WeaponSids = weaponSids;
			_roleStationDic[gid].WeaponNums = weaponNums;
		}
		//刷新兵力数值界面
		Main.Inst.GlobalEvent.DispatchEvent (eNameUI.RefreshSoliderNum);
	}

	public static MapArmyData GetStationData(int u, int v)
	{
		// Returns the first Formation queue item that is either stationed with its end position at
		// (u, v) or, in any state, starts at (u, v). Each item's Arg is read as MapArmyData.
		int pos = MapUtils.UVToInt(u, v);
		List<MSGQueueItemData> datas = MSGQuequeManager.Inst.GetMSGQueueListByType (MSGQueueType.Formation);
		for (int i = 0; i < datas.Count; i++) {
			MapArmyData data = datas [i].Arg as MapArmyData;
			if (data.State == FormationState.RoleStation && pos.Equals (data.endPosInt)) {
				return data;
			} else if (pos.Equals (data.startPosInt)) {
				return data;
			}
		}
		return null;
	}
	
	public int GetIdleSoldierCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, MapRoleStationInfo> dic in _roleStationDic) {
			count += dic.Value.IdleArmyCount;
		}
		return count;
	}
	
	public int GetInjurdSoldierCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, MapRoleStationInfo> dic in _roleStationDic) {
			count += dic.Value.InjurdArmyCount;
		}
		return count;
	}
	
	public static MapArmyData GetStationData(int formationSid)
	{
		// Returns null when the queue item's Arg is not a MapArmyData.
		return MSGQuequeManager.Inst.GetMSGQueue (formationSid, MSGQueueType.Formation).Arg as MapArmyData;
	}
	#endregion

    public override void Dispose()
    {
        base.Dispose();
        _instance = null;
    }
}

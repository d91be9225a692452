/*
 * Mirrors the player's own resource buildings on the map, grouped first by building sid and then
 * by map position. InitData loads the full set from the server. When CrossBattleModel reports
 * being in the server, InitData also starts a timed Gain cycle that keeps asking MapNet to collect
 * output. After that, tile change events keep the set current: OnDataChange drops buildings whose
 * tile became empty and adds or replaces the player's own resource-building tiles. The query
 * methods sum capacity and daily output from each building's config at its level, and some of them
 * add the city's cross-server base values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Obnorio;
using YoukiaCore;
using YoukiaUnity;

/// <summary>
/// _roleBuildingDic maps building sid to a dictionary from position to building, and
/// GetAllMaxCapacity and GetAllResPut treat that same sid as a ResType.
/// </summary>
public class MapRoleBuildingModel : ModelBase
{
	//单例
	private static MapRoleBuildingModel _instance;
	public static MapRoleBuildingModel Inst
	{
		get
		{
			if (_instance == null)
			{
				_instance = new MapRoleBuildingModel ();
			}
			return _instance;
		}
	}

	#region DATA
	/// <summary>
	/// Delay handed to TimerManager between Gain requests.
	/// </summary>
	private static int GAIN_TIME = 60;

	//玩家建筑列表
	private Dictionary<int,Dictionary<int,MapRoleBuildingData>> _roleBuildingDic = new Dictionary<int, Dictionary<int, MapRoleBuildingData>>();
	#endregion
	//初始化方法
	private MapRoleBuildingModel()
	{
		// The subscription is made once, when Inst first creates the model; the finalizer removes
		// it.
		Main.Inst.GlobalEvent.AddEvent (eName.OnMapTileDataChangeEnd, OnDataChange);
	}

	~MapRoleBuildingModel()
	{
		Main.Inst.GlobalEvent.RemoveEvent (eName.OnMapTileDataChangeEnd, OnDataChange);
	}


	//========================================================================================================================
	public void InitData(ErlArray array)
	{
		// The map is cleared first, so this is a full reload. Each entry is [position, sid, level,
		// [state, start time]], and a repeated position under the same sid makes Dictionary.Add
		// throw.
		_roleBuildingDic.Clear ();
		for (int i = 0; i < array.Value.Length; i++) {
			ErlArray arr = array.Value [i] as ErlArray;
			MapRoleBuildingData data = new MapRoleBuildingData ();
			data.Position = GameUtils.Str2Int (arr.Value [0].getValueString ());
			data.Sid = GameUtils.Str2Int (arr.Value [1].getValueString ());
			data.Level = GameUtils.Str2Int (arr.Value [2].getValueString ());
			ErlArray propArr = arr.Value [3] as ErlArray;
			data.State = GameUtils.Str2Int (propArr.Value [0].getValueString ());
			data.StartTime = GameUtils.Str2Int (propArr.Value [1].getValueString ());
			if (!_roleBuildingDic.ContainsKey (data.Sid)) {
				_roleBuildingDic.Add (data.Sid, new Dictionary<int, MapRoleBuildingData>());
			}
			_roleBuildingDic[data.Sid].Add(data.Position,data);
		}

		//通知服务器开始产出
		if (CrossBattleModel.Inst.IsInServer) {
			// One gain request is sent right away, and the timer then keeps sending more through
			// Gain.
			GameNetBase.getNet<MapNet>().MapRoleBuildingGain();
			TimerManager.AddTimer (GAIN_TIME, Gain, true);
		}
	}


	//不通过服务端
	public List<MapRoleBuildingData> GetBuildingDatas(int sid)
	{
		// Returns null for an unknown sid, whereas GetTileBuildingDatas returns an empty list in
		// that case.
		if (_roleBuildingDic.ContainsKey (sid)) {
			return _roleBuildingDic[sid].Values.ToList ();
		}
		return null;
	}

	public List<MapTileBuildingData> GetTileBuildingDatas(int sid)
	{
		List<MapTileBuildingData> datas = new List<MapTileBuildingData> ();
		if (_roleBuildingDic.ContainsKey (sid)) {
			List<MapRoleBuildingData> roleBuildingDatas = _roleBuildingDic[sid].Values.ToList ();
			for (int i = 0; i < roleBuildingDatas.Count; i++) {
				// Each position is looked up in MapModel and cast to MapTileBuildingData; the cast
				// throws if the tile holds a different type.
				datas.Add((MapTileBuildingData)MapModel.Inst.GetMapTileData(roleBuildingDatas[i].Position));
			}
		}
		return datas;
	}

	public MapRoleBuildingData GetBuildingData(int sid,int pos)
	{
		if (_roleBuildingDic.ContainsKey (sid) && _roleBuildingDic[sid].ContainsKey(pos)) {
			return _roleBuildingDic[sid][pos];
		}
		return null;
	}

	//获取军镇的建筑上限
	public int GetRoleBuildingMaxNum()
	{

		// The city config is chosen by the lord mansion's building level.
		MapPlayerCityConfig defData = ConfigManager.Instance.GetConfigFromDic<MapPlayerCityConfig>(BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion));
		return defData.RoleBuildingMaxNum;
	}

	//玩家所有建筑的当前上限总和
	public int GetAllRoleBuildingMaxCapacity(int sid)
	{
		int sum = 0;
		if (_roleBuildingDic.ContainsKey (sid)) {
			List<MapRoleBuildingData> roleBuildingDatas = _roleBuildingDic[sid].Values.ToList ();
			for (int i = 0; i < roleBuildingDatas.Count; i++) {
				// Each building adds its CurCapacity attribute at its own level; an unknown sid
				// sums to 0.
				sum += roleBuildingDatas[i].Config.GetAttrValue(roleBuildingDatas[i].Level,MapBuildingAttributeType.CurCapacity);
			}
		}
		return sum;
	}

	//所有可占领资源的当前上限
	public int GetAllMaxCapacity(int sid)
	{
		return GetAllRoleBuildingMaxCapacity (sid) + (int)PlayerModel.Inst.GetMineCityConfig.GetCrossServerCapacity((ResType)sid);
	}

	//玩家建筑每日可采集资源总和
	public int GetAllRoleBuildingResPut(int sid)
	{
		int sum = 0;
		if (_roleBuildingDic.ContainsKey (sid)) {
			List<MapRoleBuildingData> roleBuildingDatas = _roleBuildingDic[sid].Values.ToList ();
			for (int i = 0; i < roleBuildingDatas.Count; i++) {
				// ResOut at the building's level is adjusted by the collect-rate influence for the
				// ResType in the config's effect field, then truncated to int for each building
				// before summing.
				sum += (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(roleBuildingDatas[i].Config.GetAttrValue(roleBuildingDatas[i].Level,MapBuildingAttributeType.ResOut), (ResType)roleBuildingDatas[i].Config.effect);
			}
		}
		return sum;
	}

	//所有资源的每日采集资源总和
	public int GetAllResPut(int sid)
	{
		return GetAllRoleBuildingResPut(sid) + (int)PlayerModel.Inst.GetMineCityConfig.GetCrossServerOutput((ResType)sid);
	}

	//玩家所有建筑Model
	public List<MapBuildingConfig> GetAllRoleBuildingList()
	{
		List<MapBuildingConfig> buildingConfigs = new List<MapBuildingConfig> ();
		MapBuildingConfig[] configs = ConfigManager.Instance.GetConfigDic<MapBuildingConfig> ();
		for (int i = 0; i < configs.Length; i++) {
			if (configs[i].type == (int)MapInfoType.RoleResBuilding) {
				buildingConfigs.Add (configs[i]);
			}
		}
		return buildingConfigs;
	}

	//输入x y,查找该坐标是否该服存在军镇建筑
	public bool CheckRoleBuildingByPos(int pos)
	{
		// Scans every sid, because buildings are keyed by sid first.
		foreach (var dict in _roleBuildingDic.Values.ToArray()) {
			foreach (var data in dict.Values.ToArray()) {
				if (data.Position == pos) {
					return true;
				}
			}
		}
		return false;
	}
	#region 功能方法
	//产出
	private void Gain()
	{
		// Once Dispose has cleared _instance, the cycle ends here by removing the timer instead of
		// sending another request.
		if (_instance == null) {
			TimerManager.RemoveTimer (Gain);
			return;
		}
		GameNetBase.getNet<MapNet>().MapRoleBuildingGain();
		TimerManager.AddTimer (GAIN_TIME, Gain, true);
	}
		

	//数据变化
	private void OnDataChange(params object[] args)
	{
		// args[0] must be the changed MapTileData. A tile of type None removes the first stored
		// building at that position, looking it up under the sid recorded on that building.
		MapTileData data = (MapTileData)args [0];
		//移除的 删除道数据中
		if (data.Type == MapInfoType.None) {
			foreach (var dict in _roleBuildingDic.Values.ToArray()) {
				MapRoleBuildingData[] roleBuildingData = dict.Values.ToArray ();
				for (int i = 0; i < roleBuildingData.Length; i++) {
					if (roleBuildingData [i].Position == data.GetPosInt) {
						_roleBuildingDic [roleBuildingData [i].Sid].Remove (data.GetPosInt);
						return;
					}
				}
			}
			return;
		}
		//征收和军屯的 上传数据
		if (data is MapTileRoleResBuildingData && (data as MapTileRoleResBuildingData).IsMineBuilding) {
				// Only the player's own resource-building tiles are recorded. The new record
				// carries position, sid and level, leaves State and StartTime at their defaults,
				// and overwrites any earlier record at that position.
				int sid = (int)data.InfoSid;
				MapRoleBuildingData roleData = new MapRoleBuildingData();
				roleData.Position = data.GetPosInt;
				roleData.Sid = sid;
				roleData.Level = (data as MapTileRoleResBuildingData).Lv;
				//没有该服 添加
				if (!_roleBuildingDic.ContainsKey (sid)) {
					_roleBuildingDic.Add(sid,new Dictionary<int, MapRoleBuildingData>());
				}
				//没有该建筑数据 添加
				if (!_roleBuildingDic[sid].ContainsKey(data.GetPosInt)) {
					_roleBuildingDic[sid].Add(data.GetPosInt,roleData);
					return;
				}
				//有该数据 替换数据
				_roleBuildingDic[sid][data.GetPosInt] = roleData;
		}
	}
	#endregion

	public override void Dispose ()
	{
		base.Dispose ();
		_instance = null;
	}
}

/// <summary>
/// One stationed formation; WeaponSids and WeaponNums are parallel lists, where index i gives a
/// supply sid and its count.
/// </summary>
public class MapRoleStationInfo
{
	public int FormationSid;
	public int IdleArmyCount;
	public int InjurdArmyCount;
	public List<int> WeaponSids;
	public List<int> WeaponNums;
}

/// <summary>
/// One row of a garrison or spy-station roster parsed from server replies; only
/// MapRoleStationModel.GetGarrsionInfo fills UnionDuty.
/// </summary>
public class MapFormationInfoData
{
	public string RoleUid;
	public string RoleName;
	[System.Obsolete("已废弃")]
	public int UnionDuty;
	public int MaxPower;
	public int AlreadyCollectedNum;
}

/// <summary>
/// Where a stationed formation sits; FormationIndex is the key of MapRoleStationModel's point
/// dictionary.
/// </summary>
public class MapRoleStationPointInfo
{
	public int FormationIndex;
	public int Position;
}

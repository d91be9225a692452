/*
 * Client-side model of a map building tile: it holds the fields a server snapshot fills in (HP,
 * level, two state/time pairs, repair figures, effect use counts, owning sociaty) and works out
 * live values on each read by comparing the stored start times with TimeKit.GetSecondTime().
 * Level, max HP, current HP and the effective state all advance from ServerLv plus elapsed time,
 * so nothing needs rewriting while a timer runs, except lastPatrolTime. Per-level data comes from
 * a MapBuildingConfig loaded on first use by InfoSid, and area point lists are cached per level.
 * GetTileFuncList builds the action menu, GetMapTileFuncIcon names its icons, and
 * UseMapTileFunction carries out the chosen action through the map, formation and window managers.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

public class MapTileBuildingData : MapTileData {
	
	/// <summary>
	/// Filled by the Config getter on first read using the InfoSid set at that moment, so InfoSid
	/// must already be parsed (the subclasses set it in HandleServceData); once filled it is kept
	/// even if InfoSid later changes.
	/// </summary>
	private MapBuildingConfig config;
	/// <summary>
	/// 当前建筑信息配置
	/// </summary>
	public MapBuildingConfig Config {
		get
		{
			if (config == null)
			{
				config = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(InfoSid);
			}
			return config;
		}
	}
	
	/// <summary>
	/// 军队修筑速度
	/// </summary>
	public float ArmyBuildingSpeed { get; set; }
	
	/// <summary>
	/// 军队开始修建的时间
	/// </summary>
	public int ArmyStartBuildingTime { get;set; }
	
	/// <summary>
	/// HP as of the last server snapshot; GetCurrentHP adds time-based growth or repair on top of
	/// it.
	/// </summary>
	public int currentServerHP = 0;				//当前生命值
	/// <summary>
	/// Level the server recorded; the Lv getter reports ServerLv + 1 as soon as a Building/Upgrade
	/// timer runs out, before a new snapshot arrives.
	/// </summary>
	public int ServerLv = 0;					//服务器记录的等级
	/// <summary>
	/// Primary state, with its start time in seconds on the same clock as TimeKit.GetSecondTime;
	/// every time-based value in this class is derived from this pair.
	/// </summary>
	public MapBuildingState buildingServceState;
	public int buildingServceStateTime { get; set; }			//状态开始时间
	/// <summary>
	/// Secondary state pair, read only by GetCurrentMaxHP when the primary state is Destory: it
	/// holds the build or upgrade that was running, and its progress is frozen at the primary start
	/// time.
	/// </summary>
	public MapBuildingState buildingServceState2;
	public int buildingServceStateTime2 { get; set; }		//状态开始时间
	public int servceDonateValue = 0;			//已捐献值
	public int servceDonateValueRepaie = 0;		//修复已捐献值
	/// <summary>
	/// GetBuildingState turns Repairing into Idle once buildingServceStateTime + RepairNeedTimes is
	/// reached.
	/// </summary>
	public int RepairNeedTimes { get; set; }	//修复需要的时间
	/// <summary>
	/// Upper bound on the HP that GetCurrentHP adds during a repair.
	/// </summary>
	public int RepairAllHp { get; set; }		//修复总共的hp
	public int defArmyNum = 0;					//城防军数量
	/// <summary>
	/// Checked against the CD attribute in UseMapTileFunction: with lastEffectUseTime 1000 and CD
	/// 300 the effect stays blocked until second 1300.
	/// </summary>
	public int lastEffectUseTime { get; set; }	//上一次指挥所/箭楼效果使用时间
	public int currEffectUseTimes { get; set; }	//当前指挥所/箭楼效果已经使用次数
	public int defArmyPageNum = 0;				//城防军页数
	/// <summary>
	/// GetBuildingState stamps this locally when a PatrolTheCamp building finishes construction
	/// while it is still 0.
	/// </summary>
	public int lastPatrolTime { get; set; }		//巡查大营候鸟值重置时间
	public List<MapFormationInfoData> mapDefArmyDataList;	//城防军列表
	
	/// <summary>
	/// Starts from the server HP, adds what has built up since the snapshot, and caps the sum at
	/// GetCurrentMaxHP. During Building/Upgrade, the HP gap between ServerLv and ServerLv+1 is
	/// spread evenly over the upgrade time. During Repairing, a fixed share of max HP is added per
	/// second, up to RepairAllHp.
	/// </summary>
	public virtual int GetCurrentHP(){
		float resHp = this.currentServerHP;	//获得当前HP
		if (this.buildingServceState == MapBuildingState.Building || this.buildingServceState == MapBuildingState.Upgrade) {
			int now = TimeKit.GetSecondTime();
			int timeNeed = this.GetUpgradeCostTime(ServerLv);
			int shjTime = now - this.buildingServceStateTime;
			int stopTime = buildingServceStateTime + timeNeed;
			
			int currLVHpMax = this.GetMaxHp(this.ServerLv);
			int nextLVHpMax = this.GetMaxHp(this.ServerLv + 1);
			int stepHP = nextLVHpMax - currLVHpMax;
			// Example: levels at 1000 and 1600 HP with a 300 s upgrade give 2 HP per second.
			float pertimeAddHp = (float)stepHP / (float)timeNeed;
			// Growth seconds count from ArmyStartBuildingTime and stop when the upgrade timer
			// ends: with the army starting at 100, the timer ending at 400 and now at 250,
			// leftTime is 150; at now 500 it stays at 300.
			int leftTime = Mathf.Min(now - ArmyStartBuildingTime, stopTime - ArmyStartBuildingTime);
			// If no growth time has passed, a zero-length upgrade still grants the whole level
			// step at once.
			if (leftTime > 0)
				resHp += pertimeAddHp * leftTime; 						// 之前正常建筑的Hp
			else if (timeNeed == 0)
				resHp += stepHP;
			// Only Building, not Upgrade, adds the army's share: ArmyBuildingSpeed per hour turned
			// into per second, times the same leftTime.
			if (this.buildingServceState == MapBuildingState.Building)
				resHp += ArmyBuildingSpeed / 3600f * leftTime;
		} else if (this.buildingServceState == MapBuildingState.Repairing) {
			int nowHP = currentServerHP;
			int nowTime = TimeKit.GetSecondTime();
			int repairStartTime = this.buildingServceStateTime;
			int passTime = nowTime - repairStartTime;
			// Example: max 2000 and coefficient 0.01 give 20 HP per second, so 30 s of repair adds
			// 600 unless RepairAllHp is smaller.
			float perTime = GetCurrentMaxHP() * config.Get_Repair_Coefficient();
			int add = (int)(passTime * perTime);
			if(add >= RepairAllHp){
				resHp += RepairAllHp;
			}else{
				resHp += add;
			}
		}
		// The cap keeps interpolated or repaired HP from going above the max that applies right
		// now.
		return (int)Mathf.Min(GetCurrentMaxHP(), resHp);
	}
	/// <summary>
	/// Projection of repair HP: server HP plus the seconds since the state start times the
	/// per-second repair rate, with neither the RepairAllHp nor the max-HP limit that GetCurrentHP
	/// applies.
	/// </summary>
	public int RapairingHp(){
		int resHp = this.currentServerHP;	//获得当前HP
		int now = TimeKit.GetSecondTime();
		int shjTime = now - this.buildingServceStateTime;
		float perTime = GetCurrentMaxHP() * config.Get_Repair_Coefficient();
		int add = (int)(shjTime * perTime);
		resHp += add;
		return resHp;
	}
	/// <summary>
	/// Max HP for the present moment. While building or upgrading, it slides linearly from the
	/// ServerLv value to the ServerLv+1 value over the upgrade time (halfway from 1000 to 1600
	/// gives 1300) and keeps the higher value once the timer ends. A building destroyed mid-upgrade
	/// keeps the progress it had when destruction started. Every other state returns the ServerLv
	/// max.
	/// </summary>
	public int GetCurrentMaxHP(){
		if (this.buildingServceState == MapBuildingState.Building || this.buildingServceState == MapBuildingState.Upgrade) {
			int now = TimeKit.GetSecondTime();
			int timeNeed = this.GetUpgradeCostTime(ServerLv);
			int shjTime = now - this.buildingServceStateTime;
			if (shjTime < timeNeed) {
				int currLVHPMax = this.GetMaxHp(ServerLv);
				int nextLVHPMax = this.GetMaxHp(ServerLv + 1);
				return (int)Mathf.Lerp(currLVHPMax, nextLVHPMax, (float)shjTime / (float)timeNeed);
			} else {
				return this.GetMaxHp(ServerLv + 1);
			}
			
		}
		else if (this.buildingServceState == MapBuildingState.Destory) {
			if (buildingServceState2 == MapBuildingState.Upgrade || this.buildingServceState2 == MapBuildingState.Building
				) {
				int stopTime = this.buildingServceStateTime;
				int timeNeed = GetUpgradeCostTime(ServerLv);
				int shjTime = stopTime - buildingServceStateTime2;
				if (shjTime < timeNeed) {
					int currLVHPMax = this.GetMaxHp(ServerLv);
					int nextLVHPMax = this.GetMaxHp(ServerLv + 1);
					return (int)Mathf.Lerp(currLVHPMax, nextLVHPMax, (float)shjTime / (float)timeNeed);
				} else {
					return this.GetMaxHp(ServerLv + 1);
				}
				
			}
		}
		
		return this.GetMaxHp(ServerLv);
	}
	
	/// <summary>
	/// Unlike GetCurrentMaxHP, these two use the derived Lv, so they jump to the next level's full
	/// value once the timer has finished.
	/// </summary>
	public int nextMaxHP {
		get {
			return GetMaxHp(Lv + 1);
		}
	}
	public int currMaxHP {
		get {
			return GetMaxHp(Lv);
		}
	}
	
	/// <summary>
	/// Level 0 (not yet built) has no HP. Otherwise hpValue is indexed by level minus one and
	/// clamped, so levels beyond the table repeat the last entry: with 5 entries, level 7 reads
	/// index 4.
	/// </summary>
	public int GetMaxHp(int _lv){
		if (_lv == 0)
		{
			return 0;
		}
		int lvHP = Mathf.Clamp(_lv - 1, 0, Config.hpValue.Length - 1);
		return Config.hpValue[lvHP];
	}
	
	/// <summary>
	/// GetUpgradeCostTime and GetUpgradeCost return 0 at or above this level, and IsLvMax compares
	/// Lv with it.
	/// </summary>
	public int MaxLv{
		get{
			return Config.openMaxLv;
		}
	}
	/// <summary>
	/// 获得当前的等级
	/// </summary>
	public override int Lv{
		// During Building or Upgrade this reports ServerLv + 1 as soon as the upgrade time is 0 or
		// start time plus that time has been reached; otherwise it reports ServerLv. Icons,
		// attributes, menus and the area caches all key on this value, so they switch level when
		// the timer ends.
		get{
			if(buildingServceState == MapBuildingState.Building)
			{
				if(GetUpgradeCostTime(ServerLv) == 0)
				{
					return ServerLv + 1;
				}
				if(this.buildingServceStateTime + GetUpgradeCostTime(ServerLv) <= TimeKit.GetSecondTime())
				{
					return ServerLv + 1;
				}
			}
			else if(buildingServceState == MapBuildingState.Upgrade)
			{
				if(GetUpgradeCostTime(ServerLv) == 0)
				{
					return ServerLv + 1;
				}
				if(this.buildingServceStateTime + GetUpgradeCostTime(ServerLv) <= TimeKit.GetSecondTime())
				{
					return ServerLv + 1;
				}
			}
			return ServerLv;
		}
	}
	
	/// <summary>
	/// 获得当前建筑活动的状态
	/// </summary>
	/// <returns>The building state.</returns>
	public MapBuildingState GetBuildingState()
	{
		// Upgrade and Building turn Idle once their upgrade time is 0 or has run out, and
		// Repairing turns Idle once its repair time has passed. Every other state is returned
		// unchanged.
		MapBuildingState buildState = buildingServceState;
		if(buildingServceState == MapBuildingState.Upgrade)
		{
			if(GetUpgradeCostTime(ServerLv) == 0)
			{
				buildState = MapBuildingState.Idle;
			}
			if(this.buildingServceStateTime + GetUpgradeCostTime(ServerLv) <= TimeKit.GetSecondTime())
			{
				buildState = MapBuildingState.Idle;
			}
		}
		else if(buildingServceState == MapBuildingState.Building)
		{
			if(this.GetUpgradeCostTime(ServerLv) == 0)
			{
				buildState = MapBuildingState.Idle;
			}
			if(this.buildingServceStateTime + GetUpgradeCostTime(ServerLv) <= (TimeKit.GetSecondTime()))
			{
				buildState = MapBuildingState.Idle;
			}
			// Side effect of a getter: the first call that sees a finished PatrolTheCamp building
			// with lastPatrolTime 0 stamps the current time, so when this is first called affects
			// that value.
			if (buildState == MapBuildingState.Idle && this.lastPatrolTime == 0 && this.BuildingType == MapBuildingEffectType.PatrolTheCamp) {
				this.lastPatrolTime = TimeKit.GetSecondTime();
				//这里是修筑完成时设置一次,为了确保Erl端和C#端时间一样
			}
			
		}
		else if(buildingServceState == MapBuildingState.Repairing)
		{
			int nowHp = this.currentServerHP;
			int maxHP = this.GetCurrentMaxHP();
			int needHP = maxHP - nowHp;
			int stopTime = this.buildingServceStateTime;
			int repairNeedTime = RepairNeedTimes;
			int needTime = repairNeedTime + stopTime;
			if(needTime <= TimeKit.GetSecondTime())
			{
				buildState = MapBuildingState.Idle;
			}
		}
		return buildState;
	}
	
	
	/// <summary>
	/// 根据建造状态和市政厅信息，获得显示的颜色
	/// </summary>
	/// <returns>颜色</returns>
	/// <param name="_state">当前建造状态</param>
	public Color GetStateColor(MapBuildingState _state)
	{
		// Atk maps to red and Idle to green; Upgrade, Building, CD and any other state fall to the
		// grey default.
		switch (_state) {
		case MapBuildingState.Atk:
			return ColorTools.Qulity_red;		//红色
		case MapBuildingState.Idle:
			//绿色
			return ColorTools.GemColor_Green;
		case MapBuildingState.Upgrade:	//修建中
		case MapBuildingState.Building:
		case MapBuildingState.CD:	//冷却中
		default:
			//灰色
			return new Color(0.858823549f,0.858823549f,0.858823549f,1);
		}
	}
	
	public override string Name {
		get {
			return Config.name;
		}
	}
	
	public string currentMapIcon {
		get {
			// These icon arrays are indexed by Lv directly, unlike hpValue, so level 0 has its own
			// entry; any level past the end reads the last entry.
			int id = Mathf.Min(Lv, Config.mapSpritePath.Length - 1);
			return Config.mapSpritePath[id];
		}
	}
	
	public override string Icon
	{
		get
		{
			// The path is the current season's mapIconPath prefix joined to the per-level UI icon
			// name.
			SeasonConfig config = SeasonModel.Instance.GetCurSeasonConfig();
			int id = Mathf.Min(Lv, Config.UIIconPath.Length - 1);
			return config.mapIconPath + Config.UIIconPath[id];
		}
	}
	public string ItemIcon{
		get{
			int id = Mathf.Min(Lv, Config.iconPath.Length - 1);
			return Config.iconPath[id];
		}
	}
	
	public int CurrentDestroyCd{
		get{
			// The subclasses also use this as the countdown length for a destroyed building's
			// queue entry.
			int id = Mathf.Min(Lv, Config.destoryTimeCost.Length - 1);
			return Config.destoryTimeCost[id];
		}
	}
	
	/// <summary>
	/// 升级到下一等级需要的时间
	/// </summary>
	/// <param name="_lv">Lv.</param>
	public int GetUpgradeCostTime(int _lv)
	{
		// Seconds to go from _lv to _lv+1. It is 0 at or above MaxLv or when the table is empty,
		// and Lv, GetBuildingState and GetCurrentHP treat that 0 as an instant upgrade. Index 0 is
		// the build time from level 0.
		if (_lv >= MaxLv) {
			return 0;
		}
		if (Config.upLvTimeCost.Length == 0) {
			return 0;
		}
		int lvI = Mathf.Clamp(_lv, 0, Config.upLvTimeCost.Length - 1);
		return Config.upLvTimeCost[lvI];
	}
	
	/// <summary>
	/// 升级到下一等级需要的实物
	/// </summary>
	/// <param name="_lv">Lv.</param>
	public int GetUpgradeCost(int _lv)
	{
		// Same max-level rule as GetUpgradeCostTime, with the level clamped to the last upLvCost
		// entry.
		if (_lv >= MaxLv) {
			return 0;
		}

		int lvI = Mathf.Clamp(_lv, 0, Config.upLvCost.Length - 1);
		return Config.upLvCost [lvI];
	}
	
	public List<KeyValuePair<MapBuildingAttributeType, int>> GetAttrList(int _lv)
	{
		// GetAttrValue and CurrAreaSize scan this list linearly.
		return Config.GetAttrList(_lv);
	}
	/// <summary>
	/// 获得属性值
	/// </summary>
	/// <returns>The attr value.</returns>
	/// <param name="_lv">_lv.</param>
	/// <param name="_type">_type.</param>
	public int GetAttrValue(int _lv, MapBuildingAttributeType _type)
	{
		// Returns the value of the first entry whose key matches _type, or 0 when the level lists
		// none; UseMapTileFunction reads Times and CD through this.
		List<KeyValuePair<MapBuildingAttributeType, int>> list = GetAttrList (_lv);
		for (int i = 0; i < list.Count; i++) {
			KeyValuePair<MapBuildingAttributeType, int> item = list [i];
			if (item.Key == _type) {
				return item.Value;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// 根据当前等级计算范围大小
	/// </summary>
	/// <value>The size of the curr area.</value>
	public int CurrAreaSize{
		// Area size for the derived level, 0 when the level lists no Area attribute;
		// GetCurrAreaPointList builds its points from this.
		get{
			List<KeyValuePair<MapBuildingAttributeType, int>> list = GetAttrList (Lv);
			for (int i = 0; i < list.Count; i++) {
				if (list[i].Key == MapBuildingAttributeType.Area) {
					return list[i].Value;
				}
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Area point lists keyed by level. Each entry is built once and never refreshed, so a change
	/// of u, v or config after first use is not reflected.
	/// </summary>
	private Dictionary<int, List<int>> AreaPointDic = new Dictionary<int, List<int>>();
	public List<int> GetCurrAreaPointList
	{
		get
		{
			if(!AreaPointDic.ContainsKey(Lv))
			{
				List<int> gList = MapUtils.GetMapInfoAreaPosList(this.u, this.v, this.CurrAreaSize);
				AreaPointDic[Lv] = gList;
			}
			
			return AreaPointDic[Lv];
		}
	}
	
	/// <summary>
	/// Per-level map from point to area type, built from the same cached point list.
	/// </summary>
	private Dictionary<int, Dictionary<int, MapBuildingTileAreaType> > areaTypeDic = new Dictionary<int, Dictionary<int, MapBuildingTileAreaType> >(); 
	
	/// <summary>
	/// 获得当前区域每个点的区域类型
	/// </summary>
	/// <value>The getcurrarea type list.</value>
	public Dictionary<int, MapBuildingTileAreaType> GetCurrareaTypeDic
	{
		get{
			if(areaTypeDic.ContainsKey(Lv))	return areaTypeDic[Lv];
			Dictionary<int, MapBuildingTileAreaType> typeDic = MapUtils.GetMapBuildingAreaTypeList(GetCurrAreaPointList);
			areaTypeDic.Add(Lv, typeDic);
			return areaTypeDic[Lv];
		}
	}
	
	/// <summary>
	/// 确定坐标是否在范围内
	/// </summary>
	/// <returns><c>true</c>, if in curr effect area was ised, <c>false</c> otherwise.</returns>
	/// <param name="u">U.</param>
	/// <param name="v">V.</param>
	public bool IsInCurrEffectArea(int u, int v) {
		// Encodes u, v the same way as the cached area points so the integer overload can compare
		// them.
		return IsInCurrEffectArea(MapUtils.UVToInt(u, v));
	}
	
	/// <summary>
	/// 确定坐标是否在范围内
	/// </summary>
	/// <returns><c>true</c>, if in curr effect area was ised, <c>false</c> otherwise.</returns>
	/// <param name="pos">Position.</param>
	public bool IsInCurrEffectArea(int pos) {
		
		// Linear search of the cached point list for the current Lv.
		return GetCurrAreaPointList.Exists((_value)=>{
			return _value.Equals(pos);
		});
	}
	
	public string[] GetCurrAttriStr{
		get{
			// Attribute text rows indexed by Lv and clamped to the last row; GetNextAttriStr uses
			// Lv + 1, so at the top level both return the same row.
			int lv = Mathf.Min(Config.attrValue.Length - 1, Lv);
			return Config.attrValue[lv];
		}
	}
	
	public string[] GetNextAttriStr
	{
		get{
			int lv = Mathf.Min(Config.attrValue.Length - 1, Lv + 1);
			return Config.attrValue[lv];
		}
	}
	
	public MapBuildingEffectType BuildingType {
		get {
			// GetBuildingState and GetTileFuncList branch on this cast of Config.effect.
			return (MapBuildingEffectType)Config.effect;
		}
	}
	
	/// <summary>
	/// 是否是我方建筑
	/// </summary>
	public virtual bool IsOurBuilding{
		get{
			// False whenever the player has no sociaty; otherwise this compares SocUid with the
			// player's sociaty uid.
			if (!SociatySystemModel.Inst.HasSociaty()) {
				return false;
			}
			return this.SocUid == SociatySystemModel.Inst.GetMySociatyUid();
		}
	}
	public bool IsLvMax{
		get{
			return Lv >= MaxLv;
		}
	}
	public bool IsInBuild{
		get{
			// True only at derived level 0, that is before the first build timer has finished.
			return Lv == 0;
		}
	}
	public int GiveupPlayerPosition { get; set; } // 地图放弃方的位置
	
	/// <summary>
	/// 获取该地图点的地图功能点列表
	/// </summary>
	/// <returns> 地图功能列表</returns>
	/// <param name="_u">U.</param>
	/// <param name="_v">V.</param>
	public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v){
		// Own buildings always get garrison, and from level 1 also upgrade unless the effective
		// state is Upgrade. Repair appears only on the cross-server map outside Building/Upgrade.
		// Recall appears only while one of the player's formations defends this point. Destroy,
		// plus the SocArmament strike when Idle or Upgrade, appears only for members whose
		// position is at or below Normal on a building not already in Destory. Anyone else gets
		// only attack.
		List<PlayerMapFunc> funcs = new List<PlayerMapFunc>();
		string posStr = MapUtils.UVToStr(_u, _v);
		if(this.IsOurBuilding){		//我方建筑
			MapBuildingState state = GetBuildingState();
			if(this.Lv == 0)
			{
				funcs.Add(PlayerMapFunc.ZhuFang_DiTuJianZhu);	//驻防
			} else {
				funcs.Add(PlayerMapFunc.ZhuFang_DiTuJianZhu);	//驻防
				if(state != MapBuildingState.Upgrade) {
					funcs.Add(PlayerMapFunc.Shengji_DiTuJianZhu);	//升级
				}
			}
			if (MapModel.Inst.currMapType == MapType.CrossServer && state != MapBuildingState.Building && state != MapBuildingState.Upgrade)
			{
				funcs.Add(PlayerMapFunc.MapBuildXiuFu);	//修复（跨服中使用的）
			}
			if(MapFuncMenuManage.Inst.IsAarrisonDispatched(posStr, FormationState.MapBuidingDefense))
			{
				funcs.Add(PlayerMapFunc.ZhaoHui_DiTuJianZhu);	//召回
			}
			if(SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Normal
				&& this.buildingServceState != MapBuildingState.Destory)
			{
				funcs.Add(PlayerMapFunc.CuiHui_DiTuJianZhu);	//摧毁
				
				if (this.BuildingType == MapBuildingEffectType.SocArmament && (state == MapBuildingState.Idle
				|| state == MapBuildingState.Upgrade)) {
					funcs.Add(PlayerMapFunc.JiFei_RoleCity);
				}
			}
			
		} else {
			funcs.Add(PlayerMapFunc.JingGong_DiTuJianZhu);	//进攻
		}
		return funcs;
	}
	
	/// <summary>
	/// 这里对应为Lua:GetMapFuncIcon(func)
	/// </summary>
	/// <returns> 地图功能icon名称</returns>
	/// <param name="type">_type.</param>
	public override string GetMapTileFuncIcon(PlayerMapFunc type)
	{
		// Actions without a case log a warning and keep the collect icon; attack and the
		// SocArmament strike share one icon.
		string res = "MapView_Collect";
		switch (type) {
		case PlayerMapFunc.ZhuFang_DiTuJianZhu:
			res = "MapView_UnGarrison";
			break;
		case PlayerMapFunc.Shengji_DiTuJianZhu:
			res = "MapBuding_Upgrade";
			break;
		case PlayerMapFunc.MapBuildXiuFu:
			res = "MapBuding_Repair";
			break;
		case PlayerMapFunc.ZhaoHui_DiTuJianZhu:
			res = "MapView_Retreat";
			break;
		case PlayerMapFunc.CuiHui_DiTuJianZhu:
			res = "MapBuding_Destory";
			break; 
		case PlayerMapFunc.JingGong_DiTuJianZhu:
		case PlayerMapFunc.JiFei_RoleCity:
			res = "MapView_Attack";
			break;
		default:
			Log.Warning(new string[]{"未定义操作Icon:" + type.ToString()});
			break;
		}
		return res;
	}
	
	public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
	{
		// Target tile wrapper whose GetPosInt gives the integer position that the callbacks below
		// send.
		TileMapData45R _dataTile = new TileMapData45R ();
		_dataTile.u = _u;
		_dataTile.v = _v;

		switch (type)
		{
			case PlayerMapFunc.ZhuFang_DiTuJianZhu:		//驻防
			case PlayerMapFunc.JingGong_DiTuJianZhu:	//进攻
	
				// Garrison and attack share one flow. A sociaty and the local PVP check are
				// required. After formation selection, the chosen formation is checked for
				// cross-server march cost, its state and protection before the request is sent.
				if (!SociatySystemModel.Inst.HasSociaty())
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip1"), 0.5f, 0, false);
					return false;
				}
				
				if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
				{
					return false;
				}
				CallBack<int> okCallBack = delegate(int formationIndex) {
								
					FormationData data = FormationManager.Instance.FormationDic[formationIndex];
					if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, data.GetSoldierInFormation())) {
						return;
					}
					
					MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, delegate
					{
						// The protection prompt is raised only when attacking while protected;
						// garrisoning skips it.
						MapFuncMenuManage.Inst.CheckMineProtect(() => { return type == PlayerMapFunc.JingGong_DiTuJianZhu && PlayerModel.Inst.CheckIsProtectedState(); }, delegate()
						{
							// The third argument marks attack versus garrison. Costs are applied
							// only in the server reply: protection is dropped for attacks, one
							// Res_Pvp is spent, the march cost is deducted and the formation is
							// marked as marching.
							GameNetBase.getNet<MapNet>().ArmyToMapBuilding(formationIndex, _dataTile.GetPosInt.ToString(), type == PlayerMapFunc.JingGong_DiTuJianZhu, msg =>
							{
								Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
								if (type == PlayerMapFunc.JingGong_DiTuJianZhu)
								{
									PlayerModel.Inst.QuiteProtectedState();
								}
								PlayerModel.Inst.UseCoinResource(ResType.Res_Pvp, 1);
								MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, data.GetSoldierInFormation());
								
								FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
							});
						
						});
					});
				};
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, okCallBack, _dataTile,
				                                                  mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
				break;	
			case PlayerMapFunc.Shengji_DiTuJianZhu:	//升级
					// Upgrade is refused with a tip while repairing; otherwise role-city buildings
					// and other map buildings open different upgrade windows, chosen by spriteId.
					MapBuildingState buildingStateR = GetBuildingState();
					if (buildingStateR == MapBuildingState.Repairing)
					{
						//修建中
						PopViewManager.Instance.ShowFloatView(Lang.get("MapBuildingRepairViewdes1"), 0.5f, 0, false);
					}
					else
					{
						//如果是我的城市的建筑
						if (TileMapData.IsMapRoleBuilding(spriteId))
						{
							ShowWindowManager.Instance.OpenUI(Def.eWindowType.RoleBuildingLvUpWindow, this); 
						}
						else
						{
							ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildingUpgradeView, this);
						}
					}
			break;
			case PlayerMapFunc.CuiHui_DiTuJianZhu:
				MapBuildingModel.Inst.DestroyMapBuilding(this);
			break;
			case PlayerMapFunc.ZhaoHui_DiTuJianZhu:
				// Collects the armySid of each of the player's armies defending this point and
				// passes the list to the recall view, with MapBuildingArmyRecall as its callback.
				List<int> forationIndexs = new List<int>();
				List<MapArmyData> forationDatas = new List<MapArmyData>();
				forationDatas = MapFuncMenuManage.Inst.GetMineArmyData(_dataTile.GetPosInt.ToString(), FormationState.MapBuidingDefense);
				for(int i = 0; i < forationDatas.Count; i++)
				{
					forationIndexs.Add(forationDatas[i].armySid);
				}
				FormationRecallModel.Instance.ShowRecallView(forationIndexs, new CallBack<int>(MapBuildingModel.Inst.MapBuildingArmyRecall),
					MapModel.Inst.GetHelpDefence_Desc1, MapModel.Inst.GetHelpDefence_Desc2);
			break;
			case PlayerMapFunc.JiFei_RoleCity:	//指挥所
				// The strike is limited by the level's Times and CD attributes: with
				// lastEffectUseTime 1000, CD 300 and now 1200, 100 seconds remain and it is
				// refused.
				int maxUseTimes = GetAttrValue (Lv, MapBuildingAttributeType.Times);
				if (this.currEffectUseTimes >= maxUseTimes) {
					//使用次数已达上限
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_25"), 0.5f, 0, false);
					return false;
				}
				int cdMax = GetAttrValue(Lv, MapBuildingAttributeType.CD);
				int shouldCTime = lastEffectUseTime + cdMax;	//该冷却到的时间
				int leftCTime = shouldCTime - TimeKit.GetSecondTime();
				if (leftCTime > 0) {
					//冷却时间未到
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_24"), 0.5f, 0, false);
					return false;
				}
				MapBuildingModel.Inst.EnterSocArmamentAtk(this);
				MapFuncMenuManage.Inst.HideFuncMenu(false);
				return true;
			case PlayerMapFunc.MapBuildXiuFu:	//修复
				// Repair is refused at full HP (with a tip chosen by building kind) and while
				// repairing or upgrading; otherwise CheckMapBuilding runs first and the repair
				// window opens from its callback.
				if (GetCurrentHP() == GetCurrentMaxHP()) {
					if (TileMapData.IsMapRoleBuilding(spriteId))
					{
						PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_29"), 0.5f, 0, false);
					} else {
						PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_27"), 0.5f, 0, false);
					}
				} else {
					if(GetBuildingState() == MapBuildingState.Repairing)
					{
						PopViewManager.Instance.ShowFloatView(Lang.get("MapBuildingRepairViewdes1"), 0.5f, 0, false);
					}
					else if(GetBuildingState() == MapBuildingState.Upgrade)
					{
						PopViewManager.Instance.ShowFloatView(Lang.get("MapBuildingRepairViewdes2"), 0.5f, 0, false);
					}
					else
					{
						MapBuildingModel.Inst.CheckMapBuilding(this.GetPosInt, 1, (List<MapFormationInfoData> list) => {
							ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildingRepairView, this);
						});
					}
				}
				break;
		}
		
		return true;
	}
	
	
	public List<MapArmyData> armyList = new List<MapArmyData>();
	/// <summary>
	/// 是否是自己社团建筑
	/// </summary>
	public override bool IsMySociatyData {
		// Same test as IsOurBuilding, exposed through the base-class override.
		get {
			if (!SociatySystemModel.Inst.HasSociaty()) {
				return false;
			}
			return this.SocUid == SociatySystemModel.Inst.GetMySociatyUid();
		}
	}
	/// <summary>
	/// Owner sociaty uid, compared with the player's in IsOurBuilding and IsMySociatyData; the
	/// subclasses' HandleServceData fills it and the three fields below.
	/// </summary>
	public string SocUid;
	public string SocName;
	public PlayerCountry SocCountry;
	public int SocFlag;
	
	/// <summary>
	/// 存放建筑属性的缓存
	/// </summary>
	private Dictionary<int, List<KeyValuePair<MapBuildingAttributeType, int>>> attrList;
}

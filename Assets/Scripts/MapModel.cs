/*
 * A single lazily created model holds the client's world-map state: cached tile data keyed by
 * packed UV position, the player's city position, a fog visibility index, killed-monster levels,
 * the resource level reached and recent fight times per point. Server updates come in through
 * UpdateTileDataMap and the army update methods, which either write the tile dictionary or go
 * through MSGQuequeManager, and then dispatch global events for the views. Many lookups branch on
 * currMapType, which is Local unless CrossBattleModel reports being in server, and the map side
 * then changes from uvLength to uvCB1Length. Init must run to subscribe the queue-timer handler
 * that reports army arrivals to MapNet, and Dispose unsubscribes it and drops the cached state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using YoukiaCore;
using YoukiaUnity.App;
using System;
using YoukiaBridge;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI;
public class MapModel  : ModelBase
{
	/// <summary>
	/// Backing field for Inst, created on first access and never reset, even by Dispose.
	/// </summary>
	private static MapModel instance;
	//地图行军走一格消耗的体力
	public const int MapArmyOutCost = 1;
	// 地图长宽
	public const int uvLength = 1000;
	/// <summary>
	/// Map side used instead of uvLength when CrossBattleModel.Inst.IsInServer is true;
	/// GetAreaIdForUV uses it both as the bounds check and as the row stride.
	/// </summary>
	public const int uvCB1Length = 300;
	public bool DummyMap = false;//是否为欺敌地图,如果是欺敌地图，让客户端认为是服务器数据
	/// <summary>
	/// Written only by SetDummyMapParam, which stores the packed city position here before it
	/// overwrites myCityMapPos.
	/// </summary>
	public int DummyMap_Backup = 0;//originPosition
	public bool IsNoOffline = false;
	/// <summary>
	/// One byte per tile, row-major with the current map side as stride, read by GetAreaIdForUV; it
	/// starts null, so it has to be assigned before any area lookup runs.
	/// </summary>
	public byte[] AreaData = null;
	/// <summary>
	/// Highest resource level recorded; UpdateGotResLv only raises it, while InitGotResLv may set
	/// any value.
	/// </summary>
	private int GotResLv = 0;
	/// <summary>
	/// Packed point to the fight times recorded there, at most ten per point; created lazily by
	/// AddFightingPoint and set to null by Dispose.
	/// </summary>
	private Dictionary<int, List<int>> FightingPiont = null;
	
	/// <summary>
	/// Returned, rounded to an int (2), by GetPointFightingDelayTime for a recorded fight.
	/// </summary>
	public const float FightingEffectTime = 2f;

	/// <summary>
	/// x holds u and y holds v; MyCityPosX and MyCityPosY truncate them to ints.
	/// </summary>
	public Vector2 myCityMapPos = new Vector2( 0f, 0f );

	/// <summary>
	/// Chooses the resource a march spends: Res_Pvp on the local map, cross-server forage
	/// otherwise.
	/// </summary>
	public ResType MapArmyOutCostType
	{
		get
		{
			if( currMapType == MapType.Local )
				return ResType.Res_Pvp;
			return ResType.Res_cb_forage;
		}
	}

	/// <summary>
	/// On the local map the cost is the flat MapArmyOutCost and the arguments are ignored.
	/// Cross-server, it is the Euclidean distance between the two decoded positions × the numeric
	/// value of global config 67 × soldier count × 0.01, rounded up. Example: distance 5, factor 2,
	/// 300 soldiers gives 5·2·300·0.01 = 30. With the default arguments the result is 0.
	/// </summary>
	public int GetMapArmyOutCost( int startPos = 0, int endPos = 0, int soilderNum = 0 )
	{
		if( currMapType == MapType.Local ) {
			return MapArmyOutCost;
		}
		Vector2 tmpStart = MapUtils.IntToUV( startPos );
		Vector2 tmpEnd = MapUtils.IntToUV( endPos );
		double dis = Vector2.Distance( tmpStart, tmpEnd );
		return (int)Math.Ceiling( dis * GameUtils.Str2Double( ConfigManager.Instance.GetConfigFromDic<GlobalConfig>( 67, null ).value ) * soilderNum * 0.01 );
	}
	public bool IsNightMap
	{
		get{ return DayAndNightModel.Inst.IsNight; }
	}
	public MapType currMapType
	{
		get{
			// Evaluated on every access, so the map type follows CrossBattleModel without caching.
			if( !CrossBattleModel.Inst.IsInServer )
			{
				return MapType.Local;
			}else
			{
				return MapType.CrossServer;
			}
		}
	}

	/// <summary>
	/// Parsed from the global definition string on every read.
	/// </summary>
	public int m_nMapCityModelLimitSize { get {
			return GameUtils.Str2Int( GameUtils.GetGlobalDef( GlobalDef.MapCityModeLimitSize ) );
		} }

	/// <summary>
	/// Creating the instance does not call Init, so the queue-timer subscription still needs a
	/// separate Init call.
	/// </summary>
	public static MapModel Inst
	{
		get { 
			if(instance == null){
				instance = new MapModel();
			}
			return instance;
		}
	}

	public int MyCityPosInt{
		get { return MapUtils.UVToInt( MyCityPosX , MyCityPosY ); }
	}

	public int MyCityPosX{
		get { return (int)myCityMapPos.x; }
	}

	public int MyCityPosY{
		get { return (int)myCityMapPos.y; }
	}

	/// <summary>
	/// On the local map a city occupies a 2×2 block anchored at (u, v) and extending to u+1 and
	/// v-1. For example, (10,20) yields (10,20), (11,20), (10,19) and (11,19). Cross-server, only
	/// the anchor cell is returned.
	/// </summary>
	public List<int> GetCityAllPosInt( int u , int v  )
	{
		List<int> list = new List<int>();
		list.Add( MapUtils.UVToInt( u , v ));
		if( currMapType == MapType.Local )
		{
			list.Add( MapUtils.UVToInt( u+1 , v));
			list.Add( MapUtils.UVToInt( u , v-1 ));
			list.Add( MapUtils.UVToInt( u+1 , v-1 ));
		}
		return list;
	}

	/// <summary>
	/// Without this subscription, finished march timers never reach OnFormationQuequeOver and
	/// arrivals are not sent to the server.
	/// </summary>
	public void Init(){
		Main.Inst.GlobalEvent.AddEvent( MSGQueueState.QueueTimerOver, OnFormationQuequeOver );
	}

	/// <summary>
	/// 获取地图UV数据
	/// </summary>
	/// <returns>The map tile data.</returns>
	public MapTileData GetMapTileData(int pos , bool needInFog = true){
		// Null when nothing is cached at pos, or when needInFog is false and the point is fogged.
		// On the local map IsNotFogPoint is always true, so the flag only matters cross-server.
		MapTileData data = null;
		if( TileDataMap != null && TileDataMap.ContainsKey(pos)){
			if( needInFog || IsNotFogPoint( pos ) )
			{
				data = TileDataMap[pos];
			}
		}
		return data;
	}

	/// <summary>
	/// Keyed by MapUtils.UVToInt of each tile. Dispose sets it to null, which is why several
	/// methods recreate it before use.
	/// </summary>
	Dictionary<int, MapTileData> TileDataMap = new Dictionary<int, MapTileData>();

	/// <summary>
	/// 地图UV数据更新
	/// </summary>
	/// <param name="_data">Data.</param>
	public void UpdateTileDataMap(MapTileData _data){
		int _pos = MapUtils.UVToInt( _data.u, _data.v );
		if( TileDataMap == null )
		{
			TileDataMap = new Dictionary<int, MapTileData>();
		}
		// A None type works as a delete; any other type replaces the entry. The change event fires
		// in both cases, even when there was nothing to remove.
		if( _data.Type == MapInfoType.None )
		{
			if( TileDataMap.ContainsKey( _pos ) )
			{
				TileDataMap.Remove( _pos );
			}
		}else{
			TileDataMap[ _pos ] = _data;
		}
		Main.Inst.GlobalEvent.DispatchEvent( eName.OnMapTileDataChangeEnd, _data );
	}


	public List<MapTileData> GetAllTileDataMap(){
		if( TileDataMap == null )
		{
			TileDataMap = new Dictionary<int, MapTileData>();
		}
		// Returns a copy so that callers can keep iterating while the dictionary changes.
		return new List<MapTileData>(TileDataMap.Values);
	}


	/// <summary>
	/// Finds which sprite covers (u, v). A sprite's anchor is its smallest u and largest v, so the
	/// search walks toward smaller u and larger v. If the tile's own id is anything other than 0 or
	/// 250, that tile is returned unchanged. Otherwise rings at distance 1–5 are scanned along the
	/// diagonal, a column and a row, and the first nonzero sprite whose size exceeds the ring
	/// distance is returned with its anchor. Example: a size-3 sprite anchored at (u-2, v+2) is
	/// found at val 2.
	/// </summary>
	public TileMapData45R FindTileMapData(MapTileView map , int u ,int v){
		TileMapData45R data = new TileMapData45R();
		byte id = map.GetDataForUV( u , v ,true);
		data.u = u;
		data.v = v;
		data.spriteId = id;
		switch( id )
		{
		case 0:
		case 250:
			byte tempId = 0;
			bool UpIn = false;
			bool LeftIn = false;
			bool RightIn = false;
			// Only anchors up to five cells away are examined, so a larger sprite that is anchored
			// farther off is not found.
			for( int val = 1 ; val < 6 ; val++ ){
				// Each flag is set once a smaller sprite blocks that direction; when all three are
				// blocked, no farther sprite can reach (u, v).
				if( UpIn && LeftIn && RightIn ){
					break;
				}
				if( !UpIn ){
					tempId = map.GetDataForUV( u - val , v + val ,true);
					if( tempId != 0 ){
						if(  TileMapData.GetDataSpriteSize( tempId ) > val ){
							data.u = u - val;
							data.v = v + val;
							data.spriteId = tempId;
							return data;
						}else{
							// A nonzero sprite on the diagonal that is too small to cover (u, v)
							// ends the diagonal search.
							UpIn = true;
						}
					}
				}
				
				if( !LeftIn || !RightIn ){
					for( int i = 0 ; i < val ; i++ ){
						if( !LeftIn ){
							tempId = map.GetDataForUV( u - val , v + i ,true);
							if( tempId != 0 ){
								if(  TileMapData.GetDataSpriteSize( tempId ) > val ){
									data.u = u - val;
									data.v = v + i;
									data.spriteId = tempId;
									return data;
								}else if( i == 0 ){
									LeftIn = true;
								}
							}
						}
						if( !RightIn ){
							tempId = map.GetDataForUV( u - i , v + val ,true);
							if( tempId != 0 ){
								if(  TileMapData.GetDataSpriteSize( tempId ) > val ){
									data.u = u - i;
									data.v = v + val;
									data.spriteId = tempId;
									return data;
								}else if( i == 0 ){
									RightIn = true;
								}
							}
						}
					}
				}
			}
			// If nothing covers the cell, the original coordinates and the id 0 or 250 are
			// returned.
			return data;
		default:
			return data;
		}
	}

	/// <summary>
	/// Gathers the towns in the areas of the four cells of a 2×2 city footprint, without
	/// duplicates, and picks the one whose anchor has the smallest squared distance to (u, v). A
	/// box is then built around that town: u runs from anchorU-q to anchorU+(type-1)+q and v from
	/// anchorV-(type-1)-q to anchorV+q. Each out flag reports whether its footprint cell lies in
	/// the box. Example: anchor (100,200), type 3, q 2 gives u 98..104 and v 196..202.
	/// </summary>
	public void HasNearTownData( int u ,int v , int queryGridNum , out MiniMapTownData nearestTownData , out bool buttom , out bool top , out bool left , out bool right )//要考虑多区块的处理
	{
		List<MiniMapTownData> querylist = new List<MiniMapTownData>();
		Action<int,int> QueryAddFunc = (int iu , int iv)=>{
			// GetTownsForAreaUV returns null outside the map or for a missing area, and such cells
			// add nothing.
			List<MiniMapTownData> list = GetTownsForAreaUV( iu , iv );
			if(list == null)
			{
				return;
			}
			for (int i = 0; i < list.Count; i++) {
				if (!querylist.Contains(list[i])) {
					querylist.Add(list[i]);
				}
			}
		};
		QueryAddFunc(u,v);
		QueryAddFunc(u+1,v-1);
		QueryAddFunc(u,v-1);
		QueryAddFunc(u+1,v);
		int minDis = int.MaxValue;
		nearestTownData = null;
		for( int i = 0 ; i < querylist.Count ; i ++ )
		{
			int tmpx = querylist[i].config.UVCoord[0];
			int tmpy = querylist[i].config.UVCoord[1];
			int tmpDis = ((tmpx - u) * (tmpx - u)) + ((tmpy - v) * (tmpy - v));
			// The strict comparison means that, on equal distances, the town found first wins.
			if( tmpDis < minDis )
			{
				nearestTownData = querylist[i];
				minDis = tmpDis;
			}
		}

		// Without a nearest town, the box is the whole map, so all four flags come out true for
		// in-map cells.
		int minV = (CrossBattleModel.Inst.IsInServer)?0:0;
		int minU = (CrossBattleModel.Inst.IsInServer)?0:0;
		int maxV = (CrossBattleModel.Inst.IsInServer)?299:999;
		int maxU = (CrossBattleModel.Inst.IsInServer)?299:999;
		if( nearestTownData != null )
		{
			minU = nearestTownData.config.UVCoord[0] - queryGridNum;
			minV = nearestTownData.config.UVCoord[1] - (nearestTownData.config.type-1) - queryGridNum;
			maxU = nearestTownData.config.UVCoord[0] + (nearestTownData.config.type-1) + queryGridNum;
			maxV = nearestTownData.config.UVCoord[1] + queryGridNum;
		}

		Func<int,int,bool> GetDirInAreaFun = (int iu ,int iv)=>{
			return iu >= minU && iu <= maxU && iv >= minV && iv <= maxV;
		};
		buttom = GetDirInAreaFun(u,v);
		top = GetDirInAreaFun(u+1,v-1);
		left = GetDirInAreaFun(u,v-1);
		right = GetDirInAreaFun(u+1,v);
	}

	//更新部队数据
	public void UpdataMapArmyDataList( List<MapArmyData> _data ){
		for( int i = 0 ; i < _data.Count ; i ++ ){
			UpdataMapArmyData(_data[i]);
		}
	}
	/// <summary>
	/// For the player's own armies the formation state is updated first, and armySid must exist in
	/// FormationDic for the indexer to succeed. The queue entry is then updated in place, and a new
	/// entry is added only when UpdateMSGQueueData reports that it found none.
	/// </summary>
	public void UpdataMapArmyData(MapArmyData _data)
	{
		//自己的部队
		if (_data.IsMineArmy)
		{	
			FormationManager.Instance.FormationDic[_data.armySid].UpdateState(_data.State);
		}

        if ( !MSGQuequeManager.Inst.UpdateMSGQueueData(_data.QueueType, _data, _data.GetMSGQueueItemData()) )
		{
			MSGQuequeManager.Inst.AddToMSGQueue(_data.GetMSGQueueItemData());
		}
		//消息队列添加
	}


	//更新其他玩家的部队数据
	public void UpdataOtherMapArmyDataList( List<MapArmyData> _data ){
		for( int i = 0 ; i < _data.Count ; i ++ ){
			UpdataOtherMapArmyData(_data[i]);
		}
	}
	/// <summary>
	/// The same update-or-add flow as for own armies, using the other-player queue type and item
	/// data, with no formation state to update.
	/// </summary>
	public void UpdataOtherMapArmyData(MapArmyData _data)
	{
		if( !MSGQuequeManager.Inst.UpdateMSGQueueData(_data.OtherQueueType, _data, _data.GetOtherMSGQueueItemData()) )
		{
			MSGQuequeManager.Inst.AddToMSGQueue(_data.GetOtherMSGQueueItemData());
		}
	}

	/// <summary>
	/// Needs the map view page under UI layer 0 and returns "0" when it is absent. Candidates come
	/// from RemoveAListSameBListData applied to the resource list and the resource2 list. If that
	/// result is empty, the resource2 list is used instead. In either list the entry with the
	/// smallest spriteId wins, and ties keep list order because OrderBy is stable. The winner is
	/// returned as its packed position string, or as "0" when both lists are empty.
	/// </summary>
	public string GetRandomCanOccupyResourcePoint()
	{
		AorUIManager _UIM = Main.Inst.GetManager<AorUIManager>();
		Transform _babys = _UIM.GetLayerById( 0 ).Find( "MapViewPage");
		if( _babys == null ){
			Log.Error( "未进入地图/无法资源点获得数据" );
			return "0";
		}
		MapViewController mapVC = _babys.GetComponent<MapViewController>();
		List<MapTileData> listMap = NearMapInfoModel.Inst.GetNowTypeInfoList2( mapVC.mapView , MapInfoType.resource2 );
		List<MapTileData> listR = NearMapInfoModel.Inst.GetResInfoList( mapVC.mapView );
		List<MapTileData> list = NearMapInfoModel.Inst.RemoveAListSameBListData( listR , listMap );
		//多余的资源有，待领
		if( list.Count > 0 ){
			list = list.OrderBy( c => c.spriteId).ToList();
			return list[0].GetPosInt.ToString();
		}else{
			listMap = listMap.OrderBy( c => c.spriteId).ToList();
			return listMap.Count > 0 ? listMap[0].GetPosInt.ToString() : "0";
		}
	}

	//主基地移动
	public void ChangeMyCityMapPos(int u, int v)
	{
		List<MapTileData> list = new List<MapTileData>();
		// The blank tile must be built from the old position before myCityMapPos is reassigned
		// below; views receive it through UpdateMapPoint to clear the old spot.
		list.Add( MapTileData.CreateData( MyCityPosX , MyCityPosY , 0, false) );
		
		int oldPosInt = MapUtils.UVToInt( MyCityPosX , MyCityPosY );
		int newPosInt = MapUtils.UVToInt( u , v);

		if( oldPosInt == newPosInt ){
			return;
		}

		myCityMapPos = new Vector2( u , v );

		// The old tile is read with the default needInFog = true, so fog does not hide the
		// player's own city entry.
		MapTileData _OTDData	= GetMapTileData( oldPosInt );

		if( TileDataMap == null ){
			TileDataMap = new Dictionary<int, MapTileData>();
		}
		// The city's tile data moves to the new key only when that key is empty; an occupied key
		// is left as is and only logged. The old key is removed in both cases.
		if( TileDataMap.ContainsKey(newPosInt) ){
			Log.Debug("新坐标已有数据，确认是否已更新/n"+ newPosInt + "/"+ ((TileDataMap[newPosInt]!=null)?TileDataMap[newPosInt].Type.ToString():"null"));
		}else{
			TileDataMap[newPosInt] = _OTDData;
		}
		if( TileDataMap.ContainsKey(oldPosInt) ){
			TileDataMap.Remove( oldPosInt );
		}

		Main.Inst.GlobalEvent.DispatchEvent( eNameUI.UpdateMapPoint , list );
		Main.Inst.GlobalEvent.DispatchEvent( eName.OnMineCityPointChange );
	}

	/// <summary>
	/// arg[0] is the queue type and arg[2] the payload. For formation, other-army and spy queues
	/// carrying a MapArmyData, the army's state decides which MapNet call reports the finished
	/// timer. States not listed in the switch and all other queue types do nothing.
	/// </summary>
	void OnFormationQuequeOver( object[] arg )
	{
		switch((MSGQueueType)arg[0])
		{
		case MSGQueueType.Formation:
		case MSGQueueType.OtherArmyState:
		case MSGQueueType.MapSpyQueue:
			if( arg[2] is MapArmyData )
			{
				MapArmyData _data = arg[2] as MapArmyData;
				switch(_data.State)
				{
                case FormationState.March:
                    Log.Info(ColorTools.HandlerTextAddColorForquality(3, "行军抵达通讯"));
                    GameNetBase.getNet<MapNet>().ArmyArrive(_data.endPosInt.ToString() , _data.IsMineArmy , null );
					break;
				case FormationState.March_GoBack:
					// An explore return line or a server-side city return is reported with
					// ArmyCityGoBack at the start position; every other return is reported as an
					// arrival at the start position.
					if( _data.IsExploreMarchBackLine() || (_data.ServerState == FormationServerState.Map_City_GoBack) )
					{
						Log.Info( ColorTools.HandlerTextAddColor( Color.red, "" + _data.startPos ));
						GameNetBase.getNet<MapNet>().ArmyCityGoBack(_data.startPosInt.ToString() , null );
					}else
					{
						GameNetBase.getNet<MapNet>().ArmyArrive(_data.startPosInt.ToString() , _data.IsMineArmy , ( arr )=>{
							// When a spy return is confirmed, SpyOnceCost is added back to the spy
							// count inside the reply callback, so this happens only after the
							// server answers.
							if( _data.ServerState == FormationServerState.Spy_Goback )
							{
								MapCrossServerSpyModel.Inst.TotalSpyNum += MapCrossServerSpyModel.SpyOnceCost;
							}
						} );
					}
					break;
				case FormationState.Map_Explore:
				case FormationState.Collect:
					GameNetBase.getNet<MapNet>().ArmyArrive(_data.endPosInt.ToString() , _data.IsMineArmy , null );
					break;
				case FormationState.Garrison:
				case FormationState.HelpDefense:
				case FormationState.HelpDefense_Leave:
				case FormationState.Mapcity_Defense:
				case FormationState.Collect_Def:
				case FormationState.NotEdited:
				case FormationState.RoleStation:
					break;
				}
			}
				
			break;
		}
	}

	/// <summary>
	/// An id of -1 from GetAreaIdForUV (off the map) becomes null; otherwise the area config is
	/// looked up by that id.
	/// </summary>
	public MapAreaConfig GetAreaForUV( int u, int v )
	{
		int index = GetAreaIdForUV( u , v );
		if( index == -1 )
		{
			return null;
		}
		return ConfigManager.Instance.GetConfigFromDic<MapAreaConfig>( index );
	}

	/// <summary>
	/// Returns -1 outside the current map's bounds. The index is row-major: on the local map, (3,2)
	/// gives 2·1000+3 = 2003. Clamping keeps a short AreaData from being indexed past its end.
	/// Cross-server ids are offset by uvLength, so byte values 0–255 become 1000–1255 and stay
	/// apart from local ids.
	/// </summary>
	public int GetAreaIdForUV( int u, int v )
	{
		int mapSize = (CrossBattleModel.Inst.IsInServer)?uvCB1Length:uvLength;
		if( u < 0 || u >= mapSize || v < 0 || v >= mapSize)
		{
			return -1;
		}
		int index = v * mapSize + u;
		index = Mathf.Clamp( index, 0 , AreaData.Length - 1 );
		if( !CrossBattleModel.Inst.IsInServer )
		{
			return AreaData[index];
		}
		return AreaData[index] + uvLength;
	}

	/// <summary>
	/// An empty string means no area exists at (u, v).
	/// </summary>
	public String GetAreaNameForUV( int u, int v )
	{
		var name = "";
		MapAreaConfig areaConfig = GetAreaForUV(u, v);
		if (areaConfig != null)
		{
			name = areaConfig.name;
		}
		return name;
	}

	/// <summary>
	/// The sprite id depends on the level of the LordMansion building.
	/// </summary>
	public byte GetMyCityIdForCityLv()
	{
		int lv = BuildingManager.Inst.GetBuildingLv( BuildingSID.LordMansion );
		return TileMapData.GetIdForCityLv( lv );
	}

	/// <summary>
	/// Scans the towns of the area containing (u, v) for one whose square footprint covers the
	/// point. The square's side comes from mapShowType, with the anchor at the smallest u and
	/// largest v. Example: an anchor at (50,80) with size 3 covers u 50..52 and v 78..80, so
	/// (51,79) gives MoveU 1 and MoveV 1 and matches.
	/// </summary>
	public MapAreaTownConfig GetMapAreaTownForUV( int u, int v, bool needDebug = true )
	{
		MapAreaConfig areaConfig = GetAreaForUV(u, v);
		if( areaConfig == null ){
			return null;
		}

		int[] townIds = areaConfig.ContainTown;
		for( int i = 0; i < townIds.Length; i++ )
		{
			MapAreaTownConfig _mct = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(townIds[i]);
			int mapSize = TileMapData.GetDataSpriteSize( _mct.mapShowType );
			int MoveU = u - _mct.UVCoord[0] ;
			int MoveV = _mct.UVCoord[1] - v;
			if( MoveU >= 0 && MoveV >= 0 && MoveU < mapSize && MoveV < mapSize ){
				return _mct;
			}
		}
		if( needDebug )
			Log.Warning("未找到对应城池 坐标:"+u+","+v);
		return null;
	}

	/// <summary>
	/// Returns the first capital town in the area containing (u, v); the point's position inside
	/// the area is otherwise ignored.
	/// </summary>
	public MapAreaTownConfig GetUVFromMapAreaTown( int u, int v )
	{
		MapAreaConfig areaConfig = GetAreaForUV(u, v);
		if( areaConfig == null ){
			return null;
		}

		int[] townIds = areaConfig.ContainTown;
		for( int i = 0; i < townIds.Length; i++ )
		{
			MapAreaTownConfig _mct = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(townIds[i]);
			if( _mct.IsCapital )return _mct;
		}
		return null;
	}

	/// <summary>
	/// Returns null, not an empty list, when there is no area; each town id in the area must be a
	/// key of TownDataS.
	/// </summary>
	public List<MiniMapTownData> GetTownsForAreaUV( int u, int v )
	{
		List<MiniMapTownData> list = new List<MiniMapTownData>();
		MapAreaConfig areaConfig = GetAreaForUV(u, v);
		if( areaConfig == null ){
			return null;
		}

		int[] townIds = areaConfig.ContainTown;
		for( int i = 0; i < townIds.Length; i++ )
		{
			list.Add( MapTownModel.Inst.TownDataS[ townIds[i] ] );
		}
		return list;
	}

	/// <summary>
	/// Type 3 has its own label, types 4 and 5 share one, and every other type yields an empty
	/// string.
	/// </summary>
	public string GetTownTypeNameByTownType( int type ){
		string str = "";
		switch( type){
		case 3:
			str = Lang.get("Map_Town_Type_3");
			break;
		case 4:
		case 5:
			str = Lang.get("Map_Town_Type_4");
			break;
		}
		return str;
	}

	/// <summary>
	/// 根据子城池缘id,获取城池id
	/// </summary>
	/// <returns>城池id，0为没有</returns>
	/// <param name="citysid">子城池sid</param>
	public long GetMainTownByChildTown( long citysid ){

		// Finds the child town's area through its anchor coordinates and returns the first capital
		// town id in that area, or 0 if the area has none.
		MapAreaTownConfig _mct = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>( citysid );
		MapAreaConfig areaConfig = GetAreaForUV( _mct.UVCoord[0] , _mct.UVCoord[1] );

		for( int i = 0 ; i < areaConfig.ContainTown.Length ; i ++)
		{
			int tid = areaConfig.ContainTown[i];
			MapAreaTownConfig _mcts = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(tid);//本体城池
			if ( _mcts.IsCapital ) {
				return tid;
			}
		}
		return 0 ;
	}

	/// <summary>
	/// Empties the cache but keeps the dictionary instance, unlike Dispose.
	/// </summary>
	public void ClearData(){

		if(TileDataMap != null){
			TileDataMap.Clear();
		}
	}

	/// <summary>
	/// Monster type to the highest level recorded as killed.
	/// </summary>
	Dictionary<int,int> KilledMonsterLvList = new Dictionary<int, int>();

	/// <summary>
	/// Each element is a two-item array of type and level, read as strings. The list is cleared
	/// first, and because Add is used, a repeated type in arr throws.
	/// </summary>
	public void InitKilledMonsterLvList( ErlArray arr ){
		KilledMonsterLvList.Clear();
		for( int i = 0 ; i < arr.Value.Length ; i ++ ){
			ErlArray _data = arr.Value[i] as ErlArray;
			int type = GameUtils.Str2Int(_data.Value[0].getValueString());
			int lv = GameUtils.Str2Int(_data.Value[1].getValueString());
			KilledMonsterLvList.Add( type , lv );
		}
	}

	/// <summary>
	/// Only raises the stored level. With 5 stored, adding 3 is skipped because it already counts
	/// as killed, while adding 7 stores 7.
	/// </summary>
	public void AddKilledMonsterLvToList( int type , int lv ){
		if( !IsKilledMonsterLv( type , lv ) ){
			KilledMonsterLvList[type] = lv;
		}
	}

	public bool IsKilledMonsterLv( int type , int lv ){
		// Level 0 always counts as killed, even for types that were never recorded.
		if( lv == 0 ){
			return true;
		}
		return KilledMonsterLvList.ContainsKey( type ) && KilledMonsterLvList[type] >= lv;
	}

	public void InitGotResLv(int lv){
		GotResLv = lv;
	}

	public void UpdateGotResLv(int lv){
		GotResLv = Mathf.Max( GotResLv , lv );
	}

	public bool IsGotResLv(int lv){
		return GotResLv >= lv;
	}

	/// <summary>
	/// Fight times are unique per point. After ten are stored, the oldest one is dropped; for
	/// example, the eleventh distinct time evicts the first.
	/// </summary>
	public void AddFightingPoint( int point ,int fightingtime ){
		if( FightingPiont == null ){
			FightingPiont = new Dictionary<int, List<int>>();
		}
		if( !FightingPiont.ContainsKey( point ) ){
			FightingPiont.Add(point,new List<int>() );
		}
		List<int> list = FightingPiont[ point ];
		if( list.IndexOf( fightingtime ) != -1 )
		{
			return;
		}
		list.Add( fightingtime );
		if( list.Count > 10 )
		{
			list.RemoveAt( 0 );
		}
	}

	/// <summary>
	/// Matches an exact fight time and nothing near it.
	/// </summary>
	bool IsPointFighting( int point ,int fightingtime ){

		if( FightingPiont == null ){
			return false;
		}
		if( FightingPiont.ContainsKey( point ) )
		{
			List<int> list = FightingPiont[ point ];
			var index = list.IndexOf( fightingtime );
			return index >= 0;
		}
		return false;
	}

	public int GetPointFightingDelayTime( int point ,int fightingtime ){
		if( IsPointFighting( point, fightingtime ))
		{
			return Mathf.RoundToInt( FightingEffectTime );
		}
		return 0;
	}

	/// <summary>
	/// 清除地图加载是上一个位置数据，与现点相距大于2
	/// </summary>
	public void ClearDataForPos( MapTileView map , int u , int v ){
		Vector2 nowPos = MapUtils.GetLogicPos( u , v , 5 );//当前点资源的逻辑坐标
		Vector2 nowBuildPos = MapUtils.GetLogicPos( u , v , 10 );//当前点资源的逻辑坐标
		// The keys are copied first because removing entries while enumerating Keys would throw.
		List<int> keys = new List<int>( TileDataMap.Keys );
		for( int i = 0 ; i < keys.Count ; i ++ ){

			int _pos = keys[i];
			MapTileData _data = TileDataMap[_pos];
			//添加判断需要，在此坐标的只可是，设施，机场
			if( _data != null )
			{
				if( currMapType == MapType.CrossServer && _data.IsMySociatyData && 
					(_data.Type == MapInfoType.SpyStation 
					 || _data.Type == MapInfoType.SociatyBuilding 
					 || _data.Type == MapInfoType.TownBuilding 
					 || _data.Type == MapInfoType.RoleResBuilding
					 || _data.Type == MapInfoType.resource
					 || _data.Type == MapInfoType.resource2))
				{
					continue;
				}
				Vector2 tempPos = nowPos;
				Vector2 datapos = _data.LogicPos;
				//是建筑
				if( _data is MapTileBuildingData )
				{
					tempPos = nowBuildPos;
					datapos = _data.GetLogicPos(10);
				}
				//是城池
				if( _data.Type == MapInfoType.mapcity )continue;
				float distance = Mathf.Abs(tempPos.x - datapos.x ) + Mathf.Abs(tempPos.y - datapos.y );
				if( distance > 2 ){
					if( !(_data is MapTileResourceData))
					{
						var Pos = MapUtils.StrToUV( _pos.ToString());
						map.UpdateTileData( 0 , (int)Pos.x , (int)Pos.y );
					}
					//地图上的数据全清除，包括资源什么的
					//对应的显示UV数据也要修改
					TileDataMap.Remove( _pos );
				}
			}else{
				TileDataMap.Remove( _pos );
			}
		}
	}
	/// <summary>
	/// 清除地图资源数据，重连的时候用到
	/// </summary>
	public void ClearDataForReconnect( MapTileView map ){
		List<int> keys = new List<int>( TileDataMap.Keys );
		for( int i = 0 ; i < keys.Count ; i ++ ){
			int _pos = keys[i];
			MapTileData _data = TileDataMap[_pos];
			if( _data != null ){
				if( !(_data is MapTileTownData))
				{
					TileDataMap.Remove( _pos );
					if( !(_data is MapTileResourceData))
					{
						map.UpdateTileData( (byte)_data.spriteId , _data.u , _data.v );
					}else{
						map.UpdateTileData( 0 , _data.u , _data.v );
					}
				}
			}
		}
	}
	//部队行进一格速度
	public int ArmyMoveToPiontCostTime( int armySid , Vector2 target ){
		double speed = FormationManager.Instance.FormationDic[ armySid ].GetNowBaseSpeed();
		int mapMoveSpeed = GameUtils.Str2Int( GameUtils.GetGlobalDef(GlobalDef.MapNorSize ) );
		return (int)(Vector2.Distance( myCityMapPos , target ) * mapMoveSpeed / speed);
	}

	/// <summary>
	/// Asks CalcNowCollectCount for the amount gathered so far, then shows a confirmation with the
	/// army number, the first output resource and that amount. On confirmation it sends
	/// CollectRecall. On the reply the queue entry is removed only if it is still in the Collect
	/// state, and the recall view is refreshed with the remaining own collecting armies at the same
	/// spot, or closed when none are left.
	/// </summary>
	public void RecallFormation_ResourceCollect( int formationSid ){
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationSid , MSGQueueType.Formation );
		if( mdata != null )
		{
			MapArmyData _ArmyData = mdata.Arg as MapArmyData;
			MapResourseConfig ResourseCfg = TileMapData.GetResConfig( (int)_ArmyData.endPosInfo );
			_ArmyData.CalcNowCollectCount( mdata.SpendTime, ( int num )=>{
				// endPos is captured as a string so that the nested callbacks query the same
				// position after the network round trip.
				string endPos = _ArmyData.endPosInt.ToString();
				PopViewManager.Instance.ShowConfirmView( Lang.get( "Map_Army_Tip10" , 
				                                                  GameUtils.GetChineseNumDesc( _ArmyData.armySid  ),
				                                                  Lang.get( ((ResType)ResourseCfg.output[0]).ToString() ),
				                                                  num),
				                                        "","",
				                                        ( objs )=> {
					GameNetBase.getNet<MapNet>().CollectRecall( _ArmyData.armySid , _ArmyData.endPosInt.ToString(),( msg )=>{
						GameAudioManager.Inst.PlaySoundWithConfigID( 94 );
						MSGQueueItemData md = MSGQuequeManager.Inst.GetMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
						if( md != null && ((MapArmyData)md.Arg).State == FormationState.Collect )
						{
							MSGQuequeManager.Inst.RemoveFromMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
						}
						List<int> sids = MapFuncMenuManage.Inst.GetMineArmyIds( endPos , FormationState.Collect );
						if( sids.Count <= 0 )
						{
							FormationRecallModel.Instance.CloseView();
						}else
						{
							FormationRecallModel.Instance.RefreshView( sids );
						}
					});
				}); } );
		}
	}

	/// <summary>
	/// The same recall flow without a confirmation dialog, checking the Collect_Def state instead
	/// of Collect.
	/// </summary>
	public void RecallFormation_Resource2Collect( int formationSid ){
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationSid , MSGQueueType.Formation );
		if( mdata != null )
		{
			MapArmyData _ArmyData = mdata.Arg as MapArmyData;
			string endPos = _ArmyData.endPosInt.ToString();

			GameNetBase.getNet<MapNet>().CollectRecall( _ArmyData.armySid , _ArmyData.endPosInt.ToString(),( msg )=>{
				GameAudioManager.Inst.PlaySoundWithConfigID( 94 );
				MSGQueueItemData md = MSGQuequeManager.Inst.GetMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
				if( md != null && ((MapArmyData)md.Arg).State == FormationState.Collect_Def )
				{
					MSGQuequeManager.Inst.RemoveFromMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
				}
				List<int> sids = MapFuncMenuManage.Inst.GetMineArmyIds( endPos , FormationState.Collect_Def );
				if( sids.Count <= 0 )
				{
					FormationRecallModel.Instance.CloseView();
				}else
				{
					FormationRecallModel.Instance.RefreshView( sids );
				}
			});
		}
	}

	/// <summary>
	/// Formats the queue entry's SpendTime, so a queue entry for formationId has to exist.
	/// </summary>
	public string GetResourceCollect_Time( int formationId ){
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationId , MSGQueueType.Formation );
		return Lang.get("Map_Recall_Tip_1",GameUtils.GetTimeChineseDescWithDay( mdata.SpendTime , false, false ));
	}

	/// <summary>
	/// Returns an empty string when the formation has no queue entry.
	/// </summary>
	public string GetResourceCollect_Award( int formationId )
	{
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationId , MSGQueueType.Formation );
		if( mdata != null )
		{
			MapArmyData _ArmyData = mdata.Arg as MapArmyData;
			MapResourseConfig ResourseCfg = TileMapData.GetResConfig( (int)_ArmyData.endPosInfo );
			return Lang.get("Map_Recall_Tip_2",Lang.get(((ResType)ResourseCfg.output[0]).ToString() ),_ArmyData.GetNowCollectCount( mdata.SpendTime) );
		}
		return "";
	}

	/// <summary>
	/// Confirms, then sends MapCityArmyRecall and shows a short success toast. On the reply the
	/// entry is removed only if it is still in Mapcity_Defense, and the recall view is refreshed
	/// with the remaining defenders at that position or closed.
	/// </summary>
	public void RecallFormation_CityDefence( int formationSid )
	{
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationSid , MSGQueueType.Formation );

		if( mdata != null )
		{
			MapArmyData _ArmyData = mdata.Arg as MapArmyData;
			MapResourseConfig ResourseCfg = TileMapData.GetResConfig( (int)_ArmyData.endPosInfo );
			int res = _ArmyData.GetNowCollectCount( mdata.SpendTime);
			string endPos = _ArmyData.endPosInt.ToString();
			PopViewManager.Instance.ShowConfirmView( Lang.get("Map_Recall_Tip_3"),//是否真的撤回派遣部队
			                                        "","",
			                                        ( objs )=> {
				GameNetBase.getNet<MapNet>().MapCityArmyRecall( _ArmyData.armySid , _ArmyData.endPosInt.ToString(),( msg )=>{
					GameAudioManager.Inst.PlaySoundWithConfigID( 94 );
					PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"),0.5f,0,false);//部队成功撤回
					MSGQueueItemData md = MSGQuequeManager.Inst.GetMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
					if( md != null && ((MapArmyData)md.Arg).State == FormationState.Mapcity_Defense )
					{
						MSGQuequeManager.Inst.RemoveFromMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
					}
					List<int> sids = MapFuncMenuManage.Inst.GetMineArmyIds( endPos , FormationState.Mapcity_Defense );
					if( sids.Count <= 0 )
					{
						FormationRecallModel.Instance.CloseView();
					}else
					{
						FormationRecallModel.Instance.RefreshView( sids );
					}
				} );
			});
		}
	}

	public string GetCityDefence_Desc1( int formationId ){
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationId , MSGQueueType.Formation );
		// The elapsed time is the current Unix time minus the entry's StartTime, which assumes
		// StartTime uses the same clock.
		long nowTime = YoukiaCore.TimeKit.GetNowUnixTime() - mdata.StartTime;//通过 开始时间和现在时间对比 计算时间
		return Lang.get( "Map_Recall_Tip_5" , GameUtils.GetTimeChineseDescWithDay( nowTime, false , false ));
	}

	/// <summary>
	/// Text appears only when the army has fought at least once; otherwise it is an empty string.
	/// </summary>
	public string GetCityDefence_Desc2( int formationId ){
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationId , MSGQueueType.Formation );

		if( mdata != null )
		{
			MapArmyData _ArmyData = mdata.Arg as MapArmyData;
			if( _ArmyData.FightingNum > 0 )
			{
				return Lang.get("Map_Recall_Tip_6",_ArmyData.FightingNum );
			}
		}
		return "";
	}

	//协防撤军
	public void RecallFormation_HelpDefence( int formationSid )
	{
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationSid , MSGQueueType.Formation );
		
		if( mdata != null )
		{
			MapArmyData _ArmyData = mdata.Arg as MapArmyData;
			MapResourseConfig ResourseCfg = TileMapData.GetResConfig( (int)_ArmyData.endPosInfo );
			int res = _ArmyData.GetNowCollectCount( mdata.SpendTime);
            string endPos = _ArmyData.endPosInt.ToString();
			PopViewManager.Instance.ShowConfirmView( Lang.get("Map_Recall_Tip_3"),//是否真的撤回派遣部队
				"","",
				( objs )=> {
				GameNetBase.getNet<MapNet>().AarrisonRecall( _ArmyData.armySid ,( msg )=>{
					GameAudioManager.Inst.PlaySoundWithConfigID( 94 );
					PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"),0.5f,0,false);//部队成功撤回
					MSGQueueItemData md = MSGQuequeManager.Inst.GetMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
					if( md != null && ((MapArmyData)md.Arg).State == FormationState.HelpDefense )
					{
						MSGQuequeManager.Inst.RemoveFromMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
					}
					List<int> sids = MapFuncMenuManage.Inst.GetMineArmyIds( endPos , FormationState.HelpDefense );
					if( sids.Count <= 0 )
					{
						FormationRecallModel.Instance.CloseView();
					}else
					{
						FormationRecallModel.Instance.RefreshView( sids );
					}
				} );
			});

		}
	}

	//协防撤军
	public void RecallFormation_HelpDefenceAndRoleStation( int formationSid )
	{
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationSid , MSGQueueType.Formation );
		
		if( mdata != null )
		{
			MapArmyData _ArmyData = mdata.Arg as MapArmyData;
			MapResourseConfig ResourseCfg = TileMapData.GetResConfig( (int)_ArmyData.endPosInfo );
			int res = _ArmyData.GetNowCollectCount( mdata.SpendTime);
			string endPos = _ArmyData.endPosInt.ToString();
			PopViewManager.Instance.ShowConfirmView( Lang.get("Map_Recall_Tip_3"),//是否真的撤回派遣部队
				"","",
				( objs )=> {
				GameNetBase.getNet<MapNet>().AarrisonRecall( _ArmyData.armySid ,( msg )=>{
					GameAudioManager.Inst.PlaySoundWithConfigID( 94 );
					PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"),0.5f,0,false);//部队成功撤回
					MSGQueueItemData md = MSGQuequeManager.Inst.GetMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
					if( md != null && ((MapArmyData)md.Arg).State == FormationState.HelpDefense )
					{
						MSGQuequeManager.Inst.RemoveFromMSGQueue( _ArmyData.armySid , MSGQueueType.Formation );
					}
					List<int> sids = MapFuncMenuManage.Inst.GetMineArmyIds( endPos , FormationState.HelpDefense );
					sids.AddRange( MapFuncMenuManage.Inst.GetMineArmyIds( endPos , FormationState.RoleStation ) );
					if( sids.Count <= 0 )
					{
						FormationRecallModel.Instance.CloseView();
					}else
					{
						FormationRecallModel.Instance.RefreshView( sids );
					}
				} );
			});
			
		}
	}
	public string GetHelpDefence_Desc1( int formationId ){
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationId , MSGQueueType.Formation );
		long nowTime = YoukiaCore.TimeKit.GetNowUnixTime() - mdata.StartTime;//通过 开始时间和现在时间对比 计算时间
		return Lang.get( "Map_Recall_Tip_5" , GameUtils.GetTimeChineseDescWithDay( nowTime, false , false ));
	}
	
	public string GetHelpDefence_Desc2( int formationId ){
		MSGQueueItemData mdata = MSGQuequeManager.Inst.GetMSGQueue( formationId , MSGQueueType.Formation );
		
		if( mdata != null )
		{
			MapArmyData _ArmyData = mdata.Arg as MapArmyData;
			if( _ArmyData.FightingNum > 0 )
			{
				return Lang.get("Map_Recall_Tip_6",_ArmyData.FightingNum );
			}
		}
		return "";
	}

#region 城市联盟欺敌地图
	/// <summary>
	/// Turns on the dummy-map flag, keeps the packed current city position in DummyMap_Backup and
	/// then moves the city to fixed coordinates.
	/// </summary>
	public void SetDummyMapParam(){
        DummyMap = true;
        DummyMap_Backup = MapUtils.UVToInt(myCityMapPos);
        myCityMapPos.x = 631;
        myCityMapPos.y = 421;
	}
	#endregion
	/// <summary>
	/// An abandonTime of 0 removes the countdown entry. After that, cities of the player's own
	/// union return early and get no entry. Any other nonzero time adds or updates a GivingUpCity
	/// entry that starts at abandonTime and lasts GiveUpCityTime from system config 1; when it
	/// expires, AbandonTownAssist is sent.
	/// </summary>
	public void UpdateMapCityAbandonTime( long id , string sociatyUid , int abandonTime ){
		if( abandonTime == 0 ){
			MSGQuequeManager.Inst.RemoveFromMSGQueue( id , MSGQueueType.GivingUpCity );
		}
		if( SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.GetMySociatyUid() == sociatyUid.ToString() )
		{
			return;
		}
		SociatySystemConfig sc = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>( 1 );
		int giveUpCityTime = sc.GiveUpCityTime;
		if (abandonTime != 0 )
		{
			MSGQueueItemData data = new MSGQueueItemData();
			data.QueueType = MSGQueueType.GivingUpCity;
			data.SID = id;
			data.StartTime = abandonTime;
			data.NeedTime = giveUpCityTime;
			data.LeftTime = data.NeedTime;

            data.TimeOverDo = () =>
            {
                GameNetBase.getNet<SociatySystemNet>().AbandonTownAssist((int)id, sociatyUid);
            };

			if( MSGQuequeManager.Inst.IsInMSGQueue(id , MSGQueueType.GivingUpCity ) )
			{
				MSGQuequeManager.Inst.UpdateMSGQueueData( MSGQueueType.GivingUpCity , id , data );
			}else
			{
				MSGQuequeManager.Inst.AddToMSGQueue(data);
			}
		}
	}

	/// <summary>
	/// Tests each cell of the city footprint against the towns of the anchor's area and returns
	/// true on the first hit. If that list is null, IsPointNearTownArea looks up each cell's own
	/// area instead.
	/// </summary>
	public bool IsCityPosNearTownArea( int u, int v , int size ){
		List<MiniMapTownData> townList = GetTownsForAreaUV( u , v );
		List<int> allPosList = GetCityAllPosInt( u , v );
		foreach( var point in allPosList )
		{
			Vector2 uv = MapUtils.IntToUV( point );
			if( IsPointNearTownArea( (int)uv.x , (int)uv.y , size , townList) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A point counts as near when its packed key appears in any town's near-position list for the
	/// given size.
	/// </summary>
	public bool IsPointNearTownArea( int u, int v , int size , List<MiniMapTownData> _towns = null )
	{
		if( _towns == null )
		{
			_towns = GetTownsForAreaUV( u , v );
		}
		if( _towns == null ){
			return false;
		}
		int _key = MapUtils.UVToInt( u , v );

		for( int i = 0 ; i < _towns.Count ; i ++ ){
			List<int> _stl = _towns[i].GetNaarCityPosListForSize( size );
			if( _stl.Exists( (int _value)=>{
				return _value == _key;
			}) ){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null when the map view page is not open under UI layer 0.
	/// </summary>
	public MapViewController GetMapViewCotroller(){
		AorUIManager _UIM = Main.Inst.GetManager<AorUIManager>();
		Transform _Tmap = _UIM.GetLayerById(0).Find("" + Def.eWindowType.MapViewPage );
		if( _Tmap != null ){
			return _Tmap.GetComponent<MapViewController>();
		}
		return null;
	}

	/// <summary>
	/// Writes the new union name into every cached role, building, station or town tile whose union
	/// id matches uid; role and town ids are compared through ToString. One refresh event is sent
	/// afterward, even when nothing matched.
	/// </summary>
	public void OnSociatyNameChange( string uid , string name ){
		if( TileDataMap == null ){
			return;
		}
		List<MapTileData> list = new List<MapTileData>( TileDataMap.Values );
		for( int i = 0 ; i < list.Count ; i ++ ){
			MapTileData _data = list[i];
			if( _data is MapTileRoleData ){
				MapTileRoleData _roleData = _data as MapTileRoleData;
				if( _roleData.OtherplayerInfo != null && _roleData.OtherplayerInfo.armyGroupUid.ToString() == uid ){
					_roleData.OtherplayerInfo.armyGroupName = name;
				}
			}else if( _data is MapTileBuildingData ){
				MapTileBuildingData _buildData = _data as MapTileBuildingData;
				if( _buildData.SocUid == uid ){
					_buildData.SocName = name;
				}
			}else if( _data is MapTileStationData ){
				MapTileStationData _stationData = _data as MapTileStationData;
				if( _stationData.UnionUid == uid ){
					_stationData.UnionName = name;
				}
			}else if( _data is MapTileTownData ){
				MapTileTownData _townData = _data as MapTileTownData;
				if( _townData.armyGroupUid.ToString() == uid ){
					_townData.armGroupName = name;
				}
			}
		}
		Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapFloatingInfo, TileDataType.none );
	}

	List<MapViewAreaData> viewAreaDataList;
	public void ParseViewAreaData(List<MapViewAreaData> _dataList)
	{
		// The whole fog index is rebuilt from this list, which discards anything added earlier
		// through OnViewAreaDataAdd.
		viewAreaDataList = _dataList;
		InitNotFogPointsDic();
	}
	/// <summary>
	/// Maps each point to the view areas that reveal it. A point stays visible as long as its list
	/// is non-empty, so the list works as a reference count.
	/// </summary>
	public Dictionary<int, List<MapViewAreaData>> MapNotFogPoints = new Dictionary<int, List<MapViewAreaData>>();

	//天眼去掉了！当做服务器一样处理
	public bool IsNotFogPoint( int key )
	{
		// The local map has no fog, so every point counts as visible there.
		if( Inst.currMapType == MapType.Local )
		{
			return true;
		}
		return MapNotFogPoints.ContainsKey( key );
	}

	/// <summary>
	/// A view area that lists the same point twice is added to that point's list twice and needs
	/// two removals to fog it again.
	/// </summary>
	void InitNotFogPointsDic()
	{
		MapNotFogPoints.Clear();
		List<MapViewAreaData> viewAreaList = viewAreaDataList;
		for(int i = 0;i< viewAreaList.Count;i++)
		{
			MapViewAreaData viewAreaData = viewAreaList[i];
			List<int> viewAreaPointList = viewAreaData.ViewAreaPointList;
			for(int j = 0;j<viewAreaPointList.Count;j++)
			{
				int point = viewAreaPointList[j];
				if(!MapNotFogPoints.ContainsKey(point))
				{
					MapNotFogPoints.Add(point,new List<MapViewAreaData>());
				}
				MapNotFogPoints[point].Add(viewAreaData);
			}
		}
	}

	/// <summary>
	/// For each point of the deleted area, one entry with a matching position is removed. When a
	/// point loses its last reveal, its key is dropped, fog is shown, and a cached non-town tile is
	/// replaced with an empty one through UpdateTileDataMap. The replaced tiles are then sent in
	/// one UpdateMapPoint event.
	/// </summary>
	public void OnViewAreaDataDel( MapViewAreaData _data )
	{
		if( Inst.currMapType == MapType.Local )
		{
			return;
		}
		List<int> pointList = _data.ViewAreaPointList;
		List<MapTileData> tempDataList = new List<MapTileData>();
		for(int i=0;i < pointList.Count;i++)
		{
			int point = pointList[i];
			if(MapNotFogPoints.ContainsKey(point))
			{
				for(int j=0;j<MapNotFogPoints[point].Count;j++)
				{
					if(MapNotFogPoints[ point ][j].GetPosInt == _data.GetPosInt )
					{
						MapNotFogPoints[point].RemoveAt(j);
						if(MapNotFogPoints[point].Count == 0)
						{
							MapNotFogPoints.Remove(point);
							MapEffectManage.Inst.ShowPointFog( point );
							Vector2 uv = MapUtils.IntToUV( point );
							MapTileData _data2		= GetMapTileData( point );
							if( _data2 == null || _data2 is MapTileTownData ){
								break;
							}
							_data2		= MapTileData.CreateData( (int)uv.x , (int)uv.y , 0 , false );
							UpdateTileDataMap( _data2 );

							tempDataList.Add( _data2 );
						}
						break;
					}
				}
			}
		}
		if( tempDataList.Count > 0 )
		{
			YKApplication.Instance.GlobalEvent.DispatchEvent( eNameUI.UpdateMapPoint , tempDataList ,true );
		}
	}

	/// <summary>
	/// Entries are appended without a duplicate check, and fog is hidden at once for every point
	/// the area reveals.
	/// </summary>
	public void OnViewAreaDataAdd( MapViewAreaData _data )
	{
		if( Inst.currMapType == MapType.Local )
		{
			return;
		}
		List<int> pointList = _data.ViewAreaPointList;
		for(int i=0;i < pointList.Count;i++)
		{
			int point = pointList[i];
			if(!MapNotFogPoints.ContainsKey(point))
			{
				MapNotFogPoints.Add(point, new List<MapViewAreaData>() );
			}
			MapNotFogPoints[ point ].Add( _data );
			MapEffectManage.Inst.HidePointFog( point );
		}
	}
#region 玩家自己的数据
	/// <summary>
	/// Null when the city's tile is not cached or is not role data.
	/// </summary>
	public MapTileRoleData GetMineCityData(){
		MapTileData mcData = GetMapTileData( MyCityPosInt );
		return mcData as MapTileRoleData;
	}
#endregion

	/// <summary>
	/// Unsubscribes the queue-timer handler and drops the cached tiles, monster levels, fight times
	/// and fog index. The singleton itself stays, so Inst still returns this object afterward.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		Main.Inst.GlobalEvent.RemoveEvent( MSGQueueState.QueueTimerOver, OnFormationQuequeOver );
		if( TileDataMap != null )
		{
			TileDataMap.Clear();
			TileDataMap = null;
		}
		KilledMonsterLvList.Clear();
		FightingPiont = null;
		MapNotFogPoints.Clear();
		viewAreaDataList = null;
		MapNotFogPoints.Clear();
	}
}

/*
 * Drives the two floating function menus of the tile map. One menu serves a clicked tile and the
 * other a marching army, and both are built from the same pooled prefab. A lazily created
 * singleton holds the shared state: the map view passed to Init, both menu controllers, and
 * lastSelectData, whose runtime type tells which menu is showing. A tile or army click fills the
 * menu and wires each button to OnFuncClick or to the army's own function. OnFuncClick checks
 * levels, limits and costs, opens a formation picker, and only sends the march request from the
 * picker's callback, charging the cost after the server replies.
 */
using YoukiaBridge.Tools;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;


public class MapFuncMenuManage
{
	/// <summary>
	/// Backing field for Inst; this class never clears it, so every Inst read after the first
	/// returns the same object.
	/// </summary>
	static MapFuncMenuManage instance;
	/// <summary>
	/// 小菜单点击选择的目标地图资源数据
	/// </summary>
	public object lastSelectData;

	/// <summary>
	/// Must be set through Init before any tile menu call, because ShowFuncMenu, OnFuncClick and
	/// GetTileFuncList all pass it to MapModel lookups.
	/// </summary>
	private MapTileView mapView;
	public MapTileView mapView2 = null;
	/// <summary>
	/// 浮动功能菜单
	/// </summary>
	public FuncMenuController floatingFuncUI = null;
	/// <summary>
	/// Built from the same prefab as floatingFuncUI, but parented directly under a transform and
	/// scaled through localScale instead of being registered with the UI manager.
	/// </summary>
	public FuncMenuController armyfloatingFuncUI = null;
	/// <summary>
	/// Pool path loaded by CreateFuncUI for both the tile menu and the army menu.
	/// </summary>
	const string CirclePath = "TSUprefabs/MapView/FunctionCircle";

	public static MapFuncMenuManage Inst
	{
		get
		{
			// The ?? creates the instance only when none exists yet; the assignment then stores
			// it, so later reads reuse it.
			MapFuncMenuManage _temp = instance ?? new MapFuncMenuManage();
			instance = _temp;
			return _temp;
		}
	}

	/// <summary>
	/// 初始化
	/// </summary>
	/// <param name="_mapView"></param>
	public void Init(MapTileView _mapView)
	{
		// mapView2 is kept pointing at the same view so outside code can read it through the
		// public field.
		mapView = _mapView;
		mapView2 = this.mapView;
	}

	/// <summary>
	/// UI缩放
	/// </summary>
	private float uiScale=1f;
	/// <summary>
	/// UI缩放
	/// </summary>
	// ReSharper disable once ConvertToAutoProperty
	public float UIScale
	{
		get { return uiScale; }
		// Each menu is rescaled the way CreateFuncUI placed it: the tile menu through its
		// controller, the army menu through its transform. A menu created later reads UIScale at
		// creation time.
		set 
		{
			uiScale = value; 
			if( floatingFuncUI != null)
			{
				floatingFuncUI.SetFloatingScale(uiScale);
			}
			if( armyfloatingFuncUI != null)
			{
				armyfloatingFuncUI.transform.localScale = Vector3.one*UIScale;				
			}
		}
	}

	/// <summary>
	/// 创建FuncUI
	/// </summary>
	private void CreateFuncUI(Transform trans,System.Action initEnd,bool isFloat=true)
	{
		// The prefab arrives in an asynchronous callback, so the newest requested parent is
		// recorded first. If tile A is requested and then tile B before A's prefab loads,
		// NowShowParent is B when A's callback runs, and A's copy is destroyed.
		NowShowParent = trans;
		AorUIAssetLoader.LoadPrefabFromPool(CirclePath, delegate(GameObject go)
		{
			// Unity's overloaded == also treats a destroyed tile transform as null, so a tile
			// removed from the map while loading is caught here too.
			if( trans == null || NowShowParent != trans)//地图点被清除掉了
			{
				Object.Destroy(go);
				return;
			}
			GameObject _go = go.gameObject;
			if( isFloat)
			{
				// At most one tile menu is kept: an older controller is destroyed before the new
				// one replaces it.
				if( floatingFuncUI != null )
				{
					Object.Destroy(floatingFuncUI.gameObject);
				}
				floatingFuncUI = _go.GetComponent<FuncMenuController>();
				_go.SetActive(true);
				RectTransform circleRect = _go.GetComponent<RectTransform>();
				AorUIManager _UIMgr = YKApplication.Instance.GetManager<AorUIManager>();
				// The menu is registered with the UI manager against the tile transform and the
				// map view camera; the last argument scales with UIScale.
				_UIMgr.AddFuncMenuUiItem(trans, circleRect, mapView.viewCamera,new Vector2(0,0), Vector2.zero, true, 40 * UIScale);
				// Callers pass a lambda that repeats their own ShowFuncMenu call with the same
				// arguments, and it is stored on the new controller.
				floatingFuncUI.InitCallback = initEnd;
			}
			else
			{
				if( armyfloatingFuncUI != null )
				{
					Object.Destroy(armyfloatingFuncUI.gameObject);
				}
				armyfloatingFuncUI = _go.GetComponent<FuncMenuController>();
				// The army menu sits at the parent's origin and takes the current UIScale
				// directly.
				_go.transform.SetParent(trans);
				_go.transform.localPosition = Vector3.zero;
				_go.transform.localScale = Vector3.one*UIScale;
				armyfloatingFuncUI.InitCallback = initEnd;
			}
		});
	}

	/// <summary>
	/// 按钮点击显示
	/// </summary>
	/// <param name="u"></param>
	/// <param name="v"></param>
	/// <param name="callback"></param>
	public void ShowFuncMenu(int u,int v,CallBack callback=null)
	{
		// Returns without doing anything for coordinates outside the map or for a tile with no
		// live view object.
		if( mapView.IsOutArea(u,v))
		{
			return;
		}
		TileDataInfo tileObj = mapView.GetLiveTile(u, v, true);
        if (tileObj == null)
        {
			return;
        }
        Transform trans = tileObj.transform;

		// The looked-up data tile can carry u, v that differ from the clicked ones. The town
		// branches below therefore show and jump to the clicked coordinates, while the other
		// branches use the data tile's.
		TileMapData45R _dataTile= MapModel.Inst.FindTileMapData(mapView,u, v);
		int _tempPos = MapUtils.UVToInt(_dataTile.u, _dataTile.v);
		// A second click on the tile whose menu is already open closes the menu instead of
		// rebuilding it.
		if (IsOpenTileMapFuncMenu(_tempPos))
		{
			HideFuncMenu(true);
			return;
		}
		bool isCity = TileMapData.IsPlayerCity(_dataTile.spriteId);
		if( isCity )
		{
			_tempPos = MapUtils.UVToInt(u, v);
		}
		// On the first call the menu does not exist yet, so it is created and this method returns.
		// The lambda repeats the same call once the controller is stored.
		if (floatingFuncUI == null)
		{
			CreateFuncUI(trans, () => { ShowFuncMenu(u, v, callback); }, true);
			return;
		}
        List<PlayerMapFunc> dic = GetTileFuncList(_dataTile, u, v);

		floatingFuncUI.transform.Find("InfoPanel").gameObject.SetActive(true);
		floatingFuncUI.SetSelectSize(Vector3.one *(isCity?2.4f:1.2f));

		bool isMapTown = TileMapData.IsMapTown(_dataTile.spriteId) || TileMapData.IsGranary(_dataTile.spriteId);
		bool isNationStation = TileMapData.IsRes2Point(_dataTile.spriteId) || TileMapData.IsSociatyResPoint(_dataTile.spriteId);
		// The town flag is passed on, so town and granary tiles are looked up the same way.
		MapTileData _data = MapModel.Inst.GetMapTileData(_dataTile.GetPosInt, isMapTown);
		
		bool isResStation = false;
		bool isBuilding = false;
		bool isMapTownSociatyOcc = false;
		bool isMapYSStation = false;
		bool isMapSpyStation = false;
		// Only the first matching data type sets a flag. A null _data leaves all five flags false.
		if( _data != null)
		{
			if( _data is MapTileStationData)
			{
				isResStation = true;
			}
			else if( _data is MapTileBuildingData)
			{
				isBuilding = true;
			}
			else if( _data is MapTileRoleResBuildingData)
			{
				isMapTownSociatyOcc = true;
			}
			else if( _data is MapTileYuanshaoStationData)
			{
				isMapYSStation = true;
			}
			else if( _data is MapTileSpyStationData)
			{
				//迷雾中地图联盟占领讯息
				isMapSpyStation = true;
			}
		}


		// The city panel gets null whenever _data is not town data.
		floatingFuncUI.transform.Find("CityInfoPanel").GetComponent<MapCityFloatingInfoPanel>().SetPanel(_data as MapTileTownData);
		floatingFuncUI.transform.Find("MarchInfoPanel").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("ResPointInfoPanel").GetComponent<MapResPointFloatingInfoPanel>().SetPanel(_dataTile);
		floatingFuncUI.transform.Find("ProgressInfoPanel").GetComponent<MapFloatingFuncProgressPanel>().SetPanel(_data);
		// The floating item gets the tile data only for buildings, spy stations and nation
		// stations; otherwise it gets null with the sprite id.
		floatingFuncUI.transform.Find("TestShowItem").GetComponent<MapFloatingItem>().RefreshData(isBuilding|| isMapSpyStation||isNationStation ? _data : null, _dataTile.spriteId, null);
        MapTileResourceData _resdata = _data as MapTileResourceData;
        // A second-level resource point with no server data gets a placeholder built from the
        // tile's coordinates and sprite, so the formation panel still receives NPC formation info.
        if( _resdata == null && TileMapData.IsRes2Point(_dataTile.spriteId))
        {
            _resdata = new MapTileResourceData();
            _resdata.u = _dataTile.u;
            _resdata.v = _dataTile.v;
            _resdata.spriteId = _dataTile.spriteId;
			_resdata.InitNpcFormationInfoData();
        }
		floatingFuncUI.transform.Find("FormationInfoPanel").GetComponent<MapFormationInfoPanel>().SetPanel(_resdata != null ? _resdata : _data);
		floatingFuncUI.transform.Find("RoleStationInfoPanel").GetComponent<RoleStationInfoPanel>().SetPanel(_data);
		floatingFuncUI.transform.Find("CrossBattleInfoPanel/Down").GetComponent<CrossBattleInfoPanelDown>().SetPanel(_dataTile);
		floatingFuncUI.transform.Find("CrossBattleInfoPanel/Right").GetComponent<CrossBattleInfoPanelRight>().SetPanel(_dataTile);
		floatingFuncUI.transform.Find("MapEventInfoPanel").GetComponent<MapEventProgressPanel>().SetPanel(_data);
		// The controller is reused between clicks, so a new event object is assigned to drop the
		// jump listener from the previous show.
		floatingFuncUI.posBtn.onClick = new Button.ButtonClickedEvent();
		if (isMapTown)
		{
			floatingFuncUI.text1.text = ColorTools.HandlerTextAddColor(new Color32(115, 251, 62, 255), Lang.get("Common_PositionShow", u, v));
			floatingFuncUI.posBtn.onClick.AddListener(delegate
			{
				FunctionGuide.Instance.GuideMapView_Pos(u, v, null, MapJumpType.JustShowSelect);
			});
		}
		else
		{
			floatingFuncUI.text1.text = ColorTools.HandlerTextAddColor(new Color32(115, 251, 62, 255), Lang.get("Common_PositionShow", _dataTile.u, _dataTile.v));
			floatingFuncUI.posBtn.onClick.AddListener(delegate
			{
				FunctionGuide.Instance.GuideMapView_Pos(_dataTile.u, _dataTile.v, null, MapJumpType.JustShowSelect);
			});
		}
		
		TimerManager.RemoveTimer(OnTimerForRes);
		//设置下方文本信息
		MapAreaTownConfig townConfig = MapModel.Inst.GetMapAreaTownForUV(_dataTile.u, _dataTile.v, false);
		string strInfo = MapUtils.GetTownDiamondPosName(townConfig,_dataTile.u, _dataTile.v);
		//如果是地图城
		if (isMapTown)
		{
			MapTileTownData _townData = _data as MapTileTownData;
			if (_townData != null && _townData.State == MapCityState.Fighting)
			{
				string _pos = _dataTile.GetPosInt.ToString();
				if (_townData.CityPiontInfo.ContainsKey(_pos))
				{
					OtherPlayerInfoData db = _townData.CityPiontInfo[_pos];
					string ss = db.armyGroupName;
					Color color = ColorTools.Qulity_red;
					// The occupier's group name is green when it is the player's own alliance and
					// red otherwise. The country tag is then appended in the country's own color.
					if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.Uid == db.armyGroupUid.ToString())
					{
						color = ColorTools.Qulity_Green;
					}
					ss = ColorTools.HandlerTextAddColor(color, ss);
					color = GameUtils.GetCountryNameColor(db.Country);
					ss += ColorTools.HandlerTextAddColor(color, string.Format("[{0}]", GameUtils.GetCountryName(db.Country)));
					strInfo += "\n" + ss;
				}
			}
		}
		floatingFuncUI.text2.text = strInfo;


        AorButton btn1 = floatingFuncUI.infoPanel.Find("Collect").GetComponent<AorButton>();
		btn1.gameObject.SetActive(true);
		// Listeners are cleared before adding so a reused button runs only this tile's action.
		btn1.onClick.RemoveAllListeners();
		btn1.onClick.AddListener(delegate () { OnFuncClick(PlayerMapFunc.ShouCang, _dataTile); });		
        
		AorButton btn2 = floatingFuncUI.infoPanel.Find("Share").GetComponent<AorButton>();
		btn2.gameObject.SetActive(true);
		btn2.onClick.RemoveAllListeners();
		btn2.onClick.AddListener(delegate () { OnFuncClick(PlayerMapFunc.FenXiangZuoBiao, _dataTile); });		





		List < string > itemName = new List<string>();
		List < string > listImage = new List<string>();
		// Builds name and icon lists with the same indexes as dic, so button index i maps back to
		// dic[i]. Icons come from the tile object when there is one, else from GetMapTileFuncIcon.
		for (int i = 0; i < dic.Count; i++)
		{
			itemName.Add(GetFuncNameWithType(dic[i]));
			if (_data!=null)
			{
				listImage.Add(_data.GetMapTileFuncIcon(dic[i]));
			}
			else
			{
				listImage.Add(GetMapTileFuncIcon(dic[i]));
			}
		}
        bool isMine = true;//默认自己的城市
		// When any of these flags is set, the BtnS2 and BtnPref2 layout is used and the background
		// is hidden; otherwise the BtnS layout is used. The unused layout is switched off.
		bool isAboveBtnShow = isMapTown||isResStation||isBuilding||isMapTownSociatyOcc||isMapYSStation||isMapSpyStation||isNationStation;
		Transform s1 = floatingFuncUI.transform.Find(isAboveBtnShow ? "BtnS2" : "BtnS");
		Transform s2 = floatingFuncUI.transform.Find(isAboveBtnShow ? "BtnS" : "BtnS2");
		s2.gameObject.SetActive(false);

		floatingFuncUI.InitFuncBtn(s1, floatingFuncUI.transform.Find(isAboveBtnShow ? "BtnPref2" : "BtnPref").gameObject, itemName, listImage, (index, btnTrans) =>
		{
			// An index beyond the function list is logged and ignored instead of indexing dic.
			if( dic == null || index >= dic.Count)//奇异BUG INC-7654
			{
				Log.Warning("Bug:ZGAME-7654重现");
				return;
			}
			// For monster tiles, the formation manager gets the target and its recommended soldier
			// count before the action runs.
			MapTileMonsterData _ddic = _data as MapTileMonsterData;
			if (_ddic != null)
			{
				FormationManager.Instance.curChoosedata = _ddic;
				FormationManager.Instance.MonsterPower = _ddic.Config.RecommendSoliderNum;
			}
			TileMapData45R _tempdata = null;
				// _tempdata refers to the same object as _dataTile, so these assignments overwrite
				// that record's u and v with the clicked coordinates before OnFuncClick reads
				// them.
				_tempdata = _dataTile;
				_tempdata.u = u;
				_tempdata.v = v;

			OnFuncClick(dic[index], _tempdata);
		}, isMine);
        floatingFuncUI.transform.Find("BackGround").gameObject.SetActive(!isAboveBtnShow);
		// The hide must run before the new show: it clears lastSelectData, which is set to the new
		// tile only after ShowUI.
		HideFuncMenu(true);

		//用到这个点不能进入对象池
		if (isCity)
        {
			// City menus are anchored on the "tile#" child of the live tile at the data tile's
			// coordinates, not on the clicked tile.
			floatingFuncUI.ShowUI(mapView.GetLiveTile(_dataTile.u, _dataTile.v, true).transform.Find("tile#"), null);
		}
		else
		{
			floatingFuncUI.ShowUI(trans,null);
		}

		// IsOpenTileMapFuncMenu uses this value on the next click to detect a repeat click on the
		// same tile.
		lastSelectData = _dataTile;

		OnTimerForRes();
        if(callback != null)
        {
			callback.Invoke();
        }
		//如果是建筑
		if (isBuilding)
		{
			// Draws the building's area effect; HideFuncMenu clears all such areas when it resets
			// the selection.
			MapEffectManage.Inst.CreateMapBuildingArea(_data as MapTileBuildingData);
		}
	}
	/// <summary>
	/// 移动点击事件
	/// </summary>
	public void JustShowSelectBg()
	{
		// Strips the menu down to the selection marker, stores the tile as an int position and
		// starts a 2.4 second timer that hides the rest. Keeping the position lets
		// IsOpenTileMapFuncMenu still match it, and lets HideFuncMenu still route to the tile
		// menu.
		if (floatingFuncUI == null)
		{
			return;
		}
        floatingFuncUI.transform.Find("BackGround").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("InfoPanel").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("BtnS").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("BtnS2").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("CityInfoPanel").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("ProgressInfoPanel").GetComponent<MapFloatingFuncProgressPanel>().SetPanel(null);
		floatingFuncUI.transform.Find("TestShowItem").GetComponent<MapFloatingItem>().RefreshData( null, 0, null);
		floatingFuncUI.transform.Find("FormationInfoPanel").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("RoleStationInfoPanel").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("CrossBattleInfoPanel/Down").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("CrossBattleInfoPanel/Right").gameObject.SetActive(false);
		floatingFuncUI.transform.Find("MapEventInfoPanel").gameObject.SetActive(false);
		if (lastSelectData is TileMapData45R) lastSelectData = (lastSelectData as TileMapData45R).GetPosInt;
		// The pending timer is removed before a new one is added, so repeated calls do not
		// register the callback twice.
		TimerManager.RemoveTimer(JustShowTimer);
		TimerManager.AddTimer(2.4f, JustShowTimer);
	}
	void JustShowTimer()
	{
		// If the selection changed to tile data, an army or null before the timer fired, the hide
		// is skipped.
		var _int = lastSelectData as int?;
		if (!_int.HasValue)
		{
			return;
		}
		HideFuncMenu(floatingFuncUI, true);
	}

	Transform NowShowParent = null;

	/// <summary>
	/// The army menu is created lazily under the map view controller, and the lambda repeats this
	/// call once the controller exists.
	/// </summary>
	public void ShowFuncMenu(MapArmyData _ArmyData)
	{
		if( armyfloatingFuncUI == null)
		{
			Transform trans = MapModel.Inst.GetMapViewCotroller().transform;
			CreateFuncUI(trans, () => { ShowFuncMenu(_ArmyData); },false);
			return;
		}
		GameAudioManager.Inst.PlaySoundWithConfigID(10);

		armyfloatingFuncUI.gameObject.SetActive(true);
		List<PlayerMapFunc> dic = _ArmyData.GetTileFuncList();
		armyfloatingFuncUI.gameObject.name = "FunctionCircle";
		armyfloatingFuncUI.SetSelectSize(Vector3.zero);
		// The target position is cast to int, which truncates the endPos components.
		armyfloatingFuncUI.text1.GetComponent<Text>().text = Lang.get("Map_Army_Taget") + ColorTools.HandlerTextAddColor(new Color32(115, 251, 62, 255), Lang.get("Common_PositionShow", (int)_ArmyData.endPos.x, (int)_ArmyData.endPos.y));
		armyfloatingFuncUI.posBtn.onClick = new Button.ButtonClickedEvent();
		armyfloatingFuncUI.posBtn.onClick.AddListener(delegate
		{
			FunctionGuide.Instance.GuideMapView_Pos((int)_ArmyData.endPos.x, (int)_ArmyData.endPos.y, null, MapJumpType.JustShowSelect);
		});


		// Every tile-specific panel is turned off because the same prefab also serves the tile
		// menu.
		armyfloatingFuncUI.transform.Find("CityInfoPanel").gameObject.SetActive(false);
		armyfloatingFuncUI.transform.Find("MarchInfoPanel").GetComponent<MapMarchFloatingInfoPanel>().SetPanel(_ArmyData);
		armyfloatingFuncUI.transform.Find("ResPointInfoPanel").gameObject.SetActive(false);
		armyfloatingFuncUI.transform.Find("ProgressInfoPanel").gameObject.SetActive(false);
		armyfloatingFuncUI.transform.Find("FormationInfoPanel").gameObject.SetActive(false);
		armyfloatingFuncUI.transform.Find("RoleStationInfoPanel").gameObject.SetActive(false);
		armyfloatingFuncUI.transform.Find("CrossBattleInfoPanel/Down").gameObject.SetActive(false);
		armyfloatingFuncUI.transform.Find("CrossBattleInfoPanel/Right").gameObject.SetActive(false);
		armyfloatingFuncUI.transform.Find("MapEventInfoPanel").gameObject.SetActive(false);

		AorButton btn1 = armyfloatingFuncUI.infoPanel.Find("Collect").GetComponent<AorButton>();
		btn1.gameObject.SetActive(false);

		AorButton btn2 = armyfloatingFuncUI.infoPanel.Find("Share").GetComponent<AorButton>();
		btn2.gameObject.SetActive(false);

		List<string> itemName = new List<string>();
		List<string> listImage = new List<string>();
		for (int i = 0; i < dic.Count; i++)
		{
			itemName.Add(GetFuncNameWithType(dic[i]));
			listImage.Add(_ArmyData.GetArmyFuncIcon(dic[i]));
		}
		// Each button forwards the chosen function to the army data itself.
		armyfloatingFuncUI.InitFuncBtn(itemName, listImage, (index, trans) =>
		{
			_ArmyData.UseArmyFunction(dic[index]);
		}, true);
		// Hides any open menu and clears the selection first, then shows this menu and records the
		// army. From then on IsOpenArmyFuncMenu matches this army and IsShieldDrag reports true.
		HideFuncMenu(true);
		armyfloatingFuncUI.ShowUI(null, null);
		lastSelectData = _ArmyData;

		BriefTextPicHandler.ShowLabel(armyfloatingFuncUI.text2);
	}

	/// <summary>
	/// Reschedules itself every second while the army menu is active and an army is still selected,
	/// and shows that army's remaining time. Once either check fails it returns before
	/// rescheduling, so the loop stops.
	/// </summary>
	void OnTimerForArmyLine()
	{
		if( armyfloatingFuncUI == null || !armyfloatingFuncUI.isActiveAndEnabled)
		{
			return;
		}
		MapArmyData _ArmyData = lastSelectData as MapArmyData;
		if( _ArmyData == null)
		{
			return;
		}
		// The next tick is scheduled before the queue lookup, so the loop keeps running even when
		// no queue entry is found.
		TimerManager.AddTimer(1f, OnTimerForArmyLine);
		MSGQueueItemData _data = null;
		if (_ArmyData.IsMineArmy)
		{
			_data = MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.Formation, _ArmyData);
		}
		else
		{
			_data = MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.OtherArmyState, _ArmyData);
		}
		if (_data == null)
		{
			return;
		}
		armyfloatingFuncUI.text2.GetComponent<Text>().text = GameUtils.ConvertSecondSTo_h_m_s(_data.LeftTime);
	}

	void OnTimerForRes()
	{
	}

	/// <summary>
	/// 功能菜单上按钮相应方法
	/// </summary>
	/// <param name="type"></param>
	/// <param name="_dataTile"></param>
	public bool OnFuncClick(PlayerMapFunc type, TileMapData45R _dataTile, params object[] args)
	{
		// Returns false when a check fails, and the menu stays open. Every other path ends at the
		// hide at the bottom and returns true.
		MapTileData _data = null;
		List<MapArmyData> _TeamsInfo = new List<MapArmyData>();
		List<int> _TeamIdInfo = new List<int>();
		CallBack<int> _callback = null;
		if (_dataTile!= null)
		{
			// Tile data is looked up again by coordinates, so the action sees the current server
			// object, not the one from when the menu was built.
			TileMapData45R newStationdata = MapModel.Inst.FindTileMapData(mapView,_dataTile.u, _dataTile.v);
			_data = MapModel.Inst.GetMapTileData(newStationdata.GetPosInt, true);
		}
		
		// Favorite, share and cross-map spy always take the local switch. Any other function on a
		// tile that has a server object is handled by that object, and an unhandled result returns
		// false.
		if (_data != null&& type != PlayerMapFunc.FenXiangZuoBiao && type != PlayerMapFunc.ShouCang&& type != PlayerMapFunc.KuaFuDiTuZhenCha)
		{
			//如果有对象，则对象自己处理
			bool handed = _data.UseMapTileFunction(mapView,type, _dataTile.u, _dataTile.v,args);
			if (!handed)
			{
				return false;
			}
		}
		else
		{
			string _title = "";
			switch (type)
			{
				case PlayerMapFunc.CaiJi:
					// Collecting is refused when the resource's level limit is above the player's
					// level, e.g. limit 15 with player level 12.
					int unLockLv = TileMapData.GetResConfig(_dataTile.spriteId).LvLimit;
					if (unLockLv > PlayerModel.Inst.Lv)
					{
						PopViewManager.Instance.ShowFloatView(Lang.get("Map_ResCollect_Tip", unLockLv), 0.5f);
						return false;
					}
					if (!CheckLocalArmyOutPvpEnough())
					{
						return false;
					}

					#region 采集出兵
					_title = GetFuncNameWithType(type);
					// Runs when a formation is chosen in the selection window. The march request
					// is sent only after the formation state check and the cross-map cost check
					// pass.
					_callback = (int formationIndex) =>
					{
						if (MapModel.Inst.DummyMap)
							return;
						FormationData formant = FormationManager.Instance.FormationDic[formationIndex];
						//判断其他状态
						ForamtionStateCheck(formant, type, delegate ()
						{
							//判断是否能向这个点出兵
							if (!CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation()))
							{
								return;
							}
							//判断满能不能采集
							ResType m_resType = (ResType)TileMapData.GetResConfig(_dataTile.spriteId).output[0];
							// If the warehouse is full for the output resource, the player
							// confirms before the request goes out. Both branches share the same
							// success handling.
							if (WarehouseModel.Inst.IsNeedOverflowCheck(m_resType) && WarehouseModel.Inst.IsOverflow(m_resType))
							{
								PopViewManager.Instance.ShowConfirmView(
									Lang.get("Map_Army_Tip22", Lang.get(m_resType.ToString())),
									"",
									"",
									Lang.get("Map_Army_Tip23"),
									Lang.get("Common_Cancel"),
									delegate (object[] infos)
									{
										GameNetBase.getNet<MapNet>().ArmyToMonsterRes(formationIndex, _dataTile.GetPosInt.ToString(), delegate (object obj)
										{
											Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
											// The cost is charged only after the server replies,
											// together with closing the picker and marking the
											// formation as marching.
											UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation());
											FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
										});
									});
							}
							else
							{
								GameNetBase.getNet<MapNet>().ArmyToMonsterRes(formationIndex, _dataTile.GetPosInt.ToString(), delegate (object msg)
								{
									Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
									UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation());
									FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
								});
							}
						});
					};

					ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, _callback,_dataTile, mapView,_title,type);
					#endregion
					break;
				case PlayerMapFunc.ShouCang:
					// Saved coordinates are capped by the VIP config; with 20 saved and a cap of
					// 20 a tip is shown and false is returned.
					if (FavoriteWindowModel.Inst.FavoriteDataList.Count >= VIPModel.Inst.GetCurrentBaseConfig().CoordCollectCount)
					{
						PopViewManager.Instance.ShowFloatView(Lang.get("Map_Fav_Tip1", FavoriteWindowModel.Inst.FavoriteDataList.Count, VIPModel.Inst.GetCurrentBaseConfig().CoordCollectCount), 0.5f);
						return false;
					}
					TileMapData45R _tempdataTile = _dataTile;
					// For an empty obstacle point, the resolved tile data is passed along with the
					// original coordinates.
					if( TileMapData.IsNonePoint(_dataTile.spriteId))//处理地图点上障碍物
                    {
						_tempdataTile = MapModel.Inst.FindTileMapData(mapView,_dataTile.u, _dataTile.v);
					}

					FavoriteWindowModel.Inst.OpenCollectePanel(_dataTile.u, _dataTile.v, _tempdataTile, mapView);
					break;
				case PlayerMapFunc.QianCheng:
					// This case hides the menu itself; the hide at the end then returns at once
					// because lastSelectData is already null.
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapCityMoveWin,mapView,_dataTile.u, _dataTile.v,uiScale);
					HideFuncMenu(true);
					break;
				case PlayerMapFunc.FenXiangZuoBiao:
					CommonModel.Inst.ShareMsgToChat(ShareType.Localization,_dataTile.u, _dataTile.v);
					break;
				case PlayerMapFunc.ChaKan:
				case PlayerMapFunc.Check_KuaFuZiYuanC:
					// Builds fresh tile data from the tile record for the info window.
					_data = MapTileData.CreateData(_dataTile);
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapResouresInfoWindow, _data);
					break;

				case PlayerMapFunc.GongJiZiYuanDian:
					int _TempType = type == PlayerMapFunc.GongJiZiYuanDian ? 1 : 2;//1是攻占，2是加入采集
					MapTileResourceData _resdata = _data as MapTileResourceData;	
					if( type == PlayerMapFunc.GongJiZiYuanDian)
					{
						MapResourseConfig _cfg = TileMapData.GetResConfig(_dataTile.spriteId);
                        // Attacking is refused once the player holds as many of these points as
                        // the current limit, e.g. 3 held with a limit of 3.
                        int limit = MapResCheckModel.Inst.NowResLimit;
                        int haveplot = MapResCheckModel.Inst.HaveRes2Count;
                        if (haveplot >= limit )//存在资源点的情况下
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_ResGet_Tip", limit), 0.5f);
                            return false;
                        }
                    }
					else
					{
						if( _resdata != null && !_resdata.OwnerInfo.IsMe)//是别的玩家的资源点，则不能进行驻扎操作
						{
							return false;
						}
					}

					if (!CheckLocalArmyOutPvpEnough())
					{
						return false;
					}
					#region 采集或攻占玩家出兵
					CallBack<int> _formationCallBack = delegate (int formationIndex)
					{
						FormationData formant = FormationManager.Instance.FormationDic[formationIndex];
						// The formation must be idle here; the garrison confirmation from
						// ForamtionStateCheck is not offered on this path.
						if (formant.CurrentState != FormationState.Idle)
						{
							FormationManager.Instance.ShowFormationStateTip(formant);
							return;
						}
						MapTileResourceData _data2 = MapModel.Inst.GetMapTileData(_dataTile.GetPosInt, true) as MapTileResourceData;
						// The tile is looked up again when the formation is chosen, and a point
						// already held by the player's own alliance is refused.
						if (_data2 != null && _data2.IsMySociatyData)
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("Map_ResCollect_Tip2"), 0.5f);
							return;
						}

						//判断是否能向这个点出兵
						if (!CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation()))
						{
							return;
						}
						// Taking another player's second-level resource point while under
						// protection asks for confirmation first; the menu is hidden after the
						// request is sent from that confirmation.
						if (_resdata != null &&
							_resdata.Type == MapInfoType.resource2 &&
							!_resdata.OwnerInfo.IsMe &&
							PlayerModel.Inst.CheckIsProtectedState())
						{
							PopViewManager.Instance.ShowConfirmView(
								Lang.get("Map_Army_Tip1"),
								"",
								"",
								(infos) =>
								{
									GameNetBase.getNet<MapNet>().ArmyToRes2(formationIndex, _dataTile.GetPosInt.ToString(), _TempType, delegate (object msg)
									{
										Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
										UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation());
										FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
									});
									HideFuncMenu(true);
								});
						}
						else
						{
							GameNetBase.getNet<MapNet>().ArmyToRes2(formationIndex, _dataTile.GetPosInt.ToString(), _TempType, delegate (object msg)
							{
								Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
								UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation());
								FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
							});
						}
					};

					ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, _formationCallBack, _dataTile, mapView, GetFuncNameWithType(type));
					#endregion
					break;

				case PlayerMapFunc.CaiJi_KuaFuZiYuanC:
					{
						_title = GetFuncNameWithType(type);

						_callback = (int formationIndex) =>
						{
							FormationData formant = FormationManager.Instance.FormationDic[formationIndex];
							//判断其他状态
							ForamtionStateCheck(formant, type, delegate ()
							{
								//判断是否能向这个点出兵
								if (!CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation()))
								{
									return;
								}
								// The resource type is fixed here. If the player is already at its
								// cap, a tip is shown and no request is sent.
								ResType m_resType =ResType.Res_cb_forage;
								if (CheckCrossServerMaxRes(m_resType))
								{
									PopViewManager.Instance.ShowFloatView("资源已达上限，无法向资源点出兵！",0.5f);
								}
								else
								{
									GameNetBase.getNet<MapNet>().ArmyToMonsterRes(formationIndex, _dataTile.GetPosInt.ToString(), delegate (object msg)
									{
										Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
										UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation());
										FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
									});
								}
							});
						};
						ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, _callback, _dataTile, mapView, _title, type);
					}
					break;

				case PlayerMapFunc.XuanZe_DiTuJianZhu:
					// Only alliance members whose position value is at or below Vice_President get
					// the build window. Anyone else falls through to the final hide and the method
					// returns true.
					if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Vice_President)
					{
						if (!SociatySystemModel.Inst.MySociatyData.HasCanBuildSocBuilding())
						{
							int _unLockLv = SociatySystemModel.Inst.MySociatyData.GetUnlockSocBuildingLv;
							PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_26", _unLockLv), 0.5f);
							return false;
						}
						ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildingSelectBuildWindow, mapView, null, _dataTile);
					}
					break;
				case PlayerMapFunc.XuanZe_DiTuZuCheng:
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildingCrossServerView, mapView, null, _dataTile);
					break;
				case PlayerMapFunc.ZhaYing:
					// Stationing needs three checks in order: a position usable by the player, the
					// function's unlock level, and the local PVP resource.
					if (!MapBuildingModel.Inst.CanUsePosForMe(_dataTile.GetPosInt))
					{
						PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_1"), 0.5f);
						return false;
					}
					FuncOpenConfig _config = FuncOpenConfig.GetFuncOpenConfig(FUNCTION_ID.Role_Station);
					if (_config.userLv > PlayerModel.Inst.Lv)
                    {
						PopViewManager.Instance.ShowFloatView(Lang.get("Map_RoleStation_Tip",_config.userLv), 0.5f);
						return false;
					}
					if (!CheckLocalArmyOutPvpEnough())
					{
						return false;
					}
					#region 驻扎附属城池
					_callback = (int formationIndex) =>
					{
						if (MapModel.Inst.DummyMap)
							return;

						FormationData formant = FormationManager.Instance.FormationDic[formationIndex];
						//判断其他状态
						ForamtionStateCheck(formant, type, delegate ()
						{
							//判断是否能向这个点出兵
							if (!CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation()))
							{
								return;
							}

							// Builds six comma-separated counts, one per slot index 0 to 5, taking
							// the first item whose position matches and "0" for empty slots. Items
							// in slots 0 and 3 with counts 5 and 2 give "5,0,0,2,0,0".
							CallBack<int, List<SelectRedIfItem>> _redifcallback = delegate (int _redifcount, List<SelectRedIfItem> _weaponnum)
							{
								StringBuilder weaponnum = new StringBuilder();
								for (int i = 0; i < 6; i++)
								{
									string value = "0";
									for (int j = 0; j < _weaponnum.Count; j++)
									{
										if (_weaponnum[j].Data.CurrentPositionIndex == i)
										{
											value = _weaponnum[j].WeaponCount.ToString();
											break;
										}
									}
									weaponnum.Append(value);
									if (i != 5)
									{
										weaponnum.Append(",");
									}
								}
								GameNetBase.getNet<MapNet>().RoleStationMarching(formationIndex, _dataTile.GetPosInt.ToString(), _redifcount, weaponnum.ToString(), delegate (object msg)
								{
									Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
									UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, formant.GetSoldierInFormation());
									// Station soldiers and weapon counts are deducted locally only
									// after the server accepts the march.
									MapRoleStationModel.Instance.CostRoleStationSoldierCount(formationIndex, _redifcount, _weaponnum);
								});
							};
							ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectRedIfCountWindow, formationIndex, _redifcallback);
						});
					};
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, _callback, _dataTile, mapView, Lang.get("Map_Army_BtnName1"));
					#endregion
					break;
				case PlayerMapFunc.KuaFuDiTuZhenCha:
					// The prompt shows the total spy count and the per-spy cost. After
					// confirmation, sending needs at least one cost's worth of spies and a free
					// queue slot, and the spies are deducted only after the reply.
					string _tip = Lang.get("SpyWindow_Tip_1", MapCrossServerSpyModel.Inst.TotalSpyNum, MapCrossServerSpyModel.SpyOnceCost);
					PopViewManager.Instance.ShowPopView(_tip, Lang.get("Spy_Name"), "", Lang.get("Spy_Name"), delegate (object[] arr)
					{
						if (MapCrossServerSpyModel.Inst.TotalSpyNum < MapCrossServerSpyModel.SpyOnceCost)
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("SpyWindow_Tip_9"), 0.5f);
							return;
						}
						if (MapCrossServerSpyModel.Inst.GetCurrSpyNum() >= MapCrossServerSpyModel.Inst.GetMaxQueueMaxNum())
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("SpyWindow_Tip_12"), 0.5f);
							return;
						}
						GameNetBase.getNet<MapCrossServerNet>().MapSpyMarch(_dataTile.GetPosInt.ToString(), delegate (object msg)
						{
							MapCrossServerSpyModel.Inst.TotalSpyNum -= MapCrossServerSpyModel.SpyOnceCost;
						});
					});
					break;
			}
		}
		HideFuncMenu(true);
		return true;
	}
	/// <summary>
	/// 进行采集或占领动作进行PVP检测
	/// </summary>
	/// <returns></returns>
	public bool CheckLocalArmyOutPvpEnough()
	{
		// The cross-server map skips this check because its cost depends on distance and soldiers
		// and is checked by CheckCrossServerArmyOutCost. The local map needs at least one PVP
		// resource.
		if (MapModel.Inst.currMapType == MapType.CrossServer)
		{
			return true;
		}
		if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Pvp, 1, false, ""))
		{
			CommonModel.Inst.ResNotEought(ResType.Res_Pvp, Lang.get("Map_Army_Tip3"));
			return false;
		}
		return true;
	}
	/// <summary>
	/// 本地服地图进行扣除SOC对应的Pvp
	/// </summary>
	/// <param name="startPos"></param>
	/// <param name="endPos"></param>
	/// <param name="soldierNum"></param>
	public void UseArmyOutCost(int startPos, int endPos, int soldierNum)
	{
		// Local maps always charge a flat 1 PVP resource, whatever the positions. Cross-server
		// charges the distance and soldier cost in the map's cost resource type, matching what
		// CheckCrossServerArmyOutCost tested.
		if (MapModel.Inst.currMapType != MapType.CrossServer)
		{
			PlayerModel.Inst.UseCoinResource(ResType.Res_Pvp, 1);
			return;
        }
		//跨服地图
		int _totalCost = MapModel.Inst.GetMapArmyOutCost(startPos, endPos, soldierNum);
		PlayerModel.Inst.UseCoinResource(MapModel.Inst.MapArmyOutCostType, _totalCost);		
	}
	/// <summary>
	/// 跨服地图中SOC对应资源不足检测
	/// </summary>
	/// <param name="startPos"></param>
	/// <param name="endPos"></param>
	/// <param name="soldierNum"></param>
	/// <returns></returns>
	public bool CheckCrossServerArmyOutCost(int startPos, int endPos, int soldierNum)
    {
		// Local maps always pass here, since their flat cost is checked by
		// CheckLocalArmyOutPvpEnough.
		if (MapModel.Inst.currMapType != MapType.CrossServer)
		{
			return true;
		}
		//跨服地图
		int _totalCost = MapModel.Inst.GetMapArmyOutCost(startPos, endPos, soldierNum);
		return PlayerModel.Inst.CheckCoinEnough(MapModel.Inst.MapArmyOutCostType, _totalCost, true, "");		
	}
	/// <summary>
	/// 跨服地图中SOC对应的资源是否已经达到上限
	/// </summary>
	/// <returns></returns>
	public bool CheckCrossServerMaxRes(ResType type)
    {
		// True when the held amount has reached the cap, e.g. 500 held with a cap of 500; the
		// method itself does not check the map type.
		if (PlayerModel.Inst.GetCoinCount(type) >= PlayerModel.Inst.CB_MaxRes(type))
		{
			return true;
		}
		return false;
    }
	/// <summary>
	/// 当前兵团状态检测，驻防状态需确认取消驻防，驻扎状态需要驻扎的地方，其他状态提示
	/// </summary>
	/// <param name="_formantion"></param>
	/// <param name="type"></param>
	/// <param name="callback"></param>
	public void ForamtionStateCheck(FormationData _formantion, PlayerMapFunc type, CallBack callback)
    {
		// Garrisoned formations need a confirmation; the callback is handed to the garrison cancel
		// request. A stationed formation with a known station point continues unless the action is
		// stationing itself. Any other non-idle state only shows a tip and never calls back, and
		// idle formations continue directly.
		if (_formantion.CurrentState == FormationState.Garrison)
		{
			string _tip = Lang.get("Map_Army_Tip17", GameUtils.GetChineseNumDesc((int)_formantion.id), GetFuncNameWithType(type));
			PopViewManager.Instance.ShowConfirmView(_tip, "", "", delegate(object[] infos) {
				FormationManager.Instance.SendGarrisonCancelTeam(callback);
			});
		}
		else if (_formantion.CurrentState == FormationState.RoleStation && MapRoleStationModel.Instance.RoleStationPointDic.ContainsKey((int)_formantion.id) && type != PlayerMapFunc.ZhaYing)
        {
			callback.Invoke();
		}
		else if(_formantion.CurrentState != FormationState.Idle)
        {
			FormationManager.Instance.ShowFormationStateTip(_formantion);
		}
		else
        {
			callback.Invoke();
        }
	}

	/// <summary>
	/// 内城检测
	/// </summary>
	/// <param name="chekFunc"></param>
	/// <param name="_callback"></param>
	public void CheckMineProtect(System.Func<bool> chekFunc, CallBack _callback)
	{
		// When the check is true, the callback and the menu hide run only after the player
		// confirms. When it is false, the callback runs at once and the menu stays open.
		if (chekFunc())
		{
			PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip1"), "", "", delegate (object[] infos) {
				_callback();
				HideFuncMenu(true);
			});
		}
		else
		{
			_callback();
		}
	}
	/// <summary>
	/// Same confirmation gate as CheckMineProtect, with a caller-supplied tip and no menu hide.
	/// </summary>
	private void CommCheckFunc(System.Func<bool> chekFunc, string _Tip, CallBack _callback)
	{
		if (chekFunc())
		{
			PopViewManager.Instance.ShowConfirmView(_Tip, "", "", delegate (object[] infos) {
				_callback();
			});
		}
		else
		{
			_callback();
		}
	}
	/// <summary>
	/// Delivers the destination text through the callback. A returning army names the player's own
	/// city, a player target is fetched asynchronously, and other types are read from config or
	/// town data. Unmatched types deliver an empty string.
	/// </summary>
	public void GetArmyDestinationInfo(MapArmyData _ArmyData, CallBack<string> _callback)
	{
		string targetName = "";
		if (_ArmyData.State == FormationState.March_GoBack)
		{
			Color32 mycolor = GameUtils.GetPlayerNameColorInMap(PlayerModel.Inst.Uid, PlayerModel.Inst.Country);
			string _lv = Lang.get("Common_Level_2", BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion));
			targetName = ColorTools.HandlerTextAddColor(mycolor, PlayerModel.Inst.Nickname) + _lv;
			_callback(targetName);
		}
		else if (_ArmyData.endPosype == MapInfoType.role_show)
		{
			// The callback runs only when the user lookup replies, so callers must not expect the
			// text synchronously in this branch.
			CommonModel.Inst.SendFindUserData(_ArmyData.endPosInfo, delegate(UserData data) {
				Color32 mycolor = GameUtils.GetPlayerNameColorInMap(data.Uid, data.Country);
				string _lv = Lang.get("Common_Level_2", data.Lv);
				targetName = ColorTools.HandlerTextAddColor(mycolor, data.Name) + _lv;
				_callback(targetName);
			});
		}
		else
        {
			switch (_ArmyData.endPosype)
			{
				case MapInfoType.resource:
					MapResourseConfig _resConfig = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(_ArmyData.endPosInfo);
					targetName = _resConfig.name + Lang.get("Common_Level_2", _resConfig.Lv);
					break;
				case MapInfoType.monster:
					MapMonsterConfig _monsterConfig = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(GameUtils.GetMonsterSidForUid(_ArmyData.endPosInfo));
					targetName = _monsterConfig.name + Lang.get("Common_Level_2", _monsterConfig.Lv);
					break;
				case MapInfoType.mapcity:
					MiniMapTownData _townData = MapTownModel.Inst.TownDataS[_ArmyData.endPosInfo];
					// The first branch already handled March_GoBack, so posuv is taken from endPos
					// here.
					Vector2 posuv = _ArmyData.State == FormationState.March_GoBack?_ArmyData.startPos:_ArmyData.endPos;
					string strpos = MapUtils.GetTownDiamondPosName(_townData.config, (int)posuv.x, (int)posuv.y);  
					targetName = _townData.config.name + Lang.get("Common_Level_2", _townData.Lv) + string.Format("({0})", strpos);
					break;
				case MapInfoType.city_explore:
					MiniMapTownData _townData2 = MapTownModel.Inst.TownDataS[_ArmyData.endPosInfo];
					targetName = _townData2.config.name + Lang.get("Common_Level_2", _townData2.Lv);
					break;
			}
			_callback(targetName);
		}
	}

	void OnMapLoadingComplete()
	{
		ShowWindowManager.Instance.OpenUI("TS_MainPage");
	}

    public List<PlayerMapFunc> GetTileFuncList(TileMapData45R _dataTile,int u,int v)
    {
		byte sprid = (byte)_dataTile.spriteId;
		// Town and granary tiles are looked up again by the clicked coordinates before their
		// server data is read.
		if (TileMapData.IsMapTown(sprid) || TileMapData.IsGranary(sprid))
        {
			_dataTile = MapModel.Inst.FindTileMapData(mapView,u,v);
		}
		MapTileData _data = MapModel.Inst.GetMapTileData(_dataTile.GetPosInt, true);
		int _tempPos = MapUtils.UVToInt(u, v);

		List<PlayerMapFunc> funcList = new List<PlayerMapFunc>();
		
		if (_data != null)
		{
			// Tile objects list their own functions only when the clicked point is outside fog.
			if (MapModel.Inst.IsNotFogPoint(_tempPos))
			{
				funcList = _data.GetTileFuncList(u, v);
			}
			else
			{
				// In fog, towns and resource points get no functions at all, and any other object
				// only gets the cross-map spy action.
				if (_data is MapTileTownData || _data is MapTileResourceData)
				{
					
				}
				else
				{
					//如果是迷雾状态下的数据
					funcList.Add(PlayerMapFunc.KuaFuDiTuZhenCha);
				}
			}
		}
		else
        {
			// Without server data, configured resource points get functions by config type: type 0
			// view and collect, type 1 attack only outside fog, type 2 view plus cross-map collect
			// outside fog. Other types get none.
			if (TileMapData.IsConfigResPoint(sprid))
			{
				MapResourseConfig mapResourseConfig = TileMapData.GetResConfig(sprid);
				switch (mapResourseConfig.type)
				{
					case 0:
						//电站
						//功能菜单-采集
						funcList.Add(PlayerMapFunc.ChaKan);
						funcList.Add(PlayerMapFunc.CaiJi);
						break;
					case 1:
						if(MapModel.Inst.IsNotFogPoint(_tempPos))
						{
							funcList.Add(PlayerMapFunc.GongJiZiYuanDian);
						}
						break;
					case 2:
						funcList.Add(PlayerMapFunc.ChaKan);
						if (MapModel.Inst.IsNotFogPoint(_tempPos))
						{
							//资源点
							funcList.Add(PlayerMapFunc.CaiJi_KuaFuZiYuanC);
						}
						break;
					default:
						break;
				}
			}
			else if (TileMapData.IsNonePoint(sprid))
			{
				//空障碍物点
				if (MapModel.Inst.currMapType == MapType.CrossServer)
				{
					// On the cross-server map, empty points always offer spying, and outside fog
					// also building and moving.
					funcList.Add(PlayerMapFunc.KuaFuDiTuZhenCha);
					if (MapModel.Inst.IsNotFogPoint(_tempPos))
					{
						funcList.Add(PlayerMapFunc.XuanZe_DiTuZuCheng);
						funcList.Add(PlayerMapFunc.QianCheng);
					}
				}
				else
				{
					//设置地图建筑
					if (SociatySystemModel.Inst.HasSociaty())
					{
						if (SociatySystemModel.Inst.MySociatyData.IsOpenMapSociatyBuilding() &&
							SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Vice_President)
						{
							funcList.Add(PlayerMapFunc.XuanZe_DiTuJianZhu);
						}
					}
                    // On the local map, moving is always offered; building is added first only for
                    // members of an alliance that has map buildings open and whose position value
                    // is at or below Vice_President.
                    funcList.Add(PlayerMapFunc.QianCheng);
                }
			}
		}
		return funcList;
	}
	/// <summary>
	/// Fallback icons for tiles without a server object. Favorite and share share one icon, and an
	/// unknown type logs a warning and uses the collect icon.
	/// </summary>
	public string GetMapTileFuncIcon(PlayerMapFunc type)
	{
		switch (type)
		{
			case PlayerMapFunc.CaiJi:
			case PlayerMapFunc.CaiJi_KuaFuZiYuanC:
				return "MapView_Collect";
			case PlayerMapFunc.ShouCang:
				return "MapView_Temp";
			case PlayerMapFunc.QianCheng:
				return "MapView_Gone";
			case PlayerMapFunc.FenXiangZuoBiao:
				return "MapView_Temp";
			case PlayerMapFunc.ChaKan:
				return "MapView_Check";
			case PlayerMapFunc.GongJiZiYuanDian:
				return "MapView_Attack";
			case PlayerMapFunc.XuanZe_DiTuJianZhu:
				return "MapBuding_Select";
			case PlayerMapFunc.ZhaYing:
				return "zhuzhaIcon";
			case PlayerMapFunc.KuaFuDiTuZhenCha:
				return "MapFog_Spy";
			case PlayerMapFunc.XuanZe_DiTuZuCheng:
				return "Map_Def";
			default:
				Log.Warning("未定义操作Icon:" + type);
				return "MapView_Collect";
		}
	}
	/// <summary>
	/// 点击领主附近的资源点或城市时触发
	/// </summary>
	/// <param name="_dataTile"></param>
	/// <returns></returns>
	public List<PlayerMapFunc> GetNearTileFuncList(TileMapData45R _dataTile,int u,int v)
    {
		// Town and granary tiles are again looked up by the clicked coordinates before the server
		// data is read.
		byte sprid = (byte)_dataTile.spriteId;
		if (TileMapData.IsMapTown(sprid)|| TileMapData.IsGranary(sprid))
		{
			_dataTile = MapModel.Inst.FindTileMapData(mapView,u, v);
		}		

		MapTileData _data = MapModel.Inst.GetMapTileData(_dataTile.GetPosInt, true);
		bool isMyCltCity = _dataTile.u == MapModel.Inst.MyCityPosX && _dataTile.v == MapModel.Inst.MyCityPosY;
		MapTileRoleData _roleData = _data as MapTileRoleData;
		bool isFriendCltCity = _roleData != null && _roleData.OtherplayerInfo != null && _roleData.OtherplayerInfo.IsFriend;
		string _posKey = MapUtils.UVToStr(u, v);
		OtherPlayerInfoData playerInfo = null;
		MapTileTownData _townData = _data as MapTileTownData;
		if (_townData!=null && _townData.CityPiontInfo != null && _townData.CityPiontInfo.ContainsKey(_posKey))
		{
			playerInfo = _townData.CityPiontInfo[_posKey];
		}

		List<PlayerMapFunc> funcList = new List<PlayerMapFunc>();
		
		// Near the lord, type 0 points reuse the general list without the view action. Type 1
		// points depend on ownership, other configured types get an empty list, and non-resource
		// points use the general list without view.
		if (TileMapData.IsConfigResPoint(sprid))
		{
			MapResourseConfig mapResourseConfig = TileMapData.GetResConfig(sprid);
			switch (mapResourseConfig.type)
			{
				case 0:
					//电站
					funcList = GetTileFuncList(_dataTile, u, v);
					funcList.Remove(PlayerMapFunc.ChaKan);
					break;
				case 1:
					if (_data == null)
					{
						funcList.Add(PlayerMapFunc.GongJiZiYuanDian);
					}
					else
                    {
                        // A point with data is treated as resource data, and its owner decides the
                        // action: own, friend or other.
                        MapTileResourceData _resdata = _data as MapTileResourceData;
                        //资源点
                        if (_resdata.OwnerInfo.IsMe)
						{
							// On the player's own point, recall is offered if one of the player's
							// armies is already defending it in Collect_Def, and guarding
							// otherwise.
							int _tarodpos = _dataTile.GetPosInt;
							if (IsAarrisonDispatched(_tarodpos.ToString(), FormationState.Collect_Def))
							{
								funcList.Add(PlayerMapFunc.ZhaoHuiZiYuanDian);
							}
							else
							{
								funcList.Add(PlayerMapFunc.ZhuShouZiYuanDian);
							}
						}

						else if (_resdata.OwnerInfo.IsFriend)
						{
							funcList.Add(PlayerMapFunc.ChaKanZiYuanDian);
						}
						else
						{
							funcList.Add(PlayerMapFunc.GongJiZiYuanDian);
						}
					}
					break;
				default:
					break;
			}
		}
		else
        {
			funcList = GetTileFuncList(_dataTile,u,v);
			funcList.Remove(PlayerMapFunc.ChaKan);
		}
		return funcList;
	}
	/// <summary>
	/// 目标点是否已派兵采集
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	public bool IsAarrisonDispatched(string target, FormationState state)
	{
		// True when at least one of the player's queued armies targets this point in the given
		// state.
		return GetFirstMineArmyData(target.ToString(),state)!=null;
	}

	/// <summary>
	/// GetMineArmyData returns null instead of an empty list, so a non-null result always has an
	/// element at 0, and that is the one with the earliest endTime.
	/// </summary>
	public MapArmyData GetFirstMineArmyData(string point, FormationState state)
	{
		List<MapArmyData> _ExpeditionList = GetMineArmyData(point,state);
		if (_ExpeditionList != null)
		{
			return _ExpeditionList[0];
		}
		return null;
	}

	/// <summary>
	/// Scans the player's formation queue and keeps entries whose target position, as a string,
	/// matches the point and whose state matches. They are sorted by ascending endTime, and null is
	/// returned when nothing matches.
	/// </summary>
	public List<MapArmyData> GetMineArmyData(string point, FormationState state)
	{
		List<MSGQueueItemData> _ExpeditionList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Formation);
		var result = new List<MapArmyData>();
		for (int i = 0; i < _ExpeditionList.Count; i++)
		{
			MapArmyData _myArmyData = _ExpeditionList[i].Arg as MapArmyData;
			if (_myArmyData.endPosInt.ToString()== point && _myArmyData.State == state)
			{
                result.Add(_myArmyData);
			}
		}
		result.Sort(delegate (MapArmyData data1, MapArmyData data2) {
			return data1.endTime - data2.endTime;
		});
		if (result.Count>0)
		{
			return result;
		}
		return null;
	}
	/// <summary>
	/// Same filter and order as GetMineArmyData, but it returns army sids and an empty list when
	/// nothing matches.
	/// </summary>
	public List<int> GetMineArmyIds(string point, FormationState state)
    {
		var pointArmyId = new List<int>();
		List<MSGQueueItemData> _ExpeditionList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Formation);
		var result = new List<MapArmyData>();
		for (int i = 0; i < _ExpeditionList.Count; i++)
		{
			MapArmyData _myArmyData = _ExpeditionList[i].Arg as MapArmyData;
			if (_myArmyData.endPosInt.ToString() == point && _myArmyData.State == state)
			{
				result.Add(_myArmyData);
			}
		}
		result.Sort(delegate (MapArmyData data1, MapArmyData data2) {
			return data1.endTime - data2.endTime;
		});
		if (result.Count > 0)
		{
			for (int j = 0; j < result.Count; j++)
            {
				pointArmyId.Add(result[j].armySid);
			}			
		}
		return pointArmyId;
	}

	/// <summary>
	/// The language key is built from the enum's integer value, e.g. a value of 3 gives
	/// "Map_Func_Name_3".
	/// </summary>
	public string GetFuncNameWithType(PlayerMapFunc type)
	{
		var t = (int)type;
		return Lang.get("Map_Func_Name_" + t);
	}
	/// <summary>
	/// 判断menu是否正在显示
	/// </summary>
	/// <param name="pos"></param>
	/// <returns></returns>
	public bool IsOpenTileMapFuncMenu(int pos)
	{
		// Tile data matches only while the tile menu is active in the hierarchy. A stored int
		// matches without that check, because in that state only the selection background is
		// showing. Any other selection never matches.
		int _showpos = -1;
			if (lastSelectData is TileMapData45R)
			{
				TileMapData45R showTrans = lastSelectData as TileMapData45R;
				_showpos = showTrans.GetPosInt;
				if(!floatingFuncUI.gameObject.activeInHierarchy)
                {
					return false;
				}			
			}
			else if(lastSelectData is int)//飘动面板显示
			{
				_showpos = (int)lastSelectData;              
			}
			else
			{
				return false;
			}
		return _showpos == pos;
	}
	/// <summary>
	/// Matches the stored army through Equals.
	/// </summary>
	public bool IsOpenArmyFuncMenu(MapArmyData _data)
	{
			if (!(lastSelectData is MapArmyData))
			{
				return false;
			}	
		return lastSelectData.Equals(_data);
	}

	/// <summary>
	/// Tolerates a null controller, so hiding works before either menu has been created.
	/// </summary>
	void HideFuncMenu(FuncMenuController menu, bool needResetLast)
	{
		if (menu == null)
		{
			return;
		}
		menu.HideUI();
		if (needResetLast)
		{
			lastSelectData = null;
		}
	}

	/// <summary>
	/// With nothing selected, this returns before closing the tip windows. The controller is chosen
	/// from the type of lastSelectData, and resetting also clears every building area effect. With
	/// needResetLast false, the menu hides but the selection is kept.
	/// </summary>
	public void HideFuncMenu(bool needResetLast = true)
	{
		if (lastSelectData == null)
		{
			return;
		}
		if (lastSelectData is TileMapData45R || lastSelectData is int)
		{
			HideFuncMenu(floatingFuncUI, needResetLast); 
		}
		else if (lastSelectData is MapArmyData)
		{
			HideFuncMenu(armyfloatingFuncUI, needResetLast);
		}
		if (needResetLast)
		{
			lastSelectData = null;
			//清除建筑范围
			MapEffectManage.Inst.ClearAllBuildingArea();
		}
		CloseMapCommTipWindow();
	}

	/// <summary>
	/// Closes the monster and resource info windows that tile actions can open.
	/// </summary>
	public void CloseMapCommTipWindow()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMonsterInfoWindow);
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapResouresInfoWindow);
	}
	/// <summary>
	/// 是否遮盖拖动
	/// </summary>
	/// <returns></returns>
	public bool IsShieldDrag()
	{
		// Only the army menu blocks dragging; the tile menu never does.
		return armyfloatingFuncUI != null && armyfloatingFuncUI.gameObject.activeInHierarchy;
	}

}

/*
 * Runs a three-tab window that lists cross-server war buildings in three groups: personal, army
 * group and city. Switching a tab sets CrossBattleModel.Inst.ChooseBuildType and asks the server
 * for that group through GetBuildUiInfo with type 1, 2 or 3. The callback re-reads the lists from
 * MapBuildingModel, fills the matching scroll list and picks a selected entry. That entry is kept
 * in A_data, which every action button works on and which ShowBtnBool uses to decide which buttons
 * are visible. Global events, registered in Initialization and removed in OnDestroy, refresh the
 * lists or change the selection from outside.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using System;
using YoukiaCore;
using YoukiaUnity.App;

public class CrossServeraWarBuildingView : GuiTreeController
{

	/// <summary>
	/// Tag bar with three tags, whose indexes 0, 1 and 2 OnTagChange maps to personal, army group
	/// and city.
	/// </summary>
	PageTagManager Page;
	// 用来记录当前选中的页签，切页的时候会用到
	int currSelectTag = 0;
	GameObject PanelPersonal;
	GameObject PanelArmyGroup;
	GameObject PanelCity;
	MyScrollList P_scrollList;
	MyScrollList A_scrollList;
	MyScrollList C_scrollList;
	GameObject NoPanel;
	List<MapTileResourceData> P_listData2;
	// 玩家
	private List<MapTileData> P_listdata;
	/// <summary>
	/// Army-group and city lists are references taken from MapBuildingModel and replaced by
	/// RefreShCurItem after each fetch.
	/// </summary>
	private List<MapTileSocBuildingData> A_listdata;
	private List<MapTileTownBuildingData> C_listdata;
	GameObject ChakanPanel;
	AorButton maskBtn;
	Text NobuildDes;

	// 按钮
	private AorButton Close_btn;
	private AorButton Destroy_btn;
	private AorButton UpLv_btn;
	private AorButton Repair_btn;
	private AorButton ToView_btn;
	private AorButton Garrison_btn;
	private AorButton GiveUpBtn;
	private AorButton RemovalBtn;

	private MapTileView _MapTileView;

	private Transform grid1;
	private Transform grid2;
	private Text Title;
	/// <summary>
	/// Currently selected tile, which may come from any of the three lists; every button handler
	/// returns early while it is null.
	/// </summary>
	private MapTileData A_data;
	/// <summary>
	/// Bit flags that RefreShCurItem ORs in when a list changes size: 2 for personal, 4 for army
	/// group, 8 for city. CheckListCount reads them with index 1, 2 or 3, and the shown code only
	/// ever adds bits.
	/// </summary>
	private int manageId;

	/// <summary>
	/// Finds the child objects by fixed hierarchy paths, so renaming a node in the prefab breaks
	/// the lookup.
	/// </summary>
	protected override void Initialization()
	{
		base.Initialization();
		Page = transform.Find("PageTag").GetComponent<PageTagManager>();
		PanelPersonal = transform.Find("Content/PersonView").gameObject;
		PanelArmyGroup = transform.Find("Content/legionView").gameObject;
		PanelCity = transform.Find("Content/CityView").gameObject;
		P_scrollList = transform.Find("Content/PersonView/Scroll").GetComponent<MyScrollList>();
		A_scrollList = transform.Find("Content/legionView/Scroll").GetComponent<MyScrollList>();
		C_scrollList = transform.Find("Content/CityView/Scroll").GetComponent<MyScrollList>();
		Title = transform.Find("Title/Text").GetComponent<Text>();
		Close_btn = transform.Find("closeBtn").GetComponent<AorButton>();

		Destroy_btn = transform.Find("FunC/Grid/Grid/destroy").GetComponent<AorButton>();
		UpLv_btn = transform.Find("FunC/Grid/Grid/UpLv").GetComponent<AorButton>();
		Repair_btn = transform.Find("FunC/Grid/Grid/repair").GetComponent<AorButton>();
		ToView_btn = transform.Find("FunC/Grid/Grid/Toview").GetComponent<AorButton>();
		Garrison_btn = transform.Find("FunC/Grid/Grid/garrison").GetComponent<AorButton>();
		NoPanel = transform.Find("NoBuild").gameObject;
		ChakanPanel = transform.Find("CrossBuildToView").gameObject;
		maskBtn = transform.Find("CrossBuildToView/Mask/MaskBtn").GetComponent<AorButton>();
		GiveUpBtn = transform.Find("FunC/Grid/Grid/fangqi").GetComponent<AorButton>();
		RemovalBtn = transform.Find("FunC/Grid/Grid/chefang").GetComponent<AorButton>();
		NobuildDes = transform.Find("NoBuild/NoBuilddes").GetComponent<Text>();

		// The list references are captured before the tabs are set up, so RefreShCurItem can
		// compare their old counts on the first refresh.
		P_listdata = MapBuildingModel.Inst.GetP_listdataAll();
		A_listdata = MapBuildingModel.Inst.GetArmyGroup_listdata;
		C_listdata = MapBuildingModel.Inst.GetCity_listdata;

		_MapTileView = MapModel.Inst.GetMapViewCotroller().mapView;

		InitPageBtn();
		InitBtnClick();

        // Four handlers are added on two event buses; OnDestroy removes the same pairs, and it has
        // to be kept in step with any change here.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CrossBattleBuildView_Update, ShowSelect);
        Main.Inst.GlobalEvent.AddEvent(eName.OnMapTileDataChangeEnd, RefreshListData2);//注册地块加载完成事件
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMapResCheckWindow, RefreshMapResCheckWindowFun);
		YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CrossBattleBuildView_UpdateDataList, RefreshListData);
	}

	void InitBtnClick()
	{
		GameUtils.JustAddOneButtonEvent(Close_btn, closeBtn);
		GameUtils.JustAddOneButtonEvent(Destroy_btn, DestroyBtn);
		GameUtils.JustAddOneButtonEvent(UpLv_btn, UpLvBtn);
		GameUtils.JustAddOneButtonEvent(Repair_btn, RepairBtn);
		GameUtils.JustAddOneButtonEvent(ToView_btn, ToViewBtn);
		GameUtils.JustAddOneButtonEvent(Garrison_btn, GarrisonBtn);
		GameUtils.JustAddOneButtonEvent(maskBtn, CloseViewBtn);
		GameUtils.JustAddOneButtonEvent(GiveUpBtn, GiveUpBtnFunc);
		GameUtils.JustAddOneButtonEvent(RemovalBtn, RemovalBtnFunc);
	}


	/// <summary>
	/// Fetches the current group again and then redraws it through RefreshData.
	/// </summary>
	void RefreshListData(params object[] args)
	{
		GetDataList(() => {
			RefreshData();
		}, false);
	}

	/// <summary>
	/// Time in whole seconds at which RefreshListData2 last got past its throttle.
	/// </summary>
	int Seconds;
	//刷新——对象加载完成事件
    void RefreshListData2(params object[] args)
    {
        // Reacts only while the personal tab is active, since only that list holds the player's
        // own resource buildings.
        if (CrossBattleModel.Inst.ChooseBuildType != ChooseBuildType.personal)
        {
            return;
        }
        // Events within one second of the last accepted one are dropped. For example, with Seconds
        // = 100, an event at 101 gives 1 <= 1 and is ignored, while one at 102 passes and stores
        // 102.
        int times = TimeKit.GetSecondTime();
        if (times - Seconds <= 1)
        {//当前为同一对象
            return;
        }
        Seconds = TimeKit.GetSecondTime();
        // args[0] is cast to MapTileData, and only tiles that are role resource buildings owned by
        // the player cause a new fetch.
        MapTileData _data = (MapTileData)args[0];
        if (!(_data is MapTileRoleResBuildingData))
        {//不是玩家建筑
            return;
        }
        MapTileRoleResBuildingData resBuildData = _data as MapTileRoleResBuildingData;
        if (!resBuildData.IsMineBuilding)
        {//非玩家自己的
            return;
        }
        GetDataList(() => {
            RefreshData();
        }, false);
    }

	//获取列表数据
	void GetDataList(CallBack callback = null, bool re = true)
	{
		// Maps the active group to request type 1, 2 or 3. For any other ChooseBuildType no
		// request is sent and the callback is not run.
		if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.personal)
		{
			GameNetBase.getNet<MapBuildingNet>().GetBuildUiInfo(1, callback);
		}
		else
			if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.armygroup)
		{
			GameNetBase.getNet<MapBuildingNet>().GetBuildUiInfo(2, callback);
		}
		else
			if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.City)
		{
			GameNetBase.getNet<MapBuildingNet>().GetBuildUiInfo(3, callback);
		}
	}
	//刷新
	void RefreshData(params object[] args)
	{
		// Reloads the list references and change flags before ShowSelect, so the selection is
		// chosen from the new data. The visible scroll list is then redrawn with the new count.
		RefreShCurItem();
		ShowSelect();
		if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.personal)
		{
			if (P_listdata.Count < 0)
			{
				return;
			}
			P_scrollList.RefreshAllShowItem(P_listdata.Count);
		}
		else if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.armygroup)
		{
			if (A_listdata.Count < 0)
			{
				return;
			}
			A_scrollList.RefreshAllShowItem(A_listdata.Count);
		}
		else if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.City)
		{
			if (C_listdata.Count < 0)
			{
				return;
			}
			C_scrollList.RefreshAllShowItem(C_listdata.Count);
		}
	}

	void closeBtn()
	{
		// Closes this window through the window manager.
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossServeraWarBuildingView, null);
	}

	// 放弃
	void GiveUpBtnFunc()
	{
		if (A_data == null)
		{
			return;
		}
		// Giving up applies only to resource tiles; other tile types do nothing here.
		if (A_data is MapTileResourceData)
		{
			MapTileResourceData _metaData = A_data as MapTileResourceData;
			_metaData.GiveUpFunc();
		}
	}
	// 撤防
	void RemovalBtnFunc()
	{
		if (A_data == null)
		{
			return;
		}
		// Resource tiles run their own withdraw routine. Any other tile sends the recall map
		// function at the tile's u, v coordinates.
		if (A_data is MapTileResourceData)
		{
			MapTileResourceData _metaData = A_data as MapTileResourceData;
			_metaData.RemovalFunc();
			return;
		}
        A_data.UseMapTileFunction(_MapTileView, PlayerMapFunc.ZhaoHui_DiTuJianZhu, A_data.u, A_data.v);
	}
	// 拆除
	void DestroyBtn()
	{
		if (A_data == null)
		{
			return;
		}
		else
		{
			// Acts as a toggle: a building already being destroyed has the destruction cancelled,
			// and otherwise a destroy request is sent.
			if (State() == MapBuildingState.Destory)
			{
				MapBuildingModel.Inst.CancelDestroyMapBuilding(A_data);
			}
			else
			{
                A_data.UseMapTileFunction(_MapTileView, PlayerMapFunc.CuiHui_DiTuJianZhu, A_data.u, A_data.v);
			}
		}
	}

	// 升级
	void UpLvBtn()
	{
		if (A_data == null)
		{
			return;
		}
		// Upgrading is refused with a floating message while the building is upgrading, being
		// destroyed or under construction. Each state has its own text key.
		if (State() == MapBuildingState.Upgrade)
		{
            PopViewManager.Instance.ShowFloatView(Lang.get("CrossServeraWarBuildingView2"), 0.5f);
			return;
		}
		else if (State() == MapBuildingState.Destory)
		{
            PopViewManager.Instance.ShowFloatView(Lang.get("CrossServeraWarBuildingView1"), 0.5f);
			return;
		}
		else if (State() == MapBuildingState.Building)
		{
            PopViewManager.Instance.ShowFloatView(Lang.get("CrossServeraWarBuildingView4"), 0.5f);
			return;
		}

        A_data.UseMapTileFunction(_MapTileView, PlayerMapFunc.Shengji_DiTuJianZhu, A_data.u, A_data.v);
	}
	// 修复
	void RepairBtn()
	{
		if (A_data == null)
		{
			return;
		}
        // Repair runs the same checks as upgrade and also refuses while a repair is running; that
        // case reuses the upgrading message key.
        if (State() == MapBuildingState.Upgrade)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("CrossServeraWarBuildingView2"), 0.5f);
            return;
        }
        else if (State() == MapBuildingState.Destory)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("CrossServeraWarBuildingView1"), 0.5f);
            return;
        }
        else if (State() == MapBuildingState.Building)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("CrossServeraWarBuildingView4"), 0.5f);
            return;
        }
        else if (State() == MapBuildingState.Repairing)
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("CrossServeraWarBuildingView2"), 0.5f);
			return;
		}

        A_data.UseMapTileFunction(_MapTileView, PlayerMapFunc.MapBuildXiuFu, A_data.u, A_data.v);
	}
	// 前往
	void ToViewBtn()
	{
		if (A_data == null)
		{
			return;
		}
		// The detail overlay is shown at once, and its formation panel is filled when the server
		// replies.
		ChakanPanel.SetActive(true);
        if (A_data is MapTileResourceData)
        {//雇佣军
            MapTileResourceData tempData = A_data as MapTileResourceData;
            int _point = MapUtils.UVToInt(tempData.u, tempData.v);
            // The reply holds the army count at [0], the defence page count at [1], and at [2] a
            // list of armies, each given as uid, name and power.
            GameNetBase.getNet<MapCrossServerNet>().GetPointOccInfo(_point, 1, (arr) =>
            {
                tempData.ArmyNum = GameUtils.Str2Int(arr.Value[0].getValueString());
                tempData.defArmyPageNum = GameUtils.Str2Int(arr.Value[1].getValueString());

                List<MapFormationInfoData> _list = new List<MapFormationInfoData>();

                // The count is raised by one along with the NPC defender row, which is always put
                // at the head of the list.
                tempData.ArmyNum++;
                MapFormationInfoData item = new MapFormationInfoData();
                // The NPC row's name is built from the config level and name, and its power is the
                // config's recommended soldier number.
                item.RoleName = Lang.get("Map_Res_Def", Lang.get("Map_Res_Npc", tempData.Config.Lv, tempData.Config.name));
                item.MaxPower = tempData.Config.RecommendSoliderNum;
                _list.Add(item);

                ErlArray armyList = arr.Value[2] as ErlArray;
                for (int i = 0; i < armyList.Value.Length; i++)
                {
                    ErlArray data = armyList.Value[i] as ErlArray;
                    MapFormationInfoData _data = new MapFormationInfoData();
                    _data.RoleUid = data.Value[0].getValueString();
                    _data.RoleName = data.Value[1].getValueString();
                    _data.MaxPower = GameUtils.Str2Int(data.Value[2].getValueString());
                    _list.Add(_data);
                }
                tempData.mapDefArmyDataList = _list;

                GameObject MapFormationInfoPanel = transform.Find("CrossBuildToView/FormationInfoPanel").gameObject;
                MapFormationInfoPanel.SetActive(true);
                MapFormationInfoPanel.transform.GetComponent<MapFormationInfoPanel>().SetPanel(tempData);

            });
        }
        else
        {
            // For other buildings the callback ignores the list it gets and reads the tile fresh
            // from MapModel by its packed position.
            MapBuildingModel.Inst.CheckMapBuilding(A_data.GetPosInt, 1, delegate(List<MapFormationInfoData> list)
            {
                MapTileData showData = MapModel.Inst.GetMapTileData(A_data.GetPosInt, true);
                GameObject MapFormationInfoPanel = transform.Find("CrossBuildToView/FormationInfoPanel").gameObject;
                MapFormationInfoPanel.SetActive(true);
                MapFormationInfoPanel.transform.GetComponent<MapFormationInfoPanel>().SetPanel(showData);
            });
        }
	}
	// 关闭详细界面
	private void CloseViewBtn()
	{
		// Only the overlay is hidden; the formation panel inside it stays active for the next
		// opening.
		ChakanPanel.SetActive(false);
	}

	// 驻防
	void GarrisonBtn()
	{
		if (A_data == null)
		{
			return;
		}
		// Resource tiles garrison through their own routine; other tiles send the garrison map
		// function at u, v.
		if (A_data is MapTileResourceData)
		{
			MapTileResourceData _metaData = A_data as MapTileResourceData;
			_metaData.GarrisonFunc();
			return;
		}
        A_data.UseMapTileFunction(_MapTileView, PlayerMapFunc.ZhuFang_DiTuJianZhu, A_data.u, A_data.v);
	}
	// 建筑物状态
	private MapBuildingState State()
	{
		// Callers reach this only after checking that A_data is not null, and the state is read
		// from A_data as building data.
		MapTileBuildingData _data = null;
		if (A_data is MapTileBuildingData)
		{
			_data = A_data as MapTileBuildingData;
		}
		return _data.GetBuildingState();
	}
	// 刷新当前item
	private void RefreShCurItem()
	{
		// For each list, the old count is saved, the reference is fetched again, and the group's
		// bit is set if the size changed. For example, a personal list going from 3 to 4 turns
		// manageId 0 into 2, and CheckListCount(2, 1) is then true.
		int _index = 0;
		int _count = P_listdata.Count;
        P_listdata = MapBuildingModel.Inst.GetP_listdataAll();
		if (_count != P_listdata.Count)
		{
			_index = 2;
			manageId = manageId | _index;
		}
		_count = A_listdata.Count;
        A_listdata = MapBuildingModel.Inst.GetArmyGroup_listdata;
		if (_count != A_listdata.Count)
		{
			_index = 4;
			manageId = manageId | _index;
		}
		_count = C_listdata.Count;
        C_listdata = MapBuildingModel.Inst.GetCity_listdata;
		if (_count != C_listdata.Count)
		{
			_index = 8;
			manageId = manageId | _index;
		}
	}
	void InitPageBtn()
	{
		// The order of these three names fixes the tag indexes that OnTagChange relies on.
		List<string> pageNames = new List<string>();
		pageNames.Add(Lang.get("CrossServeraWarBuildingViewdes4"));
		pageNames.Add(Lang.get("CrossServeraWarBuildingViewdes5"));
		pageNames.Add(Lang.get("CrossServeraWarBuildingViewdes6"));
		// Asks for a per-tag init callback; OnTagInit does nothing with it.
		Page.needInitCallBack = true;
		Page.OnInitTagCallback = OnTagInit;
		// Opens on currSelectTag and uses the given icon atlas path for the tags.
		Page.InitData(pageNames, OnTagChange, null, new Vector2(0f, -100f), currSelectTag, false, "Ui/TagIcon/TagIcon2_RGB");
	}

	private void OnTagInit(int _index, GameObject obj)
	{
	}
	/// <summary>
	/// Shows the panel that matches the tag, clears the model's current selection id, sets the
	/// group, and then fetches that group's data from the server.
	/// </summary>
	private void OnTagChange(int _index, GameObject nobj, GameObject oobg)
	{
		currSelectTag = _index;
		PanelPersonal.gameObject.SetActive(currSelectTag == 0);
		PanelArmyGroup.gameObject.SetActive(currSelectTag == 1);
		PanelCity.gameObject.SetActive(currSelectTag == 2);
		MapBuildingModel.Inst.CurSelectId = 0;
		if (currSelectTag == 0)
		{
			CrossBattleModel.Inst.ChooseBuildType = ChooseBuildType.personal;
		}
		else if (currSelectTag == 1)
		{
			CrossBattleModel.Inst.ChooseBuildType = ChooseBuildType.armygroup;
		}
		else if (currSelectTag == 2)
		{
			CrossBattleModel.Inst.ChooseBuildType = ChooseBuildType.City;
		}
        GetDataList(() =>
        {
            RefreShCurItem();
            ShowChoosePanel();
            // Five arguments send ShowSelect into its args.Length >= 5 branch, so a fresh tab
            // always selects its first entry.
            ShowSelect(0, 0, 0, 0, 0);
        });
	}
	// 展示界面
	private void ShowChoosePanel()
	{
		// The empty notice is hidden first. When the group's list is empty, the notice is shown
		// with a text for that group and the scroll list is left as it is.
		NoPanel.SetActive(false);
		if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.personal)
		{
			if (P_listdata.Count == 0)
			{
				NoPanel.SetActive(true);
                NobuildDes.text = Lang.get("CrossServeraWarBuildingViewdes1");
				return;
			}

            P_scrollList.DelayStartUpdataDragInfo(P_listdata.Count, InitItemView, "TSUprefabs/CrossServeraWarBuilding/CrossServeraWarBuildingItem", 0, null);
		}
		else if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.armygroup)
		{
			if (A_listdata.Count == 0)
			{
				NoPanel.SetActive(true);
                NobuildDes.text = Lang.get("CrossServeraWarBuildingViewdes2");
				return;
			}

            A_scrollList.DelayStartUpdataDragInfo(A_listdata.Count, InitItemView, "TSUprefabs/CrossServeraWarBuilding/CrossServeraWarBuildingItem", 0, null);
		}
		else if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.City)
		{
			if (C_listdata.Count == 0)
			{
				NoPanel.SetActive(true);
                NobuildDes.text = Lang.get("CrossServeraWarBuildingViewdes3");
				return;
			}

            C_scrollList.DelayStartUpdataDragInfo(C_listdata.Count, InitItemView, "TSUprefabs/CrossServeraWarBuilding/CrossServeraWarBuildingItem", 0, null);
		}
	}
	/// <summary>
	/// Called for each scroll item. While nothing is selected, the group's first entry becomes
	/// A_data so the item can mark the selection. Any group other than personal or army group falls
	/// to the city branch.
	/// </summary>
	private void InitItemView(Transform t, int index)
	{
		t.gameObject.SetActive(true);
		CrossServeraWarBuildingItem script = t.GetComponent<CrossServeraWarBuildingItem>();
		if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.personal)
		{
			if (A_data == null)
			{
				A_data = P_listdata[0];
			}
            script.InitView(CrossBattleModel.Inst.ChooseBuildType, P_listdata[index], A_data);
		}
		else if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.armygroup)
		{
			if (A_data == null)
			{
				A_data = A_listdata[0];
			}
            script.InitView(CrossBattleModel.Inst.ChooseBuildType, A_listdata[index], A_data);
		}
		else
		{
			if (A_data == null)
			{
				A_data = C_listdata[0];
			}
            script.InitView(CrossBattleModel.Inst.ChooseBuildType, C_listdata[index], A_data);
		}
	}



	/// <summary>
	/// With no selection it returns before touching any button, so visibility stays as it was. The
	/// garrison button is never changed here.
	/// </summary>
	private void ShowBtnBool()
	{
		if (A_data == null)
		{
			return;
		}
		Destroy_btn.gameObject.SetActive(false);
		UpLv_btn.gameObject.SetActive(false);
		Repair_btn.gameObject.SetActive(false);
		ToView_btn.gameObject.SetActive(false);
		RemovalBtn.gameObject.SetActive(false);
		GiveUpBtn.gameObject.SetActive(false);
		// A resource tile owned by the player shows give up and view, plus withdraw when a
		// Collect_Def formation is dispatched to its position. A resource tile owned by someone
		// else shows none of these buttons.
		if (A_data is MapTileResourceData)
		{
			MapTileResourceData _metaData = A_data as MapTileResourceData;
			if (_metaData.OwnerInfo.IsMe)
			{
				if (MapFuncMenuManage.Inst.IsAarrisonDispatched(_metaData.GetPosInt.ToString(), FormationState.Collect_Def))
				{
					RemovalBtn.gameObject.SetActive(true);
				}
				GiveUpBtn.gameObject.SetActive(true);
				ToView_btn.gameObject.SetActive(true);

			}
		}
		else
		{
			// Buildings show destroy, upgrade, repair and view, and show withdraw only while they
			// have at least one defending army.
			Destroy_btn.gameObject.SetActive(true);
			UpLv_btn.gameObject.SetActive(true);
			Repair_btn.gameObject.SetActive(true);
			ToView_btn.gameObject.SetActive(true);
			MapTileBuildingData tempData = A_data as MapTileBuildingData;
			if (tempData != null && tempData.defArmyNum > 0)
				RemovalBtn.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// 展示选择 
	/// 外部调用 传入 需要的id层级 1 只选择当前类型下的 第一条数据
	/// </summary>
	private void ShowSelect(params object[] args)
	{
		// One or two arguments mean an outside caller picked a tile, and args[0] becomes the
		// selection as is. Zero arguments, three or four, and five or more fall through to the
		// group logic below.
		if (args.Length != 0 && args.Length <= 2)
		{
			A_data = (MapTileData)args[0];
			ShowBtnBool();
			return;
		}
		else
			if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.personal)
		{
			if (P_listdata.Count == 0)
			{
				A_data = null;
				ShowBtnBool();
				return;
			}
			// With five or more arguments, or a list of six entries or fewer, the first entry is
			// chosen.
			if (args.Length >= 5 || P_listdata.Count <= 6)
			{
				A_data = P_listdata[0];
			}
			else
			{
				// Otherwise the previous tile is kept by finding the entry with the same u and v
				// in the new list. Selection restarts from the first entry when the group's change
				// flag is set or nothing was selected.
				if (CheckListCount(manageId, 1) || A_data == null)
				{
					A_data = P_listdata[0];
				}
				A_data = P_listdata.Find((MapTileData data) => {
					return data.u == A_data.u && data.v == A_data.v;
				});
			}
		}
		else if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.armygroup)
		{
			if (A_listdata.Count == 0)
			{
				A_data = null;
				ShowBtnBool();
				return;
			}
			if (args.Length >= 5 || A_listdata.Count <= 6)
			{
				A_data = A_listdata[0];
			}
			else
			{
				if (CheckListCount(manageId, 2) || A_data == null)
				{
					A_data = A_listdata[0];
				}
				A_data = A_listdata.Find((MapTileSocBuildingData data) => {
					return data.u == A_data.u && data.v == A_data.v;
				});
			}
		}
		else if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.City)
		{
			if (C_listdata.Count == 0)
			{
				A_data = null;
				ShowBtnBool();
				return;
			}
			if (args.Length >= 5 || C_listdata.Count <= 6)
			{
				A_data = C_listdata[0];
			}
			else
			{
				if (CheckListCount(manageId, 3) || A_data == null)
				{
					A_data = C_listdata[0];
				}
				A_data = C_listdata.Find((MapTileTownBuildingData data) => {
					return data.u == A_data.u && data.v == A_data.v;
				});
			}
		}
		// Button visibility is updated for whichever selection was chosen above.
		ShowBtnBool();
	}
	/// <summary>
	/// Tests a single bit, 1 &lt;&lt; index. For example, index 1 gives 2, and manageId 6 gives 6
	/// &amp; 2 = 2, which returns true. Index 3 tests the city flag, 8.
	/// </summary>
	public bool CheckListCount(int marget, int index)
	{
		int source = 1;
		source = 1 << index;
		if ((marget & source) == source)
		{
			return true;
		}
		return false;
	}

	private void RefreshMapResCheckWindowFun(params object[] args)
	{
		// Reloads only the personal list and clears the model's current selection id. The personal
		// scroll list is redrawn only when that tab is active, and then a selection is made with
		// no arguments.
		P_listdata = MapBuildingModel.Inst.GetP_listdataAll();
		MapBuildingModel.Inst.CurSelectId = 0;
		if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.personal)
		{
			P_scrollList.RefreshAllShowItem(P_listdata.Count);
		}
		ShowSelect();
	}

	protected override void OnDestroy()
	{
		// Removes the four handlers added in Initialization, each from the same bus it was added
		// to.
		base.OnDestroy();

        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CrossBattleBuildView_UpdateDataList, RefreshListData);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CrossBattleBuildView_Update, ShowSelect);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnMapTileDataChangeEnd, RefreshListData2);//注销地块加载完成事件
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMapResCheckWindow, RefreshMapResCheckWindowFun);
	}
}

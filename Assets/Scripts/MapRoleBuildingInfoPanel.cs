/*
 * Drives the side panel for a player's own resource buildings: a left list of building configs
 * and, for the selected one, a header plus two tabs. Tab 1 lists the tiles already holding that
 * building, and tab 0 shows its output and build cost with a build button. RefreshPanel must run
 * after OnAwake; it loads the configs, fills the list, loads dataList for the selection and
 * rebuilds the detail area. Clicking a list item or switching tabs reuses the shared
 * currSelectIndex, currSelectTag and dataList fields. The build flow opens the map build window,
 * and its callback deducts the cost locally and reloads dataList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore.Util;
using YoukiaGame;
using YoukiaUnity.App;
using YoukiaUnity.Basic2DTools;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.util;
using YoukiaUnity.Pref;
using YoukiaCore;

public class MapRoleBuildingInfoPanel : MonoSwitch {
	MyScrollList buildingConfigList;

	PageTagManager ptg;

	AorText nameText;
	AorRawImage bgIcon;
	AorImage icon;
	AorText desc1;

	Text tip1;
	Text tip2;

	Transform part2;
	MyScrollList buildingList2;

	Transform part3;
	AorImage _maxValueIcon;
	AorImage _needIcon;

	Text _maxValueLabel;
	Text _maxValueCount;
	Text _needCount;

	Text part3Title1;
	Text part3Title2;

	AorButton btn1;

	public int nowSelectIndex;

	List<MapBuildingConfig> configList;
	private List<MapTileBuildingData> dataList;

	/// <summary>
	/// Index into configList of the selected config. It keeps its value between RefreshPanel calls,
	/// so the previous selection is reused.
	/// </summary>
	int currSelectIndex;
	/// <summary>
	/// Selected tab, where 0 shows Part3 and 1 shows Part2. It is passed back into ptg.InitData so
	/// a refresh keeps the same tab.
	/// </summary>
	int currSelectTag;

	/// <summary>
	/// Requires configList to be loaded and currSelectIndex to be within its range, or the list
	/// indexer throws.
	/// </summary>
	MapBuildingConfig CurrSelectConfig {
		get {
			return configList[currSelectIndex];
		}
	}

	public MapInfoType ShowType = MapInfoType.SociatyBuilding;
	MapTileTownData townData;
	private TileMapData45R _dataTile;
	/// <summary>
	/// Optional hook that the build button passes the selected config to; it may be null.
	/// </summary>
	private YoukiaCore.CallBack<MapBuildingConfig> buildingClick;

	/// <summary>
	/// Child components are found by fixed hierarchy paths, so a renamed node makes Find return
	/// null and the following GetComponent throw. The lists are created here so later refreshes can
	/// Clear or replace them.
	/// </summary>
	public override void OnAwake() {
		base.OnAwake();
		Transform tf = transform;

		buildingConfigList = tf.Find("InfoList/scrollList").GetComponent<MyScrollList>();
		ptg = tf.Find("InfoPanel/PageTag").GetComponent<PageTagManager>();

		Transform part1 = tf.Find("InfoPanel/Part1");
		nameText = part1.Find("Title/Text").GetComponent<AorText>();
		bgIcon = part1.Find("IconBG").GetComponent<AorRawImage>();
		icon = part1.Find("Icon").GetComponent<AorImage>();
		desc1 = part1.Find("Desc/Text").GetComponent<AorText>();


		part2 = tf.Find("InfoPanel/Part2");
		buildingList2 = part2.Find("InfoList").GetComponent<MyScrollList>();

		tip1 = tf.Find("InfoPanel/Tip1").GetComponent<Text>();
		tip2 = tf.Find("InfoPanel/Tip2").GetComponent<Text>();

		part3 = tf.Find("InfoPanel/Part3");
		donateResType = new List<ResType>();
		part3Title1 = part3.transform.Find("Title1/Text").GetComponent<Text>();
		part3Title2 = part3.transform.Find("Title2/Text").GetComponent<Text>();
		btn1 = part3.Find("btnGrid/Btn1").GetComponent<AorButton>();
		_maxValueIcon = part3.Find("MaxValueIcon").GetComponent<AorImage>();
		_maxValueLabel = part3.Find("MaxValueLabel").GetComponent<AorText>();
		_maxValueCount = part3.Find("MaxValueCount").GetComponent<AorText>();
		_needIcon = part3.Find("NeedIcon").GetComponent<AorImage>();
		_needCount = part3.Find("NeedCount").GetComponent<Text>();

		dataList = new List<MapTileBuildingData>();
	}

	public void InitConfigList() {
		configList= MapRoleBuildingModel.Inst.GetAllRoleBuildingList();
	}

		/// <summary>
		/// Order matters: configList must be loaded before the scroll list gets its count and item
		/// callback, and dataList must be loaded before RefreshInfoPanel, because Part3 reads
		/// dataList.Count.
		/// </summary>
		public void RefreshPanel(MapTileTownData _townData,TileMapData45R dataTile,YoukiaCore.CallBack<MapBuildingConfig> _buildingClick = null) {
				townData = _townData;
				_dataTile = dataTile;
				ShowType = MapInfoType.RoleResBuilding;
                InitConfigList();
				buildingClick = _buildingClick;
				buildingConfigList.StartUpdataDragInfo(configList.Count, RefreshConfigItem);
                var index = currSelectIndex;
                dataList = MapRoleBuildingModel.Inst.GetTileBuildingDatas((int)configList[index].id);
                RefreshInfoPanel();
	}

	/// <summary>
	/// The click closure captures _index, so each item selects its own config, re-highlights the
	/// visible items, reloads that config's tile data and rebuilds the detail area.
	/// </summary>
	void RefreshConfigItem(Transform _trans, int _index) {
		MapBuildingConfig config = configList[_index];
		ItemPref pref = _trans.GetComponent<ItemPref>();
		pref.SetData(config);
		string nameStr = "";
		pref.SetCount(nameStr);
		pref.SetSelect(currSelectIndex == _index);
		pref.SetClick(_btn => {
			currSelectIndex = _index;
			RefreshInfoListItemSelect();
			dataList = MapRoleBuildingModel.Inst.GetTileBuildingDatas((int)configList[_index].id);
            RefreshInfoPanel();
		});
	}

	/// <summary>
	/// donateResType is rebuilt by casting each repairOrUpLvUseId entry to ResType. Parts 2 and 3
	/// are filled only from OnTagChange, which is registered here as the tab handler.
	/// </summary>
	void RefreshInfoPanel() {
		donateResType.Clear();
		long[] _costResIds = CurrSelectConfig.repairOrUpLvUseId;
		for (int i = 0; i < _costResIds.Length; i++) {
			donateResType.Add((ResType)_costResIds[i]);
		}

		RefreshInfoPanelPart1();

		List<string> names = new List<string>();
		names.Add(Lang.get("MapRoleBuilding_InfoPanel_Title1"));
		names.Add(Lang.get("MapRoleBuilding_InfoPanel_Title2"));
		ptg.needInitCallBack = true;
		ptg.OnInitTagCallback = OnTagInit;
		ptg.InitData(names, OnTagChange, null, new Vector2(124, 0), currSelectTag);

	}

	/// <summary>
	/// Only tab 1 gets a red point badge bound to the union map building type.
	/// </summary>
	void OnTagInit(int _index, GameObject obj) {
		if (_index == 1) {
			RedPointPref pref = GameUtils.GetChild<RedPointPref>(obj, "UnSelect/RedPointPref");
			if (null != pref) {
				pref.Init(RedPointType.Union_MapBuilding);
			}
		}
	}

	/// <summary>
	/// Any index other than 0 or 1 hides both parts and refreshes neither.
	/// </summary>
	void OnTagChange(int _index, GameObject nobj, GameObject oobg) {
		currSelectTag = _index;
		part2.gameObject.SetActive(currSelectTag == 1);
		part3.gameObject.SetActive(currSelectTag == 0);

		if (currSelectTag == 1) {
			RefreshInfoPanelPart2();
		} else if (currSelectTag == 0) {
			RefreshInfoPanelPart3();
		}
	}

	/// <summary>
	/// Image paths are the current season's base paths plus the config's relative paths. The icon
	/// uses the second mapSpritePath entry and is resized to its native size once loaded.
	/// </summary>
	void RefreshInfoPanelPart1() {
		MapBuildingConfig config = CurrSelectConfig;
		nameText.text = config.name;
		SeasonConfig _seasonConfig = SeasonModel.Instance.GetCurSeasonConfig();
		bgIcon.LoadImage(_seasonConfig.mapIconPath + config.UIBGIconPath);
		icon.LoadImage(_seasonConfig.mapResPath + "tilesAtlas4_RGB", config.mapSpritePath[1], _image => {
			_image.SetNativeSize();
		}, _seasonConfig.mapResPath + "tilesAtlas4_Mat");

		desc1.text = config.describe;
	}

	/// <summary>
	/// dataList is reloaded before the list count is set, so the count and RefreshDataItem read the
	/// same list.
	/// </summary>
	void RefreshInfoPanelPart2() {
		RefrehRightPanelTip();
		dataList = MapRoleBuildingModel.Inst.GetTileBuildingDatas((int)configList[currSelectIndex].id);
		buildingList2.StartUpdataDragInfo(dataList.Count, RefreshDataItem);
	}
	void RefrehRightPanelTip() {
	}
	/// <summary>
	/// A new onClick event replaces the old one, so a reused item does not keep its previous tile's
	/// jump listener. The state key is built from the enum's integer value; for example, a state of
	/// 2 reads "MapBuildingState_2".
	/// </summary>
	void RefreshDataItem(Transform _trans, int _index) {
		var _data = dataList[_index];
		Text name = _trans.Find("name").GetComponent<Text>();
		AorText lv = _trans.Find("lv").GetComponent<AorText>();
		AorButton pos = _trans.Find("posBtn").GetComponent<AorButton>();
		AorText posText = pos.transform.Find("Text").GetComponent<AorText>();
		Text state = _trans.Find("state").GetComponent<Text>();
		lv.text = Lang.get("Common_Level_2", _data.Lv);
		pos.onClick = new Button.ButtonClickedEvent();
		pos.onClick.AddListener(() => {
			FunctionGuide.Instance.GuideMapView_Pos(_data.u, _data.v);
		});
		name.text = CurrSelectConfig.name;
		posText.text = Lang.get("Common_PositionShow", _data.u, _data.v);
		MapBuildingState _state = _data.GetBuildingState();
		state.text = Lang.get("MapBuildingState_" + ((int)_state));
		state.color = _data.GetStateColor(_state);
	}
	/// <summary>
	/// Each item's GameObject name is parsed as its index. For example, the item named "3" is
	/// highlighted only while currSelectIndex is 3, and null slots are skipped.
	/// </summary>
	void RefreshInfoListItemSelect() {
		for (int i = 0; i < buildingConfigList.Items.Count; i++) {
			GameObject obj = buildingConfigList.Items[i];
			if (null == obj) continue;
			obj.GetComponent<ItemPref>().SetSelect(currSelectIndex == GameUtils.Str2Int(obj.name));
		}
	}


	List<ResType> donateResType;

	void RefreshInfoPanelPart3() {
		RefrehRightPanelTip();
		tip1.text = Lang.get("MapBuilding_InfoPanel_Tip4", dataList.Count, MapRoleBuildingModel.Inst.GetRoleBuildingMaxNum());
		part3Title1.text = Lang.get("MapRoleBuilding_InfoPanel_Tip1");
		part3Title2.text = Lang.get("MapRoleBuilding_InfoPanel_Tip2");

		_maxValueLabel.text = Lang.get("MapRoleBuilding_InfoPanel_Tip4");
		// Shows the level-1 ResOut value of the config after AddAttrModel adjusts it for the
		// resource type in effect.
		_maxValueCount.text = AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(CurrSelectConfig.GetAttrValue(1, MapBuildingAttributeType.ResOut), (ResType)CurrSelectConfig.effect).ToString();
		_maxValueIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)CurrSelectConfig.effect));

		// 建造所需
		long[] costResIds = CurrSelectConfig.repairOrUpLvUseId;
		// Only the first cost resource is checked. For example, a cost of 500 against 300 held
		// sets checkNoNeed, and the amount is drawn red.
		bool checkNoNeed = costResIds.Length > 0 && CurrSelectConfig.upLvCost[0] > PlayerModel.Inst.GetCoinCount((ResType)costResIds[0]);
		if (costResIds.Length > 0) {
			var _type = (ResType)costResIds[0];
			var _color = checkNoNeed ? ColorTools.Qulity_red : ColorTools.GemColor_Green;
			_needIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(_type));
			_needCount.text = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(costResIds[0]).name + "：" + ColorTools.HandlerTextAddColor(_color, CurrSelectConfig.upLvCost[0].ToString());
		}

		// Listeners are cleared because this method runs on every tab switch. Without this, each
		// refresh would add another build handler.
		btn1.SetGray(checkNoNeed || dataList.Count >= MapRoleBuildingModel.Inst.GetRoleBuildingMaxNum());
		btn1.onClick.RemoveAllListeners();
		// checkNoNeed is fixed when the tab was drawn, while the building count is re-read from
		// dataList at click time.
		btn1.onClick.AddListener(() => {
			if (checkNoNeed) {
				PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_30", CurrSelectConfig.name));
				return;
			}

			if (dataList.Count >= MapRoleBuildingModel.Inst.GetRoleBuildingMaxNum()) {
				PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_15", CurrSelectConfig.name));
				return;
			}

			// The build window's callback sends the build, deducts upLvCost[0] of the first cost
			// resource from the local player model and reloads dataList, so later count checks
			// include the new building.
			FunctionGuide.Instance.GuideMapView(() => {
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildAndMoveView, MapModel.Inst.GetMapViewCotroller().mapView, Lang.get("BuildingUpgrade_Build"), _dataTile,
						new YoukiaCore.CallBack<object[]>((args) => {
							MapBuildingModel.Inst.BuildMapBuilding(args);

							if (costResIds.Length > 0) {
								var _type = (ResType)costResIds[0];
								PlayerModel.Inst.UseCoinResource(_type, CurrSelectConfig.upLvCost[0]);
							}

							dataList = MapRoleBuildingModel.Inst.GetTileBuildingDatas((int)configList[currSelectIndex].id);
						}), CurrSelectConfig, townData != null ? townData.GetMiniMapData() : null);
				});
			// This runs right after the guide call returns, not after the build callback.
			if (buildingClick != null)
				buildingClick(CurrSelectConfig);
		});
	}

	public void HidePanel() {
		gameObject.SetActive(false);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}
}

/*
 * Fills the lower info panel for a resource tile during cross-server battle. SetPanel resolves the
 * tile either to resource-point data, building a record from the sprite when the map holds none,
 * or to a player resource building. It hides the panel when neither exists. Resource points show
 * name, icon, collection rate and, for the contested type, a crowding state chosen by army count;
 * buildings compare base output with influenced output. Each path sets the panel height to 100 or
 * 155 depending on how many rows it shows.
 */
using System;
using LuaInterface;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.SampleWindow;
using YoukiaUnity.GUI.AorUI.Global;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine.UI;

public class CrossBattleInfoPanelDown : MonoSwitch
{

	/// <summary>
	/// Green used for the positive rate figures.
	/// </summary>
	private static Color32 _numColor = new Color32(144, 213, 100, 255);
	// info
	private AorText _resPointName;
	private AorText _resPointLevel;
	private AorImage _resTypeIcon;
	private AorText _resCollectRate;
	private Transform statePanel;
	private AorText m_state;
	private Transform m_baseRateParent;
	private AorText m_baseRate;
	private Transform m_currentRateParent;
	private AorText m_currentRate;
	private AorButton m_help;
	private AorButton m_ResHelpContentBtn;
	private Text tipText;
	

	public override void OnAwake ()
	{
		base.OnAwake ();
		_resPointName = transform.Find ("Txt_resPointName").GetComponent<AorText> ();
		_resPointLevel = _resPointName.transform.Find ("Txt_resPointLevel").GetComponent<AorText> ();
		_resTypeIcon = transform.Find ("resTypeIcon").GetComponent<AorImage> ();
		_resCollectRate = transform.Find ("Txt_resCollectRate").GetComponent<AorText> ();

		statePanel = transform.Find("state");
		m_state = statePanel.Find("Text").GetComponent<AorText>();

		m_baseRateParent = transform.Find("baseSpeed");
		m_baseRate = m_baseRateParent.Find("Text").GetComponent<AorText>();

		m_currentRateParent = transform.Find("currentSpeed");
		m_currentRate = m_currentRateParent.Find("Text").GetComponent<AorText>();
		m_help = transform.Find("help").GetComponent<AorButton>();
		m_ResHelpContentBtn = transform.Find("HelpContent").GetComponent<AorButton>();
		m_ResHelpContentBtn.gameObject.SetActive(false);
		tipText = transform.Find("Lab_collectRate").GetComponent<Text>();
	}

	protected override void Initialization ()
	{
		base.Initialization ();

		(m_ResHelpContentBtn.transform.Find("BG/Content").GetComponent<Text>()).text = Lang.get("Map_Res_Tip_1");
		// The help popup starts hidden; the help button shows it and clicking the popup itself
		// hides it again.
		m_help.onClick.AddListener(()=>{
			m_ResHelpContentBtn.gameObject.SetActive(true);
		});
		m_ResHelpContentBtn.onClick.AddListener(()=>{
			m_ResHelpContentBtn.gameObject.SetActive(false);
		});
	}

	public void SetPanel (TileMapData45R dataTile)
	{
		if (dataTile == null || !CrossBattleModel.Inst.IsInServer) {
			gameObject.SetActive (false);
			return;
		}
		var mapData = MapModel.Inst.GetMapTileData(dataTile.GetPosInt);
        MapTileResourceData data = mapData as MapTileResourceData;
		// When no live record exists but the sprite is a configured resource point, a record is
		// built from the tile's u, v and sprite so the panel can still show static data.
		if (data == null && TileMapData.IsConfigResPoint(dataTile.spriteId))
			data = MapTileData.CreateData(dataTile.u, dataTile.v, dataTile.spriteId, true)
				as MapTileResourceData;

		MapTileRoleResBuildingData roleResData = null;
		if (data==null)
		{
			roleResData = mapData as MapTileRoleResBuildingData;
		}
		if (data == null && roleResData==null) {
			gameObject.SetActive (false);
			return;
		}
		gameObject.SetActive (true);
        // Both refreshes run, but each returns on null and roleResData is only set when data is
        // null, so exactly one of them fills the panel.
        RefreshResPanel(data);
		RefreshResBuildingPanel(roleResData);
	}

    private void RefreshResPanel(MapTileResourceData _data)
    {
		if(_data == null){
			return;
		}
        _resPointName.text = _data.Name;
		tipText.text = _data.Type == MapInfoType.resource?Lang.get("MapTileResInfo_Tip_1"):Lang.get("MapTileResInfo_Tip_2");
        _resTypeIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)_data.Config.output[0]));
		// State, rate and help rows are visible only for MapInfoType.resource; RefreshRes1Panel
		// may hide some of them again.
		bool resType = _data.Type == MapInfoType.resource;
		statePanel.gameObject.SetActive(resType);
		m_baseRateParent.gameObject.SetActive(resType);
		m_currentRateParent.gameObject.SetActive(resType);
		m_help.gameObject.SetActive(resType);
		RefreshRes1Panel(_data);
		RefreshRes2Panel(_data);
    }
	private void RefreshRes1Panel(MapTileResourceData _data){
		if(_data.Type !=MapInfoType.resource ){
			return;
		}
		_resPointLevel.text = "";
		var configs = ConfigManager.Instance.GetConfigDic<CrossBattleCollectConfig>();
		// The last config is the fallback when ArmyNum falls in no inclusive IntervalArray range;
		// if ranges overlap, the last match wins.
		CrossBattleCollectConfig config = configs[configs.Length - 1];
		for (int i = 0; i < configs.Length; i++)
		{
			if (_data.ArmyNum >= configs[i].IntervalArray[0] && _data.ArmyNum <= configs[i].IntervalArray[1])
			{
				config = configs[i];
			}
		}
		// DampRate is a percentage cut: a base speed of 200 with DampRate 25 shows (int)(200 *
		// 0.75) = 150.
		int num = (int)(_data.GetAmryCollectBaseSpeed() * (1 - config.DampRate * 0.01f)) ;
		_resCollectRate.text = Lang.get("ResPointInfoPanel_CollectRate", ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", num)));
		
		// ColorArray holds 0-255 RGB components, scaled to 0-1 for Color.
		m_state.text = ColorTools.HandlerTextAddColor(new Color(config.ColorArray[0]/255f,config.ColorArray[1]/255f,config.ColorArray[2]/255f),config.State);
		// When the state text contains the localized idle word, only the state row stays and the
		// panel shrinks to 100 high.
		if(config.State.Contains(Lang.get("MSGQueue_Idle"))){
			m_baseRateParent.gameObject.SetActive(false);
			m_currentRateParent.gameObject.SetActive(false);
			m_help.gameObject.SetActive(false);
			GetComponent<RectTransform>().sizeDelta = new Vector2(340, 100);
			return;
		}
		int baseSpeed = _data.GetAmryCollectBaseSpeed();
        m_baseRate.text = Lang.get("ResPointInfoPanel_CollectRate",ColorTools.HandlerTextAddColor(_numColor,"+"+baseSpeed.ToString()));
		m_baseRateParent.GetComponent<Text>().text=Lang.get("ResPointInfoPanel_Title_1");
		m_currentRateParent.GetComponent<Text>().text=Lang.get("ResPointInfoPanel_Title_2",ColorTools.HandlerTextAddColor(new Color(config.ColorArray[0]/255f,config.ColorArray[1]/255f,config.ColorArray[2]/255f),config.State));
		if(config.DampRate == 0){
			m_currentRate.text="0%";
		}else{
			m_currentRate.text=ColorTools.HandlerTextAddColor(Color.red,"-"+config.DampRate+"%");
		}

		m_baseRateParent.gameObject.SetActive(true);
		m_currentRateParent.gameObject.SetActive(true);
		m_help.gameObject.SetActive(true);
		GetComponent<RectTransform>().sizeDelta = new Vector2(340, 155);
	}
	private void RefreshRes2Panel(MapTileResourceData _data){
		if(_data.Type !=MapInfoType.resource2 ){
			return;
		}
        // Resource2 points show the local army collection speed addition for type 0 and the level,
        // with no state or damping rows.
        int num = _data.GetLocalAmryCollectSpeedAdditionFortype(0);
        _resCollectRate.text = Lang.get("ResPointInfoPanel_CollectRate", ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", num)));
        _resPointLevel.text = string.Format("Lv.{0}", _data.Lv);
		GetComponent<RectTransform>().sizeDelta = new Vector2(340, 100);
	}

	private void RefreshResBuildingPanel(MapTileRoleResBuildingData _data)
    {
		if (_data==null)
		{
			return;
		}

		statePanel.gameObject.SetActive(false);
        _resPointName.text = _data.Name;
        _resPointLevel.text = string.Format("Lv.{0}", _data.Lv);
		tipText.text = Lang.get("MapTileResInfo_Tip_2");
        // Config.effect serves as the resource type both for the icon and for the influence
        // calculation.
        _resTypeIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)_data.Config.effect));

		int baseAdd = _data.Config.GetAttrValue(_data.Lv, MapBuildingAttributeType.ResOut);
        double outAdd = AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(baseAdd, (ResType)_data.Config.effect);

		_resCollectRate.text = Lang.get("ResPointInfoPanel_CollectRate", ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", outAdd)));
        m_baseRate.text = Lang.get("ResPointInfoPanel_CollectRate", ColorTools.HandlerTextAddColor(_numColor, "+"+ baseAdd));
		m_baseRateParent.GetComponent<Text>().text=Lang.get("MapTileResInfo_Title1");
		m_currentRateParent.GetComponent<Text>().text=Lang.get("MapTileResInfo_Title2");

		// Rate is the relative change from base to final output, truncated to whole percent: base
		// 200 with final 250 gives +25%, final 150 gives -25%, equal values show 0%.
		double rate = outAdd/baseAdd - 1 ;
		if(rate > 0){
			m_currentRate.text=ColorTools.HandlerTextAddColor(_numColor,"+" + (int)(rate*100)+"%");
		}else if(rate < 0){
			m_currentRate.text=ColorTools.HandlerTextAddColor(Color.red,"-" + (int)(-rate*100)+"%");
		}else{
		 	m_currentRate.text="0%";
		}

		m_baseRateParent.gameObject.SetActive(true);
		m_currentRateParent.gameObject.SetActive(true);
		// Buildings have no help popup, so the help button is hidden while both rate rows are
		// shown.
		m_help.gameObject.SetActive(false);
		GetComponent<RectTransform>().sizeDelta = new Vector2(340, 155);
	}
}

/*
 * Fills a map panel with one of three mutually exclusive views for a resource tile: its details
 * with action buttons, a tip about the next occupation limit, or an empty state. OnAwake caches
 * the child widgets, and Initialization fetches the attribute influence list that ShowInfoPanel
 * uses to adjust the displayed output. ShowInfoPanel replaces each button's click event before
 * adding a listener, so repeated calls leave only one handler bound to the latest tile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaTsu;
using YoukiaCore.Base;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

public class MapResCheckItem : GuiTreeController
{
	private Transform InfoPanel;//有内容的面板
	private AorRawImage resIcon;
	private Text info1;
	private Text info2;
	private Text info3;
	private AorButton Btn1;
	private Text Btn1Text;
	private AorButton Btn2;
	private Text Btn2Text;
    private AorButton Btn0;//查看位置

	private Transform NextLimitPanel;//下个资源点提示
	private Text nextLimitPTip;

	private Transform NullPanel;//没有资源点,可点击解锁的


    //影响x项玩家特性集合
    private List<AddAttrSource> needfluenceList;

    public override void OnAwake()
    {
        base.OnAwake ();
		InfoPanel = this.transform.Find("InfoPanel");
		resIcon = InfoPanel.Find("IconBG/Icon").GetComponent<AorRawImage>();
		info1   = InfoPanel.Find("Info1").GetComponent<Text>();
		info2 = InfoPanel.Find("Info2").GetComponent<Text>();
		// Btn0's own Text doubles as the position line, and the same object carries the button.
		info3 = InfoPanel.Find("Btn0").GetComponent<Text> (); Btn0 = info3.GetComponent<AorButton>();
		Btn1 = InfoPanel.Find("Btn1").GetComponent<AorButton>();
		Btn1Text = Btn1.transform.Find ("Text").GetComponent<Text>();
		Btn2 = InfoPanel.Find("Btn2").GetComponent<AorButton>();
		Btn2Text = Btn2.transform.Find ("Text").GetComponent<Text>();

		NextLimitPanel = this.transform.Find("NextOpenPanel");
		nextLimitPTip = NextLimitPanel.Find("Tip").GetComponent<Text>();

		NullPanel = this.transform.Find("NullPanel");
    }

    protected override void Initialization()
    {
        base.Initialization ();
        //获取最新的影响项
        needfluenceList = AddAttrModel.Instance.GetAllfluenceListForSource ();
    }

    //正常，点击刷新
	public void ShowInfoPanel(MapTileResourceData _data)
    {
		InfoPanel.gameObject.SetActive (true);
		NextLimitPanel.gameObject.SetActive (false);
		NullPanel.gameObject.SetActive (false);
		SeasonConfig _f = SeasonModel.Instance.GetCurSeasonConfig ();
		// The season config is concatenated directly with the icon path, so its string form
		// prefixes the path.
		resIcon.LoadImage (_f + _data.Config.UIIcon);
		info1.text = ColorTools.HandlerTextAddColor (new Color32(127, 176, 94, 0),
            Lang.get("Common_Level", _data.Config.Lv)) + _data.Config.name;

		// output[0] holds the resource type or item id and output[1] the base amount.
		ItemConfig _newItem = ConfigManager.Instance.GetConfigFromDic<ItemConfig> (_data.Config.output [0]);
        //查询资源产量影响
        int _num = (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence ((int)_data.Config.output [1],
            (ResType)((int)_data.Config.output [0]), _data.GetAreaTownSid, needfluenceList, false);
        // The amount stays plain when influence leaves it unchanged and turns green otherwise: a
        // base of 100 raised to 120 shows a green "120".
        string _fluence = _num == _data.Config.output [1]
            ? _num.ToString ()
            : ColorTools.HandlerTextAddColor (new Color32 (127, 176, 94, 255), _num.ToString ());
        info2.text = Lang.get ("Map_Res_Output", (BriefTextPicHandler.GetPicString (_newItem) + _fluence));
        BriefTextPicHandler.ShowLabel (info2);
        
		info3.text = Lang.get("Common_Position") + ColorTools.HandlerTextAddColor(
			new Color32(0, 128, 0, 255), Lang.get("Common_PositionShow", _data.u, _data.v));
        
        //点击查看位置
        Btn0.onClick = new Button.ButtonClickedEvent();
        // Assigning a new event first drops the listener bound to the previously shown tile.
        Btn0.onClick.AddListener(() =>
        {
            FunctionGuide.Instance.GuideMapView_Pos(_data.u, _data.v, null, MapJumpType.JustShowSelect);

        });
        //驻守召回的判断
        bool _s = MapFuncMenuManage.Inst.IsAarrisonDispatched(_data.GetPosInt.ToString(), FormationState.Collect_Def);
        // The label reflects the garrison state when the panel is shown; the click handler checks
        // again because the state can change while the panel stays open.
        Btn1Text.text = MapFuncMenuManage.Inst.GetFuncNameWithType(_s ? PlayerMapFunc.ZhaoHuiZiYuanDian : PlayerMapFunc.ZhuShouZiYuanDian);
        Btn1.onClick = new Button.ButtonClickedEvent();
        Btn1.onClick.AddListener(() =>
        {
            bool _ss = MapFuncMenuManage.Inst.IsAarrisonDispatched(_data.GetPosInt.ToString(), FormationState.Collect_Def);
            if (_ss == false) {
                //驻守
                MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.ZhuShouZiYuanDian, _data);
            }
            else {
                //召回
                MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.ZhaoHuiZiYuanDian, _data);
            }
        });
        //放弃资源点
        Btn2Text.text = MapFuncMenuManage.Inst.GetFuncNameWithType (PlayerMapFunc.FangQiZiYuanDian);
        // Resets the abandon button's event for the same reason as Btn0.
        Btn2.onClick = new Button.ButtonClickedEvent();
        Btn2.onClick.AddListener(()=>
        {
            MapFuncMenuManage.Inst.OnFuncClick (PlayerMapFunc.FangQiZiYuanDian, _data);
        });
    }

    //不能占领
	public void ShowNullPanel()
    {
		InfoPanel.gameObject.SetActive (false);
		NextLimitPanel.gameObject.SetActive (false);
		NullPanel.gameObject.SetActive (true);
    }

    //被限制占领
	public void ShowNextlPanel()
    {
		InfoPanel.gameObject.SetActive (false);
		NextLimitPanel.gameObject.SetActive (true);
		NullPanel.gameObject.SetActive (false);

		// Shows the level for the next limit and how many more points it allows: with a next limit
		// of 5 and 3 now, the tip shows 2.
		nextLimitPTip.text = Lang.get ("Map_ResNum_NextLimit_Tip", MapResCheckModel.Inst.NextLimitLv, MapResCheckModel.Inst.NextLimitCount - MapResCheckModel.Inst.NowResLimit);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}

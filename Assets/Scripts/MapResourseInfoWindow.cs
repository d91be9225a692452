/*
 * Shows the info popup for a resource map tile. Initialization reads the MapTileResourceData from
 * StartArgs and RefreshPanel fills in the name, icon, description, collection speed with its
 * bonuses, and the occupant. Tiles whose config type is 2 instead show the cross-battle collect
 * info. SetPanelSize recomputes the Confirm panel's height from bShow and from whether the guild
 * speed line is visible. A RichGrid on Panel is then flagged to lay itself out again.
 * duplicate_drop_add works as in the monster window but for the "all_col" activity: the panel
 * grows while the countdown runs and is redrawn when the activity ends.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;

/// <summary>
/// 根据地块所属权限
/// 显示采集界面
///
/// </summary>
public class MapResourseInfoWindow : MonoSwitch
{
    private Text titleText;
    private AorRawImage Icon;
    private Text descText;
    private Transform activeTip;
    private Text activeTiptext;
    private AorButton ownerInfoBtn;
    private Text ownerInfoText;
    private Text outputText;
    private Text outputSociatyText;
    /// <summary>
    /// Found on Panel, or added there, in RefreshPanel.
    /// </summary>
    private RichGrid richGrid;
    private Transform m_cb_info;
    private RectTransform confirm;
    
    private MapTileResourceData data;
    /// <summary>
    /// True while the "all_col" countdown tip is visible; SetPanelSize then uses the taller base
    /// height.
    /// </summary>
    private bool bShow = false;
    public override void OnAwake()
    {
        base.OnAwake();
        confirm = transform.Find("Confirm").GetComponent<RectTransform>();
        AorButton btnClose = confirm.Find("btn_close").GetComponent<AorButton>(); 
        btnClose.onClick.AddListener(Close);
        titleText = confirm.Find("Title/Text").GetComponent<Text>();

        Transform panel = confirm.Find("Panel");
        Icon = panel.Find("IconInfo/icon").GetComponent<AorRawImage>();
        descText = panel.Find("IconInfo/ScrollRecet/Info").GetComponent<Text>();

        activeTip = panel.transform.Find("Tip");
        activeTiptext = activeTip.transform.Find("Text").GetComponent<Text>();

        ownerInfoBtn = panel.Find("OwnerInfo").GetComponent<AorButton>();
        ownerInfoText = ownerInfoBtn.GetComponent<Text>();
        outputText = panel.Find("Output").GetComponent<Text>();
        outputSociatyText = panel.Find("Output_Sociaty").GetComponent<Text>();
        this.m_cb_info = panel.Find("cb_info");

    }

    private void duplicate_drop_add()
    {
        YoukiaCore.CallBack callBack = new YoukiaCore.CallBack(delegate()
        {
            if (ActivityModel.Inst.IsAdditionActivityOpen("all_col"))
            {
                this.bShow = true;
                // bShow is set before SetPanelSize so that the taller height is the one applied.
                this.SetPanelSize();
                this.activeTip.gameObject.SetActive(true);
                if (this.IsInvoking("duplicate_drop_addInvoke"))
                {
                    this.CancelInvoke("duplicate_drop_addInvoke");
                }
                this.InvokeRepeating("duplicate_drop_addInvoke", 0f, 1f);
            }
        });
        ActivityShortInfo sortinfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_addition");
        if (sortinfo != null)
        {
            if (sortinfo.AccessedNet)
            {
                callBack();
            }
            else
            {
                ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_addition", new YoukiaCore.CallBack(delegate()
                {
                    callBack();
                }), "");
            }
        }
    }

    private void duplicate_drop_addInvoke()
    {
        ActivityDataBuff data = ActivityModel.Inst.GetTheAdditionActivity("all_col");
        long time = data.durationTime + data.startTime - YoukiaCore.TimeKit.GetNowUnixTime();
        Text txt = this.activeTip.transform.Find("Text").GetComponent<Text>();
        if (time > 0)
        {
            txt.text = "(" + GameUtils.GetTimeChineseDesc(time) + Lang.get("LevelDetailWindow_16");
        }
        else
        {
            // RefreshPanel runs while bShow is still true; the final SetPanelSize, after bShow is
            // cleared, applies the short height with no offset.
            this.activeTip.gameObject.SetActive(false);
            this.CancelInvoke("duplicate_drop_addInvoke");
            RefreshPanel();
            this.bShow = false;
            SetPanelSize();
        }
    }

    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapResouresInfoWindow);
        CancelInvoke();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Runs before data is assigned; the callback's SetPanelSize reads only confirm and
        // outputSociatyText.
        duplicate_drop_add();
        object[] obj = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>().StartArgs;
        data = obj[0] as MapTileResourceData;

        RefreshPanel();    

    }

    private void RefreshPanel()
    {
        // If Panel has no RichGrid, one is added with zero cell sizes and a minimum height of 5.
        this.richGrid = confirm.Find("Panel").GetComponent<RichGrid>();
        if (richGrid == null)
        {
            richGrid = confirm.Find("Panel").gameObject.AddComponent<RichGrid>();
            richGrid.maxPerLine = 0;
            richGrid.cellHeight = 0f;
            richGrid.cellWidth = 0f;
            richGrid.miniWidth = 0f;
            richGrid.miniHeight = 5f;
        }
        titleText.text = ColorTools.HandlerTextAddColor(ColorTools.Qulity_Green,data.Name)+" "+ Lang.get("Common_Level", data.Lv);

        Icon.LoadImage(data.Icon);
        descText.text = data.Config.desc;



        string outPutStr = string.Empty;

        string ownerInfoStr = string.Empty;
        //输出
        ResType type = (ResType)data.Config.output[0];

        //只显示资源产量值
        string icon = BriefTextPicHandler.GetPicString(type);
        string speedStr = "";
        //基础
        int basespeed = data.GetAmryCollectBaseSpeed();

        speedStr = ColorTools.HandlerTextAddColor(new Color32(144, 185, 153, 1), basespeed.ToString());
        // The type-2 addition gets its own line, shown only when positive. The type-1 addition is
        // appended to the base speed, so a base of 100 with 20 becomes "100+20".
        int clanSpeed = data.GetAmryCollectSpeedAdditionFortype(2);
        if (clanSpeed > 0)
        {
            outputSociatyText.gameObject.SetActive(true);
            string str = string.Format("+{0}", clanSpeed);
            outputSociatyText.text = Lang.get("Map_Info_collect_speed_sociaty", icon + ColorTools.HandlerTextAddColorForquality(1, str));
            BriefTextPicHandler.ShowLabel(outputSociatyText);
        }
        else
        {
            outputSociatyText.gameObject.SetActive(false);
        }

        int techSpeed = data.GetAmryCollectSpeedAdditionFortype(1);
        if (techSpeed > 0)
        {
            speedStr += "+" + ColorTools.HandlerTextAddColorForquality(5, techSpeed.ToString());
        }

        outPutStr += Lang.get("Map_Info_collect_speed", icon + speedStr);

         //占领信息
        if (data.armyData == null)
        {
            // With no army on the tile, the occupant line shows the no-occupant text; otherwise it
            // shows the captain's name in the owner's name colour.
            ownerInfoStr = Lang.get("Map_Info_occupant", Lang.get("Map_Info_on_occupant"));
        }
        else
        {
            string name = ColorTools.HandlerTextAddColor(data.OwnerInfo.GetNameColor(), data.OwnerInfo.Nickname);//队长名字
            ownerInfoStr = Lang.get("Map_Info_occupant", name);
        }
        outputText.text = outPutStr;
        BriefTextPicHandler.ShowLabel(outputText);


        ownerInfoText.text = ownerInfoStr;
        // The owner button works only for another player's army. onClick is replaced on each
        // refresh so that listeners from earlier refreshes do not pile up.
        bool ownerInfoBtnActive = data.armyData != null && !data.armyData.IsMineArmy;
        
        ownerInfoBtn.onClick = new Button.ButtonClickedEvent();
        ownerInfoBtn.transform.Find("Bg").gameObject.SetActive(ownerInfoBtnActive);
        if (ownerInfoBtnActive)
        {
            ownerInfoBtn.onClick.AddListener(delegate()
            {
                // The owner's uid string is converted to a long to look up and show that user.
                CommonModel.Inst.SendFindUserDataAndShowView(GameUtils.Str2Long(data.OwnerInfo.uid));
            });
        }
        
        // The normal size is set here first; the type-2 branch below resizes with an offset of 70.
        SetPanelSize();
        // Type-2 tiles hide the normal output and owner lines and show cb_info, with one state
        // label and one arrow label for each config row.
        if (data.Config.type == 2)
        {
            this.ownerInfoBtn.gameObject.SetActive(false);
            this.outputText.gameObject.SetActive(false);
            this.outputSociatyText.gameObject.SetActive(false);

            this.m_cb_info .gameObject.SetActive(true);
            CrossBattleCollectConfig[] configs = YoukiaCore.ConfigManager.Instance.GetConfigDic<CrossBattleCollectConfig>();
            CrossBattleCollectConfig lastConfig = configs[configs.Length - 1];
            for (int i = 0; i < configs.Length; i++)
            {
                // Child names are indexed from 0, so the hierarchy must contain state_0 to
                // state_n-1 and arrow0 to arrow(n-1); a missing child makes GetComponent fail on
                // null. Each arrow shows IntervalArray[1] followed by 人.
                AorText state = this.m_cb_info.Find("state/state_" + i + "/Text").GetComponent<AorText>();
                AorText intervalArray = this.m_cb_info.Find("state/arrow/arrow" + i + "/Text").GetComponent<AorText>();
                state.text = configs[i].State;
                intervalArray.text = configs[i].IntervalArray[1] + "人";
                
            }
            AorText owner = this.m_cb_info.Find("owner").GetComponent<AorText>();
            AorText num = this.m_cb_info.Find("speed/num").GetComponent<AorText>();
            AorImage res = this.m_cb_info.Find("speed/num/res").GetComponent<AorImage>();
            // With no owner, the line shows red text; otherwise it shows the army group name in
            // light blue (129, 203, 255).
            if (data.OwnerInfo == null)
            {
                owner.text = Lang.get("MapResouresInfoWindow_7") + ColorTools.HandlerTextAddColor(Color.red, Lang.get("Map_Town_Tip1"));
            }
            else
            {
                owner.text = Lang.get("MapResouresInfoWindow_7") + ColorTools.HandlerTextAddColor(new Color(129f / 255f, 203f / 255f, 1f), data.OwnerInfo.armyGroupName);
            }
            // The cross-battle speed uses the local addition of type 0.
            num.text = data.GetLocalAmryCollectSpeedAdditionFortype(0).ToString();
            res.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)data.Config.output[0]),delegate(AorImage img){
                img.SetNativeSize();
            });
            
            SetPanelSize(70);
        }
        // Both flags make the RichGrid lay out its children again.
        this.richGrid.repositionNow = true;
        this.richGrid.ForceRefresh = true;
    }

    /// <summary>
    /// Width is fixed at 610. Height is 390, or 420 when bShow is true, plus the offset, plus 40
    /// when the guild speed line is active. For a type-2 tile during the activity, that line is
    /// hidden, so the height is 420+70=490.
    /// </summary>
    private void SetPanelSize(int offset=0)
    {
        RectTransform rectTransform = this.confirm;
        int height = 0;
        if (!bShow)
        {
            height = 390 + offset;
        }
        else
        {
            height = 420 + offset;
        }
        if (this.outputSociatyText.gameObject.activeSelf) 
        {
            height += 40;
        }
        rectTransform.sizeDelta = new Vector2(610, height);
    
    }
}

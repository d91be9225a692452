/*
 * Runs the first-week activity window. A right tag strip lists the days, and a bottom strip lists
 * the panel types configured for the selected day. Selecting a day loads that day's config into
 * currConfig and rebuilds the bottom strip. Selecting a bottom tag calls RefreshView, which shows
 * either the task panel with tasks filtered by child type or, for ZheKouQiangGou, the discount
 * shop panel. Day tags are greyed once they pass the days since account creation, the right strip
 * is rebuilt on OnAcrossDay, and a one-second timer counts down to the day's end time and then to
 * its award-claim end time.
 */
using FrameWork.Helper;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaUnity.App.TimeEvent;
using YoukiaUnity.GUI;
using FrameWork.GUI;
using FrameWork.App;
using UnityEngine.UI;
using Base;

class FirstWeekActivityController : GuiTreeController
{
    AorButton closeBtn;
    PageTagManager _RightPageTag;
    PageTagManager _BottomPageTag;
    Transform taskPanel;
    Transform shopPanel;


    /// <summary>
    /// Config of the selected day. The bottom tags, both panels and the timer all read it, and
    /// OnTagChange is what sets it.
    /// </summary>
    FirstWeekActivityConfig currConfig;
    ShowPanelType currType;
    /// <summary>
    /// Bottom tag index kept across day switches; it is passed as the bottom strip's start index
    /// when another day is selected.
    /// </summary>
    int SelectTypeIndex;
    /// <summary>
    /// Days since account creation, refreshed each time the right strip is rebuilt. It is compared
    /// with 1-based day numbers.
    /// </summary>
    int PassDay;

    Text TimeTip;
    Text TimeText;

    const string atlasPath = "Ui/Activity/FirstWeekActive/FirstWeekAtlas_RGB";

    public override void OnAwake()
    {
        base.OnAwake();
        closeBtn = transform.Find("closeBtn").GetComponent<AorButton>();
        _RightPageTag = transform.Find("RightPageTag").GetComponent<PageTagManager>();
        _BottomPageTag = transform.Find("BottomPageTag").GetComponent<PageTagManager>();
        taskPanel = transform.Find("TaskPanel");
        shopPanel = transform.Find("ShopPanel");
        TimeTip = transform.Find("Timer/tip").GetComponent<Text>();
        TimeText = TimeTip.transform.Find("Text").GetComponent<Text>();
        closeBtn.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FirstWeekWindow);
        });
        PassDay = CommonModel.Inst.GetCreatPlayerPassDay();
        SelectTypeIndex = 0;
        transform.Find("ViewBG").GetComponent<AorRawImage>().LoadImage("Textures/FirstWeekAvtive/BG");
        // The backdrop blocks raycasts, so clicks do not pass through to UI behind the window.
        transform.Find("ViewBG").GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    protected override void Initialization()
    {
        base.Initialization();
        LoadRawImage();
        InitRightPageTag();
        // Runs after InitRightPageTag because OnTimer reads currConfig, which is set by the day
        // selection.
        InitTimeShow();
        // A day rollover rebuilds the day tags, so PassDay and the greying follow the new day
        // count.
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, InitRightPageTag);
    }

    private void LoadRawImage()
    {
        Transform trans = transform.Find("Bg");
        trans.Find("MiddleLeft").GetComponent<AorRawImage>().LoadImage("Textures/FirstWeekAvtive/FirstWeek_Middle");
        trans.Find("MiddleRiht").GetComponent<AorRawImage>().LoadImage("Textures/FirstWeekAvtive/FirstWeek_Middle");
        trans.Find("Right").GetComponent<AorRawImage>().LoadImage("Textures/FirstWeekAvtive/FirstWeek_Left");
        trans.Find("MiddleTopTip").GetComponent<AorRawImage>().LoadImage("Textures/FirstWeekAvtive/Titile");
    }
    /// <summary>
    /// Takes params object[] so it can also serve as the OnAcrossDay handler; the arguments are
    /// ignored.
    /// </summary>
    private void InitRightPageTag(params object[] args)
    {
        PassDay = CommonModel.Inst.GetCreatPlayerPassDay();
        List<string> strList = FirstWeekActivityModel.Inst.GetTitleList();
        _RightPageTag.needInitCallBack = true;
        _RightPageTag.OnInitTagCallback = OnTagInit;
        // OnTagInit styles each day tag as it is created and OnTagChange handles selection. The 0
        // sits in the slot where the bottom strip passes SelectTypeIndex.
        _RightPageTag.InitData(strList, OnTagChange, null, new Vector2(0, -70), 0, false, "Ui/TagIcon/TagIcon2_RGB");

    }
    void OnTagChange(int index, GameObject nobj, GameObject oldobj)
    {
        // Tag indices are 0-based and days are 1-based, so tag 0 is day 1.
        int day = index + 1;
        currConfig = FirstWeekActivityModel.Inst.GetConfig(day);
        List<string> typeDataList = new List<string>();
        // One bottom tag is made per entry of ShowPanelTypes, in the same order, so bottom index i
        // maps back to ShowPanelTypes[i] in OnBottomTagChange.
        for (int i = 0; i < currConfig.ShowPanelTypes.Length; i++)
        {
            ShowPanelType type = (ShowPanelType)currConfig.ShowPanelTypes[i];
            typeDataList.Add(FirstWeekActivityModel.Inst.GetShowPanelName(type));
        }
        _BottomPageTag.OnInitTagCallback = OnBottomTagInit;
        _BottomPageTag.needInitCallBack = true;
        _BottomPageTag.InitData(typeDataList, OnBottomTagChange, null, new Vector2(170, 0), SelectTypeIndex, false, "Ui/TagIcon/TagIcon2_RGB");
    }

    void OnTagInit(int index, GameObject _tran)
    {
        int day = index + 1;
        AorButton unSelect = _tran.transform.Find("UnSelect").GetComponent<AorButton>();
        AorButton select = _tran.transform.Find("Select").GetComponent<AorButton>();
        // Example: with PassDay 3, the tags for day 4 onward are greyed and the tag for day 3 is
        // not.
        unSelect.SetGray(day > PassDay);
        select.SetGray(day > PassDay);
        RedPointPref msg = unSelect.transform.Find("RedPointPref").GetComponent<RedPointPref>();
        // The red point for this tag is keyed by day number.
        msg.Init(RedPointType.FirstWeekActivity_Day, new object[] { day });
    }


    void OnBottomTagChange(int index,GameObject nobj,GameObject oldobj)
    {
        SelectTypeIndex = index;
        ShowPanelType type = (ShowPanelType)currConfig.ShowPanelTypes[index];
        RefreshView(type);
    }

    void OnBottomTagInit(int index, GameObject _tran)
    {
        Transform trans = _tran.transform;

        AorButton unSelect = trans.Find("UnSelect").GetComponent<AorButton>();
        AorButton select = trans.Find("Select").GetComponent<AorButton>();
        // Greys every type tag of the day when startTime is at or after PassDay; for example,
        // startTime 2 and PassDay 2 greys them.
        unSelect.SetGray(currConfig.startTime >= PassDay);
        select.SetGray(currConfig.startTime >= PassDay);
        RedPointPref msg = unSelect.transform.Find("RedPointPref").GetComponent<RedPointPref>();
        // The red point is keyed by panel type and the day config id.
        msg.Init(RedPointType.FirstWeekActivity_Type, new object[] {(ShowPanelType)currConfig.ShowPanelTypes[index],(int)currConfig.id });
        // The fourth tag (index 3) gets the PageTag_3 sprite from the activity atlas in both its
        // selected and unselected states.
        if (index == 3)
        {
            unSelect.GetComponent<AorImage>().LoadImage(atlasPath, "PageTag_3");
            AorImage _sel = trans.Find("Select").GetComponent<AorImage>();
            _sel.LoadImage(atlasPath, "PageTag_3");
        }
    }    
    private void RefreshView(ShowPanelType type)
    {
        currType = type;
        SetTaskPanel();
        SetShopPanel();
    }
    void SetTaskPanel()
    {
        // The task and shop panels are exclusive: ZheKouQiangGou shows the shop, and every other
        // type shows tasks.
        bool showTask = currType != ShowPanelType.ZheKouQiangGou;
        taskPanel.gameObject.SetActive(showTask);
        if (!showTask)
            return;
        // Tasks are kept when their TaskChildType equals the panel type's integer value; null
        // entries are dropped.
        List<TaskItemData> datalist = FirstWeekActivityModel.Inst.allTaskDataForServer.FindAll(_data =>
        {
            return _data != null ? _data.BaseData.TaskChildType == (int)currType : false;
        });
        taskPanel.GetComponent<FirstWeekTaskPanel>().SetPanel(datalist);
    }
    void SetShopPanel()
    {
        bool showShop = currType == ShowPanelType.ZheKouQiangGou;
        shopPanel.gameObject.SetActive(showShop);
        if (!showShop)
            return;
        shopPanel.GetComponent<FirstWeekShopPanel>().SetPanel(currConfig);
    }

    /// <summary>
    /// Draws the countdown at once, then drops any pending OnTimer before scheduling a tick one
    /// second later.
    /// </summary>
    void InitTimeShow()
    {
        OnTimer();
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(1, OnTimer);
    }

    private void OnTimer()
    {
        // Unity's == is true for a destroyed component, so a tick after the window has closed does
        // nothing and is not rescheduled.
        if (this == null)
            return;
        string tipStr = Lang.get("FirstWeek_TimeOver_MakeTask");
        // Seconds until the task end time. Once that is negative, the claim deadline is used
        // instead; for example, a task that ended 10 s ago with its claim deadline 3600 s away
        // shows the claim text and 3600.
        int timeLater = FirstWeekActivityModel.Inst.GetNowTimeWithTargetTime(currConfig.endTime);
        if(timeLater < 0)
        {
            tipStr = Lang.get("FirstWeek_TimeOver_GetAward");
            timeLater = FirstWeekActivityModel.Inst.GetNowTimeWithTargetTime(currConfig.getAwardEndTime);
        }
        // When both deadlines have passed, the text is left unchanged and no further tick is
        // scheduled.
        if(timeLater < 0)
        {
            return;
        }
        TimeTip.text = tipStr;
        TimeText.text = GameUtils.GetTimeFormatExtra(timeLater);

        TimerManager.AddTimer(1, OnTimer);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the day-rollover listener that Initialization added.
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, InitRightPageTag);
    }
}

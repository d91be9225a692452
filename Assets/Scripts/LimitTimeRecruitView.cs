/*
 * Runs the time-limited recruit screen: a showcase hero with the player's rank and score,
 * configured and live rank lists, single and ten-draw buttons with cost, free-draw and score text,
 * a score-milestone strip and an end-time countdown. OnAwake caches widgets and subscribes to the
 * draw-result and refresh events. Initialization calls RefreshView, which loads the activity and
 * lottery data, requests the rank list and starts a one-second timer. The rank reply writes the
 * player's rank and score into the activity data before the left panel, milestone strip and rank
 * rows are drawn from it. OnDestroy removes the timer and both event handlers.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.DataModule;
using System;
using YoukiaCore;

class LimitTimeRecruitView : MonoSwitch
{

    //左面板
    private Transform leftPanel;
    private Text timeLimit;
    private AorRawImage roleIcon;
    private AorButton roleBtn;
    private Text roleNameText;
    private AorImage roleArmy;
    /// <summary>
    /// Quality frames at index quality-1, filled in OnAwake from children named 1 to 5.
    /// </summary>
    private GameObject[] objOutlines = new GameObject[5];
    /// <summary>
    /// Frame shown in place of frame 4 for quality 4 with aptitude 120.
    /// </summary>
    private GameObject objOutlinesYellowPlus;
    private Text rightInfo1;
    private Text rightInfo2;
    //右侧面板
    private Transform rightPanel;
    private LimitTimeRecruitPanel panel1;
    private LimitTimeRecruitPanel panel2;
    private AorButton helpBtn;
    //奖励排名
    private LimitTimeRecruitBottonPanel BottonPanel;


    //新版招募 右下角招募相关信息
    private AorButton m_btnRecruit_Once;
    private AorButton m_btnRecruit_Ten;           // 酒馆招募10次

    private Text m_txtOnce_Cost;
    private Text m_txtOnce_Time;
    private Text m_txtOnce_FreeTime;
    private Text m_txtOnce_Score;

    private Text m_txtTen_Cost;
    private Text m_txtTen_Time;
    private Text m_txtTen_FreeTime;
    private Text m_txtTen_Score;

    /// <summary>
    /// Loaded by RefreshView; the rank reply and draw callbacks change its rank and score in place.
    /// </summary>
    private ActivityDataLottery activityData;
    private LotteryData m_nLotteryData;

    

    public override void OnAwake()
    {
        base.OnAwake();
         leftPanel = transform.Find("LeftPanel");
        timeLimit = leftPanel.Find("Timer/Text").GetComponent<Text>();
        roleIcon = leftPanel.Find("Item/Icon").GetComponent<AorRawImage>();
        roleBtn = leftPanel.Find("Item").GetComponent<AorButton>();
        roleNameText = leftPanel.Find("Name/Icon").GetComponent<Text>();
        roleArmy = leftPanel.Find("ArmyType").GetComponent<AorImage>();
        rightInfo1 = leftPanel.Find("Info1/Text").GetComponent<Text>();
        rightInfo2 = leftPanel.Find("Info2/Text").GetComponent<Text>();

        Transform _Outline = leftPanel.Find("Item/Outline");
        for (int i = 0; i < 5; i++)
        {
            objOutlines[i] = GameUtils.GetChild(_Outline.gameObject,  (i + 1).ToString(), true);
        }
        objOutlinesYellowPlus = GameUtils.GetChild(_Outline.gameObject, "4_plus", true); 

        
        rightPanel = transform.Find("RightPanel");
        panel1 = rightPanel.Find("Panel1").GetComponent<LimitTimeRecruitPanel>();
        panel2 = rightPanel.Find("Panel2").GetComponent<LimitTimeRecruitPanel>();
        helpBtn = rightPanel.Find("HelpBtn").GetComponent<AorButton>();
        BottonPanel = transform.Find("BottonPanel").GetComponent<LimitTimeRecruitBottonPanel>();
        
        transform.Find("closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseView);


        m_btnRecruit_Once = GameUtils.GetChild<AorButton>(transform, "RightPanel/Panel1/Btn", true);
        m_btnRecruit_Once.onClick.AddListener(OnBtnRecruitOnceClick);
        m_btnRecruit_Ten = GameUtils.GetChild<AorButton>(transform, "RightPanel/Panel2/Btn", true);
        m_btnRecruit_Ten.onClick.AddListener(OnBtnRecruitTenClick);
        m_txtOnce_Cost = GameUtils.GetChild<Text>(transform, "RightPanel/Panel1/CostBG/Num", true);
        m_txtOnce_Time = GameUtils.GetChild<Text>(transform, "RightPanel/Panel1/Tip1", true);
        m_txtOnce_FreeTime = GameUtils.GetChild<Text>(transform, "RightPanel/Panel1/Tip2", true);
        m_txtOnce_Score = GameUtils.GetChild<Text>(transform, "RightPanel/Panel1/Tip3", true);

        m_txtTen_Cost = GameUtils.GetChild<Text>(transform, "RightPanel/Panel2/CostBG/Num", true);
        m_txtTen_Time = GameUtils.GetChild<Text>(transform, "RightPanel/Panel2/Tip1", true);
        m_txtTen_FreeTime = GameUtils.GetChild<Text>(transform, "RightPanel/Panel2/Tip2", true);
        m_txtTen_Score = GameUtils.GetChild<Text>(transform, "RightPanel/Panel2/Tip3", true);

        // Both handlers are removed in OnDestroy; RefreshView's params overload gives it the same
        // shape as OnReceiveLotterySucceed.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.WineShopView_GetHero, OnReceiveLotterySucceed);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshLimitTimeRecruitView, RefreshView);
    }
    /// <summary>
    /// 开始初始化
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        RefreshView();
    }


    public void RefreshView(params object[] arg)
    {
        RefreshView();
    }
    public void RefreshView()
    {
        // Unity's == treats a destroyed component as null, so calls arriving after destruction
        // return early.
        if (this == null || gameObject == null) { return; }

        // Must be set before the calls below, each of which reads activityData.
        activityData = ActivityModel.Inst.GetActivityByScriptName("active_ld") as ActivityDataLottery;

        m_nLotteryData = WineShopModel.Instance.GetData(LotteryType.TimeLimitLottery);

        // The left panel is drawn later, from the rank reply, once the player's rank and score are
        // known.
        RefreshRightPanel();
        RefreshRecruitInfo();
        // Starts the countdown loop; OnTimer first removes any pending call, so repeated refreshes
        // keep a single timer.
        OnTimer();
    }



    //刷新左侧Panel
    void RefreshLeftPanel()
    {
        roleIcon.LoadImage(activityData.RoleConfig.LargeIcon);
        roleNameText.text = activityData.RoleConfig.name;
        roleNameText.color = GameUtils.GetColorByQuality(activityData.RoleConfig.quality);
        roleArmy.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(activityData.RoleConfig.commanderType));

        UpdateRoleQuality(activityData.RoleConfig);

        roleBtn.onClick = new Button.ButtonClickedEvent();
        roleBtn.onClick.AddListener(() => { ItemInfoModel.Inst.OpenPanel(activityData.RoleConfig, transform.position); });

        string num = activityData.NowOrder.ToString();
        // A rank of zero or below shows the unranked text instead of a number.
        if(activityData.NowOrder <= 0)
        {
            num = Lang.get("LimitTimeRecruit_0");
        }
        rightInfo1.text = Lang.get("LimitTimeRecruit_1") + num;
        rightInfo2.text = Lang.get("LimitTimeRecruit_2") + activityData.NowMySocre;
    }
    void UpdateRoleQuality(RoleConfig config)
    {
        for (int i = 0; i < objOutlines.Length; i++)
        {
            // Quality 1 to 5 shows exactly one frame, and other qualities leave all five hidden;
            // quality 3 shows objOutlines[2].
            objOutlines[i].SetActive(i == config.quality - 1);
        }
        objOutlinesYellowPlus.SetActive(false);
        // Quality 4 with aptitude 120 swaps frame 4 for the plus frame.
        if (config.quality == 4 && config.aptitude == 120)
        {
            objOutlines[config.quality-1].SetActive(false);
            objOutlinesYellowPlus.SetActive(true);
        }
        


    }

    //刷新右侧面板
    void RefreshRightPanel()
    {
        panel1.RefreshListView(activityData);
        RefreshRightRankListPanel();
        panel1.RefreshRecruit1Info();
        panel2.RefreshRecruit2Info();
        helpBtn.onClick = new Button.ButtonClickedEvent();
        // HelpInfo is copied into a new list on each click and handed to the help window.
        helpBtn.onClick.AddListener(() =>
        {
            List<string> _data = new List<string>();
            for (int i = 0; i < activityData.config.HelpInfo.Length; i++)
            {
                _data.Add(activityData.config.HelpInfo[i]);
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityHelpWindow, _data);
        });
    }
    void RefreshRightRankListPanel(params object[] arg)
    {
       // The reply's first entry is the player's own SelfRankData; it is read, then removed so
       // only the rank rows reach panel2.
       RankModel.Inst.GetActivityDataRankList(RankType.LimitTimeRecruit,activityData.sid, 1, 3, (List<RankData> list) =>
        {
            SelfRankData selfData = list[0] as SelfRankData;
            // Server values replace the cached rank and score, which RefreshLeftPanel and the
            // milestone strip then read.
            activityData.NowOrder = selfData.CurrentRanking;
            activityData.NowMySocre = selfData.CurrentValue;
            list.RemoveAt(0);
            RefreshLeftPanel();
            BottonPanel.Refresh(activityData);
            panel2.RefreshListView(activityData,list);
        });
       
    }
    //定时刷新  是否结束
    void OnTimer()
    {
        // Removing first keeps at most one pending call. The call is re-added at the end unless
        // the view is gone or the activity has ended. Each tick also redraws the single-draw text,
        // which holds the next-free-draw countdown.
        TimerManager.RemoveTimer(OnTimer);
        if (this == null || gameObject == null) { return; }

        //刷新招募相关
        UpdateLotteryOnce();
        long endTime = activityData.startTime + activityData.durationTime;
        long nowtime = TimeKit.GetNowUnixTime();

        // The suffix is appended only while time remains.
        timeLimit.text = activityData.DurationTimeCountDownContent + ((endTime - nowtime) > 0 ? Lang.get("ActivityModel_2") : "");
        
        // Once past the end time the screen returns to the main page and the loop is not
        // rescheduled.
        if (activityData.startTime + activityData.durationTime < TimeKit.GetSecondTime())
        {
            ShowWindowManager.Instance.GotoUI(Def.eWindowType.TS_MainPage, false);
            return;
        }

        TimerManager.AddTimer(1.0f, OnTimer);
    }


    #region 新版招募相关
    void RefreshRecruitInfo()
    {
        UpdateLotteryOnce();
        UpdateLotteryTenTimes();
    }
    void UpdateLotteryOnce()
    {
        // Index of the one-draw entry, used for both cost and score below.
        int iItemIndex = m_nLotteryData.GetTimeLimitItemIndex(1);
        // With free draws configured, Tip2 shows the free count and maximum, Tip1 the wait for the
        // next free draw, and Tip3 the score. Without them, Tip2 holds the score and the others
        // are blank.
        if (m_nLotteryData.GetMaxFreeTime() > 0)
        {
            // A negative FreeTime shows the counts with no wait text.
            if (m_nLotteryData.FreeTime < 0)
            {
                m_txtOnce_FreeTime.text = Lang.get("WineShop_TimeLimit_FreeTime", m_nLotteryData.FreeTime, m_nLotteryData.GetMaxFreeTime());
                m_txtOnce_Time.text = "";
            }
            else
            {
                if (m_nLotteryData.NextTime > 0)
                {
                    m_txtOnce_Time.text = Lang.get("WineShop_FreeNextTime", GameUtils.GetTimeChineseDesc(m_nLotteryData.NextTime));
                }
                else
                {
                    m_txtOnce_Time.text = "";
                }
                m_txtOnce_FreeTime.text = Lang.get("WineShop_TimeLimit_FreeTime", m_nLotteryData.FreeTime, m_nLotteryData.GetMaxFreeTime());
            }
            m_txtOnce_Score.text = Lang.get("WineShop_TimeLimit_Score", m_nLotteryData.GetTimeLimitScore(iItemIndex));
        }
        else
        {
            m_txtOnce_Time.text = "";
            m_txtOnce_FreeTime.text = Lang.get("WineShop_TimeLimit_Score", m_nLotteryData.GetTimeLimitScore(iItemIndex));
            m_txtOnce_Score.text = "";
        }

        // A draw reads as free now only when free draws remain and no wait is pending. Otherwise
        // each cost item becomes its icon string plus x and the amount, such as x280 for an amount
        // of 280, and the entries are concatenated.
        if (m_nLotteryData.FreeTime > 0 && m_nLotteryData.NextTime <= 0)
        {
            m_txtOnce_Cost.text = Lang.get("WineShop_FreeNow");
        }
        else
        {
            List<AwardData> nListAwardData = m_nLotteryData.GetTimeLimitCost(iItemIndex);
            string strCost = "";
            for (int i = 0; i < nListAwardData.Count; i++)
            {
                ItemData item = nListAwardData[i].GetItemData;
                strCost += string.Format("{0}x{1}", BriefTextPicHandler.GetPicString(item), nListAwardData[i].num);
            }
            m_txtOnce_Cost.text = strCost;
        }
        BriefTextPicHandler.ShowLabel(m_txtOnce_Cost, 1.0f);

    }


    void UpdateLotteryTenTimes()
    {
        // The ten-draw has no free-draw branch; its score goes into Tip2, the slot the single draw
        // uses when no free draws exist.
        int iItemIndex = m_nLotteryData.GetTimeLimitItemIndex(10);
        List<AwardData> nListAwardData = m_nLotteryData.GetTimeLimitCost(iItemIndex);
        string strCost = "";
        for (int i = 0; i < nListAwardData.Count; i++)
        {
            ItemData item = nListAwardData[i].GetItemData;
            strCost += string.Format("{0}x{1}", BriefTextPicHandler.GetPicString(item), nListAwardData[i].num);
        }
        m_txtTen_Cost.text = strCost;
        BriefTextPicHandler.ShowLabel(m_txtTen_Cost, 1.0f);
        m_txtTen_FreeTime.text = Lang.get("WineShop_TimeLimit_Score", m_nLotteryData.GetTimeLimitScore(iItemIndex));
    }

    void OnReceiveLotterySucceed(params object[] args)
    {
        // Event arguments are the awards received and the lottery type, in that order.
        List<AwardData> dataList = args[0] as List<AwardData>;
        LotteryType type = (LotteryType)args[1];
        List<object> itemList = WineShopModel.Instance.GetShowItemList(dataList);

        // Runs when the result window hands control back; true means another draw was asked for
        // during playback.
        CallBack<bool> callBackRaffleAgain = delegate (bool bRaffleOnceAgain) // 回调的bool，True- 抽卡播片中可以点击再来一次
        {
            if (null == this || this.gameObject == null) { return; }
            RefreshLeftPanel();
            // Removing before adding keeps a single pending refresh, 4 seconds out.
            TimerManager.RemoveTimer(RefreshView);
            TimerManager.AddTimer(4.0f, RefreshView);
            if (bRaffleOnceAgain)
            {
                // Draws again, using the number of awards received as the draw count.
                WineShopModel.Instance.SendLottery_TimeLimit(dataList.Count, delegate (bool bSucceed)
                {
                });
            }
        };
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.WineShopAwardWindow, itemList, type, callBackRaffleAgain);
    }

    void OnBtnRecruitOnceClick()
    {
        int iItemIndex = m_nLotteryData.GetTimeLimitItemIndex(1);
        // The score is looked up before sending and added to the cached total in the reply
        // callback; the left panel shows it on its next redraw.
        int score = m_nLotteryData.GetTimeLimitScore(iItemIndex);
        WineShopModel.Instance.SendLottery_TimeLimit(1, delegate (bool v)
        {
            activityData.NowMySocre += score;
            RefreshRecruitInfo();
        });
    }

    void OnBtnRecruitTenClick()
    {
        int iItemIndex = m_nLotteryData.GetTimeLimitItemIndex(10);
        int score = m_nLotteryData.GetTimeLimitScore(iItemIndex);
        WineShopModel.Instance.SendLottery_TimeLimit(10, delegate (bool v)
        {
            activityData.NowMySocre += score;
            RefreshRecruitInfo();
        });
    }
    #endregion


    //关闭界面
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeRecruitView);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the countdown loop and removes the handlers added in OnAwake.
        TimerManager.RemoveTimer(OnTimer);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.WineShopView_GetHero, OnReceiveLotterySucceed);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshLimitTimeRecruitView, RefreshView);
    }

}

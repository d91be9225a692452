/*
 * Window for a personal score and rank activity, opened with an ActivityShortInfo as its first
 * start argument. Initialization builds one tab for the two target scriptNames, or two tabs
 * otherwise, then asks the server for the activity detail with ShowPanel as the callback.
 * ShowPanel fills panel0 with score targets, or on tab 1 requests the rank list, whose first
 * element is the player's own rank. RefreshItem binds the row type that matches m_currentTabIndex,
 * and OnTagChange switches the tab and reruns ShowPanel. While the window is enabled, CountDown
 * runs every second to update the time text and state badge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

class PersonRankActivityWindow : GuiTreeController
{
    private AorButton m_btnClose;
    private Text m_Desc;
    private Text m_countDown;
    private AorImage m_State;
    private AorRawImage m_InfoRootImage;
    private PageTagManager m_PageTagManager;

    private Transform m_panel0;
    private Transform m_panel1;
    private MyScrollList m_MyScrollList0;
    private MyScrollList m_MyScrollList1;

    private List<ActivityRankData> nowDataList0 = null;
    private List<RankData> nowDataList1 = null;
    private ActivityDataPersonRank m_currentData;

    private Transform m_parent;
    private Transform m_Transform;

    private AorButton m_previewBtn;
    private AorButton m_helpBtn;
    private int m_currentTabIndex;

    /// <summary>
    /// Passed with 1 to GetActivityDataRankList when the rank tab is requested.
    /// </summary>
    private const int MaxCount = 100;
    private ActivityShortInfo m_ActivityShortInfo;

    public override void OnAwake()
    {
        base.OnAwake();

        // Applies the pivot adaptation to the window root only when the model says it is needed.
        if (CommonModel.Inst.IsNeedAdapter)
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());

        m_Transform = transform;
        m_InfoRootImage = m_Transform.Find("Window#/Panel/InfoRoot").GetComponent<AorRawImage>();
        m_Desc = m_Transform.Find("Window#/Panel/InfoRoot/Desc").GetComponent<Text>();
        m_countDown = m_Transform.Find("Window#/Panel/InfoRoot/Time/CountDown").GetComponent<Text>();
        m_State = m_Transform.Find("Window#/Panel/InfoRoot/State").GetComponent<AorImage>();
        m_PageTagManager = m_Transform.Find("Window#/Panel/TopPageTagPref").GetComponent<PageTagManager>();

        m_previewBtn = m_Transform.Find("Window#/Panel/panel1/Top/previewBtn").GetComponent<AorButton>();
        m_helpBtn = m_Transform.Find("Window#/Panel/helpBtn").GetComponent<AorButton>();
        m_helpBtn.gameObject.SetActive(true);

        m_panel0 = m_Transform.Find("Window#/Panel/panel0");
        m_panel1 = m_Transform.Find("Window#/Panel/panel1");
        m_MyScrollList0 = m_Transform.Find("Window#/Panel/panel0/ScrollList").GetComponent<MyScrollList>();
        m_MyScrollList1 = m_Transform.Find("Window#/Panel/panel1/ScrollList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // The first start argument must be an ActivityShortInfo: the as cast yields null
        // otherwise, and the next line reads scriptName from it.
        m_ActivityShortInfo = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.PersonRankActivityWindow)[0] as ActivityShortInfo;
        List<string> tags = null;
        // These two target activities get only the first tab, so OnTagChange can only select index
        // 0 for them.
        if (m_ActivityShortInfo.scriptName.Equals("active_consume_target") || m_ActivityShortInfo.scriptName.Equals("active_collect_target"))
        {
            List<string> oneTabs = new List<string>(1);
            oneTabs.Add(Lang.get("PersonRankActivityWindow_1"));
            tags = oneTabs;
        }
        else
        {
            List<string> tabs = new List<string>(2);
            tabs.Add(Lang.get("PersonRankActivityWindow_1"));
            tabs.Add(Lang.get("PersonRankActivityWindow_2"));
            tags = tabs;
        }
        m_PageTagManager.InitTopPageTag_135V2(tags, OnTagChange, 0, true);

        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        //排行榜数据
        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(m_ActivityShortInfo.scriptName, ShowPanel, m_ActivityShortInfo.sid.ToString());
    }
    protected void OnEnable()
    {
        // Starts at once and repeats every second; OnDisable cancels it, so the timer only runs
        // while the window is active.
        InvokeRepeating("CountDown", 0, 1);
    }
    protected void OnDisable()
    {
        if (IsInvoking("CountDown"))
        {
            CancelInvoke("CountDown");
        }
    }

    private void CountDown()
    {
        // Ticks that come before ShowPanel has stored the detail data do nothing.
        if (m_currentData == null)
        {
            return;
        }
        // Rich text is switched on before the countdown string is assigned, so any rich-text tags
        // it contains are drawn.
        m_countDown.supportRichText = true;
        m_countDown.text = m_currentData.DurationTimeCountDownContent;
        if (m_currentData.ActivityOver)
        {
            m_State.gameObject.SetActive(false);
            return;
        }
        // While the activity is not over, the badge is shown only when State is 1.
        m_State.gameObject.SetActive(m_currentData.State.Equals(1));
    }
    public void SetParent(Transform parent)
    {
        m_parent = parent;

        m_Transform.SetParent(m_parent, false);
        m_Transform.localScale = Vector3.one;
    }

    //显示响应的另个列表
    private void ShowPanel()
    {
        m_currentData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataPersonRank>(m_ActivityShortInfo.sid);
        nowDataList0 = null;
        nowDataList0 = new List<ActivityRankData>();
        // Index 1 of IconArray is read directly, so the array needs at least two elements; an
        // empty string leaves the current image.
        if (m_currentData.IconArray[1] != "")
        {
            m_InfoRootImage.LoadImage(m_currentData.IconArray[1]);
        }
        m_Desc.text = m_currentData.desc;

        CountDown();

        // Only the panel for the current tab is shown. Both scroll lists share RefreshItem, which
        // branches on the same index.
        m_panel0.gameObject.SetActive(m_currentTabIndex == 0);
        m_panel1.gameObject.SetActive(1 == m_currentTabIndex);

        if (m_currentTabIndex == 0)
        {
            nowDataList0 = m_currentData.ActivityTargetDataList;
            m_MyScrollList0.StartUpdataDragInfo(nowDataList0.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/PersonScoreActivityItem", 0, null);
        }
        else if (1 == m_currentTabIndex)
        {
            nowDataList1 = null;
            // The rank list is fetched again on every switch to tab 1, and the rows are filled in
            // the callback.
            RankModel.Inst.GetActivityDataRankList(RankType.Personal, m_currentData.sid, 1, MaxCount, (list) =>
            {
                // The first element holds the player's own rank. It is taken out before the list
                // is stored, so rank rows start at index 0.
                SelfRankData data = (object)list[0] as SelfRankData;
                list.RemoveAt(0);

                nowDataList1 = list;
                ShowRankTop(data);
                m_MyScrollList1.StartUpdataDragInfo(nowDataList1.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/PersonScoreRankActivityItem", 0, null);
            });
        }
        // Rebinds the help button on every ShowPanel call so its handler reads the current
        // m_currentData.
        HelpBtn();
    }

    /// <summary>
    /// 刷新排行榜内容
    /// </summary>
    /// <param name="data"></param>
    private void ShowRankTop(SelfRankData data)
    {
        Transform top = m_Transform.Find("Window#/Panel/panel1/Top");
        Text tittle = top.Find("tittle").GetComponent<Text>();
        tittle.text = m_currentData.tittle;
        Text myRank = top.Find("myRank").GetComponent<Text>();
        // A ranking of 0 shows label 3 in white. Any other value shows label 4 in blue, (108, 179,
        // 231)/255, followed by the rank number in green, (137, 175, 102)/255.
        if (data.CurrentRanking.Equals(0))
        {
            myRank.text = ColorTools.HandlerTextAddColor(new Color(1, 1, 1f),Lang.get("PersonRankActivityWindow_3"));
        }
        else
        {
            myRank.text = ColorTools.HandlerTextAddColor(new Color(108f / 255f, 179f / 255f, 231f / 255f), Lang.get("PersonRankActivityWindow_4")) + ColorTools.HandlerTextAddColor(new Color(137f / 255f, 175f / 255f, 102f / 255f), data.CurrentRanking.ToString());
        }
        
        // The preview button is bound here, so it is only set up once rank data has arrived.
        PreviewBtn();
    }

    private void RefreshItem(Transform Trns, int index)
    {
        if (m_currentTabIndex == 0)
        {
            PersonScoreActivityItem item = Trns.GetComponent<PersonScoreActivityItem>();
            if (null == item)
            {
                item = Trns.gameObject.AddComponent<PersonScoreActivityItem>();
            }
            item.InitView(m_currentData, nowDataList0[index]);
        }
        else if (1 == m_currentTabIndex)
        {
            PersonScoreRankActivityItem item = Trns.GetComponent<PersonScoreRankActivityItem>();
            if (null == item)
            {
                item = Trns.gameObject.AddComponent<PersonScoreRankActivityItem>();
            }
            // Entries are stored as RankData and cast to PersonalRankData for the row; the as cast
            // gives null for any other type.
            item.InitView((object)nowDataList1[index] as PersonalRankData);
        }
    }

    //预览按钮
    private void PreviewBtn()
    {
        GameUtils.JustAddOneButtonEvent(m_previewBtn, () =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityPreviewAwardWindow, m_currentData.ActivityRankAwardList);
        });
    }

    private void HelpBtn()
    {
        GameUtils.JustAddOneButtonEvent(m_helpBtn, () =>
        {
            ActivityConfig config = null;
            ActivityConfig[] configArray = ConfigManager.Instance.GetConfigDic<ActivityConfig>();
            for (int i = 0; i < configArray.Length; i++)
            {
                // Picks the first config whose ScripeType and ScripeChildType match the activity's
                // script and child names.
                if (configArray[i].ScripeType.Equals(m_currentData.scriptName) && configArray[i].ScripeChildType.Equals(m_currentData.scriptChildName))
                {
                    config = configArray[i];
                    break;
                }
            }

            if (m_currentData.scriptName.Equals("active_collect_target_rank") || m_currentData.scriptName.Equals("active_collect_target"))
            {
                for (int i = 0; i < configArray.Length; i++)
                {
                    if (configArray[i].ScripeType.Equals(m_currentData.scriptName) && configArray[i].ScripeChildType.Equals(m_currentData.scriptChildName))
                    {
                        config = configArray[i];
                        break;
                    }
                }
            }
            
            List<string> helpTexts = new List<string>();
            // Each help line from the config is copied into a list for the help window.
            for (int i = 0; i < config.HelpInfo.Length; i++)
            {
                helpTexts.Add(config.HelpInfo[i]);
            }

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityHelpWindow, helpTexts);
        });
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.PersonRankActivityWindow);
    }

    private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // The new index is stored before ShowPanel so the panel toggles and RefreshItem use it.
        m_currentTabIndex = index;
        ShowPanel();
    }
}

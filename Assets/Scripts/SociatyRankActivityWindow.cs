/*
 * Shows a ranking activity window with an optional targets tab and a ranking tab. OnAwake caches
 * child references. Initialization reads the ActivityShortInfo start argument and builds one or
 * two tabs depending on the script name. Each tab change runs ShowPanel, which loads the activity
 * detail, requests rank data with 1 and MaxCount as its range, and fills the matching scroll list
 * once InitRankData receives the reply. A repeating CountDown refreshes the remaining-time text
 * and state badge every second while the window is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.CommonUI;

class SociatyRankActivityWindow : GuiTreeController
{
    AorButton m_btnClose;
    Text m_Desc;
    Text m_countDown;
    AorImage m_State;
    AorRawImage m_InfoRootImage;
    PageTagManager m_PageTagManager;
    Transform m_panel0;
    Transform m_panel1;
    MyScrollList m_MyScrollList0;
    MyScrollList m_MyScrollList1;
    /// <summary>
    /// These are the rows for tab 0, the activity targets, and are set only for active_corps_level.
    /// </summary>
    List<ActivityRankData> nowDataList0;
    /// <summary>
    /// These are the rows for tab 1, taken after InitRankData removes the leading SelfRankData
    /// entry.
    /// </summary>
    List<RankData> nowDataList1;
    ActivityDataSociatyRank m_currentData;
    Transform m_parent;
    Transform m_Transform;
    /// <summary>
    /// A value of 0 selects the targets list and item type, and 1 selects the ranking list.
    /// RefreshItem branches on it, so it must match the list that was started.
    /// </summary>
    int m_currentTabIndex;
    ActivityShortInfo m_ActivityShortInfo;
    const int MaxCount = 100;
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            RectTransform window = transform.Find("Window#").GetComponent<RectTransform>();
            CommonModel.Inst.SetFakeCenterPiovot(window);
        }
        m_Transform = transform;
        m_InfoRootImage = m_Transform.Find("Window#/Panel/InfoRoot").GetComponent<AorRawImage>();
        m_Desc = m_Transform.Find("Window#/Panel/InfoRoot/Desc").GetComponent<Text>();
        m_countDown = m_Transform.Find("Window#/Panel/InfoRoot/Time/CountDown").GetComponent<Text>();
        m_State = m_Transform.Find("Window#/Panel/InfoRoot/State").GetComponent<AorImage>();
        m_PageTagManager = m_Transform.Find("Window#/Panel/TopPageTagPref").GetComponent<PageTagManager>();
        m_panel0 = m_Transform.Find("Window#/Panel/panel0");
        m_panel1 = m_Transform.Find("Window#/Panel/panel1");
        m_MyScrollList0 = m_Transform.Find("Window#/Panel/panel0/ScrollList").GetComponent<MyScrollList>();
        m_MyScrollList1 = m_Transform.Find("Window#/Panel/panel1/ScrollList").GetComponent<MyScrollList>();
    }
    protected override void Initialization()
    {
        base.Initialization();
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);

       m_ActivityShortInfo= ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SociatyRankActivityWindow)[0] as ActivityShortInfo;

        List<string> list=null;
        // Town score and town rank activities get a single tab, the ranking one, and ShowPanel
        // pins the tab index to 1 for them.
        if (m_ActivityShortInfo.scriptName.Equals("active_corps_town_score") || m_ActivityShortInfo.scriptName.Equals("active_corps_town_rank"))
        {
      
        list = new List<string>(1){
                Lang.get("PersonRankActivityWindow_2"),
            };
        }
        else
        {
            list = new List<string>(2){
                Lang.get("PersonRankActivityWindow_1"),
                Lang.get("PersonRankActivityWindow_2"),
            };
        }

        // ShowPanel is reached only through OnTagChange, so the first panel depends on the tag
        // manager invoking it for the initial index 0.
        m_PageTagManager.needInitCallBack = true;
        m_PageTagManager.InitTopPageTag_V2(list, OnTagChange, 0, true);
    }
    #region BUSINESS
    protected void OnEnable()
    {
        // CountDown runs at once and then every second; OnDisable cancels it, so the timer lives
        // only while the object is enabled.
        InvokeRepeating("CountDown", 0f, 1f);
    }

    protected void OnDisable()
    {
        if (IsInvoking("CountDown"))
            CancelInvoke("CountDown");
    }


    void CountDown()
    {
        if (m_currentData == null)
            return;
        m_countDown.supportRichText = true;
        m_countDown.text = m_currentData.DurationTimeCountDownContent;
        if (m_currentData.ActivityOver)
        {
            m_State.gameObject.SetActive(false);
        }
        else
        {
            //激活状态
            m_State.gameObject.SetActive(m_currentData.State.Equals(1));
        }
    }
    /// <summary>
    /// This attaches the window under the parent with worldPositionStays false and a unit scale, so
    /// it takes the parent's space instead of keeping its world placement.
    /// </summary>
    public void SetParent(Transform parent)
    {
        m_parent = parent;

        m_Transform.SetParent(m_parent, false);
        m_Transform.localScale = Vector3.one;
    }
    
    public void SetActivityShortInfo(ActivityShortInfo info)
    {
        m_ActivityShortInfo = info;
        // The GameObject is named scriptName$sid, e.g. active_corps_level$12, so windows for
        // different activities can be told apart by name.
        gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
    }

    void ShowPanel()
    {
        // This runs on every tab change, so the detail data, the rank request and the help button
        // handler are all fetched again each time.
        m_currentData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataSociatyRank>(m_ActivityShortInfo.sid);

        if(m_currentData.IconArray[1]!= "")
        m_InfoRootImage.LoadImage(m_currentData.IconArray[1]);
        m_Desc.text = m_currentData.desc;

        CountDown();
        nowDataList0 = null;
        nowDataList1 = null;
        if (m_ActivityShortInfo.scriptName.Equals("active_corps_town_score") || m_ActivityShortInfo.scriptName.Equals("active_corps_town_rank"))
        {
            m_currentTabIndex = 1;
         m_panel0.gameObject.SetActive(m_currentTabIndex == 0);
            m_panel1.gameObject.SetActive(m_currentTabIndex == 1);
            //军团积分
            RankModel.Inst.GetActivityDataRankList(RankType.ArmyGroup, m_currentData.sid, 1, MaxCount, list =>
            {
                // The returned list, its leading self entry included, goes unchanged to
                // InitRankData.
                InitRankData(list);
            });
        }
        else if(m_ActivityShortInfo.scriptName.Equals("active_corps_level"))
        {
            // The chosen tab index is kept here; the level ranking is requested for all countries
            // with refer type LV and the range 1 to MaxCount.
            m_panel0.gameObject.SetActive(m_currentTabIndex == 0);
            m_panel1.gameObject.SetActive(m_currentTabIndex == 1);
            //军团等级
            RankModel.Inst.GetRankListData(RankType.ArmyGroup, RankCountryType.All, RankArmyGroupReferType.LV, 1, MaxCount, list =>
            {
                InitRankData(list);
            });
        }

        // The handler is registered again on every ShowPanel. It takes the first ActivityConfig
        // whose ScripeType matches the activity's script name and opens the help window with a
        // copy of its HelpInfo lines.
        AorButton m_btnInfo = m_Transform.Find("Window#/Panel/helpBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnInfo, () =>
        {
            ActivityConfig actConfig = null;
            var allActconfig = ConfigManager.Instance.GetConfigDic<ActivityConfig>();
            for (int i = 0; i < allActconfig.Length; i++)
            {
                if (allActconfig[i].ScripeType.Equals(m_currentData.scriptName))
                {
                    actConfig = allActconfig[i];
                    break;
                }
            }
            List<string> nowDataList = new List<string>();
            for (int i = 0; i < actConfig.HelpInfo.Length; i++)
            {
                nowDataList.Add(actConfig.HelpInfo[i]);
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityHelpWindow, nowDataList);
        });
    }

    void InitRankData(List<RankData> list)
     {
        // The first entry must be the player's own SelfRankData; removing it leaves only ranked
        // rows for tab 1.
        SelfRankData selfData = list[0] as SelfRankData;
        list.RemoveAt(0);
        nowDataList1 = list;
        ShowRankTop(selfData);
        // Only the level activity has a targets tab, so only it picks the list by tab index; the
        // other activities always fill the ranking list.
        if (m_ActivityShortInfo.scriptName.Equals("active_corps_level"))
        {
         //军团等级
         nowDataList0 = m_currentData.ActivityTargetDataList;
            if (m_currentTabIndex == 0)
            {
                m_MyScrollList0.StartUpdataDragInfo(nowDataList0.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/SociatyScoreActivityItem");
            }
            else if (m_currentTabIndex == 1)
            {
                m_MyScrollList1.StartUpdataDragInfo(nowDataList1.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/SociatyScoreRankActivityItem");
            }
        }
        else 
        {
            //军团积分
            m_MyScrollList1.StartUpdataDragInfo(nowDataList1.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/SociatyScoreRankActivityItem");
        }
    }

    void ShowRankTop(SelfRankData data)
    {
        Transform root = m_Transform.Find("Window#/Panel/panel1/Top");
        Text tittle = root.Find("tittle").GetComponent<Text>();
        tittle.text = m_currentData.tittle;
        Text sociatyRank = root.Find("sociatyRank").GetComponent<Text>();

        //没有排名
        if (data.CurrentRanking.Equals(0))
        {
            sociatyRank.text = ColorTools.HandlerTextAddColor(new Color(1, 1, 1), Lang.get("PersonRankActivityWindow_3"));
        }
        else
        {
            // The label and the rank number are wrapped in two different colour tags and joined
            // into one rich text string.
            string str1 = ColorTools.HandlerTextAddColor(new Color(108/255f, 179/255f, 231/255f), Lang.get("SociatyRankActivityWindow_1"));
            string str2 = ColorTools.HandlerTextAddColor(new Color(137/255f, 175/255f, 102/255f),data.CurrentRanking.ToString()); 
            sociatyRank.text = str1 + str2;
        }

        // The preview button opens the reward tier window with the activity's rank award list,
        // which that window reads as its first start argument.
        AorButton btnInfo = root.Find("previewBtn").GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(btnInfo, () =>
            {
               ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityPreviewAwardWindow, m_currentData.ActivityRankAwardList);
            });
    }

    void RefreshItem(Transform Trns, int index)
    {
        if (m_currentTabIndex == 0)
        {
            SociatyScoreActivityItem ActivityItem = Trns.GetComponent<SociatyScoreActivityItem>();
            if (null == ActivityItem)
            {
                ActivityItem = Trns.gameObject.AddComponent<SociatyScoreActivityItem>();
            }
            ActivityItem.InitView(m_currentData, nowDataList0[index]);
        }
        else if (m_currentTabIndex == 1)
        {
            SociatyScoreRankActivityItem ActivityItem = Trns.GetComponent<SociatyScoreRankActivityItem>();
            if (null == ActivityItem)
            {
                ActivityItem = Trns.gameObject.AddComponent<SociatyScoreRankActivityItem>();
            }
            // Rank rows are cast to SociatyRankData, and the item also receives the short info to
            // decide how its score is shown.
            ActivityItem.InitView(nowDataList1[index] as SociatyRankData, m_ActivityShortInfo);
        }
    }

    void CloseView()
    {
        Destroy(gameObject);
    }
    #endregion

    void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // The new tab is stored before ShowPanel reads it; for town activities ShowPanel then
        // overrides it to 1.
        m_currentTabIndex = index;

        ShowPanel();
    }
}

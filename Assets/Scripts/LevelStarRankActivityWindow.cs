/*
 * Shows a ranking activity: its description and banner image, a per-second countdown, the player's
 * own rank and a scrolling list of the top ranked players. After the activity ends, an award panel
 * replaces the countdown and offers a claim button. OnAwake caches controls, and Initialization
 * takes the ActivityShortInfo from the window's start arguments, binds close and calls ShowPanel.
 * ShowPanel loads the detail data by sid and requests the rank list asynchronously. CountDown runs
 * every second while the object is enabled and switches between the countdown view and the award
 * view. The award panel is built once, and only after both the end of the activity and the arrival
 * of the player's own rank.
 */
using RedPointSDK;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using System;
using YoukiaUnity.Common;


class LevelStarRankActivityWindow : GuiTreeController
{
    // UI控件
    AorButton m_btnClose;
    Text m_Desc;
    Text m_DurationCountDown;
    AorImage m_State;
    AorRawImage m_InfoRootImage;
    GameObject m_AwardRoot;
    Text m_GetAwardCountDown;
    Transform m_panel;//显示内容父物体

    MyScrollList m_MyScrollList;//滚动窗口组件类
    List<ActivityRankData> m_ActivityRankDataList;
    List<RankData> m_RankDataList;
    ActivityDataLevelStarRank m_currentData;

    Transform m_parent;
    Transform m_Transform;

    /// <summary>
    /// Used as the upper end of the rank range 1..MaxCount requested in ShowPanel.
    /// </summary>
    const int MaxCount = 100;//rank展示最大数量
    SelfRankData m_SelfRankData;

    /// <summary>
    /// Guards CountDown so it builds the award panel only once; InitGetAwardRoot then rebuilds
    /// itself after a claim.
    /// </summary>
    bool m_initedGetAwardBtn = false;
    ActivityShortInfo m_ActivityShortInfo;
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
        m_Transform = transform;
        m_InfoRootImage = m_Transform.Find("Window#/Panel/InfoRoot").GetComponent<AorRawImage>();
        m_Desc = m_Transform.Find("Window#/Panel/InfoRoot/Desc").GetComponent<Text>();
        m_DurationCountDown = m_Transform.Find("Window#/Panel/InfoRoot/Time/CountDown").GetComponent<Text>();
        m_State = m_Transform.Find("Window#/Panel/InfoRoot/State").GetComponent<AorImage>();
        m_AwardRoot = m_Transform.Find("Window#/Panel/InfoRoot/AwardRoot").gameObject;
        m_GetAwardCountDown = m_Transform.Find("Window#/Panel/InfoRoot/AwardRoot/CountDown").GetComponent<Text>();
        m_panel = m_Transform.Find("Window#/Panel/panel");
        m_MyScrollList = m_panel.Find("ScrollList").GetComponent<MyScrollList>();
    }
    protected override void Initialization()
    {
        base.Initialization();
        // The first start argument is cast with "as", so an argument of another type leaves
        // m_ActivityShortInfo null.
        m_ActivityShortInfo = (ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.LevelStarRankActivityWindow)[0] as ActivityShortInfo);
        m_btnClose =m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        ShowPanel();
    }
    void OnEnable()
    {
        // Starts immediately and repeats every second; the method is found by its string name, so
        // renaming CountDown breaks this silently.
        InvokeRepeating("CountDown", 0, 1f);
    }

    void OnDisable()
    {
        // Stops the ticks while hidden; OnEnable starts them again.
        if (IsInvoking("CountDown"))
        {
            CancelInvoke("CountDown");
        }
    }

    void CountDown()
    {
        // Ticks that come before ShowPanel has loaded the data do nothing.
        if (m_currentData == null)
        {
            return;
        }
        if (m_currentData.ActivityOver)
        {
            m_AwardRoot.gameObject.SetActive(true);
            // m_SelfRankData arrives in the rank callback, so until then each tick retries here
            // while the rest of the award view still updates.
            if (!m_initedGetAwardBtn &&m_SelfRankData!=null)
            {
                m_initedGetAwardBtn = true;
                InitGetAwardRoot();
            }
            m_State.gameObject.SetActive(false);
            m_Transform.Find("Window#/Panel/InfoRoot/Time").gameObject.SetActive(false);
            // Rich text is enabled so any markup in the countdown string is rendered rather than
            // shown literally.
            m_GetAwardCountDown.supportRichText = true;
            m_GetAwardCountDown.text = m_currentData.GetRewardTimeCountDownContent;

        }
        else
        {
            m_Transform.Find("Window#/Panel/InfoRoot/Time").gameObject.SetActive(true);
            m_DurationCountDown.supportRichText = true;
            m_DurationCountDown.text = m_currentData.DurationTimeCountDownContent;
            m_State.gameObject.SetActive(true);
            m_AwardRoot.gameObject.SetActive(false);
        }
    }

    public void SetParent(Transform parent)
    {
        m_parent = parent;
        // Passing false keeps the local layout values instead of preserving the world position
        // under the new parent; scale is then reset to one.
        m_Transform.SetParent(m_parent, false);
        m_Transform.localScale = Vector3.one;
    }
    public void SetActivityShortInfo(ActivityShortInfo info)
    {
        m_ActivityShortInfo = info;
        // The object is renamed to scriptName + "$" + sid, e.g. "X$12" for scriptName "X" and sid
        // 12.
        this.gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
    }

    /// <summary>
    /// 显示面板
    /// </summary>
    void ShowPanel()
    {
        m_currentData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataLevelStarRank>(m_ActivityShortInfo.sid);        
        m_ActivityRankDataList = null;
        m_ActivityRankDataList = new List<ActivityRankData>();
        // Index 1 of IconArray is the banner; an empty string skips loading.
        if (m_currentData.IconArray[1] != "")
        {
            m_InfoRootImage.LoadImage(m_currentData.IconArray[1]);
        }
        m_Desc.text = m_currentData.desc;
        // Refreshes the time fields at once for the new data instead of waiting for the next tick.
        CountDown();
        m_RankDataList = null;
        //玩家排行
        RankModel.Inst.GetActivityDataRankList(RankType.Personal1, m_currentData.sid, 1, MaxCount, (list) =>
        {
            // The first element of the returned list is the player's own rank. It is removed so
            // the scroll indices map only to ranked players.
            m_SelfRankData = list[0] as SelfRankData;
            list.RemoveAt(0);
            m_RankDataList = list;
            ShowRankTop(m_SelfRankData);
            m_MyScrollList.StartUpdataDragInfo(m_RankDataList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/PersonRankItem");
        });
    }

    void ShowRankTop(SelfRankData data)
    {
        Transform top = m_Transform.Find("Window#/Panel/panel/Top");
        Text title =top.Find("tittle").GetComponent<Text>();
        Text myRank = top.Find("myRank").GetComponent<Text>();
        // A ranking of 0 shows its own message instead of a number.
        if (data.CurrentRanking.Equals(0))
        {
            myRank.text = ColorTools.HandlerTextAddColor(new Color(1f, 1f, 1f), Lang.get("CityLevelRankActivityWindow_1"));
        }
        else
        {
            // The label is white and the rank number is in the color (137, 175, 102)/255.
            myRank.text = ColorTools.HandlerTextAddColor(new Color(1f, 1f, 1f), Lang.get("PersonRankActivityWindow_4") + "：")
            + ColorTools.HandlerTextAddColor(new Color(137f / 255f, 175f / 255f, 102f / 255f), data.CurrentRanking.ToString());
        }
        AorButton Preview = top.Find("previewBtn").GetComponent<AorButton>();
        AorButton Help = top.Find("helpBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(Preview, () =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityPreviewAwardWindow, m_currentData.ActivityRankAwardList);
        });
        // Help text comes from the first ActivityConfig whose ScripeType equals this activity's
        // scriptName; its HelpInfo lines are copied into a list for the help window.
        GameUtils.JustAddOneButtonEvent(Help, () =>
        {
            ActivityConfig config = null;
            ActivityConfig[] configs = ConfigManager.Instance.GetConfigDic<ActivityConfig>();
            for (int i = 0; i < configs.Length; i++)
            {
                if (configs[i].ScripeType.Equals(m_currentData.scriptName))
                {
                    config = configs[i];
                    break;
                }
            }
            List<string> strs = new List<string>();
            for (int i = 0; i < config.HelpInfo.Length; i++)
            {
                strs.Add(config.HelpInfo[i]);
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityHelpWindow, strs);
        });
    }

    /// <summary>
    /// 刷新项
    /// </summary>
    /// <param name="Trns"></param>
    /// <param name="index"></param>
    void RefreshItem(Transform Trns, int index)
    {
        // Pooled entries are reused; the component is added only if the entry lacks one.
        PersonRankItem personItem = Trns.GetComponent<PersonRankItem>();
        if (null == personItem)
        {
            personItem = Trns.gameObject.AddComponent<PersonRankItem>();
        }
        personItem.InitView(m_RankDataList[index] as PersonalRankData);
    }

    private void InitGetAwardRoot()
    {
        ActivityRankData data = null;
        // Picks the first band whose inclusive range holds the player's rank. For example, rank 5
        // matches a band with Num0 = 4 and Num1 = 10.
        for (int i = 0; i < m_currentData.ActivityRankAwardList.Count; i++)
        {
            if(m_SelfRankData.CurrentRanking>= m_currentData.ActivityRankAwardList[i].Num0 && m_SelfRankData.CurrentRanking <= m_currentData.ActivityRankAwardList[i].Num1)
            {
                data = m_currentData.ActivityRankAwardList[i];
                break;
            }
        }
        // No matching band, for example when the rank is outside every range, hides the award node
        // completely.
        if (data == null)
        {
            m_AwardRoot.transform.Find("Award").gameObject.SetActive(false);
            return;
        }
        m_AwardRoot.transform.Find("Award").gameObject.SetActive(true);
        List<AwardData> _AwardDataList = data.PreAwardDataList;
        MyScrollList scrollList = m_AwardRoot.transform.Find("Award/ScrollList").GetComponent<MyScrollList>();
        scrollList.StartUpdataDragInfo(_AwardDataList.Count, (Trns, index) =>
        {
            Trns.localScale = Vector3.one * 0.9f;
            ItemPref itemPref = Trns.GetComponent<ItemPref>();
            AwardData temp = _AwardDataList[index];
            // A new ItemData is built from each award's sid and num for display.
            ItemData itemData = ItemData.GetNewItemData(temp.sid, null, temp.num);
            itemPref.SetData(itemData, true, false);
            itemPref.ShowName(false, false);
        }, "TSUprefabs/Common/Items/BagItem");
        AorButton but = m_AwardRoot.transform.Find("Award/Btn").GetComponent<AorButton>();
        Text btnName = but.transform.Find("Text").GetComponent<Text>();
        // State 0 means claimable. A successful claim parses the response at index 2, shows the
        // received items, sets State to 1 and rebuilds this panel, which then shows the claimed
        // label.
        if (m_currentData.State.Equals(0))
        {
            btnName.text = Lang.get("Task_Get");
            GameUtils.JustAddOneButtonEvent(but, () =>
            {
                GameNetBase.getNet<ActivityNet>().Get(m_currentData.sid, 0, 0, (erlArray) =>
               {
                   List<AwardData> list = PlayerModel.Inst.ParseAward(erlArray, 2);
                   GetAwardManager.Instance.ShowGetAwardWindow(list);
                   m_currentData.State = 1;
                   InitGetAwardRoot();
               });
            });
        }
        else if (m_currentData.State.Equals(1))
        {
            btnName.text = Lang.get("Task_HasGet");
            GameUtils.JustAddOneButtonEvent(but, () =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("CityLevelRankActivityWindow_2"));
            });
            but.SetGray(true);
        }
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelStarRankActivityWindow);
    }
}

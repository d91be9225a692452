/*
 * Shows a ranking activity window with a header, a countdown and a ranking list. Initialization
 * reads the activity's short info from the window start arguments, loads the matching detail data
 * by sid, fills the description and header image, and requests a rank list from RankModel. In the
 * rank callback, entry 0 becomes the player's own rank shown in the top bar, and the rest feed a
 * scroll list of PersonRankItem rows. CountDown runs every second between OnEnable and OnDisable
 * and switches the upper panel between a running countdown and, once the activity is over, a
 * reward claim area. InitGetAwardRoot builds that claim area, and a successful claim rebuilds it
 * in the already-claimed state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;
using YKBridge;

class CityLevelRankActivityWindow : GuiTreeController
{

    private AorButton m_btnClose; //关闭按钮

    private Text m_Desc;            //描述
    private Text m_DurationCountDown;
    private AorImage m_State; //按钮图标  （已经领取的图标）
    private AorRawImage m_InfoRootImage; //界面上部分的底图
    private GameObject m_AwardRoot; //领取奖励的根节点
    private Text m_GetAwardCountDown;      //领取的倒计时

    private Transform m_panel;
    private MyScrollList m_MyScrollList; //滚动区

    #region 数据
    private List<ActivityRankData> m_ActivityRankDataList; //活动rank数据
    private List<RankData> m_RankDataList; //服务器rank 数据
    private ActivityDataCityLevelRank m_currentData;
    private Transform m_parent;
    private Transform m_Transform;
    /// <summary>
    /// Passed with 1 to GetActivityDataRankList as the range of the rank list requested in
    /// ShowPanel.
    /// </summary>
    private const int MaxCount = 100;
    private SelfRankData m_SelfRankData; //个人的rank数据
    /// <summary>
    /// Set to true only when the claim area is actually built, so a tick that comes before the
    /// player's rank has arrived does not block a later tick from building it.
    /// </summary>
    private bool m_initedGetAwardBtn; //领取按钮是否被初始化
    private ActivityShortInfo m_ActivityShortInfo;


    #endregion

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter) //是否需要全面屏适配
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
        // The first start argument must be an ActivityShortInfo; otherwise the cast gives null and
        // ShowPanel has no sid to load data with.
        m_ActivityShortInfo = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CityLevelRankActivityWindow)[0] as ActivityShortInfo;
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        ShowPanel();
    }
    protected void OnEnable()
    {
        // Runs CountDown at once and then every second while enabled. Ticks before ShowPanel sets
        // m_currentData are skipped by the null check in CountDown.
        InvokeRepeating("CountDown", 0f, 1f);
    }

    protected void OnDisable()
    {
        if (IsInvoking("CountDown"))
        {
            CancelInvoke("CountDown");
        }
    }

    /// <summary>
    /// Both branches set visibility again on every tick, so the panel follows ActivityOver turning
    /// true while the window is open. Running shows the duration countdown and the state icon; over
    /// shows the claim area and its countdown.
    /// </summary>
    private void CountDown()
    {
        if (m_currentData == null)
        {
            return;
        }
        if (m_currentData.ActivityOver)
        {
            m_AwardRoot.gameObject.SetActive(true);
            // m_SelfRankData arrives in the asynchronous rank callback, so ActivityOver may
            // already be true before it exists; building waits for both.
            if (!m_initedGetAwardBtn && m_SelfRankData != null)
            {
                m_initedGetAwardBtn = true;
                InitGetAwardRoot();
            }
            m_State.gameObject.SetActive(false);
            // The Time node is looked up by path on each tick rather than cached.
            m_Transform.Find("Window#/Panel/InfoRoot/Time").gameObject.SetActive(false);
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
        m_Transform.SetParent(m_parent, false);
        m_Transform.localScale = Vector3.one;
    }
    public void SetActivityShortInfo(ActivityShortInfo info)
    {
        // Initialization also assigns m_ActivityShortInfo from the window start arguments. The
        // GameObject is renamed as scriptName$sid.
        m_ActivityShortInfo = info;
        gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
    }



    //界面刷新
    private void ShowPanel()
    {
        //赋值 
        m_currentData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataCityLevelRank>(m_ActivityShortInfo.sid);
        m_ActivityRankDataList = null; //清空缓存数据
        m_ActivityRankDataList = new List<ActivityRankData>();
        // IconArray needs at least two entries; index 1 is the header image, and an empty string
        // skips loading it.
        if (m_currentData.IconArray[1] != "")
        {
            m_InfoRootImage.LoadImage(m_currentData.IconArray[1]);
        }
        //描述
        m_Desc.text = m_currentData.desc;
        //倒计时
        CountDown();
        //删掉第一条数据 --- 第一条数据为个人数据  单独处理

        m_RankDataList = null;
        // The callback removes the player's own entry from the list, so scroll index 0 maps to the
        // first ranked row. For example, 11 returned entries give 10 scroll rows, and row 0 shows
        // what was entry 1.
        RankModel.Inst.GetActivityDataRankList(RankType.Personal1, m_currentData.sid, 1, MaxCount, (list) =>
        {
            //服务器数据
            m_SelfRankData = list[0] as SelfRankData;
            //删除个人 ***现在作为标题了
            list.RemoveAt(0);
            //赋值
            m_RankDataList = list;
            //显示自己的排名
            ShowRankTop(m_SelfRankData);
            //初始化滚动区
            m_MyScrollList.StartUpdataDragInfo(m_RankDataList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/PersonRankItem", 0);
        });
    }
    //显示自己的排名和帮派
    private void ShowRankTop(SelfRankData data)
    {
        Transform topTransform = m_Transform.Find("Window#/Panel/panel/Top");
        Text tittle = topTransform.Find("tittle").GetComponent<Text>();
        Text myRank = topTransform.Find("myRank").GetComponent<Text>();
        // A ranking of 0 is shown as the localized not-ranked text in white. Any other value is
        // shown as a white label followed by the number in green.
        if (data.CurrentRanking.Equals(0))
        {
            myRank.text = ColorTools.HandlerTextAddColor(new Color(1.000f, 1.000f, 1.000f), Lang.get("CityLevelRankActivityWindow_1"));
        }
        else
        {
            myRank.text = ColorTools.HandlerTextAddColor(new Color(1.000f, 1.000f, 1.000f), Lang.get("PersonRankActivityWindow_4") + "：") +
                      ColorTools.HandlerTextAddColor(new Color(0.5372549f, 0.6862745f, 0.400f), data.CurrentRanking.ToString());
        }

        AorButton preview = topTransform.Find("previewBtn").GetComponent<AorButton>(); //预览按钮
        AorButton help = topTransform.Find("helpBtn").GetComponent<AorButton>(); //帮助按钮
        GameUtils.JustAddOneButtonEvent(preview, () =>
        {
            // The preview window receives the whole tier list of rank awards.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityPreviewAwardWindow, m_currentData.ActivityRankAwardList);
        });
        GameUtils.JustAddOneButtonEvent(help, () =>
        {
            // Keeps the first ActivityConfig whose ScripeType equals the activity's scriptName;
            // such a config must exist, because its HelpInfo is read next.
            ActivityConfig _ActivityConfig = null;
            ActivityConfig[] activityConfigArray = ConfigManager.Instance.GetConfigDic<ActivityConfig>();
            for (int i = 0; i < activityConfigArray.Length; i++)
            {
                if (activityConfigArray[i].ScripeType.Equals(m_currentData.scriptName))
                {
                    _ActivityConfig = activityConfigArray[i];
                    break;
                }
            }
            List<string> _HelpList = new List<string>();
            for (int i = 0; i < _ActivityConfig.HelpInfo.Length; i++)
            {
                _HelpList.Add(_ActivityConfig.HelpInfo[i]);
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityHelpWindow, _HelpList);
        });
    }

    /// <summary>
    /// Reuses the PersonRankItem on a pooled row, or adds one if missing. index is into
    /// m_RankDataList, which no longer holds the player's entry, and each entry is cast to
    /// PersonalRankData.
    /// </summary>
    private void RefreshItem(Transform Trns, int index)
    {
        PersonRankItem dropDownData = Trns.GetComponent<PersonRankItem>();
        if (null == dropDownData)
        {
            dropDownData = Trns.gameObject.AddComponent<PersonRankItem>();
        }
        dropDownData.InitView(m_RankDataList[index] as PersonalRankData);
    }


    //初始化领取界面
    private void InitGetAwardRoot()
    {
        //获得可以领取的奖励Data
        ActivityRankData _awardDataList = null;
        // Picks the first tier whose inclusive range Num0..Num1 contains the player's ranking. For
        // example, ranking 7 with tiers 1–3 and 4–10 selects the 4–10 tier.
        for (int i = 0; i < m_currentData.ActivityRankAwardList.Count; i++)
        {
            if (m_SelfRankData.CurrentRanking >= m_currentData.ActivityRankAwardList[i].Num0 && m_SelfRankData.CurrentRanking <= m_currentData.ActivityRankAwardList[i].Num1)
            {
                _awardDataList = m_currentData.ActivityRankAwardList[i];
                break;
            }
        }
        // Without a matching tier, the award area is hidden and the claim button is left as it
        // was.
        if (_awardDataList == null)
        {
            m_AwardRoot.transform.Find("Award").gameObject.SetActive(false);//如果没上榜则隐藏奖励区域
            return;
        }
        else
        {
            m_AwardRoot.transform.Find("Award").gameObject.SetActive(true);
        }
        //奖励物品数据
        List<AwardData> _AwardDataList = _awardDataList.PreAwardDataList;
        //滚动区
        MyScrollList _MyScrollList = m_AwardRoot.transform.Find("Award/ScrollList").GetComponent<MyScrollList>();
        _MyScrollList.StartUpdataDragInfo(_AwardDataList.Count, (Trns, index) =>
        {
            // Each award cell is scaled to 0.9 and is expected to carry an ItemPref from the
            // BagItem prefab.
            Trns.localScale = Vector3.one * 0.9f;
            ItemPref _ItemPref = Trns.GetComponent<ItemPref>();
            AwardData _TaskAwardData = _AwardDataList[index];
            ItemData itemData = ItemData.GetNewItemData(_TaskAwardData.sid, null, _TaskAwardData.num);
            _ItemPref.SetData(itemData);
            _ItemPref.ShowName(false);
        }, "TSUprefabs/Common/Items/BagItem");

        //领取按钮
        AorButton awardBtn = m_AwardRoot.transform.Find("Award/Btn").GetComponent<AorButton>();
        Text awardBtnText = awardBtn.transform.Find("Text").GetComponent<Text>();



        // doing means claimable, canReceived means already claimed here. Any other state leaves
        // the button text and handler unchanged.
        if (m_currentData.State.Equals(CollectState.doing))
        {
            awardBtnText.text = Lang.get("Task_Get");
            GameUtils.JustAddOneButtonEvent(awardBtn, () =>//按钮事件：领取奖励
            {
                // On reply, the awards are parsed and shown, State is set to canReceived locally,
                // and the area is rebuilt so it takes the already-claimed branch.
                GameNetBase.getNet<ActivityNet>().Get(m_currentData.sid, 0, 0, (erlArray) =>
               {
                   List<AwardData> awardDataList = PlayerModel.Inst.ParseAward(erlArray, 2);
                   GetAwardManager.Instance.ShowGetAwardWindow(awardDataList);
                   m_currentData.State = CollectState.canReceived;
                   InitGetAwardRoot();
               });
            });
        }
        else if (m_currentData.State.Equals(CollectState.canReceived))
        { //已经领取奖励
            awardBtnText.text = Lang.get("Task_HasGet");
            GameUtils.JustAddOneButtonEvent(awardBtn, () =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("CityLevelRankActivityWindow_2"));
            });
            awardBtn.SetGray(true);
        }
    }
    #region 公共方法
    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CityLevelRankActivityWindow);
    }
    #endregion
}

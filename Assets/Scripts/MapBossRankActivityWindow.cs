/*
 * Shows the ranking for a map-boss activity. Initialization takes the activity's short info from
 * the window manager's start arguments and looks up the detailed activity data. It then fills the
 * description and starts a countdown that re-arms itself every tick, and requests ranks 1 to
 * RankMaxCount. When the rank list arrives, its first element becomes the viewer's own rank at the
 * top of the panel. The remaining rows feed a recycling scroll list whose rows are drawn by
 * MapBossRankActivityItem. The timer callback, the network callback and the row refresh all read
 * the same m_currentData, nowRankList and m_ActivityShortInfo fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaCore;
using AppDto;

class MapBossRankActivityWindow : GuiTreeController
{
    #region 变量
    private AorButton m_btnClose;
    private Text m_Desc;
    private Text m_countDown;
    private AorImage m_State;
    private Transform m_panel;
    private AorRawImage m_InfoRootImage;
    private MyScrollList m_MyScrollList;
    private List<ActivityRankData> nowRankAwardList;
    private List<RankData> nowRankList;
    private ActivityDataSociatyMapBoss m_currentData;

    private Transform m_parent;
    private Transform m_Transform;
    /// <summary>
    /// Upper bound of the rank request in ShowPanel, passed together with 1, so at most 100
    /// positions are asked for.
    /// </summary>
    private const int RankMaxCount = 100;
    private const string ActivityStrId = "";
    #endregion

    #region UI框架

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }

        // Every later Find is relative to this panel, so the prefab hierarchy must match these
        // paths; a missing child makes Find return null and the following GetComponent throw.
        m_Transform = base.transform.Find("Window#/Panel");
        m_InfoRootImage = m_Transform.Find("InfoRoot").GetComponent<AorRawImage>();
        m_Desc = m_Transform.Find("InfoRoot/Desc").GetComponent<Text>();
        m_countDown = m_Transform.Find("InfoRoot/Time/CountDown").GetComponent<Text>();
        m_State = m_Transform.Find("InfoRoot/State").GetComponent<AorImage>();
        m_panel = m_Transform.Find("panel");
        m_MyScrollList = m_panel.Find("ScrollList").GetComponent<MyScrollList>();
    }

    ActivityShortInfo m_ActivityShortInfo;
    protected override void Initialization()
    {
        base.Initialization();
        // The first start argument must be an ActivityShortInfo, because ShowPanel reads its sid
        // at once. Any value set earlier through SetActivityShortInfo is replaced here.
        m_ActivityShortInfo = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBossRankActivityWindow)[0] as ActivityShortInfo;
        ShowPanel();
        m_btnClose = base.transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
    }

    private void CountDown()
    {
        // Unity's overloaded equality makes this true once the window is destroyed, so a pending
        // tick after closing returns without re-arming the timer.
        if (this == null || this.gameObject == null)
        {
            return;
        }
        if (m_currentData == null)
            return;
        // Rich text is enabled before the text is set, so markup in the countdown content is
        // interpreted instead of shown literally.
        m_countDown.supportRichText = true;
        m_countDown.text = m_currentData.DurationTimeCountDownContent;
        // The state icon stays hidden after the activity is over; before that it shows only while
        // State equals 1.
        if (m_currentData.ActivityOver)
        {
            m_State.gameObject.SetActive(false);
        }
        else
        {
            m_State.gameObject.SetActive(m_currentData.State.Equals(1));
        }

        // Removing before adding keeps a single registration when CountDown runs from ShowPanel
        // while a tick is already pending.
        TimerManager.RemoveTimer(CountDown);
        TimerManager.AddTimer(1, CountDown);
    }

    public void SetParent(Transform parent)
    {
        m_parent = parent;
        // Passing false keeps the local layout values, and the scale is reset because a parent
        // change can leave it altered.
        base.transform.SetParent(m_parent, false);
        base.transform.localScale = Vector3.one;
    }

    public void SetActivityShortInfo(ActivityShortInfo info)
    {
        m_ActivityShortInfo = info;
        // The object name becomes scriptName, then "$", then sid, for example "abc$12" for script
        // "abc" and sid 12.
        base.gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
    }

    private void ShowPanel()
    {
        // IconArray must hold at least two entries, since index 1 is read immediately below.
        m_currentData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataSociatyMapBoss>(m_ActivityShortInfo.sid);
        if (m_currentData.IconArray[1] != ActivityStrId)
        {
            m_InfoRootImage.LoadImage(m_currentData.IconArray[1]);
        }
        m_Desc.text = m_currentData.desc;
        CountDown();

        nowRankAwardList = null;
        nowRankList = null;
        // The callback runs later, when the response arrives, so the scroll list is empty until
        // InitRankData is called.
        RankModel.Inst.GetActivityDataRankList(RankType.MapBoss, m_currentData.sid, 1, RankMaxCount, (List<RankData> list) =>
        {
            InitRankData(list);
        });
    }

    private void InitRankData(List<RankData> list)
    {
        // The list must hold at least the self entry. Removing it shifts the rows so scroll index
        // i maps to nowRankList[i]; for example, 11 received entries give the own rank plus 10
        // rows.
        SelfRankData selfRankData = list[0] as SelfRankData;
        list.RemoveAt(0);
        nowRankList = list;
        ShowRankTop(selfRankData);
        // The scroll list is given the row count, the per-row callback and the row prefab path,
        // and it calls RefreshItem with each shown row's index.
        m_MyScrollList.StartUpdataDragInfo(nowRankList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/MapBossRankRankItem");
    }

    private void ShowRankTop(SelfRankData data)
    {
        Transform tf = m_Transform.Find("panel/Top");
        Text rankTitle = tf.Find("tittle").GetComponent<Text>();
        Text myRank = tf.Find("myRank").GetComponent<Text>();

        //我的排名
        if (data.CurrentRanking.Equals(0))
        {
            myRank.text = ColorTools.HandlerTextAddColor(new Color(1f, 1f, 1f), Lang.get("CityLevelRankActivityWindow_1"));
        }
        else
        {
            myRank.text = ColorTools.HandlerTextAddColor(new Color(1f, 1f, 1f), Lang.get("PersonRankActivityWindow_4") + "：") +
                ColorTools.HandlerTextAddColor(new Color(137f / 255f, 175f / 255f, 102f / 255f), data.CurrentRanking.ToString());
        }

        AorButton previewBtn = tf.Find("previewBtn").GetComponent<AorButton>();
        AorButton helpBtn = tf.Find("helpBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(previewBtn, delegate
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityPreviewAwardWindow, m_currentData.ActivityRankAwardList);
        });

        GameUtils.JustAddOneButtonEvent(helpBtn, delegate
        {
            // Takes the first config whose ScripeType equals this activity's scriptName and copies
            // its HelpInfo lines into the list passed to the help window.
            ActivityConfig activityConfig = null;
            ActivityConfig[] acCofngDic = ConfigManager.Instance.GetConfigDic<ActivityConfig>();
            for (int i = 0; i < acCofngDic.Length; i++)
            {
                if (acCofngDic[i].ScripeType.Equals(m_currentData.scriptName))
                {
                    activityConfig = acCofngDic[i];
                    break;
                }
            }
            List<string> helpList = new List<string>();
            for (int i = 0; i < activityConfig.HelpInfo.Length; i++)
            {
                helpList.Add(activityConfig.HelpInfo[i]);
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityHelpWindow, helpList);
        });
    }

    private void RefreshItem(Transform Trns, int index)
    {
        // Pooled rows come from the prefab, so the item component is added on the first use of a
        // row and reused afterwards; each rank entry is cast to MapBossRankData.
        MapBossRankActivityItem item = Trns.GetComponent<MapBossRankActivityItem>();
        if (null == item)
        {
            item = Trns.gameObject.AddComponent<MapBossRankActivityItem>();
        }
        item.InitView((nowRankList[index] as MapBossRankData), m_ActivityShortInfo);
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBossRankActivityWindow);
    }
    #endregion
}

/// <summary>
/// Draws one row of the map-boss rank list: the rank badge or number, the country tag, the guild
/// name and the score.
/// </summary>
public class MapBossRankActivityItem : MonoBehaviour
{
    #region UI组件
    private AorImage m_rankImg;
    private Text m_rankText;
    private Text m_countryName;
    private Text m_sociatyName;
    private Text m_score;
    private Transform m_Transform;

    #endregion

    #region UI框架

    void Awake()
    {
        m_Transform = base.transform;
        m_rankImg = m_Transform.Find("rank/img").GetComponent<AorImage>();
        m_rankText = m_Transform.Find("rank/Text").GetComponent<Text>();
        m_countryName = m_Transform.Find("country").GetComponent<Text>();
        m_sociatyName = m_Transform.Find("sociatyName").GetComponent<Text>();
        m_score = m_Transform.Find("Score").GetComponent<Text>();
    }

    #endregion
    #region 数据处理

    public void InitView(MapBossRankData data, ActivityShortInfo info)
    {
        // Orders 1 to 3 clear the text and load the sprite "RankOrder_" plus the order, so order 2
        // loads RankOrder_2. Order 4 and above clear the image and print the number, so order 7
        // shows "7".
        if (data.Order < 4)
        {
            m_rankText.text = "";
            m_rankImg.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + data.Order, null, "Ui/TagIcon/TagIcon4");
        }
        else
        {
            m_rankImg.LoadImage();
            m_rankText.text = data.Order.ToString();
        }

        // The country name is wrapped in brackets and tinted with the colour that GameUtils
        // returns for the same country value.
        string instr = "[" + GameUtils.GetCountryName(data.country) + "]";
        Color col = GameUtils.GetCountryNameColor(data.country);
        m_countryName.text = ColorTools.HandlerTextAddColor(col, instr);

        m_sociatyName.text = data.sociatyName;
        ActivityConfig activityConfig = ConfigManager.Instance.GetConfigFromDic<ActivityConfig>(8);
        // The score is num formatted by ResCountToString with false as its second argument.
        m_score.text = GameUtils.ResCountToString(data.num, false);
    }
    #endregion
}

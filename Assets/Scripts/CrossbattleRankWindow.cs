/*
 * Cross-battle ranking window with two tab bars: the right tabs pick the rank type and the top
 * tabs pick personal or union ranking. Season and round start from CrossBattleModel's current
 * values, and the round can later change through UpdateSelectRound. Each change calls UpdateView,
 * which shows one of the two sub-panels, hides the other, makes that panel fetch its list and
 * refreshes the round's time text. A global state-change event refreshes the round selector while
 * the window is open.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.Resource;
using YoukiaCore;
using YoukiaUnity;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;

/// <summary>
/// Crossbattle rank.
/// </summary>
public class CrossBattleRankWindow : GuiTreeController
{
    /// <summary>
    /// Order matters: OnRightTagChange casts the tag index to CrossBattleRankType, so entry i must
    /// describe rank type i.
    /// </summary>
    private string[] m_nRankTagNameList = new string[]{
        Lang.get("CrossBattleRank_RankType_1"),
        Lang.get("CrossBattleRank_RankType_2"),
        Lang.get("CrossBattleRank_RankType_3")
    };
    /// <summary>
    /// OnTagChange casts the tag index to CrossBattleRankSourceType, so this order must match that
    /// enum.
    /// </summary>
    private string[] m_nUnitTagNameList = new string[]{
        Lang.get("CrossBattleRank_SourceType_1"),
        Lang.get("CrossBattleRank_SourceType_2")
    };

    private AorButton m_btnClose;
    private GameObject m_objTime;
    private Text m_txtTime;
    private PageTagManager m_kTopPageTagManager;
    private PageTagManager m_kRightPageTagManager;
    private CrossBattleRankWindow_Personal m_kPersonalRank;
    private CrossBattleRankWindow_Union m_kUnionRank;
    private CrossBattleRankWindow_RoundSelect m_kRoundSelect;
    private CrossBattleRankType m_nRankType;
    private CrossBattleRankSourceType m_nSourceRankType;

    /// <summary>
    /// Round currently shown; it starts at CurGroundOrder and is replaced by UpdateSelectRound.
    /// </summary>
    private int m_nCurRound;
    private int m_nCurSeason;

    public override void OnAwake()
    {
        base.OnAwake();
        if(CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
        InitComponent();
        // Season and round must be set before the first UpdateView because both are passed into
        // the rank requests.
        m_nCurSeason = CrossBattleModel.Inst.CurSeasonOrder;
        m_nCurRound = CrossBattleModel.Inst.CurGroundOrder;
        UpdateView();
        m_kRoundSelect.UpdateView();
        // Removed again in OnDestroy; the two calls must stay paired so a destroyed window keeps
        // no handler.
        Main.Inst.GlobalEvent.AddEvent(eName.CrossBattleStateChange, OnReceiveRoundChange);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.CrossBattleStateChange, OnReceiveRoundChange);
    }

    private void InitComponent()
    {
        var objWgt = GameUtils.GetChild(gameObject, "Window#");
		m_btnClose = GameUtils.GetChild<AorButton>(objWgt, "closeBtn");
		m_btnClose.onClick.AddListener(OnBtnCloseClick);
		var param = new List<string>(m_nRankTagNameList);
		m_kRightPageTagManager = GameUtils.GetChild<PageTagManager>(objWgt, "RightPageTagPref");
		m_kRightPageTagManager.InitData(param, OnRightTagChange, null, new Vector3(0, -75), 0, false,"Ui/TagIcon/TagIcon2_RGB");

		var param2 = new List<string>(m_nUnitTagNameList);
        m_kTopPageTagManager = GameUtils.GetChild<PageTagManager>(objWgt, "Panel/TopPageTagPref");
        m_kTopPageTagManager.InitTopPageTag_V2(param2, OnTagChange, 0);
        var unionRankObj = GameUtils.GetChild(objWgt, "Panel/UnionRank");
        m_kUnionRank = new CrossBattleRankWindow_Union(unionRankObj, this);
        var personalRankObj = GameUtils.GetChild(objWgt, "Panel/PersonalRank");
        m_kPersonalRank = new CrossBattleRankWindow_Personal(personalRankObj, this);
        var selectRound = GameUtils.GetChild(objWgt, "Panel/RoundSelect");
        m_kRoundSelect = new CrossBattleRankWindow_RoundSelect(selectRound, this);
        m_txtTime = GameUtils.GetChild<Text>(objWgt, "Panel/InfoRoot/Time/CountDown");
        // The seen flag lives in player prefs, so the red-point update is dispatched only on the
        // first visit.
        if (!PlayerPrefsManager.Instance.GetCrossBattleRankWindowHasLooked())
        {
            PlayerPrefsManager.Instance.SetCrossBattleRankWindowHasLooked();
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CrossBattleRank_RedPointUpdate);
        }
    }

    private void OnReceiveRoundChange(params object[] args)
    {
        m_kRoundSelect.UpdateView();
    }

    private void OnRightTagChange(int index, GameObject objOld, GameObject objNew)
    {
        // For example, the third right tab gives index 2, which becomes the rank type with value
        // 2.
        m_nRankType = (CrossBattleRankType)index;
        UpdateView();
    }

    private void OnTagChange(int index, GameObject objOld, GameObject objNew)
    {
        m_nSourceRankType = (CrossBattleRankSourceType)index;
        UpdateView();
    }

    /// <summary>
    /// Public so the round selector can change the round; the list is then fetched again with the
    /// current tabs.
    /// </summary>
    public void UpdateSelectRound(int round)
    {
        m_nCurRound = round;
        UpdateView();
    }

    private void UpdateView()
    {
        // If the source type is neither value, no panel changes, but the time text is still
        // refreshed.
        if (m_nSourceRankType == CrossBattleRankSourceType.Person)
        {
            m_kPersonalRank.Show();
            m_kPersonalRank.UpdateView(m_nRankType, m_nCurSeason, m_nCurRound);
            m_kUnionRank.Hide();
        }
        else if (m_nSourceRankType == CrossBattleRankSourceType.Union)
        {
            m_kUnionRank.Show();
            m_kUnionRank.UpdateView(m_nRankType, m_nCurSeason, m_nCurRound);
            m_kPersonalRank.Hide();
        }
        UpdateTimeDesc();
    }

    private void UpdateTimeDesc()
    {
        var roundData = CrossBattleModel.Inst.GetRoundData(m_nCurRound);
        // When no data exists for the round, the time text keeps its previous content.
        if (roundData != null)
        {
            var strStart = GameUtils.GetTimeDescExtra(roundData.OpenTime);
            var strEnd = GameUtils.GetTimeDescExtra(roundData.EndTime);
            m_txtTime.text = Lang.get("CrossBattleRank_RoundTime", strStart, strEnd);
        }
    }

    private void OnBtnCloseClick()
    {
        // Closing goes through the window manager; OnDestroy then removes the event listener.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossBattleRankWindow);
    }
}

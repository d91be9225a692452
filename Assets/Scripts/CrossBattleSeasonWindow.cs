/*
 * Shows cross-server battle season results for a chosen season and round, with a ranking panel, an
 * occupied-territory panel and help text for rewards. Initialization finds the child widgets and
 * builds the sub-panels, sets the selection to the model's current season and round, then
 * UpdateView pushes that pair to the ranking and territory panels. Each of those panels asks
 * CrossBattleSeasonModel for data through a callback, keeps the result and restarts a
 * MyScrollList, which fills pooled rows through the item classes at the bottom. UpdateSelectSeason
 * and UpdateSelectRound change the selection and trigger the same refresh, and the ranking panel
 * switches which help button the window shows.
 */
using YoukiaCore;
using System;
using YoukiaUnity.GUI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
/// 文 件 名:    CrossBattleSeasonWindow.cs
/// 描    述:    跨服战赛季界面

public class CrossBattleSeasonWindow : GuiTreeController
{
    private Text m_txtSeason;
    private Text m_txtRound;
    /// <summary>
    /// Status markers for the selected pair; UpdateView turns on exactly one of these two.
    /// </summary>
    private GameObject m_objState_Progressing;
    private GameObject m_objState_Over;
    /// <summary>
    /// Row holding the open and close times; shown only for the model's current season and round
    /// when round data exists.
    /// </summary>
    private GameObject m_objTime;
    private Text m_txtTimeDesc;

    private AorButton m_btnClose;
    private AorButton m_btnGroupRank;
    private AorButton m_btnPersonalRank;
    private AorButton m_btnAward;

    /// <summary>
    /// Sub-panels built in InitComponent, each given this window as its parent.
    /// </summary>
    private CrossBattleSeasonWindow_FightInfo m_kFightInfo;
    private CrossBattleSeasonWindow_GroupRank m_kGroupRank;
    private CrossBattleSeasonWindow_RoundSelect m_kRoundSelect;
    private CrossBattleSeasonWindow_SeasonSelect m_kSeasonSelect;

    private AorButton m_btnPersonalHelp;
    private AorButton m_btnUnionHelp;
    private AorButton m_btnHelpHide;
    private GameObject m_objHelpDesc;
    private GameObject m_objHelpDesc_1;
    private GameObject m_objHelpDesc_2;

    /// <summary>
    /// Set from the model in InitData and changed by UpdateSelectSeason and UpdateSelectRound;
    /// UpdateView compares both values with the model's current ones to choose between the ongoing
    /// and over states.
    /// </summary>
    private int m_nCurSelectSeason; // 当前选择的赛季
    private int m_nCurSelectRound; // 当前选择的轮次

    #region 系统函数
    public override void OnAwake()
    {
        base.OnAwake();
        // On devices that need adapting, the "Window#" rect is handed to CommonModel to be
        // re-centred.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// InitComponent must run first, because InitData calls InitView on the selectors it creates,
    /// and UpdateView writes to the texts and sub-panels it finds.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        InitComponent();
        InitData();

        UpdateView();
    }

    /// <summary>
    /// Only forwards to the base class; button listeners are not removed here.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    #endregion

    #region Init
    /// <summary>
    /// Every path below must match the prefab hierarchy under "Window#". The results are used
    /// without null checks, so a renamed node stops initialization at that line.
    /// </summary>
    private void InitComponent()
    {
        GameObject objContent = GameUtils.GetChild(gameObject, "Window#");
        // 组合排名
        GameObject objGroupRank = GameUtils.GetChild(objContent, "GroupRank");
        m_kGroupRank = new CrossBattleSeasonWindow_GroupRank(objGroupRank, this);

        // 战况
        GameObject objFightInfo = GameUtils.GetChild(objContent, "FightInfo");
        m_kFightInfo = new CrossBattleSeasonWindow_FightInfo(objFightInfo, this);

        // 轮次选择
        GameObject objRoundSelect = GameUtils.GetChild(objContent, "RoundSelect");
        m_kRoundSelect = new CrossBattleSeasonWindow_RoundSelect(objRoundSelect, this);

        // 赛季选择
        GameObject objSeasonSelect = GameUtils.GetChild(objContent, "SeasonSelect");
        m_kSeasonSelect = new CrossBattleSeasonWindow_SeasonSelect(objSeasonSelect, this);

        m_btnClose = GameUtils.GetChild<AorButton>(objContent, "closeBtn");
        m_btnClose.onClick.AddListener(OnBtnCloceClick);

        m_btnGroupRank = GameUtils.GetChild<AorButton>(objContent, "RightBtns/Btn_GroupScore");
        m_btnGroupRank.onClick.AddListener(OnBtnGroupRankClick);

        m_btnPersonalRank = GameUtils.GetChild<AorButton>(objContent, "RightBtns/Btn_PersonalScore");
        m_btnPersonalRank.onClick.AddListener(OnBtnPersonalRankClick);

        m_btnAward = GameUtils.GetChild<AorButton>(objContent, "RightBtns/Btn_Award");
        m_btnAward.onClick.AddListener(OnBtnAwardClick);

        m_txtSeason = GameUtils.GetChild<Text>(objContent, "Info/Txt_Season");
        m_txtRound = GameUtils.GetChild<Text>(objContent, "Info/Txt_Round");
        m_objState_Progressing = GameUtils.GetChild(objContent, "Info/Img_State");
        m_objState_Over = GameUtils.GetChild(objContent, "Info/Img_State_Over");
        m_objTime = GameUtils.GetChild(objContent, "Info/Time");
        m_txtTimeDesc = GameUtils.GetChild<Text>(objContent, "Info/Time/Txt_Time");

        // The two help buttons sit under the GroupRank node, not under "Window#", and only one of
        // them is visible at a time.
        m_btnPersonalHelp = GameUtils.GetChild<AorButton>(objGroupRank, "Btn_Info_Personal");
        m_btnPersonalHelp.onClick.AddListener(ShowPersonalAwardDesc);

        m_btnUnionHelp = GameUtils.GetChild<AorButton>(objGroupRank, "Btn_Info_Union");
        m_btnUnionHelp.onClick.AddListener(ShowUnionAwardDesc);

        // "Help" is both the dismiss button and the container for the descriptions, so a click
        // anywhere on the shown help hides it again.
        m_btnHelpHide = GameUtils.GetChild<AorButton>(objContent, "Help");
        m_btnHelpHide.onClick.AddListener(HideAwardDesc);

        m_objHelpDesc = GameUtils.GetChild(objContent, "Help");
        m_objHelpDesc_1 = GameUtils.GetChild(m_objHelpDesc, "Help_1");
        m_objHelpDesc_2 = GameUtils.GetChild(m_objHelpDesc, "Help_2");
    }

    /// <summary>
    /// The starting selection is the model's current season and round, with CurGroundOrder used as
    /// the round number. The selectors are initialised only after it is set.
    /// </summary>
    private void InitData()
    {
        m_nCurSelectSeason = CrossBattleModel.Inst.CurSeasonOrder;
        m_nCurSelectRound = CrossBattleModel.Inst.CurGroundOrder;

        m_kSeasonSelect.InitView();
        m_kRoundSelect.InitView();
    }
    #endregion

    #region View
    /// <summary>
    /// Writes the selected numbers and forwards them to both data panels, which fetch their own
    /// data. It then picks a state. For example, if the model is on season 3 round 2, selecting 3/2
    /// shows "progressing" with times, while 3/1 or 2/2 shows "over" and hides the time row.
    /// </summary>
    private void UpdateView()
    {
        m_txtRound.text = m_nCurSelectRound.ToString();
        m_txtSeason.text = m_nCurSelectSeason.ToString();

        m_kGroupRank.UpdateSeasonAndRound(m_nCurSelectSeason, m_nCurSelectRound);
        m_kFightInfo.UpdateSeasonAndRound(m_nCurSelectSeason, m_nCurSelectRound);
        if (m_nCurSelectSeason == CrossBattleModel.Inst.CurSeasonOrder && m_nCurSelectRound == CrossBattleModel.Inst.CurGroundOrder)
        {
            m_objState_Progressing.SetActive(true);
            m_objState_Over.SetActive(false);

            // Round data is looked up by round number alone. Null data hides the time row but
            // keeps the progressing marker.
            CrossBattleRound data = CrossBattleModel.Inst.GetRoundData(m_nCurSelectRound);
            if (data != null)
            {
                string beginTime = GameUtils.GetTimeDescExtra(data.OpenTime);
                string endTime = GameUtils.GetTimeDescExtra(data.EndTime);
                // The localized template receives the begin time and then the end time as its two
                // arguments.
                m_txtTimeDesc.text = Lang.get("CrossBattleSeason_TimeDesc", beginTime, endTime);
                m_objTime.SetActive(true);
            }
            else
            {
                m_objTime.SetActive(false);
            }
        }
        else
        {
            m_objState_Progressing.SetActive(false);
            m_objState_Over.SetActive(true);
            m_objTime.SetActive(false);
        }
    }
    #endregion

    #region Event
    /// <summary>
    /// A season earlier than the current one always opens at round 1. The current or a later season
    /// opens at the model's current round. With current season 3 on round 4, picking 2 gives round
    /// 1 and picking 3 gives round 4.
    /// </summary>
    public void UpdateSelectSeason(int season)
    {
        m_nCurSelectSeason = season;
        if (season < CrossBattleModel.Inst.CurSeasonOrder)
        {
            m_nCurSelectRound = 1;
        }
        else
        {
            m_nCurSelectRound = CrossBattleModel.Inst.CurGroundOrder;
        }

        // The round selector is refreshed with the new pair before the main view refreshes.
        m_kRoundSelect.UpdateView(m_nCurSelectSeason, m_nCurSelectRound);

        UpdateView();
    }

    /// <summary>
    /// Changes only the round and keeps the selected season.
    /// </summary>
    public void UpdateSelectRound(int round)
    {
        m_nCurSelectRound = round;

        UpdateView();
    }

    /// <summary>
    /// The group button opens the rank panel with the Union source type, and the personal button
    /// uses Person.
    /// </summary>
    private void OnBtnGroupRankClick()
    {
        CrossBattleSeasonModel.Instance.OpenRankPanel(CrossBattleRankSourceType.Union);
    }

    private void OnBtnPersonalRankClick()
    {
        CrossBattleSeasonModel.Instance.OpenRankPanel(CrossBattleRankSourceType.Person);
    }

    private void OnBtnAwardClick()
    {
        CrossBattleSeasonModel.Instance.OpenAwardPanel();
    }

    /// <summary>
    /// Called by the ranking panel on its personal tab so that only the personal help button shows.
    /// </summary>
    public void ShowPersonalHelpBtn()
    {
        m_btnPersonalHelp.gameObject.SetActive(true);
        m_btnUnionHelp.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called by the ranking panel on its union tab; mirrors ShowPersonalHelpBtn.
    /// </summary>
    public void ShowUnionHelpBtn()
    {
        m_btnPersonalHelp.gameObject.SetActive(false);
        m_btnUnionHelp.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the help container with only the first description visible.
    /// </summary>
    private void ShowPersonalAwardDesc()
    {
        m_objHelpDesc.SetActive(true);
        m_objHelpDesc_1.SetActive(true);
        m_objHelpDesc_2.SetActive(false);
    }

    /// <summary>
    /// Opens the help container with only the second description visible.
    /// </summary>
    private void ShowUnionAwardDesc()
    {
        m_objHelpDesc.SetActive(true);
        m_objHelpDesc_1.SetActive(false);
        m_objHelpDesc_2.SetActive(true);
    }

    /// <summary>
    /// Hiding the container is enough, because each Show method sets both child descriptions again.
    /// </summary>
    private void HideAwardDesc()
    {
        m_objHelpDesc.SetActive(false);
    }

    /// <summary>
    /// Closes the window through the window manager using this window's type key.
    /// </summary>
    private void OnBtnCloceClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossBattleSeasonWindow);
    }
    #endregion
}


/// <summary>
/// Lists what unions occupied in the selected season and round. Tab 0 shows cities and tab 1 shows
/// resource points, and both fill the same scroll list and row prefab.
/// </summary>
public class CrossBattleSeasonWindow_FightInfo
{
    private GameObject m_objWgt;
    private CrossBattleSeasonWindow m_parent;
    private PageTagManager m_kPageTagManager;
    /// <summary>
    /// One title per tab, indexed by tab index and filled from "UnionRank/Title/1" and "/2".
    /// </summary>
    private GameObject[] m_objTitle = new GameObject[2];
    private MyScrollList m_scrollItem;

    /// <summary>
    /// Tag labels are resolved through Lang once, when this object is constructed.
    /// </summary>
    private string[] m_strTagNames = new string[]
    {
        Lang.get("CrossBattleSeason_FightTagName_1"),
        Lang.get("CrossBattleSeason_FightTagName_2"),
    };

    private ShowTagType m_nCurShowType = ShowTagType.City;
    private int m_nCurSeason; // 赛季
    private int m_nCurRound; // 轮次

    /// <summary>
    /// Result of the latest fetch; the row refresh callbacks index into it.
    /// </summary>
    private CrossBattleSeasonData m_nCurSeasonData = null;

    public CrossBattleSeasonWindow_FightInfo(GameObject obj, CrossBattleSeasonWindow parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        InitComponent();
    }

    private void InitComponent()
    {
        List<string> listTagName = new List<string>(m_strTagNames);
        m_kPageTagManager = GameUtils.GetChild<PageTagManager>(m_objWgt, "TopPageTagPref");
        m_kPageTagManager.InitData(listTagName, OnTagChange, null, new Vector2(156, 0));
        m_scrollItem = GameUtils.GetChild<MyScrollList>(m_objWgt, "ScrollList");
        for (int i = 0; i < 2; i++)
        {
            m_objTitle[i] = GameUtils.GetChild(m_objWgt, "UnionRank/Title/" + (i + 1));
        }
    }

    /// <summary>
    /// The tab index is cast straight to ShowTagType, so the tab order must match the enum order: 0
    /// is City and 1 is Resource. Only the title at that index stays active, and an index outside
    /// 0–1 hides both titles.
    /// </summary>
    private void OnTagChange(int index, GameObject objOld, GameObject objNew)
    {
        m_nCurShowType = (ShowTagType)index;

        for (int i = 0; i < m_objTitle.Length; i++)
        {
            m_objTitle[i].SetActive(i == index);
        }
        UpdateView();
    }

    /// <summary>
    /// Called by the window whenever its selection changes; refetches for the active tab.
    /// </summary>
    public void UpdateSeasonAndRound(int season, int round)
    {
        m_nCurSeason = season;
        m_nCurRound = round;
        UpdateView();
    }

    /// <summary>
    /// Each branch assigns m_nCurSeasonData before restarting the scroll list, because the refresh
    /// callback reads rows from it. The row count is the length of the list that belongs to the
    /// tab.
    /// </summary>
    private void UpdateView()
    {
        if (m_nCurShowType == ShowTagType.City)
        {
            CrossBattleSeasonModel.Instance.GetCrossBattleSeasonCityInfoList(m_nCurSeason, m_nCurRound, (data) =>
            {
                m_nCurSeasonData = data;
                m_scrollItem.StartUpdataDragInfo(m_nCurSeasonData.UnionOccupyCity.Count, RefreshCityItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeaonWindow_MapItem");
            });
        }
        else
        {
            CrossBattleSeasonModel.Instance.GetCrossBattleSeasonResourceInfoList(m_nCurSeason, m_nCurRound, (data) =>
            {
                m_nCurSeasonData = data;
                m_scrollItem.StartUpdataDragInfo(m_nCurSeasonData.UnionOccupyResourceSid.Count, RefreshResourceItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeaonWindow_MapItem");
            });
        }
    }

    /// <summary>
    /// Passes the occupied city id at this row to the row's city mode.
    /// </summary>
    private void RefreshCityItem(Transform obj, int index)
    {
        CrossBattleSeasonWindow_MapItem kItem = obj.GetComponent<CrossBattleSeasonWindow_MapItem>();
        kItem.UpdateMapCityInfo(m_nCurSeason, m_nCurRound, m_nCurSeasonData.UnionOccupyCity[index]);
    }

    /// <summary>
    /// Passes the resource sid at this row to the row's resource mode.
    /// </summary>
    private void RefreshResourceItem(Transform obj, int index)
    {
        CrossBattleSeasonWindow_MapItem kItem = obj.GetComponent<CrossBattleSeasonWindow_MapItem>();
        kItem.UpdateMapResourceInfo(m_nCurSeason, m_nCurRound, m_nCurSeasonData.UnionOccupyResourceSid[index]);
    }

    /// <summary>
    /// Order matches the tab order and is used in the int cast in OnTagChange.
    /// </summary>
    private enum ShowTagType
    {
        City,
        Resource
    }
}

/// <summary>
/// Ranking panel for a season and round. Tab 0 shows player ranks, which can be filtered to union
/// members by a toggle, and any other tab shows union ranks. The panel also tells the parent window
/// which help button to show.
/// </summary>
public class CrossBattleSeasonWindow_GroupRank
{
    private GameObject m_objWgt;
    private CrossBattleSeasonWindow m_parent;
    private PageTagManager m_kPageTagManager;
    private GameObject m_objUnionGroup;
    private MyScrollList m_scrollUnion;
    private GameObject m_objPersonGroup;
    private MyScrollList m_scrollPerosonal;
    private Toggle m_togShowUnionMember;

    private int m_nCurSeason; // 赛季
    private int m_nCurRound; // 轮次
    /// <summary>
    /// Mirrors the toggle; it only affects the personal tab.
    /// </summary>
    private bool m_bOnlyShowUnionMember = false;

    private string[] m_strTagNames = new string[] { Lang.get("CrossBattleSeason_GroupTagName_1"), Lang.get("CrossBattleSeason_GroupTagName_2") };
    private CrossBattleRankSourceType m_nCurSourceType = CrossBattleRankSourceType.Person;
    private CrossBattleSeasonData m_nCurSeasonData = null;

    public CrossBattleSeasonWindow_GroupRank(GameObject obj, CrossBattleSeasonWindow parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        InitComponent();
    }

    private void InitComponent()
    {
        List<string> listTagName = new List<string>(m_strTagNames);
        m_kPageTagManager = GameUtils.GetChild<PageTagManager>(m_objWgt, "TopPageTagPref");
        m_kPageTagManager.InitData(listTagName, OnTagChange, null, new Vector2(156, 0));

        m_objUnionGroup = GameUtils.GetChild(m_objWgt, "UnionRank");
        m_scrollUnion = GameUtils.GetChild<MyScrollList>(m_objUnionGroup, "ScrollList");

        m_objPersonGroup = GameUtils.GetChild(m_objWgt, "PersonalRank");
        m_scrollPerosonal = GameUtils.GetChild<MyScrollList>(m_objPersonGroup, "ScrollList");
        m_togShowUnionMember = GameUtils.GetChild<Toggle>(m_objPersonGroup, "Tog_ShowUnionMember");

        m_togShowUnionMember.onValueChanged.AddListener(OnTogChange);
    }

    /// <summary>
    /// Changing the filter refetches the personal list straight away, even while the union tab is
    /// shown.
    /// </summary>
    private void OnTogChange(bool value)
    {
        m_bOnlyShowUnionMember = value;
        UpdateView();
    }

    /// <summary>
    /// Index 0 maps to Person and any other index maps to Union.
    /// </summary>
    private void OnTagChange(int index, GameObject objOld, GameObject objNew)
    {
        if (index == 0)
        {
            m_nCurSourceType = CrossBattleRankSourceType.Person;
        }
        else
        {
            m_nCurSourceType = CrossBattleRankSourceType.Union;
        }
        UpdateView();
    }

    public void UpdateSeasonAndRound(int season, int round)
    {
        m_nCurSeason = season;
        m_nCurRound = round;
        UpdateView();
    }

    /// <summary>
    /// Every request uses the GroupScore rank type. The personal branch reads UnionMemberRankList
    /// when filtered and PersonalRankList otherwise, and both lists use the same row prefab and
    /// item class. The parent's help button is switched right away, not inside the callback.
    /// </summary>
    private void UpdateView()
    {
        if (m_nCurSourceType == CrossBattleRankSourceType.Person)
        {
            m_objPersonGroup.SetActive(true);
            m_objUnionGroup.SetActive(false);
            if (m_bOnlyShowUnionMember)
            {
                CrossBattleSeasonModel.Instance.GetCrossBattleSeasonPersonRankList(CrossBattleRankType.GroupScore, m_nCurSeason, m_nCurRound, true, (data) =>
                {
                    m_nCurSeasonData = data;
                    m_scrollPerosonal.StartUpdataDragInfo(m_nCurSeasonData.UnionMemberRankList.Count, RefreshUnionMemberItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonWindow_PersonalItem");
                });
            }
            else
            {
                CrossBattleSeasonModel.Instance.GetCrossBattleSeasonPersonRankList(CrossBattleRankType.GroupScore, m_nCurSeason, m_nCurRound, false, (data) =>
                {
                    m_nCurSeasonData = data;
                    m_scrollPerosonal.StartUpdataDragInfo(m_nCurSeasonData.PersonalRankList.Count, RefreshPersonalItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonWindow_PersonalItem");
                });
            }

            m_parent.ShowPersonalHelpBtn();
        }
        else
        {
            m_objPersonGroup.SetActive(false);
            m_objUnionGroup.SetActive(true);
            // The union list has its own scroll view and row prefab, and is shown while the
            // personal group is hidden.
            CrossBattleSeasonModel.Instance.GetCrossBattleSeasonUnionRankList(CrossBattleRankType.GroupScore, m_nCurSeason, m_nCurRound, (data) =>
            {
                m_nCurSeasonData = data;
                m_scrollUnion.StartUpdataDragInfo(m_nCurSeasonData.UnionRankList.Count, RefreshUnionItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonWindow_UnionItem");
            });

            m_parent.ShowUnionHelpBtn();
        }
    }

    /// <summary>
    /// Filtered rows read from UnionMemberRankList, so this callback must stay paired with the
    /// filtered fetch.
    /// </summary>
    private void RefreshUnionMemberItem(Transform obj, int index)
    {
        CrossBattleSeasonWindow_PersonalRankItem kItem = obj.GetComponent<CrossBattleSeasonWindow_PersonalRankItem>();
        kItem.UpdateView(m_nCurSeasonData.UnionMemberRankList[index]);
    }

    private void RefreshPersonalItem(Transform obj, int index)
    {
        CrossBattleSeasonWindow_PersonalRankItem kItem = obj.GetComponent<CrossBattleSeasonWindow_PersonalRankItem>();
        kItem.UpdateView(m_nCurSeasonData.PersonalRankList[index]);
    }

    private void RefreshUnionItem(Transform obj, int index)
    {
        CrossBattleSeasonWindow_UnionRankItem kItem = obj.GetComponent<CrossBattleSeasonWindow_UnionRankItem>();
        kItem.UpdateView(m_nCurSeasonData.UnionRankList[index]);
    }
}

/// <summary>
/// One pooled row prefab that has a City half and a Res half. Each Update method activates its own
/// half and records the season and round that OnHrefClick checks.
/// </summary>
public class CrossBattleSeasonWindow_MapItem : YoukiaUnity.App.MonoSwitch
{
    private GameObject m_objItem;
    private GameObject m_objCity;
    private Text m_txtCityName;
    private AorTextIncSprites m_txtCityLocaliztion;
    private GameObject m_objResource;
    private Text m_txtResourceLv;
    private AorTextIncSprites m_txtResourceLocaliztion;
    private Text m_txtResourceOutput;
    private int m_nCurSeason;
    private int m_nCurRound;

    public override void OnAwake()
    {
        base.OnAwake();
        m_objItem = gameObject;
        m_objCity = GameUtils.GetChild(m_objItem, "City");
        m_txtCityName = GameUtils.GetChild<Text>(m_objCity, "Txt_Name");
        m_txtCityLocaliztion = GameUtils.GetChild<AorTextIncSprites>(m_objCity, "Txt_Localization");
        m_txtCityLocaliztion.onHrefClick.AddListener(OnHrefClick);

        m_objResource = GameUtils.GetChild(m_objItem, "Res");
        m_txtResourceLv = GameUtils.GetChild<Text>(m_objResource, "Txt_Lv");
        m_txtResourceOutput = GameUtils.GetChild<Text>(m_objResource, "Txt_Output");
        m_txtResourceLocaliztion = GameUtils.GetChild<AorTextIncSprites>(m_objResource, "Txt_Localization");
        m_txtResourceLocaliztion.onHrefClick.AddListener(OnHrefClick);
    }

    /// <summary>
    /// The city config is looked up by id. Its two UV coordinates are joined as "x,y" and passed to
    /// ToCoordText to build the clickable location text.
    /// </summary>
    public void UpdateMapCityInfo(int season, int round, long id)
    {
        m_nCurSeason = season;
        m_nCurRound = round;
        var config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(id);
        m_objCity.SetActive(true);
        m_objResource.SetActive(false);
        m_txtCityName.text = config.name;
        m_txtCityLocaliztion.text = GameUtils.ToCoordText(string.Format("{0},{1}", config.UVCoord[0], config.UVCoord[1]));
    }

    /// <summary>
    /// Resource data comes from MapTownModel by sid. When the lookup gives null, the texts keep
    /// whatever they already held.
    /// </summary>
    public void UpdateMapResourceInfo(int season, int round, long sid)
    {
        m_nCurSeason = season;
        m_nCurRound = round;
        m_objCity.SetActive(false);
        m_objResource.SetActive(true);

        var data = MapTownModel.Inst.TownDataS[sid];
        if (data != null)
        {
            // When IsWuCao is true, the config name is shown in place of the "Lv.N" level label.
            if (!data.IsWuCao())
            {
                m_txtResourceLv.text = string.Format("Lv.{0}", data.Lv);
            }
            else
            {
                m_txtResourceLv.text = data.config.name;
            }
            m_txtResourceLocaliztion.text = GameUtils.ToCoordText(string.Format("{0},{1}", data.config.UVCoord[0], data.config.UVCoord[1]));
            m_txtResourceOutput.text = data.GetOutPutStr(data);
        }
    }
    
    /// <summary>
    /// Location links act only for the model's current season and round, so clicks on rows from
    /// past rounds are ignored.
    /// </summary>
    private void OnHrefClick(string link)
    {
        if (m_nCurSeason == CrossBattleModel.Inst.CurSeasonOrder && m_nCurRound == CrossBattleModel.Inst.CurGroundOrder)
        {
            ChatModel.Instance.OnClickSpecFuntion(link);
        }
    }
}

/// <summary>
/// Row for one player's rank, showing name, server and score.
/// </summary>
public class CrossBattleSeasonWindow_PersonalRankItem : YoukiaUnity.App.MonoSwitch
{
    private GameObject m_objItem;
    private AorImage m_imgRank;
    private Text m_txtRank;
    private Text m_txtName;
    private Text m_txtServer;
    private Text m_txtValue;

    public override void OnAwake()
    {
        base.OnAwake();
        m_objItem = gameObject;
        m_imgRank = GameUtils.GetChild<AorImage>(m_objItem, "Img_Rank");
        m_txtRank = GameUtils.GetChild<Text>(m_objItem, "Txt_Rank");
        m_txtName = GameUtils.GetChild<Text>(m_objItem, "Txt_Name");
        m_txtServer = GameUtils.GetChild<Text>(m_objItem, "Txt_Server");
        m_txtValue = GameUtils.GetChild<Text>(m_objItem, "Txt_Value");
    }

    /// <summary>
    /// Ranks of 3 or less show the "RankOrder_{rank}" icon and clear the number text. Higher ranks
    /// show the number, with a digit count d = floor(log10 rank). The font size is 50 − 5d and the
    /// y offset is −18 + 3d. For example, rank 7 gives 50 and −18, rank 25 gives 45 and −15, and
    /// rank 150 gives 40 and −12.
    /// </summary>
    public void UpdateView(CrossBattleSeasonPersonalData data)
    {
        if (data.Rank <= 3)
        {
            m_imgRank.gameObject.SetActive(true);
            m_imgRank.LoadImage("Ui/TagIcon/TagIcon2_RGB", string.Format("RankOrder_{0}", data.Rank), null, "");
            m_txtRank.text = "";
        }
        else
        {
            m_imgRank.gameObject.SetActive(false);
            m_txtRank.text = data.Rank.ToString();
            int lenth = (int)Math.Log10(data.Rank);
            m_txtRank.fontSize = 50 - lenth * 5;
            // x stays at −152 and only y moves with the digit count.
            m_txtRank.transform.localPosition = new Vector3(-152f, -18 + lenth * 3);
        }
        m_txtName.text = data.Name;
        m_txtValue.text = data.Value.ToString();
        m_txtServer.text = data.ServerName;
    }
}

/*
 * Shows the cross-battle results for each round and for the season. On initialization it reads a
 * close callback from the window's start arguments, binds UI children by path, sets one coin icon
 * for all three amount fields, and requests the result data asynchronously. When the data arrives
 * it builds top tabs, and each tab change runs UpdateView to fill in the ranks, score and award
 * amounts for that round or for the whole season. OnDestroy invokes the stored callback, and the
 * help buttons switch between three pages inside one shared help panel.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaCore;
using UnityEngine.UI;

public class CrossBattleResultView : GuiTreeController
{
    /// <summary>
    /// A single resource type serves two purposes: its sprite is loaded beside all three amount
    /// texts, and the player's current count of it fills m_txtCoinNum.
    /// </summary>
    ResType m_nResType = ResType.Res_MysteriousShopCoin;

    AorButton m_btnClose;
    AorButton m_btnRank;
    Text m_txtSeason;
    Text m_txtUnionRank;
    Text m_txtPersonalRank;
    Text m_txtPersonalScore;
    Text m_txtUnionAward;
    Text m_txtPersonalAward;
    Text m_txtCoinNum;

    PageTagManager m_kTopPageTagManager;

    AorButton m_btnHelp_UnionRank;
    AorButton m_btnHelp_PersonalRank;
    AorButton m_btnHelp_PersonalScore;
    GameObject m_objHelpPanel;
    AorButton m_btnHelpHide;
    GameObject m_objHelp_UnionRank;
    GameObject m_objHelp_PersonalRank;
    GameObject m_objHelp_PersonalScore;

    /// <summary>
    /// Tab indices 0 to 2 stand for rounds 1 to 3, and index 3 is the season tab, which exists only
    /// when the ground order is 3.
    /// </summary>
    int m_nCurIndex;
    /// <summary>
    /// This stays null until the GetResultData callback runs, and UpdateView reads it, which is why
    /// the tabs are built only inside that callback.
    /// </summary>
    CrossBattleResultData m_nResultData;
    CallBack m_nCloseCallBack;

    protected override void Initialization()
    {
        base.Initialization();

        object[] first = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CrossBattleResultWindow);
        // The first start argument is cast with as, so a value that is not a CallBack leaves the
        // field null, and OnDestroy then invokes nothing.
        m_nCloseCallBack = first[0] as CallBack;
        InitView();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The callback fires when the window is destroyed, after the base cleanup has run.
        if (m_nCloseCallBack != null)
        {
            m_nCloseCallBack();
        }
    }

    void InitView()
    {
        GameObject objPanel = GameUtils.GetChild(this.gameObject, "Panel");
        m_btnClose = GameUtils.GetChild<AorButton>(objPanel, "Btn_Close");
        m_btnClose.onClick.AddListener(OnBtnCloseClick);
        m_btnRank = GameUtils.GetChild<AorButton>(objPanel, "Btn_Rank");
        m_btnRank.onClick.AddListener(OnBtnRankClick);

        m_btnHelp_UnionRank = GameUtils.GetChild<AorButton>(objPanel, "Info/Btn_Info_UnionRank");
        m_btnHelp_UnionRank.onClick.AddListener(OnBtnHelpUnionRankClick);
        m_btnHelp_PersonalRank = GameUtils.GetChild<AorButton>(objPanel, "Info/Btn_Info_PersonalRank");
        m_btnHelp_PersonalRank.onClick.AddListener(OnBtnHelpPersonalRankClick);
        m_btnHelp_PersonalScore = GameUtils.GetChild<AorButton>(objPanel, "Info/Btn_Info_PersonalScore");
        m_btnHelp_PersonalScore.onClick.AddListener(OnBtnHelpPersonalScoreClick);

        // The "Help" object is both the hide button and the container for the help pages, so a
        // click anywhere on the open panel hides it.
        m_btnHelpHide = GameUtils.GetChild<AorButton>(objPanel, "Help");
        m_btnHelpHide.onClick.AddListener(HideHelpPanel);
        m_objHelpPanel = GameUtils.GetChild(objPanel, "Help");
        m_objHelp_UnionRank = GameUtils.GetChild(m_objHelpPanel, "Help_1");
        m_objHelp_PersonalRank = GameUtils.GetChild(m_objHelpPanel, "Help_2");
        m_objHelp_PersonalScore = GameUtils.GetChild(m_objHelpPanel, "Help_3");

        m_txtSeason = GameUtils.GetChild<Text>(objPanel, "Info/Txt_Season");
        m_txtUnionRank = GameUtils.GetChild<Text>(objPanel, "Info/Txt_UnionRank/Rank");
        m_txtPersonalRank = GameUtils.GetChild<Text>(objPanel, "Info/Txt_PersonalRank/Rank");
        m_txtPersonalScore = GameUtils.GetChild<Text>(objPanel, "Info/Txt_PersonalScore/Rank");
        m_txtUnionAward = GameUtils.GetChild<Text>(objPanel, "Info/Txt_UnionAward/Rank");
        m_txtPersonalAward = GameUtils.GetChild<Text>(objPanel, "Info/Txt_PersonalAward/Rank");
        m_txtCoinNum = GameUtils.GetChild<Text>(objPanel, "Info/Txt_CoinNum/Rank");

        AorImage imgUnionCoin = GameUtils.GetChild<AorImage>(m_txtUnionAward.gameObject, "Image");
        AorImage imgPersonalCoin = GameUtils.GetChild<AorImage>(m_txtPersonalAward.gameObject, "Image");
        AorImage imgCoin = GameUtils.GetChild<AorImage>(m_txtCoinNum.gameObject, "Image");
        imgUnionCoin.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(m_nResType), null, "Ui/Common_New/CommonMat_New");
        imgPersonalCoin.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(m_nResType), null, "Ui/Common_New/CommonMat_New");
        imgCoin.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(m_nResType), null, "Ui/Common_New/CommonMat_New");

        m_kTopPageTagManager = GameUtils.GetChild<PageTagManager>(objPanel, "TopPageTagPref");

        // The tabs are built only after the data is stored, so no tab change can reach UpdateView
        // while m_nResultData is still null.
        CrossBattleSeasonModel.Instance.GetResultData((data) => 
        {
            m_nResultData = data;
            // This flag is set before InitData is called, so InitData sees it during
            // initialization.
            m_kTopPageTagManager.needInitCallBack = true;
            m_kTopPageTagManager.InitData(GetTagNames(), OnTagChange, null, new Vector2(100f, 0f), 0, true, "Ui/TagIcon/TagIcon2_RGB");
        });
    }

    /// <summary>
    /// The number of tabs follows CurGroundOrder. A value of 1 gives one round tab and 2 gives two
    /// round tabs; 3 gives three round tabs and one season tab. For example, with 2 the list holds
    /// the round label for numeral 1 and then for numeral 2, so the tab indices are 0 and 1.
    /// </summary>
    List<string> GetTagNames()
    {
        List<string> list = new List<string>();
        string[] t = null;
        int season = CrossBattleModel.Inst.CurGroundOrder;
        if (season == 1)
        {
            // Each round label comes from the same Lang key, with the round number formatted by
            // GetChineseNumDesc.
            t = new string[] { Lang.get("CrossBattleResult_Round", GameUtils.GetChineseNumDesc(1)) };
        }
        else if (season == 2)
        {
            t = new string[] { Lang.get("CrossBattleResult_Round", GameUtils.GetChineseNumDesc(1)), Lang.get("CrossBattleResult_Round", GameUtils.GetChineseNumDesc(2)) };
        }
        else if (season == 3)
        {
            t = new string[] { Lang.get("CrossBattleResult_Round", GameUtils.GetChineseNumDesc(1)), Lang.get("CrossBattleResult_Round", GameUtils.GetChineseNumDesc(2)), Lang.get("CrossBattleResult_Round", GameUtils.GetChineseNumDesc(3)), Lang.get("CrossBattleResult_Season") };
        }
        list = new List<string>(t);
        return list;
    }

    void OnTagChange(int index, GameObject objOld, GameObject objNew)
    {
        m_nCurIndex = index;
        UpdateView();
    }

    void UpdateView()
    {
        // The season number is refreshed on every tab change, whichever tab is selected.
        m_txtSeason.text = CrossBattleModel.Inst.CurSeasonOrder.ToString();
        if(m_nCurIndex < 3)
        {
            // A tab index is converted to a 1-based round number; for example, index 1 becomes
            // round 2.
            int round = m_nCurIndex + 1;
            int unionRank = m_nResultData.GetUnionRankByRound(round);
            int personalRank = m_nResultData.GetPersonalRankByRound(round);

            // A rank of zero or less means unranked and is shown as "-".
            if(unionRank > 0)
            {
                m_txtUnionRank.text = unionRank.ToString();
            }
            else
            {
                m_txtUnionRank.text = "-";
            }
            if(personalRank > 0)
            {
                m_txtPersonalRank.text = personalRank.ToString();
            }
            else
            {
                m_txtPersonalRank.text = "-";
            }
            m_txtPersonalScore.text = m_nResultData.GetPersonalScoreByRound(round).ToString();

            // The award lookups receive the raw rank, so an unranked value of zero or less is
            // passed through unchanged.
            int unionCoinNum = CrossBattleSeasonModel.Instance.GetRoundUnionRankAwardResNum(unionRank);
            int personalCoinNum = CrossBattleSeasonModel.Instance.GetRoundPersonalRankAwardResNum(personalRank);

            m_txtUnionAward.text = unionCoinNum.ToString();
            m_txtPersonalAward.text = personalCoinNum.ToString();
            // The coin count is read again from PlayerModel on each tab change rather than being
            // cached.
            m_txtCoinNum.text = PlayerModel.Inst.GetCoinCount(m_nResType).ToString();
        }
        else
        {
            int unionRank = m_nResultData.GetSeasonUnionRank();
            int personalRank = m_nResultData.GetSeasonPersonalRank();
            if (unionRank > 0)
            {
                m_txtUnionRank.text = unionRank.ToString();
            }
            else
            {
                m_txtUnionRank.text = "-";
            }
            if (personalRank > 0)
            {
                m_txtPersonalRank.text = personalRank.ToString();
            }
            else
            {
                m_txtPersonalRank.text = "-";
            }
            m_txtPersonalScore.text = m_nResultData.GetSeasonPersonalScore().ToString();

            int unionCoinNum = CrossBattleSeasonModel.Instance.GetSeasonUnionRankAwardResNum(unionRank);
            int personalCoinNum = CrossBattleSeasonModel.Instance.GetSeasonPersonalRankAwardResNum(personalRank);
            m_txtUnionAward.text = unionCoinNum.ToString();
            m_txtPersonalAward.text = personalCoinNum.ToString();
            m_txtCoinNum.text = PlayerModel.Inst.GetCoinCount(m_nResType).ToString();
        }
    }

    /// <summary>
    /// The rank panel opens without closing this window.
    /// </summary>
    void OnBtnRankClick()
    {
        CrossBattleRankModel.Instance.OpenPanel();
    }

    void OnBtnCloseClick()
    {
        // The window is closed through the window manager by its type, not by destroying this
        // object directly.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossBattleResultWindow);
    }

    /// <summary>
    /// Each help button turns on the shared panel and exactly one of the three pages, and turns the
    /// other two pages off.
    /// </summary>
    void OnBtnHelpUnionRankClick()
    {
        m_objHelpPanel.SetActive(true);
        m_objHelp_UnionRank.SetActive(true);
        m_objHelp_PersonalRank.SetActive(false);
        m_objHelp_PersonalScore.SetActive(false);
    }
    void OnBtnHelpPersonalRankClick()
    {
        m_objHelpPanel.SetActive(true);
        m_objHelp_UnionRank.SetActive(false);
        m_objHelp_PersonalRank.SetActive(true);
        m_objHelp_PersonalScore.SetActive(false);
    }
    void OnBtnHelpPersonalScoreClick()
    {
        m_objHelpPanel.SetActive(true);
        m_objHelp_UnionRank.SetActive(false);
        m_objHelp_PersonalRank.SetActive(false);
        m_objHelp_PersonalScore.SetActive(true);
    }
    /// <summary>
    /// Only the container is hidden. The page states stay as they were until the next help button
    /// sets them again.
    /// </summary>
    void HideHelpPanel()
    {
        m_objHelpPanel.SetActive(false);
    }
}

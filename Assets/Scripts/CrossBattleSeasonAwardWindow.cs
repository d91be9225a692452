/*
 * Runs a stand-alone window that shows either the single-round award panel or the season award
 * panel. Initialization builds both panel controllers with their objects hidden, then UpdateView
 * shows the one matching m_nCurShowTag. ShowRoundWgt and ShowSeasonWgt set the tag and apply it,
 * and the panels call these methods to switch to each other. The close button asks the window
 * manager to close this window type.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaCore;

/// <summary>
/// 跨服战赛季排名奖励独立窗
/// </summary>
public class CrossBattleSeasonAwardWindow : GuiTreeController
{
    CrossBattleSeasonAwardWindow_Round m_kRound;
    CrossBattleSeasonAwardWindow_Season m_kSeason;
    AorButton m_btnClose;

    /// <summary>
    /// Chooses the visible panel; a value matching neither panel leaves both as they are.
    /// </summary>
    ShowTag m_nCurShowTag;

    public override void OnAwake()
    {
        base.OnAwake();

        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();

        // The panel controllers must exist before UpdateView calls ShowView or HideView on them.
        InitComponent();
        UpdateView();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void InitComponent()
    {
        GameObject objWgt = GameUtils.GetChild(this.gameObject, "Window#/Panel");
        m_btnClose = GameUtils.GetChild<AorButton>(objWgt, "closeBtn");
        m_btnClose.onClick.AddListener(OnBtnCloceClick);

        GameObject objRound = GameUtils.GetChild(objWgt, "SingleRound");
        m_kRound = new CrossBattleSeasonAwardWindow_Round(objRound, this);
        // Both panels start hidden, so only the one chosen by UpdateView becomes visible.
        objRound.SetActive(false);

        GameObject objSeason = GameUtils.GetChild(objWgt, "Season");
        m_kSeason = new CrossBattleSeasonAwardWindow_Season(objSeason, this);
        objSeason.SetActive(false);
    }

    void UpdateView()
    {
        // Each branch shows one panel and hides the other, so the two are never visible together.
        if (m_nCurShowTag == ShowTag.Round)
        {
            m_kRound.ShowView();
            m_kSeason.HideView();
        }
        else if (m_nCurShowTag == ShowTag.Season)
        {
            m_kSeason.ShowView();
            m_kRound.HideView();
        }
    }

    public void ShowRoundWgt()
    {
        m_nCurShowTag = ShowTag.Round;
        UpdateView();
    }
    public void ShowSeasonWgt()
    {
        m_nCurShowTag = ShowTag.Season;
        UpdateView();
    }

    void OnBtnCloceClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossBattleSeasonAwardWindow);
    }
}

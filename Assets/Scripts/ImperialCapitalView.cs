/*
 * Shows the imperial capital battle screen. InitComponent wires the close button and the two
 * description overlays, and creates the national and imperial capital sub-views, which UpdateView
 * refreshes together. Refreshes happen once at start and again on each ImperialCapitalFight_Update
 * event. A one-second timer forwards ticks only to the imperial capital part, and only while the
 * fight is open. OnDestroy removes the timer and listener and clears the fight red point.
 */
using static Def;
using UnityEngine.UI;
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaBridge;
/// <summary>
/// 龙之战场的View
/// </summary>
public class ImperialCapitalView : GuiTreeController
{
    private GameObject m_objWindow;

    private ImperialCapitalView_ImperialCapital m_kImperialCapital;

    private ImperialCapitalView_NationalCapital m_kNationalCapital;

    private GameObject  m_objAwardPanel;
    private Text        m_txtAwardTip;
    private GameObject  m_objRulePanel;
    private Text        m_txtRuleTip;


    #region Init

    /// <summary>
    /// InitComponent must run before UpdateView, which calls into the two sub-views created there.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        InitComponent();
        UpdateView();

        TimerManager.AddTimer(1, OnTimer);
        Main.Inst.GlobalEvent.AddEvent(eName.ImperialCapitalFight_Update, OnReceiveImperialCapitalUpdate);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(OnTimer);
        ImperialCapitalModel.Instance.SetRedPoint_Fight(false);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ImperialCapitalFight_Update, OnReceiveImperialCapitalUpdate);
    }

    private void OnReceiveImperialCapitalUpdate(params object[] args)
    {
        UpdateView();
    }

    private void InitComponent()
    {
        m_objWindow = gameObject;
        AorButton btnClose = GameUtils.GetChild<AorButton>(m_objWindow, "Btn_Close");
        btnClose.onClick.AddListener(OnBtnCloseClick);

        m_objAwardPanel = GameUtils.GetChild(m_objWindow, "AwardDesc");
        m_txtAwardTip = GameUtils.GetChild<Text>(m_objAwardPanel, "Bg/Text");
        // The overlay itself is a button, so a click anywhere on it hides it again; the rule
        // overlay below works the same way.
        AorButton m_objAwardPanelButton = m_objAwardPanel.GetComponent<AorButton>();
        m_objAwardPanelButton.onClick.AddListener(HideAwardDescPanel);

        m_objRulePanel = GameUtils.GetChild(m_objWindow, "RuleDesc");
        m_txtRuleTip = GameUtils.GetChild<Text>(m_objRulePanel, "Bg/Text");
        AorButton m_objRulePanelButton = m_objRulePanel.GetComponent<AorButton>();
        m_objRulePanelButton.onClick.AddListener(HideRuleDescPanel);
        
        
        

        GameObject objNational = GameUtils.GetChild(m_objWindow, "NationalCapital");
        // Both sub-views receive this view as their parent object.
        m_kNationalCapital = new ImperialCapitalView_NationalCapital(objNational, this);

        GameObject objCamp = GameUtils.GetChild(m_objWindow, "ImperialCapital");
        m_kImperialCapital = new ImperialCapitalView_ImperialCapital(objCamp, this);

        // Both tip texts are filled once here with values from the model and are not touched by
        // later refreshes.
        m_txtAwardTip.text = Lang.get("ImperialCapitalFight_Tips_AwardDesc", ImperialCapitalModel.Instance.GetImperialCapitalOccupyAwrdCoin());
        m_txtRuleTip.text = Lang.get("ImperialCapitalFight_Tips_RuleDesc", ImperialCapitalModel.Instance.GetImperialCapitalFightTimeDesc());
    }
    #endregion

    /// <summary>
    /// While the fight is closed the tick is ignored, so m_kImperialCapital.OnTimer does not run at
    /// all.
    /// </summary>
    private void OnTimer()
    {
        if (ImperialCapitalModel.Instance.CheckImperialCapitalFightIsOpen())
        {
            m_kImperialCapital.OnTimer();
        }
    }

    private void UpdateView()
    {
        m_kImperialCapital.UpdateView();
        m_kNationalCapital.UpdateView();
    }

    #region OnClick
    private void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ImperialCapitalView);
    }

    public void ShowAwardDescPanel()
    {
        m_objAwardPanel.SetActive(true);
    }

    private void HideAwardDescPanel()
    {
        m_objAwardPanel.SetActive(false);
    }

    public void ShowRuleDescPanel()
    {
        m_objRulePanel.SetActive(true);
    }

    private void HideRuleDescPanel()
    {
        m_objRulePanel.SetActive(false);
    }
    #endregion

}

/*
 * Opens an explanation window whose only behaviour is its close button. Initialization finds the
 * button at "Window#/closeBtn", and clicking it asks the window manager to close
 * HeroExplainWindow.
 */
using UnityEngine;

using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.Events;

public class HeroExplainWindow : GuiTreeController
{

    //标题

    #region 标题 - 2317909556

    private AorButton m_btnClose;//关闭按钮

    #endregion

    private AorWindowBase m_AorWindowBase;
    private Transform m_Transform;

    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = transform;

        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, () =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroExplainWindow);
        });
    }
}

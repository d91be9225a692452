/*
 * Keeps one lazily created shared record for ActiveStageCellWindow. OpenPanel stores a role, a
 * rise-stage config and a close callback, then asks the window manager to open that window, which
 * can read them through the getters. ClosePanel clears all three and broadcasts RoleStageRefresh,
 * but only after the window's name has left the GUI stack's current path.
 */
using YoukiaCore;
using YoukiaUnity;

public class ActiveStageCellModel
{
    private static ActiveStageCellModel m_Instance;
    public static ActiveStageCellModel Instance
    {
        get
        {
            // The instance is created on first access and then reused, so data stored by OpenPanel
            // stays readable until ClosePanel clears it.
            if (m_Instance == null)
            {
                m_Instance = new ActiveStageCellModel();
            }
            return m_Instance;
        }
    }

    private RoleData m_nRole;
    /// <summary>
    /// 当前英雄
    /// </summary>
    public RoleData CurRole
    {
        get
        {
            return this.m_nRole;
        }
    }

    private RiseStageCellConfig m_nConfig;
    /// <summary>
    /// 当前配置
    /// </summary>
    public RiseStageCellConfig Config
    {
        get
        {
            return this.m_nConfig;
        }
    }

    private CallBack m_callBack;
    public CallBack CloseCallBack
    {
        get
        {
            return this.m_callBack;
        }
    }

    /// <summary>
    /// 打开面板
    /// </summary>
    /// <param name="role">当前英雄</param>
    /// <param name="config">当前配置</param>
    /// <param name="back">关闭回调</param>
    public void OpenPanel(RoleData role, RiseStageCellConfig config, CallBack back)
    {
        this.m_nRole = role;
        this.m_nConfig = config;
        m_callBack = back;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActiveStageCellWindow);
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    public void ClosePanel()
    {
        // Contains is a substring test, so while any path segment still holds
        // "ActiveStageCellWindow" nothing is cleared and no refresh event is sent, leaving the
        // stored role, config and callback available.
        if (!SGGame.Instance.GuiStackManager.CurrentPath.Contains("ActiveStageCellWindow"))
        {
            m_nRole = null;
            m_nConfig = null;
            m_callBack = null;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RoleStageRefresh);
        }
    }
}

/*
 * Keeps one lazily created shared record for the hero window. OpenPanel stores the role list,
 * current role, sort order and OnlyShow flag, then opens HeroWindow. UpdateRoleData can replace
 * the current role afterwards. ClosePanel clears only the list and the current role, and
 * broadcasts HeroWindow_Close once "HeroWindow" has left the GUI stack's current path. The sort
 * order and OnlyShow keep their last values.
 */
using System;
using System.Collections.Generic;

using YoukiaCore;
using YoukiaUnity;

public class HeroInfoModel
{
    private static HeroInfoModel m_Instance;
    public static HeroInfoModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new HeroInfoModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 打开类型
    /// </summary>
    public bool OnlyShow { get; set; }
    private List<RoleData> m_nRoleList;
    /// <summary>
    /// 英雄列表
    /// </summary>
    public List<RoleData> RoleList
    {
        get
        {
            return this.m_nRoleList;
        }
    }

    private RoleData m_nRoleData;
    /// <summary>
    /// 当前英雄
    /// </summary>
    public RoleData CurRoleData
    {
        get
        {
            return this.m_nRoleData;
        }
    }

    private RoleSortOrder m_nSortOrder;
    /// <summary>
    /// 排序方式
    /// </summary>
    public RoleSortOrder SortOrder
    {
        get
        {
            return this.m_nSortOrder;
        }
    }

    /// <summary>
    /// 打开面板
    /// </summary>
    /// <param name="roleList">英雄列表</param>
    /// <param name="curRole">当前英雄英雄</param>
    /// <param name="sortOrder">排序方式</param>
    public void OpenPanel(List<RoleData> roleList, RoleData curRole , RoleSortOrder sortOrder, bool onlyShow)
    {
        this.m_nRoleList = roleList;
        this.m_nRoleData = curRole;
        this.m_nSortOrder = sortOrder;
        this.OnlyShow = onlyShow;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroWindow);
    }

    public void UpdateRoleData(RoleData data)
    {
        // Only the current role changes; RoleList is untouched, so the new role need not be one of
        // its entries.
        m_nRoleData = data;
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    public void ClosePanel()
    {
        // Contains is a substring test, so any path segment holding "HeroWindow" prevents
        // clearing, and the close event is then not sent either.
        if (!SGGame.Instance.GuiStackManager.CurrentPath.Contains("HeroWindow"))
        {
            this.m_nRoleList = null;
            this.m_nRoleData = null;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroWindow_Close);
        }
    }
}

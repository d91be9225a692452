/*
 * Lazily created singleton for the recall-troops window. It opens the window through the window
 * manager with the formation ids and optional text callbacks. After that it reaches an already
 * open window only through global events, one to close it and one to refresh it.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

public class FormationRecallModel
{
    static FormationRecallModel m_Instance;

    public static FormationRecallModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new FormationRecallModel();
            }
            return m_Instance;
        }
    }

    //显示撤回部队界面
    public void ShowRecallView(int formationId, CallBack<int> btnFunction, Func<int, string> upStrFunc = null, Func<int, string> downStrFunc = null)
    {
        // Wraps the single id in a one-element list, so both overloads open the window the same
        // way.
        List<int> formationIds = new List<int>();
        formationIds.Add(formationId);
        ShowRecallView(formationIds, btnFunction, upStrFunc, downStrFunc);
    }

    //显示撤回部队界面
    public void ShowRecallView(List<int> formationIds, CallBack<int> btnFunction, Func<int, string> upStrFunc = null, Func<int, string> downStrFunc = null)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.VisitRecallView, formationIds, btnFunction, upStrFunc, downStrFunc);
    }

    //关闭撤回部队界面
    public void CloseView()
    {
        // Closing and refreshing go through events rather than the window manager, so they only
        // take effect if an open window listens for them.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationRecallUIClose);
    }

    //刷新撤回部队界面
    public void RefreshView(List<int> formationIds)
    {
        // The refresh event carries the new id list as its payload, while the close event carries
        // no data.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationRecallUIRefresh, formationIds);
    }
}

/*
 * Manages horn broadcast messages. Sending costs one item and is limited by a cooldown and text
 * clean-up, and sent or received messages wait in one shared queue. Init must run first, because
 * the cooldown and word limit come from HornConfig entry 1. SendHornInfo and AddHornInfo append to
 * the queue and raise Horn_Update. A display side then calls GetNextHorn to take the next unshown
 * entry and FinishHorn to drop one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using System.Text.RegularExpressions;

public class HornModel : ModelBase
{
    static HornModel m_Instance;
    public static HornModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new HornModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The queue is kept in arrival order. Entries already marked as shown are pruned by
    /// GetNextHorn.
    /// </summary>
    List<HornInfo> m_kMsgList = new List<HornInfo>();

    /// <summary>
    /// This holds the Unix time of the last successful send. It starts at 0, so the first send
    /// passes the cooldown once the clock exceeds cd.
    /// </summary>
    long m_nLastSendTime;

    HornConfig m_nConfig;

    public void Init()
    {
        m_nConfig = ConfigManager.Instance.GetConfigFromDic<HornConfig>(1);
    }

    public void ShowHornWindow(long sid)
    {
        FunctionGuide.Instance.JumpFunction(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HornWindow, sid);
        });
    }

    public void SendHornInfo(string content, long itemId, CallBack back)
    {
        // If the bag holds none of the item, a shortage tip naming the item is shown and nothing
        // is sent.
        if (BagManager.Inst.GetItemDataCountBySid(itemId) <= 0)
        {
            string strName = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(itemId).name;
            PopViewManager.Instance.ShowFloatView(Lang.get("_Not_Enough", strName), 0.5f);
            return;
        }
        long nTime = TimeKit.GetNowUnixTime();
        // Example: cd is 60, last send was at 1000 and now is 1030. Since 30 < 60, the tip reports
        // 30 seconds left.
        if (nTime - m_nLastSendTime < m_nConfig.cd)
        {
            long nDealTime = m_nConfig.cd - (nTime - m_nLastSendTime);
            PopViewManager.Instance.ShowFloatView(Lang.get("Horn_Tip_1", nDealTime));
            return;
        }
        // Newlines are removed before the blank checks, so text made only of newlines and spaces
        // counts as empty.
        content = content.Replace("\n", "");
        if (string.IsNullOrEmpty(content.Replace(" ", "")))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_ContentNull"));
            return;
        }
        // This repeats the empty check for full-width (U+3000) spaces.
        if (string.IsNullOrEmpty(content.Replace("　", "")))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_ContentNull"));
            return;
        }
        // 将连续空白替换为一个空格
        content = Regex.Replace(content, @"\s+", " ");
        content = Regex.Replace(content, @"\u3000+", " ");
        // 删除表示颜色的符号
        content = GameUtils.DeleteRichTextSymbolInText(content);
        // 将敏感词替换为*
        content = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacter(content);
        // Local state changes only after the server accepts. The filtered text is queued under the
        // player's own name and server, the cooldown restarts, the caller's callback runs, one
        // item is removed, and Horn_Update fires.
        GameNetBase.getNet<UserInfoNet>().SendHornInfo(content, () =>
        {
            HornInfo kGetInfo = new HornInfo();
            kGetInfo.m_Content = content;
            kGetInfo.m_strPlayer = PlayerModel.Inst.Nickname;
            kGetInfo.m_strServer = CommonModel.Inst.CurServerName;
            kGetInfo.m_bIsShow = false;
            m_kMsgList.Add(kGetInfo);
            m_nLastSendTime = TimeKit.GetNowUnixTime();

            if (back != null)
                back();

            BagManager.Inst.RemoveItemData(itemId,1);
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Horn_Update);
        });
    }

    /// <summary>
    /// 接收喇叭信息
    /// </summary>
    /// <param name="array"></param>
    public void AddHornInfo(ErlArray array)
    {
        // Each element is a sub-array parsed as server, name and content. All of them are appended
        // in order, and one Horn_Update is raised for the whole batch.
        int nCount = array.Value.Length;
        for (int i = 0; i < nCount; i++)
        {
            ErlArray kHornValue = array.Value[i] as ErlArray;
            HornInfo kHornInfo = ParseHornInfo(kHornValue);
            m_kMsgList.Add(kHornInfo);
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Horn_Update);
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    /// <param name="arr">Arr.</param>
    HornInfo ParseHornInfo(ErlArray arr)
    {
        // Fields are read by position. m_bIsShow stays false, so the entry waits to be displayed.
        HornInfo kInfo = new HornInfo();
        int nIndex = 0;
        string strServer = arr.Value[nIndex++].getValueString();
        string strName = arr.Value[nIndex++].getValueString();
        string strContent = arr.Value[nIndex++].getValueString();
        kInfo.m_strServer = strServer;
        kInfo.m_strPlayer = strName;
        kInfo.m_Content = strContent;
        return kInfo;
    }

    /// <summary>
    /// This comparison puts the player's own messages first, then messages from the current server.
    /// Any other pair compares equal.
    /// </summary>
    int SortMsg(HornInfo info1, HornInfo info2)
    {
        if (info1.m_strPlayer == PlayerModel.Inst.Nickname && info2.m_strPlayer != PlayerModel.Inst.Nickname)
        {
            return -1;
        }
        else if (info1.m_strPlayer != PlayerModel.Inst.Nickname && info2.m_strPlayer == PlayerModel.Inst.Nickname)
        {
            return 1;
        }
        else if (info1.m_strServer == CommonModel.Inst.CurServerName && info2.m_strServer != CommonModel.Inst.CurServerName)
        {
            return -1;
        }
        else if (info1.m_strServer != CommonModel.Inst.CurServerName && info2.m_strServer == CommonModel.Inst.CurServerName)
        {
            return 1;
        }
        return 0;
    }

    public void FinishHorn(HornInfo info)
    {
        // A null entry is ignored; otherwise the entry is removed by reference if it is still
        // queued.
        if (info == null)
            return;
        if (m_kMsgList.Contains(info))
        {
            m_kMsgList.Remove(info);
        }
    }

    public HornInfo GetNextHorn()
    {
        int index = 0;
        // The loop works from the front. The first unshown entry is flagged and returned but stays
        // in the list. Shown entries ahead of it are removed, so the index stays 0 after each
        // removal. Example: [shown, shown, new] removes two and returns the third. An empty list
        // returns null.
        while (index < m_kMsgList.Count)
        {
            if (m_kMsgList[index].m_bIsShow == false)
            {
                m_kMsgList[index].m_bIsShow = true;
                return m_kMsgList[index];
            }
            else
                m_kMsgList.RemoveAt(index);
        }
        return null;
    }

    /// <summary>
    /// 获取文字最大数量
    /// </summary>
    /// <returns></returns>
    public int GetMaxWordNum()
    {
        // Returns 0 when Init has not loaded the config.
        if (m_nConfig != null)
            return m_nConfig.wordLimit;
        return 0;
    }

    public int GetCD()
    {
        if (m_nConfig != null)
            return m_nConfig.cd;
        return 0;
    }

    public override void Dispose()
    {
        base.Dispose();
        m_kMsgList.Clear();
    }
}

public class HornInfo
{
    public string m_strServer;

    public string m_strPlayer;

    public string m_Content;

    public bool m_bIsShow;
}

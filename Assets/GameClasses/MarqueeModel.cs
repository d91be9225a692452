/*
 * Keeps one first-in, first-out list of marquee messages per MarqueeType in a lazily created
 * singleton. AddMarquee appends parsed server entries, opens the marquee view if absent and raises
 * Marquee_Update. The view peeks at the head with GetMarquee and drops it with FinishMarquee once
 * played.
 */
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// 跑马灯：按类型（系统/玩家）排队，界面逐条取出播放，播完移除
/// </summary>
public class MarqueeModel : ModelBase
{
    static MarqueeModel m_Instance;
    public static MarqueeModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new MarqueeModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Lists are created on first access by GetList, so no caller meets a missing type.
    /// </summary>
    readonly Dictionary<MarqueeType, List<MarqueeInfo>> m_kMsgDic = new Dictionary<MarqueeType, List<MarqueeInfo>>();

    /// <summary>
    /// 系统广播：每项为 [类型, 内容]；没有跑马灯界面时打开它
    /// </summary>
    public void AddMarquee(ErlArray array)
    {
        for (int i = 0; i < array.Value.Length; i++)
        {
            ErlArray item = (ErlArray)array.Value[i];
            MarqueeInfo info = new MarqueeInfo();
            // The type arrives as a numeric string; int.Parse throws on anything else.
            info.m_Type = (MarqueeType)int.Parse(item.Value[0].getValueString());
            info.m_Content = item.Value[1].getValueString();
            GetList(info.m_Type).Add(info);
        }
        if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.MarqueeView))
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MarqueeView);
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Marquee_Update);
    }

    /// <summary>
    /// 该类型排在最前的一条，没有时为 null
    /// </summary>
    public MarqueeInfo GetMarquee(MarqueeType type)
    {
        List<MarqueeInfo> list = GetList(type);
        // Only peeks: the entry stays queued until FinishMarquee removes it.
        return list.Count > 0 ? list[0] : null;
    }

    public void FinishMarquee(MarqueeInfo info, MarqueeType type)
    {
        // Removes by reference; an entry not in the list is ignored.
        GetList(type).Remove(info);
    }

    /// <summary>
    /// 系统跑马灯放完：关掉跑马灯界面
    /// </summary>
    public void HideMarqueeView()
    {
        MarqueeView.Release();
    }

    List<MarqueeInfo> GetList(MarqueeType type)
    {
        List<MarqueeInfo> list;
        if (!m_kMsgDic.TryGetValue(type, out list))
        {
            list = new List<MarqueeInfo>();
            m_kMsgDic.Add(type, list);
        }
        return list;
    }

    public override void Dispose()
    {
        base.Dispose();
        m_kMsgDic.Clear();
    }
}

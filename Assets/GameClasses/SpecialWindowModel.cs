/*
 * Singleton that queues special windows and guides and shows them one at a time, only after
 * IsLoginInGame turns true. ShowNext gives the cross-battle result effect priority, then takes the
 * oldest queued type. Three types open their own window; the rest start a guide by setting
 * PlayerModel.Inst.guideStep to a first step found by walking back from GuideEndSteps, then
 * raising GuideViewCheckExcute. Each path ends in SpecialWindowFinishCallBack, which records a
 * finished guide as a bit, sends the mask to the server, clears m_bShowing and calls ShowNext
 * again.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// 特殊窗口：登录进入游戏（新手指引完成）后逐个弹出的窗口与专项指引（十连抽、开启析城、阵型位、护盾、驻守城墙、兵书、策略、
/// 武将升阶/升星、VIP升级、攻城胜利、城池被占）。一个结束（SpecialWindowFinishCallBack）后再弹下一个；
/// 完成过的专项指引记在指引数据（每种一位，GuideDataType），并告诉服务器
/// </summary>
public class SpecialWindowModel : ModelBase
{
    static SpecialWindowModel m_Instance;
    public static SpecialWindowModel Inst
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SpecialWindowModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 各专项指引的结束步（GuideView 到这一步时结束该指引），有两条指引线的按先后列出
    /// </summary>
    static readonly Dictionary<SpecialWindowType, long[]> GuideEndSteps = new Dictionary<SpecialWindowType, long[]>
    {
        { SpecialWindowType.TENLOTTERYGUIDE, new long[] { 3000051 } },
        { SpecialWindowType.BUILDINGAREAOPEN, new long[] { 5000001 } },
        { SpecialWindowType.TROOPPOSTIONOPEN, new long[] { 6000001, 7000001 } },
        { SpecialWindowType.USESHEILDTOKEN, new long[] { 8000351 } },
        { SpecialWindowType.DEFENCEWALLGARRISON, new long[] { 8000081 } },
        { SpecialWindowType.ARMEQUIP, new long[] { 8001851, 8002041 } },
        { SpecialWindowType.ARMSTURY, new long[] { 8001561 } },
        { SpecialWindowType.STRATEGYEQUIP, new long[] { 8000951, 8001241 } },
        { SpecialWindowType.STRATEGYSTUDY, new long[] { 8000661 } },
        { SpecialWindowType.HERORISESTAGE, new long[] { 8002391, 8002681 } },
        { SpecialWindowType.HERORISESTAR, new long[] { 8002991, 8003281 } },
    };

    /// <summary>
    /// 各专项指引是否已完成
    /// </summary>
    public Dictionary<GuideDataType, bool> mGuideDataDics = new Dictionary<GuideDataType, bool>();

    /// <summary>
    /// 新手保护结束时要求弹出使用护盾的指引；保护期内用了护盾就移除
    /// </summary>
    public Action UseSheildTokenTimer;

    /// <summary>
    /// 玩家等级奖励已领到的等级
    /// </summary>
    public int MaxAwardLevel { get; private set; }

    /// <summary>
    /// Pending types, oldest first, each at most once.
    /// </summary>
    readonly List<SpecialWindowType> m_NeedShow = new List<SpecialWindowType>();
    int m_nGuideData;
    bool m_bIsLoginInGame;
    /// <summary>
    /// True while a window, guide or cross-battle effect is open; ShowNext does nothing until the
    /// finish callback clears it.
    /// </summary>
    bool m_bShowing;
    SpecialWindowType? m_Current;

    public SpecialWindowModel()
    {
        // Kept as one delegate so Dispose can remove the same timer.
        UseSheildTokenTimer = () => SetNeedShowWindow(SpecialWindowType.USESHEILDTOKEN, true);
        // Fills mGuideDataDics with false for every GuideDataType, so the indexed lookups below
        // find their key.
        SetGuideData(0);
    }

    /// <summary>
    /// 已进入游戏（新手指引已结束）：开始弹出排着的窗口
    /// </summary>
    public bool IsLoginInGame
    {
        get { return m_bIsLoginInGame; }
        set
        {
            // first is true only on a false-to-true change; setting true again skips the timer and
            // the CityExlie event but still calls ShowNext.
            bool first = value && !m_bIsLoginInGame;
            m_bIsLoginInGame = value;
            if (first && !mGuideDataDics[GuideDataType.USESHEILDTOKEN])
            {
                MSGQueueItemData protect = MSGQuequeManager.Inst.GetMSGQueue(GameUtils.Str2Long(PlayerModel.Inst.Uid), MSGQueueType.Protect);
                if (protect != null)
                {
                    // Queues the shield guide when the protection's remaining time runs out.
                    TimerManager.AddTimer(protect.LeftTime, UseSheildTokenTimer, true);
                }
            }
            if (first && PlayerPrefsManager.Instance.HasCityExlieInfo())
            {
                // 登录数据带来了主城被迁的记录（UserInfoNet 的 castle）：主城页（MainGameController.OnCityExlie）把它排进来
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.CityExlie);
            }
            ShowNext();
        }
    }

    /// <summary>
    /// 登录时：玩家等级奖励已领到的等级，其余状态重置
    /// </summary>
    public void Init(int maxLevel)
    {
        MaxAwardLevel = maxLevel;
        // Clears the queue and showing state but leaves IsLoginInGame and the guide bits as they
        // are.
        m_NeedShow.Clear();
        m_bShowing = false;
        m_Current = null;
    }

    /// <summary>
    /// 服务器存的指引数据：每种专项指引一位
    /// </summary>
    public void SetGuideData(int data)
    {
        m_nGuideData = data;
        foreach (GuideDataType type in Enum.GetValues(typeof(GuideDataType)))
        {
            // Each type is tested as a mask: with data 5, a type of value 4 reads true and one of
            // value 2 reads false.
            mGuideDataDics[type] = (data & (int)type) != 0;
        }
    }

    /// <summary>
    /// 要求（need）或撤销弹出一个特殊窗口；已完成过的专项指引不再要求
    /// </summary>
    public void SetNeedShowWindow(SpecialWindowType type, bool need)
    {
        if (!need)
        {
            m_NeedShow.Remove(type);
            return;
        }
        GuideDataType? data = GuideData(type);
        // A type already queued, or whose guide bit is set, is not added again; a type with no
        // matching bit is never blocked.
        if (m_NeedShow.Contains(type) || (data != null && mGuideDataDics[data.Value]))
        {
            return;
        }
        m_NeedShow.Add(type);
        ShowNext();
    }

    /// <summary>
    /// 当前的特殊窗口结束：专项指引记为完成并告诉服务器，指引回到已结束，再弹下一个
    /// </summary>
    public void SpecialWindowFinishCallBack()
    {
        // Only guide types record completion and reset guideStep; the window types just move on.
        if (m_Current != null && GuideEndSteps.ContainsKey(m_Current.Value))
        {
            GuideDataType? data = GuideData(m_Current.Value);
            if (data != null && !mGuideDataDics[data.Value])
            {
                // ORs in the bit and sends the whole mask, only when the bit was not set before.
                SetGuideData(m_nGuideData | (int)data.Value);
                GameNetBase.getNet<UserInfoNet>().SendSelfData(m_nGuideData);
            }
            PlayerModel.Inst.guideStep = -1;
        }
        m_Current = null;
        m_bShowing = false;
        ShowNext();
    }

    /// <summary>
    /// 跨服战结束的效果播完：有结果界面就打开它，关掉后继续弹下一个
    /// </summary>
    public void OnReceiveCrossBattleEndEffectOver()
    {
        if (CrossBattleSeasonModel.Instance.IsNeedShowResultView())
        {
            // m_Current is null here because the effect branch never sets it, so closing the
            // result view only frees the queue.
            CrossBattleSeasonModel.Instance.OpenResultView(SpecialWindowFinishCallBack);
            return;
        }
        SpecialWindowFinishCallBack();
    }

    void ShowNext()
    {
        if (!m_bIsLoginInGame || m_bShowing)
        {
            return;
        }
        if (CrossBattleSeasonModel.Instance.IsNeedShowEffectView())
        {
            m_bShowing = true;
            CrossBattleSeasonModel.Instance.OpenResultEffectView();
            return;
        }
        if (m_NeedShow.Count == 0)
        {
            return;
        }
        SpecialWindowType type = m_NeedShow[0];
        m_NeedShow.RemoveAt(0);
        m_Current = type;
        m_bShowing = true;
        CallBack finish = SpecialWindowFinishCallBack;
        // These three types open their own view with the finish callback; any other type is looked
        // up in GuideEndSteps.
        switch (type)
        {
            case SpecialWindowType.VIPLVUP:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.VIPLVUPWindow, finish);
                return;
            case SpecialWindowType.CITYBATTLEATTACK:
                TownChangeEffectModel.Inst.OpenEffectPanel(finish);
                return;
            case SpecialWindowType.CITYEXLIE:
                CityExlieModel.Inst.OnCityExlie(finish);
                return;
        }
        long start = GuideStartStep(GuideEndSteps[type]);
        // With no start step found, the guide finishes at once, which still sets its bit, and the
        // next type is shown.
        if (start == 0)
        {
            SpecialWindowFinishCallBack();
            return;
        }
        PlayerModel.Inst.guideStep = start;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
    }

    /// <summary>
    /// 指引线的第一步：从结束步沿指引表（上一步的 nextId 为这一步）往回找；表中没有这条线时为0
    /// </summary>
    static long GuideStartStep(long[] endSteps)
    {
        Dictionary<long, long> prev = new Dictionary<long, long>();
        HashSet<long> ids = new HashSet<long>();
        foreach (GuideConfig config in ConfigManager.Instance.GetConfigDic<GuideConfig>())
        {
            // Maps each step's nextId back to its id; if two steps share a nextId, the one
            // enumerated later wins.
            prev[config.nextId] = config.id;
            ids.Add(config.id);
        }
        for (int i = 0; i < endSteps.Length; i++)
        {
            long step = endSteps[i];
            // The walk is capped at prev.Count steps so a cycle in the table cannot loop forever.
            // For example, with steps 1→2 and 2→3 and end step 3, the walk goes 3, 2, 1 and
            // returns 1.
            for (int guard = prev.Count; guard > 0 && prev.ContainsKey(step); guard--)
            {
                step = prev[step];
            }
            // A line counts as found if the walk moved or its end step is itself a listed id;
            // otherwise the next line is tried.
            if (step != endSteps[i] || ids.Contains(step))
            {
                return step;
            }
        }
        return 0;
    }

    /// <summary>
    /// 专项指引对应的指引数据位（驻守城墙的位名为 DEFENCEWALLGARRISION）
    /// </summary>
    static GuideDataType? GuideData(SpecialWindowType type)
    {
        if (type == SpecialWindowType.DEFENCEWALLGARRISON)
        {
            return GuideDataType.DEFENCEWALLGARRISION;
        }
        GuideDataType data;
        // Other types map by the same name; a type with no same-named GuideDataType gives null.
        return Enum.TryParse(type.ToString(), out data) ? data : (GuideDataType?)null;
    }

    public override void Dispose()
    {
        base.Dispose();
        TimerManager.RemoveTimer(UseSheildTokenTimer);
        m_NeedShow.Clear();
        m_bIsLoginInGame = false;
        m_bShowing = false;
        m_Current = null;
        SetGuideData(0);
    }
}

/*
 * Holds per-type worship counts received from the server. From them and the current VIP config it
 * derives how many worships and free worships remain and what the next one costs.
 * SendWorshipExecuse checks counts and currency and sends the request. On the reply it deducts the
 * cost, updates the local counts and fires a global event before calling back. Counts stay as
 * parsed or locally updated until UpdateInfo replaces them.
 */
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaCore;

/// <summary>
/// Summary of one worship result, sent with the WorshipView_Execuse event. m_nBasicValue is the
/// first award's amount divided by the multiplier, and m_Award is not set here.
/// </summary>
public class WorshipRecord
{
    public int m_nMultiple;
    public string m_nType;
    public int m_nBasicValue;
    public int m_nValue;
    public AwardData m_Award;
}

public class WorshipModel : ModelBase
{
    #region Property

    public WorshipResType CurOpType
    {
        get
        {
            return m_curOpType;
        }
        set
        {
            m_curOpType = value;
        }
    }

    public int MaxCacheRecordNum
    {
        get
        {
            return m_nMaxCacheRecordNum;
        }
    }

    public WorshipResType PreShowType
    {
        get
        {
            return m_PreShowType;
        }
        set
        {
            m_PreShowType = value;
        }
    }

    private WorshipResType m_curOpType = WorshipResType.Forage;
    private int m_nMaxCacheRecordNum = 5;
    private WorshipResType m_PreShowType = WorshipResType.Forage;

    #endregion

    /// <summary>
    /// Created on first access and then shared by every caller.
    /// </summary>
    public static WorshipModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new WorshipModel();
            }
            return m_Instance;
        }
    }

    public WorshipModel()
    {
        m_nTimeList = new List<WorshipTime>();
    }

    /// <summary>
    /// Replaces all counts. Each entry is [type, used, free used, sum], and each value is read as a
    /// string and parsed, so a non-numeric value throws FormatException.
    /// </summary>
    public void UpdateInfo(ErlArray time)
    {
        m_nTimeList.Clear();
        for (int i = 0; i < time.Value.Length; ++i)
        {
            ErlArray times = time.Value[i] as ErlArray;
            WorshipTime worship = new WorshipTime();
            worship.m_Type = (WorshipResType)int.Parse(times.Value[0].getValueString());
            worship.m_nUseTime = int.Parse(times.Value[1].getValueString());
            worship.m_nFreeTime = int.Parse(times.Value[2].getValueString());
            worship.m_nSumTimes = int.Parse(times.Value[3].getValueString());
            m_nTimeList.Add(worship);
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        m_nTimeList.Clear();
    }

    /// <summary>
    /// Stops with a message when neither free nor counted worships remain. It then checks currency
    /// against GetWorshipCost, which returns 0 while a free worship is left. CurOpType is set only
    /// when the request is actually sent.
    /// </summary>
    public void SendWorshipExecuse(WorshipResType type, CallBack<int,ErlArray> back)
    {
        int freeTime = GetFreeTime(type);
        int remainTime = GetRemainTime(type);
        if (freeTime <= 0 && remainTime <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Worship_TimeRunOut"));
            return;
        }
        if (PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) < GetWorshipCost(type))
        {
            GameUtils.ShowNoEnoughRmb();
            return;
        }
        m_curOpType = type;
        GameNetBase.getNet<WorshipNet>().SendWorshipExecute((int)type, delegate(ErlArray msg)
        {
            OnReceiveWorshipExecute(msg, back);
        });
    }

    /// <summary>
    /// For example, mul 2 and a first award of 3000 give a base of 1500 by integer division. The
    /// cost is deducted before UpdateTime because GetWorshipCost depends on the counts as they
    /// stood before this worship.
    /// </summary>
    public void OnReceiveWorshipExecute(ErlArray data, CallBack<int,ErlArray> back)
    {
        ErlInt mul = data.Value[0] as ErlInt;
        ErlArray awards = data.Value[1] as ErlArray;
        List<AwardData> list = PlayerModel.Inst.ParseAward(awards, 1);
        WorshipRecord rcd = new WorshipRecord();
        rcd.m_nMultiple = mul.Value;
        rcd.m_nType = list[0].type;
        rcd.m_nBasicValue = list[0].num / mul.Value;
        rcd.m_nValue = list[0].num;
        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, (int)GetWorshipCost(m_curOpType));
        UpdateTime();
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.WorshipView_Execuse, rcd);
        back(mul.Value,awards);
    }

    /// <summary>
    /// Each worship uses up a free slot until GetMaxFreeTime is reached, and after that only raises
    /// the used count. For example, with 2 free and 10 total, the third worship leaves free used at
    /// 2 and used at 3. A used count above GetMaxTime is only logged.
    /// </summary>
    private void UpdateTime()
    {
        for (int i = 0; i < m_nTimeList.Count; ++i)
        {
            if (m_nTimeList[i].m_Type == m_curOpType)
            {
                if (m_nTimeList[i].m_nFreeTime < GetMaxFreeTime())
                {
                    ++m_nTimeList[i].m_nFreeTime;
                }
                ++m_nTimeList[i].m_nUseTime;
                if (m_nTimeList[i].m_nUseTime > GetMaxTime())
                {
                    Log.Warning("WorshipTime Error: type " + m_curOpType + " free: " + m_nTimeList[i].m_nFreeTime + "  use " + m_nTimeList[i].m_nUseTime);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when any type still has a free worship left.
    /// </summary>
    public bool CheckHasRemainFreeTimes()
    {
        int maxTime = GetMaxTime();
        for (int i = 0; i < m_nTimeList.Count; ++i)
        {
            int remainFreeTimes = GetMaxFreeTime() - m_nTimeList[i].m_nFreeTime;
            if (remainFreeTimes > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a lower-case key for each type; any other value gives an empty string.
    /// </summary>
    public string ConvertWorshipTypeToString(WorshipResType type)
    {
        string param = "";
        if (type == WorshipResType.Forage)
        {
            param = "forage";
        }
        else if (type == WorshipResType.Iron)
        {
            param = "iron";
        }
        else if (type == WorshipResType.Mineral)
        {
            param = "mineral";
        }
        else if (type == WorshipResType.Wood)
        {
            param = "wood";
        }
        return param;
    }

    public List<string> WorshipTypeListToNameList(List<WorshipResType> list)
    {
        List<string> nameList = new List<string>();
        for (int i = 0; i < list.Count; ++i)
        {
            nameList.Add(ConvertWorshipTypeToNameString(list[i]));
        }
        return nameList;
    }

    /// <summary>
    /// The localization key is the prefix plus the enum's integer value; for example, value 2 gives
    /// "Worship_TypeName_2".
    /// </summary>
    public string ConvertWorshipTypeToNameString(WorshipResType type)
    {
        string param = "Worship_TypeName_";
        param += (int)type;
        return Lang.get(param);
    }

    public List<string> WorshipTypeListToIconList(List<WorshipResType> list)
    {
        List<string> iconList = new List<string>();
        for (int i = 0; i < list.Count; ++i)
        {
            string icon = "";
            switch (list[i])
            {
                case WorshipResType.Forage:
                    icon = GameUtils.GetResSpriteNameByType_2(ResType.Res_Forage);
                    break;

                case WorshipResType.Wood:
                    icon = GameUtils.GetResSpriteNameByType_2(ResType.Res_Wood);
                    break;

                case WorshipResType.Mineral:
                    icon = GameUtils.GetResSpriteNameByType_2(ResType.Res_Mineral);
                    break;

                case WorshipResType.Iron:
                    icon = GameUtils.GetResSpriteNameByType_2(ResType.Res_Iron);
                    break;
            }
            iconList.Add(icon);
        }
        return iconList;
    }

    /// <summary>
    /// beginTime equals used minus the free allowance, since remaining is max minus used. For
    /// example, max 10, remaining 6 and max free 2 give 10 - 6 - 2 = 2. A type without a record has
    /// remaining 0. The result is the amount in the cost row whose first entry is 90101; a missing
    /// config, cost table or row gives 0.
    /// </summary>
    public long GetWorshipCost(WorshipResType type)
    {
        if (GetFreeTime(type) > 0)
        {
            return 0;
        }
        int beginTime = GetMaxTime() - GetRemainTime(type) - GetMaxFreeTime();
        WorshipConfig worshipConfig = ConfigManager.Instance.GetConfigFromDic<WorshipConfig>((long)type, null);
        if (worshipConfig == null)
        {
            return 0;
        }
        long[][] costs = ResourceCostModel.Instance.GetResourceCost(worshipConfig.cost, beginTime);
        if (costs == null)
        {
            return 0;
        }
        for (int i = 0; i < costs.Length; ++i)
        {
            if (90101 == (int)costs[i][0])
            {
                return costs[i][1];
            }
        }
        return 0;
    }

    /// <summary>
    /// Rows are [level, amount] and are read as ascending by level. The result is the amount of the
    /// last row at or below the player level, and the out value is the first row above it, or null
    /// when there is none. For example, rows [1,100],[20,200],[40,300] at level 25 give 200 and
    /// [40,300]; a level below 1 gives 0 and the first row.
    /// </summary>
    public int GetCurrentWorshipBaseMountByType(WorshipResType _WorshipResType, out int[] _OutNextLVBaseMount)
    {
        WorshipConfig worshipConfig = ConfigManager.Instance.GetConfigFromDic<WorshipConfig>((long)_WorshipResType, null);
        int[][] BaseMounts = worshipConfig.baseMount;

        int _curentBaseMount = 0;
        int[] _NextLVBaseMount = null;
        for (int i = 0; i < BaseMounts.Length; ++i)
        {
            if (BaseMounts[i][0] <= PlayerModel.Inst.Lv)
            {
                _curentBaseMount = BaseMounts[i][1];
            }
            else
            {
                _NextLVBaseMount = BaseMounts[i];
                break;
            }
        }
        _OutNextLVBaseMount = _NextLVBaseMount;
        return _curentBaseMount;
    }

    /// <summary>
    /// Returns GetMaxTime minus the used count. A type without a record gives 0, which, together
    /// with GetFreeTime's 0, blocks SendWorshipExecuse.
    /// </summary>
    public int GetRemainTime(WorshipResType type)
    {
        int maxTime = GetMaxTime();
        for (int i = 0; i < m_nTimeList.Count; ++i)
        {
            if (m_nTimeList[i].m_Type == type)
            {
                return maxTime - m_nTimeList[i].m_nUseTime;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the free worships left; a type without a record gives 0.
    /// </summary>
    public int GetFreeTime(WorshipResType type)
    {
        for (int i = 0; i < m_nTimeList.Count; ++i)
        {
            if (m_nTimeList[i].m_Type == type)
            {
                return GetMaxFreeTime() - m_nTimeList[i].m_nFreeTime;
            }
        }
        return 0;
    }

    public int GetSumTime(WorshipResType type)
    {
        for (int i = 0; i < m_nTimeList.Count; ++i)
        {
            if (m_nTimeList[i].m_Type == type)
            {
                return m_nTimeList[i].m_nSumTimes;
            }
        }
        return 0;
    }


    /// <summary>
    /// Both limits come from the current VIP tier config, so they follow the VIP level while the
    /// stored counts do not change with it.
    /// </summary>
    public int GetMaxFreeTime()
    {
        return VIPModel.Inst.GetCurrentBaseConfig().WorshipIngotCount;
    }

    public int GetMaxTime()
    {
        return VIPModel.Inst.GetCurrentBaseConfig().WorshipCount;
    }

    #region WorshipTime
    /// <summary>
    /// Holds one server record; m_nFreeTime counts free worships already used, not those left.
    /// </summary>
    private class WorshipTime
    {
        public WorshipResType m_Type;
        public int m_nUseTime;
        public int m_nFreeTime;
        public int m_nSumTimes;
    }
    #endregion

    private static WorshipModel m_Instance;

    private List<WorshipTime> m_nTimeList;
}

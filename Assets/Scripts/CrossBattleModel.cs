/*
 * Holds the client's cross-server battle state as a lazily created singleton, filled from server
 * ErlArray replies. InitCrossBattleData parses a full snapshot into the state, the season and
 * round orders, the timing fields and CurSeasonData, a map of rounds keyed from 1.
 * BattleStateChange applies a smaller phase update and, when the battle leaves Closed, reloads the
 * full snapshot through GetCrossBattleSeasonTimeInfo before raising CrossBattleStateChange.
 * GetCrossBattleSeasonInfoByGround fetches per-round team lists on demand and stores them in the
 * matching CrossBattleRound. The timing and round queries read CurSeasonData and CurGroundOrder,
 * and fall back to 0, false, null or an empty list while CurSeasonData is null.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.Stage;
using System.Linq;
using DG.Tweening;


public class CrossBattleModel : ModelBase
{
    public ChooseBuildType ChooseBuildType;

    private static CrossBattleModel _inst;

    /// <summary>
    /// While true, IsShowEnterCrossBattle hides the enter button; Dispose resets it to false.
    /// </summary>
    public bool IsInServer = false;
    public string Ip;
    public int Port;
    public string userid;
    public string url;
    public string deviceId;
    public string timestamp;

    /// <summary>
    /// Backing field, written only through the CurState setter so that the collapsing rule below
    /// always applies.
    /// </summary>
    private CrossBattleState mCurState = CrossBattleState.Closed;

    public CrossBattleState CurState
    {
        get { return mCurState; }
        set
        {
            // RestClearData and ClearState are never stored: both become Rest, so setting
            // ClearState and reading CurState back gives Rest.
            if (value == CrossBattleState.RestClearData || value == CrossBattleState.ClearState)
            {
                mCurState = CrossBattleState.Rest;
            }
            else
            {
                mCurState = value;
            }
        }
    }


    //展示给玩家的时间处理
    public int CurGroundOrder;
    /// <summary>
    /// Season number from the latest snapshot or ground reply; the rank model compares it with the
    /// requested season.
    /// </summary>
    public int CurSeasonOrder;
    /// <summary>
    /// Opening time and duration of the current phase as sent by the server; each snapshot, phase
    /// update or ground reply overwrites them.
    /// </summary>
    public int CurOpenTime;
    public int CurDurationTime;

    /// <summary>
    /// True only when the snapshot's join flag is 1; IsCanSociaty checks it.
    /// </summary>
    public bool canJoin;
    /// <summary>
    /// Also the config key for the spawn point, but GetOurSocStartPoint reads it once and then
    /// keeps the result.
    /// </summary>
    public int OrderInGroup;

    /// <summary>
    /// True when the season order is above 0 or the state is not Closed; ChechMysteriousShopOpen
    /// reports it.
    /// </summary>
    public bool m_bHasEverOpened = false;

    /// <summary>
    /// 客户端主动请求
    /// </summary>
    public Dictionary<int, CrossBattleRound> CurSeasonData;
    
    /// <summary>
    /// Built on first access; Dispose clears it, so the next access starts over with state Closed.
    /// </summary>
    public static CrossBattleModel Inst
    {
        get
        {
            if (_inst == null)
                _inst = new CrossBattleModel();

            return _inst;
        }
    }

    /// <summary>
    /// 退出跨服战系统
    /// </summary>
    public void Exit()
    {
        //断线
        Main.Inst.ReleaseData();
        // Data is released first, and the login view is only created once ShowLoading invokes the
        // callback.
        YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(new CallBack(() =>
        {
            SGGame.Instance.SavePassData(Def.eWindowType.CrossBattleLoginView.ToString(), false);
            SGGame.Instance.CreateRootView(Def.eWindowType.CrossBattleLoginView.ToString(), false);
        }), 100);
    }
    

    //初始化跨服战数据
    public void InitCrossBattleData(ErlArray arr)
    {
        // Layout of arr: [0] state as an int. Closed snapshots carry [1] season order and, if that
        // is above 0, [2] round times. Other states carry [1] season order, [2] current round, [3]
        // round times, [4] open time, [5] duration, [6] join flag, [7] order in group and [8] map
        // event data.
        CurState = (CrossBattleState)Enum.Parse(typeof(CrossBattleState), (arr.Value[0] as ErlInt).Value.ToString());
                
        if (CurState == CrossBattleState.Closed)
        {
            int seasonOrder = (arr.Value[1] as ErlInt).Value;
            CurSeasonOrder = seasonOrder;
            // Closed snapshots carry no round number; the current round is set to 3 here.
            CurGroundOrder = 3;
            m_bHasEverOpened = (seasonOrder > 0);
            
            // With season order 0 no round list is read, and CurSeasonData keeps whatever it held
            // before.
            if (m_bHasEverOpened)
            {
                ErlArray Rounds1 = arr.Value[2] as ErlArray;
               
                CurSeasonData = new Dictionary<int, CrossBattleRound>();
                for (int i = 0; i < Rounds1.Value.Length; i++)
                {
                    // Keys start at 1, so a list of three time pairs gives keys 1, 2 and 3, and
                    // each key equals that round's Order.
                    CurSeasonData.Add(i + 1, new CrossBattleRound(i + 1, Rounds1.Value[i] as ErlArray));
                }
            }
        }
        else//当前状态是不是关闭,空闲
        {
            m_bHasEverOpened = true;
            CurSeasonOrder = (arr.Value[1] as ErlInt).Value;
            CurGroundOrder = (arr.Value[2] as ErlInt).Value;


            ErlArray Rounds = arr.Value[3] as ErlArray;
            CurSeasonData = new Dictionary<int, CrossBattleRound>();
            for (int i = 0; i < Rounds.Value.Length; i++)
            {
                CurSeasonData.Add(i + 1, new CrossBattleRound(i + 1, Rounds.Value[i] as ErlArray));
            }

            CurOpenTime = (arr.Value[4] as ErlInt).Value;
            CurDurationTime = (arr.Value[5] as ErlInt).Value;

            // The flag arrives as ErlByte and is converted to ErlInt before it is read.
            canJoin = ((ErlInt)(arr.Value[6] as ErlByte)).Value == 1;

            OrderInGroup = ((ErlInt)(arr.Value[7] as ErlByte)).Value;

            ErlArray MapEventArr = arr.Value[8] as ErlArray;
            // The map event block is parsed last and may also queue buffs.
            InitMapEventState(MapEventArr);
        }

    }

    /// <summary>
    /// 阶段发生变化
    /// </summary>
    /// <param name="arr"></param>
    public void BattleStateChange(ErlArray arr)
    {
        // Layout of arr: [0] current round, [1] state, [2] open time, [3] duration.
        CurGroundOrder = (arr.Value[0] as ErlInt).Value;
        
        // The previous state is saved so the transition can be judged after the setter has stored
        // the new one.
        var memoryState = CurState;
        CurState = (CrossBattleState)Enum.Parse(typeof(CrossBattleState), (arr.Value[1] as ErlInt).Value.ToString());

        if(memoryState != mCurState)
        {
            // Entering Closed or Rest calls CrossBattleOver, and so does RestClearData or
            // ClearState, because the setter turns both into Rest; a repeated state does not.
            if (mCurState == CrossBattleState.Closed || mCurState == CrossBattleState.Rest)
            {
                CrossBattleSeasonModel.Instance.CrossBattleOver();
            }
        }
        
        CurOpenTime = (arr.Value[2] as ErlInt).Value;
        CurDurationTime = (arr.Value[3] as ErlInt).Value;
        // Leaving Closed triggers a full snapshot fetch first. The event is raised only after
        // InitCrossBattleData has run, and that snapshot overwrites the values set above. Any
        // other change raises the event at once.
        if (memoryState == CrossBattleState.Closed && CurState != CrossBattleState.Closed)
        {
            GetCrossBattleSeasonTimeInfo( new CallBack(()=>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.CrossBattleStateChange);
            }));
        }else
        {
            Main.Inst.GlobalEvent.DispatchEvent(eName.CrossBattleStateChange);
        }

    }


    /// <summary>
    /// 检查是否显示进入跨服战按钮
    /// </summary>
    /// <returns></returns>
    public bool IsShowEnterCrossBattle()
    {
        return IsInServer == false && CurState != CrossBattleState.Closed;
    }

    /// <summary>
    /// [0] is the YuanShaoActivityModel state and [1] its time. Both are read as strings through
    /// int.Parse, so non-numeric text throws FormatException.
    /// </summary>
    public void InitMapEventState(ErlArray arr)
    {
        //读取地图事件状态
        YuanShaoActivityModel.Instance.State = (YuanShaoActivityModel.YuanShaoState)int.Parse(arr.Value[0].getValueString());
        YuanShaoActivityModel.Instance.StateTime = int.Parse(arr.Value[1].getValueString());

        // 读取配置全局ID的加成，判断结束显示
        int[] target = GameUtils.Str2IntArray(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(75,null).value,'+');
        if (YuanShaoActivityModel.Instance.State == YuanShaoActivityModel.YuanShaoState.end)
        {
            for (int i = 0; i < target.Length; i++)
            {
                BuffModel.Instance.AddBuffQueue(target[i], TimeKit.GetSecondTime(),-1);
            }
        }
    }

    //检查当前是不是跨服战赛季日期开启
    public bool CheckCrossBattleIsOpen()
    {
        long CurTime = TimeKit.GetNowUnixTime();

        if (CurSeasonData == null)
        {
            return false;
        }

        var multiValue = new List<CrossBattleRound>(CurSeasonData.Values);

        for (int i = 0; i < multiValue.Count; i++)
        {
            // A round counts as open when OpenTime < now <= EndTime. For a round from 1000 to
            // 4600, now 1000 gives false and now 4600 gives true.
            if (multiValue[i].OpenTime < CurTime && multiValue[i].EndTime >= CurTime)
            {
                return true;
            }
        }

        return false;
    }

    bool CheckCanSociaty()
    {
        if (CurState == CrossBattleState.SynData || CurState == CrossBattleState.SynData2 || CurState == CrossBattleState.Opened)
        {
            return true;
        }

        return false;
    }

    public bool IsCanSociaty()
    {
        // Reads the singleton rather than this instance. It returns true only when canJoin is set
        // and the state is SynData, SynData2 or Opened, and it shows the Tips_CrossBattleSociaty
        // float tip before doing so.
        bool bo = canJoin == true && Inst.CheckCanSociaty();
        if (bo)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CrossBattleSociaty"));
            return true;
        }

        return false;
    }

    public void GetCrossBattleSeasonInfoByGround(int _Ground, CallBack CallBack)
    {
        // Answers from memory when the ground's team list is already loaded. When CurSeasonData
        // exists, _Ground must be one of its keys or the indexer throws KeyNotFoundException.
        if (CurSeasonData != null && CurSeasonData[_Ground].AllTeam != null)
        {
            CallBack.Invoke();
            return;
        }

        // Reply layout: [0] season order, [1] current round, [2] round times, [3] state, [4] open
        // time, [5] duration, [6] group order, [7] teams. InitTeamInfo reads [6] and [7] from the
        // same array.
        GameNetBase.getNet<CrossBattleNet>().GetGroundSeasonInfo(_Ground, new CallBack<ErlArray>(arr =>
        {
            // The round list is built only when none exists, so an existing CurSeasonData keeps
            // its round times.
            if (CurSeasonData == null)
            {
                ErlArray Rounds = arr.Value[2] as ErlArray;
                CurSeasonData = new Dictionary<int, CrossBattleRound>();
                for (int i = 0; i < Rounds.Value.Length; i++)
                {
                    CurSeasonData.Add(i + 1, new CrossBattleRound(i + 1, Rounds.Value[i] as ErlArray));
                }
            }

            CurSeasonOrder = (arr.Value[0] as ErlInt).Value;
            CurGroundOrder = (arr.Value[1] as ErlInt).Value;
            CurState = (CrossBattleState)Enum.Parse(typeof(CrossBattleState), (arr.Value[3] as ErlInt).Value.ToString());
            CurOpenTime = (arr.Value[4] as ErlInt).Value;
            CurDurationTime = (arr.Value[5] as ErlInt).Value;

            // The callback fires only after the teams are stored in the round.
            CurSeasonData[_Ground].InitTeamInfo(arr);
            CallBack.Invoke();
        }));
    }

    public void GetCrossBattleSeasonTimeInfo(CallBack _CallBack)
    {
        GameNetBase.getNet<CrossBattleNet>().GetSeasonInfo(new CallBack<ErlArray>(
            arr =>
            {
                // The whole snapshot is replaced before the caller's callback runs.
                InitCrossBattleData(arr);

                _CallBack.Invoke();
            }));
    }

    public CrossBattleRound GetRoundData(int round)
    {
        if (CurSeasonData != null && CurSeasonData.ContainsKey(round))
        {
            return CurSeasonData[round];
        }
        return null;
    }

    /// <summary>
    /// 获取下一轮次开启剩余时间，如果返回0或者为空则代表下一轮次结束 
    /// </summary>
    /// <returns></returns>
    public long GetNextRoundOpenRemainTime()
    {
        if (CurSeasonData == null)
        {
            return 0;
        }

        // Example: CurGroundOrder 2, round 3 opening at 5000 and now 4000 gives 1000. If round 3
        // has already opened the result is negative, and after the last round it is 0.
        int nextIndex = CurGroundOrder + 1;
        if (CurSeasonData.ContainsKey(nextIndex))
        {
            return CurSeasonData[nextIndex].OpenTime - TimeKit.GetNowUnixTime();
        }
        return 0;
    }


    /// <summary>
    /// 获取当前这一轮以及之前已经攻城完毕
    /// </summary>
    /// <returns></returns>
    public List<CrossBattleRound> GetCurAndBeforeCrossBattleRound()
    {
        List<CrossBattleRound> datalist = new List<CrossBattleRound>();

        if (CurSeasonData == null)
        {
            return datalist;
        }

        List<CrossBattleRound> roundlist = new List<CrossBattleRound>(CurSeasonData.Values);
        for (int i = 0; i < roundlist.Count; i++)
        {
            // Order equals the key, so this keeps rounds 1 to CurGroundOrder in the dictionary's
            // enumeration order.
            if (roundlist[i].Order <= CurGroundOrder)
            {
                datalist.Add(roundlist[i]);
            }
        }

        return datalist;
    }

    /// <summary>
    /// 获取当前这一轮的结束时间
    /// </summary>
    /// <returns></returns>
    public long GetCurRoundDataEndTime()
    {
        if (CurSeasonData == null)
        {
            return 0;
        }

        if (CurSeasonData.ContainsKey(CurGroundOrder))
        {
            return CurSeasonData[CurGroundOrder].EndTime;
        }

        return 0;
    }



    public long GetCurSeasonDataStartTime()
    {
        if (CurSeasonData == null)
        {
            return 0;
        }
        // 0 means "not set yet"; keys start at 1, so it never matches a real key. Keys {1,2,3}
        // give the OpenTime of round 1, and an empty map leaves 0, which returns 0.
        int minIndex = 0;

        var rounds = new List<int>(CurSeasonData.Keys);
        for (int i = 0; i < rounds.Count; i++)
        {
            if (minIndex == 0)
            {
                minIndex = rounds[i];
            }
            else
            {
                if (minIndex > rounds[i])
                {
                    minIndex = rounds[i];
                }
            }
        }

        if (CurSeasonData.ContainsKey(minIndex))
        {
            return CurSeasonData[minIndex].OpenTime;
        }

        return 0;
    }



    public long GetCurSeasonDataEndTime()
    {
        if (CurSeasonData == null)
        {
            return 0;
        }
        // The largest key wins: keys {1,2,3} give round 3's EndTime. An empty map leaves 0, which
        // is not a key, so 0 is returned.
        int maxIndex = 0;

        var rounds = new List<int>(CurSeasonData.Keys);
        for (int i = 0; i < rounds.Count; i++)
        {
            if (maxIndex < rounds[i])
            {
                maxIndex = rounds[i];
            }
        }

        if (CurSeasonData.ContainsKey(maxIndex))
        {
            return CurSeasonData[maxIndex].EndTime;
        }

        return 0;
    }


    int[] startPoint;
    public int[] GetOurSocStartPoint
    {
        get
        {
            // Filled once from MapSpawnPointConfig keyed by OrderInGroup. Later changes to
            // OrderInGroup are not picked up until Dispose makes a new instance.
            if (startPoint == null)
            {
                var cfg = ConfigManager.Instance.GetConfigFromDic<MapSpawnPointConfig>(OrderInGroup);
                startPoint = cfg.UVCoord;
            }

            return startPoint;
        }
    }

    public bool IsOurStartPoint(int u, int v)
    {
        var p = GetOurSocStartPoint;
        // Only the first two entries of the cached coordinates are compared.
        if (p[0] == u && p[1] == v)
        {
            return true;
        }

        return false;
    }


    public override void Dispose()
    {
        IsInServer = false;
        _inst = null;
        base.Dispose();
    }
}



/// <summary>
/// One round of the season. Its times come from the snapshot, while GounpOrder and AllTeam stay
/// unset until InitTeamInfo runs. A null AllTeam is how GetCrossBattleSeasonInfoByGround tells that
/// the teams are not loaded yet.
/// </summary>
public class CrossBattleRound
{
    public int Order;
    public int GounpOrder;
    public int OpenTime;
    public int EndTime;
    public List<CrossBattleTeam> AllTeam;

    public CrossBattleRound(int _Order, ErlArray _OriginTimeData)
    {
        Order = _Order;
        OpenTime = (_OriginTimeData.Value[0] as ErlInt).Value;
        // The server sends [open time, duration], and EndTime is their sum: open 1000 with
        // duration 3600 gives 4600.
        EndTime = OpenTime + (_OriginTimeData.Value[1] as ErlInt).Value;
    }

    public void InitTeamInfo(ErlArray _Array)
    {
        GounpOrder = (_Array.Value[6] as ErlInt).Value;

        ErlArray TeamArr = _Array.Value[7] as ErlArray;
        // Each call replaces any earlier list rather than adding to it.
        AllTeam = new List<CrossBattleTeam>();
        for (int i = 0; i < TeamArr.Value.Length; i++)
        {
            ErlArray arr = TeamArr.Value[i] as ErlArray;
            AllTeam.Add(new CrossBattleTeam(arr));
        }
    }

}

public class CrossBattleTeam
{
    public string SociatyUID;
    public string SociatyName;
    public string ServerName;

    /// <summary>
    /// Fields [0] to [2] are read through their string form, in this order.
    /// </summary>
    public CrossBattleTeam(ErlArray _Arra)
    {
        SociatyUID = _Arra.Value[0].getValueString();
        SociatyName = _Arra.Value[1].getValueString();
        ServerName = _Arra.Value[2].getValueString();
    }
}

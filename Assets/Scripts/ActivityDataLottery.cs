/*
 * Holds a lottery activity's data. The info payload supplies a role sid, a rank-award list and
 * score-threshold awards. The user payload supplies the player's score, the ids of score awards
 * already claimed, and a time tuple that is forwarded to WineShopModel and MountShopModel. The
 * helper methods then answer rank-award index and score-box state questions from this parsed data,
 * so InitActivityInfo must run before GetScoreAwardsByScore or GetNeedScoreById, because
 * scoreAwards starts null.
 */
using System.Collections.Generic;
using YoukiaCore;

public class ActivityDataLottery : ActivityDataBase {

    public long roleSid;
    private RoleConfig roleConfig;
    /// <summary>
    /// Resolves lazily from roleSid, so it is only meaningful after InitActivityInfo. A null lookup
    /// is not cached and is retried on the next read.
    /// </summary>
    public RoleConfig RoleConfig
    {
        get
        {
            if (roleConfig == null)
            {
                roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(roleSid);
            }
            return roleConfig;
        }
    }

    private int mySocre;
    public int NowMySocre
    {
        get
        {
            return mySocre;
        }
        set
        {
            mySocre = value;
        }
    }

    private int nowOrder;
    public int NowOrder
    {
        get
        {
            return nowOrder;
        }
        set
        {
            nowOrder = value;
        }
    }

    public List<ActivityRankData> rankAwards = new List<ActivityRankData>();

    public List<long> GotScoreList;

    public Dictionary<long, KeyValuePair<int, List<AwardData>>> scoreAwards;


    public ActivityDataLottery()
        : base()
    {
    }

    /// <summary>
    /// The payload's first entry holds, in its second element, three parts: [0] lottery data whose
    /// first value is the role sid, [1] rank awards, and [2] score awards.
    /// </summary>
    public override void InitActivityInfo(ErlArray _erlArray)
    {
        Log.Info("InitActivityInfo:" + _erlArray.getValueString());

        base.InitActivityInfo(_erlArray);

        ErlArray erlArrayMain = _erlArray.Value[0] as ErlArray;
        ErlArray erlArray5000 = erlArrayMain.Value[1] as ErlArray;

        ErlArray erlArray50000 = erlArray5000.Value[0] as ErlArray;
        roleSid = GameUtils.Str2Long(erlArray50000.Value[0].getValueString());

        // Hands the whole lottery-data part to WineShopModel under this activity's sid.
        WineShopModel.Instance.AddLotteryData(sid, erlArray50000);
        
        erlArray50000 = erlArray5000.Value[1] as ErlArray;
        rankAwards.Clear();
        for (int i = 0; i < erlArray50000.Value.Length; i++)
        {
            rankAwards.Add(new ActivityRankData(erlArray50000.Value[i] as ErlArray));
        }

        erlArray50000 = erlArray5000.Value[2] as ErlArray;
        // Rebuilt on each call. Each entry maps an id to a pair of (needed score, awards).
        // Dictionary.Add throws if the payload repeats an id.
        scoreAwards = new Dictionary<long, KeyValuePair<int, List<AwardData>>>();
        for (int i = 0; i < erlArray50000.Value.Length; i++)
        {
            ErlArray subErlArray = erlArray50000.Value[i] as ErlArray;
            long id = GameUtils.Str2Long(subErlArray.Value[0].getValueString());
            int needScore = GameUtils.Str2Int(subErlArray.Value[1].getValueString());
            List<AwardData> awards = PlayerModel.Inst.ParseAward(subErlArray.Value[2] as ErlArray, PlayerBagType.Object);
            scoreAwards.Add(id, new KeyValuePair<int,List<AwardData>>(needScore, awards));
        }
    }

    /// <summary>
    /// The second element is a pair. Its first part holds the score and the list of claimed ids;
    /// its second part is passed unchanged to both shop models.
    /// </summary>
    public override void InitActivityUserInfo(ErlArray _erlArray)
    {
        base.InitActivityUserInfo(_erlArray);

        ErlArray erlArray1000 = _erlArray.Value[1] as ErlArray;
        ErlArray erlArray10001 = erlArray1000.Value[0] as ErlArray;
        ErlArray erlArray10002 = erlArray1000.Value[1] as ErlArray;

        NowMySocre = GameUtils.Str2Int(erlArray10001.Value[0].getValueString());
        // Replaced rather than cleared, so any earlier reference to the old list keeps the old
        // ids.
        GotScoreList = new List<long>();
        ErlArray erlArray100011 = erlArray10001.Value[1] as ErlArray;
        for (int i = 0; i < erlArray100011.Value.Length; i++)
        {
            long id = GameUtils.Str2Int(erlArray100011.Value[i].getValueString());
            GotScoreList.Add(id);
        }

        WineShopModel.Instance.UpdateLotteryDataTime(LotteryType.TimeLimitLottery, erlArray10002);
        MountShopModel.Instance.UpdateLotteryDataTime(MountShopType.TimeLimitLottery, erlArray10002);
    }

    /// <summary>
    /// Matches on the needed score, not on the id. It scans in dictionary enumeration order and
    /// returns the first entry whose threshold equals _score, or null if none does.
    /// </summary>
    public List<AwardData> GetScoreAwardsByScore(int _score)
    {
        List<KeyValuePair<int, List<AwardData>>> scoreAwardsList = new List<KeyValuePair<int, List<AwardData>>>(scoreAwards.Values);

        for (int i = 0; i < scoreAwardsList.Count; i++)
        {
            if (scoreAwardsList[i].Key == _score)
            {
                return scoreAwardsList[i].Value;
            }
        }

        return null;
    }

    /// <summary>
    /// An unknown id yields 0, which GetScoreArardBoxState treats as a threshold already reached by
    /// any score of 0 or more.
    /// </summary>
    public int GetNeedScoreById(long _id)
    {
        if (!scoreAwards.ContainsKey(_id))
        {
            return 0;
        }

        return scoreAwards[_id].Key;
    }

    /// <summary>
    /// Returns the first index whose inclusive [Num0, Num1] range holds _order, or the first index
    /// whose Num1 is 0 or below. With ranges [1,1], [2,5], [6,0]: order 3 gives 1, and order 50
    /// gives 2. Without the [6,0] entry, order 50 gives 2, which equals Count and is past the end
    /// of the list.
    /// </summary>
    public int GetRankAwardIndexByOrder(int _order)
    {
        int i = 0;
        for (; i < rankAwards.Count;i++ )
        {
            if (rankAwards[i].Num0 <= _order && rankAwards[i].Num1 >= _order)
            {
                return i;
            }
            if (rankAwards[i].Num1 <= 0)
            {
                return i;
            }
                
        }
        return i;
    }

    /// <summary>
    /// Checks in order: already claimed, then score reached, then not yet reachable. GotScoreList
    /// is created empty if missing, so this can run before InitActivityUserInfo.
    /// </summary>
    public TaskAwardBoxState GetScoreArardBoxState(long _id)
    {
        if (GotScoreList == null)
        {
            GotScoreList = new List<long>();
        }

        if (GotScoreList.IndexOf(_id) >= 0)
        {
            return TaskAwardBoxState.HasGetAward;
        }

        if (NowMySocre >= GetNeedScoreById(_id))
        {
            return TaskAwardBoxState.CanGetAward;
        }

        return TaskAwardBoxState.CanTGetAward;
    }
}

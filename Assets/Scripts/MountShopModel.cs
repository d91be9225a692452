/*
 * Drives the mount shop lottery on the client. It builds one MountShopData per MountShopConfig
 * entry, finds entries by shop type or sid, works out which currency and amount a draw costs,
 * checks that the player can pay, sends the draw through LotteryNet and applies the reply.
 * SendLottery picks the once or ten-times index and SendLotteryInner checks funds and sends the
 * request. On a non-null reply, OnReceiveLottery splits stacked awards, records the finished draw,
 * deducts the cost locally and dispatches the result event. Lottery info from the server refreshes
 * each entry's counters, and a day change requests that info again.
 */
using System.Collections.Generic;
using YoukiaCore;


/// <summary>
/// 坐骑商店model
/// </summary>
public class MountShopModel : ModelBase
{
    public static MountShopModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new MountShopModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The static initializer already builds the instance, so the constructor's config load and
    /// event subscription run when the class is first used; the null check in Instance matters only
    /// if m_Instance becomes null.
    /// </summary>
    static MountShopModel m_Instance = new MountShopModel();

    /// <summary>
    /// Despite its name this is a list searched linearly by every lookup, so when types or sids
    /// repeat, the first match wins.
    /// </summary>
    List<MountShopData> m_DataDic = new List<MountShopData>();
    public int ChooseType = 0;

    public void OpenPanel()
    {
         ShowWindowManager.Instance.OpenUI(Def.eWindowType.MountShopView);
    }

    public MountShopData GetData(MountShopType type)
    {
        for (int i = 0; i < m_DataDic.Count; ++i)
        {
            if (m_DataDic[i].Type == type)
            {
                return m_DataDic[i];
            }
        }
        return null;
    }


    public MountShopModel()
    {
        Init();
    }

    void OnRecieveAcrossDay(params object[] objs)
    {
        SendGetLotteryInfo();
    }

    public void SendGetLotteryInfo()
    {
        GameNetBase.getNet<LotteryNet>().SendGetLotteryInfo(null);
    }

    private void Init()
    {
        var configs = ConfigManager.Instance.GetConfigDic<MountShopConfig>();
        foreach (var temp in configs)
        {
            MountShopData data = new MountShopData(temp.id);
            m_DataDic.Add(data);
        }
        // Subscribes so that each day change requests lottery info again, with no callback.
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnRecieveAcrossDay);
    }

    private long GetSid(MountShopType type)
    {
        for (int i = 0; i < m_DataDic.Count; ++i)
        {
            if (m_DataDic[i].Type == type)
            {
                return m_DataDic[i].Sid;
            }
        }
        // 0 means no shop entry has this type; SendLotteryInner logs that case.
        return 0;
    }

    private MountShopData GetData(long sid)
    {
        for (int i = 0; i < m_DataDic.Count; ++i)
        {
            if (m_DataDic[i].Sid == sid)
            {
                return m_DataDic[i];
            }
        }
        return null;
    }

    public MountShopCost GetLotteryCost(MountShopType type, int times)
    {
        MountShopData data = GetData(type);
        // Only the coin lottery type is paid in coin; every other type is paid in gold, which
        // CheckEnableLottery and UseLotteryCost map to Res_Rmb.
        if (type == MountShopType.Mount_CoinLottery)
        {
            return MountShopCost.Coin;
        }
        else
        {
            return MountShopCost.Gold;
        }
    }

    //没召唤券
    private int GetLotteryCostCount(MountShopType type, int times)
    {
        MountShopData data = GetData(type);
        // Coin draws always charge the once cost, whatever times is. Other types charge the
        // ten-times cost only when times is exactly 10, so any other value uses the once cost.
        if (type == MountShopType.Mount_CoinLottery)
        {
            return data.GetOnceCost();
        }
        else
        {
            if (times == 10)
            {
                return data.GetTenTimesCost();
            }
            else
            {
                return data.GetOnceCost();
            }
        }
    }

    public bool IfNeedShowFeature(int quality)
    {
        // Qualities of 3 and above need the feature display: quality 2 gives false and 3 gives
        // true.
        if (quality >= 3)
        {
            return true;
        }
        return false;
    }

    public bool CheckEnableLottery(MountShopType type, MountShopCost costType, int buyTimes, bool isTips = true)
    {
        //检查货币。
        int need = GetLotteryCostCount(type, buyTimes);
        if (costType == MountShopCost.Coin)
        {
            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, need, false, ""))
            {
                return true;
            }
            if (isTips)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_CoinNotEnough"));
            }
        }
        else if (costType == MountShopCost.Gold)
        {
            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, need))
            {
                return true;
            }
            if (isTips)
            {
                GameUtils.ShowNoEnoughRmb();
            }
        }       
        // Also reached without any tip for a costType that is neither Coin nor Gold.
        return false;
    }

    public void SendLottery(MountShopType type, int times, CallBack<bool> back)
    {
        var cost = GetLotteryCost(type, times);
        // times is passed on as the count. Any value other than 1 selects the ten-times index,
        // while the price check and the deduction still compare times with 10.
        var costCount = times;
        if (cost == MountShopCost.Coin || cost == MountShopCost.Gold)
        {
            if (times == 1)
            {
                SendLotteryInner(type, MountShopIndex.ResOnce, cost, costCount, back);
            }
            else
            {
                SendLotteryInner(type, MountShopIndex.ResTenTimes, cost, costCount, back);
            }
        }
    }

    private void SendLotteryInner(MountShopType type, MountShopIndex _LotteryIndex, MountShopCost cost, int times, CallBack<bool> back)
    {
        long sid = GetSid(type);
        // The enum's numeric value is what gets sent as the lottery index.
        int index = (int)_LotteryIndex;
        if (sid == 0)
        {
            Log.Error("Lottery Type error:   type " + type);
        }

        // Insufficient funds stop the request here, before any network call; the tip is shown
        // because isTips defaults to true, and back is not called.
        if (!CheckEnableLottery(type, cost, times))
        {
            return;
        }

        GameNetBase.getNet<LotteryNet>().SendLottery((int)sid, index, delegate(object obj)
        {
            // A non-null reply counts as success. back(true) runs before the reply is applied, so
            // a callback that reads shop data or currency still sees the values from before the
            // draw.
            if (obj != null)
            {
                ErlArray array = obj as ErlArray;
                {
                    if (back != null)
                    {
                        back(true);
                    }
                    OnReceiveLottery(array, type, cost, times);
                }
            }
            else
            {
                if (back != null)
                {
                    back(false);
                }
            }
        });
    }

    private void OnReceiveLottery(ErlArray arr, MountShopType type, MountShopCost cost, int times)
    {
        List<AwardData> datas = PlayerModel.Inst.ParseAward(arr, 2);
        // Walks backward so that appended single items land past i and are never revisited. For
        // example, [A×3, B×1] becomes [B, A, A, A], with the stacked A removed after its three
        // copies are added.
        for (int i = datas.Count - 1; i >= 0; --i )
        {
            if (datas[i].num > 1)
            {
                for (int j = 0; j < datas[i].num; ++j)
                {
                    AwardData newData = new AwardData(datas[i].type, 1, datas[i].sid, "");
                    datas.Add(newData);
                }
                datas.RemoveAt(i);
            }
        }

        // LotteryFinish records the draw on this type's entry before the cost is deducted and
        // before the event carries the expanded awards and the type.
        var data = GetData(type);
        data.LotteryFinish(times);

        // Deducts locally using the same GetLotteryCostCount price as the earlier funds check, so
        // the check and the deduction agree.
        UseLotteryCost(type, cost, times);

        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.WineShopView_GetHero, datas, type);
    }

    public void OnReceiveLotteryInfo(ErlArray array)
    {
        // Each element is a six-value array in the order id, choose, fCount, sCount, noJoinCount,
        // time. Ids with no matching shop entry are skipped, and the refresh event fires once
        // after all entries are applied.
        int count = array.Value.Length;
        ErlArray temp = null;
        for (int i = 0; i < count; ++i)
        {
            temp = array.Value[i] as ErlArray;
            {
                long Id = GameUtils.Str2Long(temp.Value[0].getValueString());
                int _choose = GameUtils.Str2Int(temp.Value[1].getValueString());
                int _fCount = GameUtils.Str2Int(temp.Value[2].getValueString());
                int _sCount = GameUtils.Str2Int(temp.Value[3].getValueString());
                int _noJoinCount = GameUtils.Str2Int(temp.Value[4].getValueString());
                int _time = GameUtils.Str2Int(temp.Value[5].getValueString());

                var data = GetData(Id);
                if (data != null)
                {
                    data.UpdateData(_choose, _fCount, _sCount, _noJoinCount, _time);
                }
            }
        }
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.WineShopView_Refresh);
    }

    public void UpdateLotteryDataTime(MountShopType type, ErlArray temp)
    {
        // Uses the same six-value layout as one element of OnReceiveLotteryInfo, but the entry is
        // found by type rather than by the id in temp[0], and no refresh event is sent.
        var data = GetData(type);
        if (data != null)
        {
            long Id = GameUtils.Str2Long(temp.Value[0].getValueString());
            int _choose = GameUtils.Str2Int(temp.Value[1].getValueString());
            int _fCount = GameUtils.Str2Int(temp.Value[2].getValueString());
            int _sCount = GameUtils.Str2Int(temp.Value[3].getValueString());
            int _noJoinCount = GameUtils.Str2Int(temp.Value[4].getValueString());
            int _time = GameUtils.Str2Int(temp.Value[5].getValueString());

            data.UpdateData(_choose, _fCount, _sCount, _noJoinCount, _time);
        }
    }

    private void UseLotteryCost(MountShopType type, MountShopCost cost, int times)
    {
        var data = GetData(type);
        var costCount = GetLotteryCostCount(type, times);
        // Any cost other than Coin is taken from Res_Rmb.
        if (cost == MountShopCost.Coin)
        {
            PlayerModel.Inst.UseCoinResource(ResType.Res_Money, costCount);
        }
        else
        {
            PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, costCount);
        }
    }
}

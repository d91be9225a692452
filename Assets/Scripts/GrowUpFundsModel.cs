/*
 * Holds the growth-fund state: whether the fund is bought, the buy count, and one GrowUpFundData
 * per fund config. ParseData rebuilds that list from a server reply, marks claimed entries and
 * totals the tracked item amounts, and each entry's CanGetAward reads Bought and ServerBuyCount
 * back through the static Instance. BuyFunds and GetAward send requests and, in their success
 * callbacks, patch this local state and raise GrowUpFundUpdate instead of reparsing. The list
 * queries return nothing useful until ParseData has run.
 */
using System.Collections.Generic;
using workspace.cbexcel.bean;
using YoukiaCore;
using YoukiaUnity.App;

public class GrowUpFundData : System.ICloneable
{
    public GrowUpFundsConfig mGrowUpFundsConfig = null;
    public bool Got = false;

    /// <summary>
    /// 是否可以领奖
    /// </summary>
    public bool CanGetAward
    {
        // Type 0 entries need the fund bought and a player level of at least Condition; Type 1
        // entries need ServerBuyCount of at least Condition; any other type yields false. Claimed
        // state is not checked here, so callers test Got separately.
        get
        {
            bool flag = false;
            //任务类型是0时，需要先购买基金才能领取
            if (mGrowUpFundsConfig.Type == 0 && !GrowUpFundsModel.Instance.Bought)
            {
                return flag;
            }
            //加载玩家当前等级大于等于 配置等级 说明可以领取
            if (mGrowUpFundsConfig.Type.Equals(0))
            {
                if (PlayerModel.Inst.Lv >= mGrowUpFundsConfig.Condition)
                {
                    flag = true;
                }
            }
            //基金购买数量大于等于 配置数量 说明可以领取
            else if (mGrowUpFundsConfig.Type.Equals(1))
            {
                if (GrowUpFundsModel.Instance.ServerBuyCount >= mGrowUpFundsConfig.Condition)
                {
                    flag = true;
                }
            }
            return flag;
        }
    }

    public object Clone()
    {
        // Shallow copy: the clone shares the same config object.
        return this.MemberwiseClone();
    }
}

public class GrowUpFundsModel : ModelBase
{
    /// <summary>
    /// Created eagerly and never replaced, so Dispose empties the list but the same instance stays
    /// in use.
    /// </summary>
    public static readonly GrowUpFundsModel Instance = new GrowUpFundsModel();

    public bool Bought = false;                                 //是否购买
    public int ServerBuyCount = 0;                        //已经购买此基金数量

    /// <summary>
    /// Both terms are rebuilt by ParseData, and GetAward raises GotDiamondCount, keeping this
    /// difference in step with claims.
    /// </summary>
    public int RemainDiamondCount                           //剩余可以领取的钻石数量
    {
        get { return TotalDiamondCount - GotDiamondCount; }
    }
    public int TotalDiamondCount = 0;                       //总数量
    public int GotDiamondCount = 0;                         //已经领取数量

    public List<GrowUpFundData> GrowUpFundDataList = new List<GrowUpFundData>();
    private List<long> GotList = new List<long>();          //已经领取的数据列表
    private int m_nPrice = 0;
    public int Price                                        //基金开启价格
    {
        get { return m_nPrice; }
    }
    private int m_nVipLvLimit = 0;

    public int VipLvLimit
    {
        get { return m_nVipLvLimit; }
    }


    public void OpenPanel()
    {
        //同样需要请求到最新数据之后，再打开面板
        GameNetBase.getNet<ActivityNet>().GetFundsInfo(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.GrowUpFundsView);
        });
    }

    public override void Dispose()
    {
        base.Dispose();
        GrowUpFundDataList.Clear();
    }

    public void ParseData(ErlArray erlArray)
    {
        // Price and VIP limit come from the purchase config keyed 1, not from the server reply.
        var purchaseConfig = ConfigManager.Instance.GetConfigFromDic<GrowUpFundsPurchaseConfig>(1);
        m_nPrice = purchaseConfig.price;
        m_nVipLvLimit = purchaseConfig.vipLv;
        //是否购买
        Bought = (GameUtils.Str2Int(erlArray.Value[0].getValueString()).Equals(1)) ? true : false;  //0:未购买,1：已购买 
        GotList.Clear();
        GrowUpFundDataList.Clear();

        // The reply is read by position: index 0 is the bought flag, index 1 an array of claimed
        // config ids, index 2 the buy count.
        ErlArray erlRewardArray = erlArray.Value[1] as ErlArray;
        {
            int iLen = erlRewardArray.Value.Length;
            for (int i = 0; i < iLen; ++i)
            {
                GotList.Add(GameUtils.Str2Long(erlRewardArray.Value[i].getValueString()));
            }
        }
        TotalDiamondCount = 0;
        GotDiamondCount = 0;
        //加载基金对应的成长基金配置表
        GrowUpFundsConfig[] configData = ConfigManager.Instance.GetConfigDic<GrowUpFundsConfig>();
        for (int i = 0; i < configData.Length; ++i)
        {
            GrowUpFundData temp = new GrowUpFundData();
            temp.mGrowUpFundsConfig = configData[i];
            temp.Got = GotList.Contains(configData[i].id);
            // Only Type 0 entries with this propSid count toward the totals; e.g. two such entries
            // of 100 and 200 with the first claimed give Total 300, Got 100, Remain 200.
            if (temp.mGrowUpFundsConfig.propSid == 90101 && temp.mGrowUpFundsConfig.Type == 0)
            {
                TotalDiamondCount += temp.mGrowUpFundsConfig.count;
                if (temp.Got)
                {
                    GotDiamondCount += temp.mGrowUpFundsConfig.count;
                }
            }
            GrowUpFundDataList.Add(temp);
        }
        //获取已经购买基金数量
        ServerBuyCount = GameUtils.Str2Int(erlArray.Value[2].getValueString());
    }

    public List<GrowUpFundData> OnGetListByType(int type)
    {
        List<GrowUpFundData> returnList = new List<GrowUpFundData>();
        int count = GrowUpFundDataList.Count;
        for (int i = 0; i < count; ++i)
        {
            if (GrowUpFundDataList[i].mGrowUpFundsConfig.Type.Equals(type)) returnList.Add(GrowUpFundDataList[i]);
        }

        returnList.Sort((a, b) =>
        {
            // The claimed comparison is weighted by ten so it outweighs the id comparison, which
            // gives -1, 0 or 1; unclaimed entries come first, each group ascending by id. E.g.
            // unclaimed id 5 against claimed id 3 gives -10 + 1 = -9, so id 5 sorts first.
            return a.Got.CompareTo(b.Got) * 10 + a.mGrowUpFundsConfig.id.CompareTo(b.mGrowUpFundsConfig.id);
        });
        return returnList;
    }

    public bool CheckHasFundEnableGet(int type)
    {
        // The sort does not change the answer here; the overload below runs the same test over
        // every entry.
        List<GrowUpFundData> list = OnGetListByType(type);
        for (int i = 0; i < list.Count; ++i)
        {
            if (!list[i].Got && list[i].CanGetAward)
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckHasFundEnableGet()
    {
        List<GrowUpFundData> list = GrowUpFundDataList;
        for (int i = 0; i < list.Count; ++i)
        {
            if (!list[i].Got && list[i].CanGetAward)
            {
                return true;
            }
        }
        return false;
    }

    public void BuyFunds(CallBack callBack)
    {
        CallBack tempCallBack = new CallBack(() =>
        {
            // Runs only after the server confirms the purchase; the price is deducted locally
            // rather than refetched.
            ++ServerBuyCount;
            Bought = true;
            PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, m_nPrice);
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_BuySucceed"), 0.5f);
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.GrowUpFundUpdate);
            if (callBack != null)
            {
                callBack();
            }
        });
        GameNetBase.getNet<ActivityNet>().BuyFunds(tempCallBack);
    }

    public void GetAward(int sid, CallBack callBack)
    {
        CallBack tempCallBack = new CallBack(() =>
        {
            GrowUpFundData temp = GrowUpFundDataList.Find((v) => { return v.mGrowUpFundsConfig.id.Equals(sid); });
            temp.Got = true;
            // Uses the same Type and propSid test as ParseData, so RemainDiamondCount stays
            // consistent after a claim.
            if (temp.mGrowUpFundsConfig.propSid == 90101 && temp.mGrowUpFundsConfig.Type == 0)
            {
                GotDiamondCount += temp.mGrowUpFundsConfig.count;
            }
            // The granted item carries the config's count, is added to the bag and shown in the
            // award window.
            ItemData tempItemData = ItemData.GetNewItemData(temp.mGrowUpFundsConfig.propSid, null, temp.mGrowUpFundsConfig.count);
            BagManager.Inst.AddItemData(tempItemData, false);
            GetAwardManager.Instance.ShowGetAwardWindow(new List<ItemData> { tempItemData });
            PopViewManager.Instance.ShowFloatView(Lang.get("Recharge_Tip_7"), 0.5f);
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.GrowUpFundUpdate);

            if (callBack != null)
            {
                callBack();
            }
        });

        GameNetBase.getNet<ActivityNet>().GetFunds(sid, tempCallBack);
    }

    private void AnotherDay(params object[] args)
    {
        GrowUpFundDataList.Clear();
    }
}

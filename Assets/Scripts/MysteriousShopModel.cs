/*
 * Manages the mysterious shop on the client as a resettable singleton. It reads config entry 1
 * once at construction, parses its once and ten-times cost strings, and requests shop info and
 * exchanges through MyseriousShopNet. Shop info fills one shared MysteriousShopData with rank and
 * getNum, and CheckLevel derives a shop level from that rank. Exchange replies go through
 * OnReceiveExchangeSucceed, which deducts the configured cost locally and shows the awards. The
 * red-point state combines a local flag with ShopModel's flag, and every change is broadcast.
 */
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

public class MysteriousShopModel : ModelBase
{
    private static MysteriousShopModel m_Instance;
    private MyseriousShopConfig m_nShopConfig;

    /// <summary>
    /// 当前 神秘商店 等级
    /// </summary>
    private int mysteriousShopLevel;

    /// <summary>
    /// 红点显示
    /// </summary>
    private bool m_bShowRedPoint_Shop;

    public static MysteriousShopModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new MysteriousShopModel();
            }
            return m_Instance;
        }
    }

    MysteriousShopData data1 = new MysteriousShopData();

    public MysteriousShopModel()
    {
        // Loaded only once, so a changed config takes effect only after Dispose clears the
        // instance and a new one is built.
        m_nShopConfig =  ConfigManager.Instance.GetConfigFromDic<MyseriousShopConfig>(1L);
    }

    //神秘商店——Npc物品表（配置文件用）
    public int GetShopItemIds()
    {
        return m_nShopConfig.itemIds;
    }

    public MysteriousShopData GetMysteriousShopData()
    {
        return data1;
    }

    public int GetShopLevel()
    {
        return mysteriousShopLevel;
    }

    public ResType GetShopOnceCostResType()
    {
        // The cost string is '+'-separated: element 0 is the resource type and element 1 the
        // amount, so "5+200" gives type 5 and cost 200. It is parsed again on every call.
        int[] arrConsume = GameUtils.Str2IntArray(m_nShopConfig.onceCost, '+');
        return (ResType)arrConsume[0];
    }

    public int GetShopOnceCost()
    {
        int[] arrConsume = GameUtils.Str2IntArray(m_nShopConfig.onceCost, '+');
        return arrConsume[1];
    }

    public ResType GetShopTenTimesCostResType()
    {
        int[] arrConsume = GameUtils.Str2IntArray(m_nShopConfig.tenTimesCost, '+');
        return (ResType)arrConsume[0];
    }

    public int GetShopTenTimesCost()
    {
        int[] arrConsume = GameUtils.Str2IntArray(m_nShopConfig.tenTimesCost, '+');
        return arrConsume[1];
    }

    /// <summary>
    /// 神秘商店兑换坐骑与坐骑装备
    /// </summary>
    public void SendHalfExchangeShopItem(int choose, long id, CallBack back)
    {
        // Built before sending so that, once the reply arrives, the award window can show this
        // item's count, sid and uid.
        ItemData itemData = ItemData.GetNewItemData(id);
        GameNetBase.getNet<MyseriousShopNet>().SendExchangeItem(choose, (int)id, delegate(ErlArray array) {
            // On success the once cost is deducted and the parsed awards are shown, then a second
            // award window opens for the exchanged item itself.
            OnReceiveExchangeSucceed(id, 1, array, back);

            List<AwardData> listData = new List<AwardData>();
            AwardData award = new AwardData("", itemData.count, itemData.sid, itemData.uid);
            listData.Add(award);
            GetAwardManager.Instance.ShowGetAwardWindow(listData);

        });
    }

    /// <summary>
    /// 神秘商店兑换装备或地图碎片
    /// </summary>
    public void SendExchangeShopItem(int choose, long id, CallBack back)
    {
        ItemData itemData = null;
        // choose 2 charges the once cost and choose 3 the ten-times cost; any other choose sends
        // nothing and never calls back.
        if (choose == 2)
        {
            itemData = ItemData.GetNewItemData(id);
            GameNetBase.getNet<MyseriousShopNet>().SendExchangeItem(choose, (int)id, delegate(ErlArray array) {
                OnReceiveExchangeSucceed(id, 1, array, back);
            });
        }
        else if (choose == 3)
        {
            GameNetBase.getNet<MyseriousShopNet>().SendExchangeItem(choose, (int)id, delegate(ErlArray array) {
                OnReceiveExchangeSucceed(id, 10, array, back);
            });
        }
    }

    /// <summary>
    /// 获取神秘商店信息
    /// </summary>
    public void SendGetMysteriousShopInfo(CallBack back)
    {
        GameNetBase.getNet<MyseriousShopNet>().SendGetMysteriousShopInfo(delegate(ErlArray array)
        {
            // Reply layout is rank at element 0 and getNum at element 1. back runs only after both
            // are stored, so it can rely on CheckLevel.
            data1.rank = GameUtils.Str2Int(array.Value[0].getValueString());
            data1.getNum = GameUtils.Str2Int(array.Value[1].getValueString());

            if (back != null)
                back();
        });
    }


    /// <summary>
    /// 检查是哪个等级的神秘商店
    /// </summary>
    public int CheckLevel()
    {
        // Rank bands are: 11 or more gives level 1, 4 to 10 gives 2, and 1 to 3 gives 3, so rank 5
        // gives level 2. A rank of 0 or below matches no band and returns the previously stored
        // level, which starts at 0.
        if (data1 != null)
        {
            if (data1.rank >= 11)
            {
                mysteriousShopLevel = 1;
            }
            else if (data1.rank < 11 && data1.rank >= 4)
            {
                mysteriousShopLevel = 2;
            }
            else if (data1.rank < 4 && data1.rank >= 1)
            {
                mysteriousShopLevel = 3;
            }
        }
        return mysteriousShopLevel;
    }

    void OnReceiveExchangeSucceed(long itemId, int times, ErlArray array, CallBack back)
    {
        // times selects the cost pair. A value of 1 shows the plain award window, while 10 passes
        // the awards through WineShopModel and opens the wine shop award window with back; any
        // other value deducts nothing.
        if (times == 1)
        {

            ResType resType = GetShopOnceCostResType();
            int cost = GetShopOnceCost();
            PlayerModel.Inst.UseCoinResource(resType, cost);

            List<AwardData> datas = PlayerModel.Inst.ParseAward(array, 2);
            GetAwardManager.Instance.ShowGetAwardWindow(datas);
        }
        else if (times == 10)
        {
            ResType resType = GetShopTenTimesCostResType();
            int cost = GetShopTenTimesCost();
            PlayerModel.Inst.UseCoinResource(resType, cost);
            List<AwardData> datas = PlayerModel.Inst.ParseAward(array, 2);
            WineShopModel.Instance.Checkitemdataforlist(LotteryType.Mysterious, datas);
            List<object> data = WineShopModel.Instance.GetShowItemList(datas);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.WineShopAwardWindow, data, LotteryType.Mysterious, back);
        }

        // Runs for every times value, so for ten-times exchanges back is both handed to the award
        // window and called here.
        if (back != null)
            back();
    }

    public new void Dispose()
    {
        base.Dispose();
        // Lets the next Instance access build a new model and reload the config. Because this
        // method hides rather than overrides the base method, the reset happens only when it is
        // called through a MysteriousShopModel reference.
        m_Instance = null;
    }

    /// <summary>
    /// 是否检查购买需要红点显示
    /// </summary>
    /// <returns></returns>
    public bool CheckShopNeedShowRedpoint()
    {
        // The red point shows when either the local flag or ShopModel's
        // IsNeedCheckWithMysteriousShop is set.
        return m_bShowRedPoint_Shop || ShopModel.Instance.IsNeedCheckWithMysteriousShop;
    }

    public void SetRedPoint_Shop(bool value)
    {
        m_bShowRedPoint_Shop = value;
        // Dispatched on every call, even when the value is unchanged.
        SendMysteriousShopRedPointUpdate();
    }

    public void SendMysteriousShopRedPointUpdate()
    {
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.MysteriousShop_RedPointUpdate);
    }
}

/*
 * Keeps time-limited discount gift offers, built from three sources: server activity rows, store
 * goods, and purchase counts. InitActivtyData rebuilds the rows and links each one to a store good
 * that is already known. Store goods are added by OnReceiveSdkGoodList or by the local test
 * helper, while counts come from InitActivtyBuyTime and OnBuyItemSucceed. The listing methods show
 * only offers that have a linked good, are inside their time window, and are not sold out.
 * LimitTimeGiftModel is the singleton that requests SDK goods, opens the panel, and raises a red
 * point when more offers become listable than were counted before.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 限时特惠数据
/// </summary>
public class LimitTimeGiftDataBase
{
    // 商品信息
    private Json_Goods m_nGood;

    /// <summary>
    /// This stays null until InitGood links a store good; the listing methods skip rows without
    /// one.
    /// </summary>
    public Json_Goods Good
    {
        get { return m_nGood; }
    }

    // 商品ID
    private string m_nGoodId;

    /// <summary>
    /// It is first set from the server row, then replaced by the linked good's ID. That ID can
    /// differ when the config groups several IDs together (see GetData).
    /// </summary>
    public string GoodId
    {
        get { return m_nGoodId; }
    }

    // 多时间ID
    private int m_nActivityId;

    public int ActivityId
    {
        get { return m_nActivityId; }
    }

    // 获得的奖励资源
    private List<AwardData> m_nAwards = new List<AwardData>();

    /// <summary>
    /// The getter returns the stored list itself, so changes made through it change this offer.
    /// </summary>
    public List<AwardData> AwardList
    {
        get { return m_nAwards; }
    }

    // 最大购买次数
    private int m_nMaxTime;

    /// <summary>
    /// An offer is listed only while CurTime &lt; MaxTime, so a MaxTime of 0 is never listed.
    /// </summary>
    public int MaxTime
    {
        get { return m_nMaxTime; }
    }

    // 当前已经购买次数
    private int m_nCurTime;

    public int CurTime
    {
        get { return m_nCurTime; }
    }

    // 活动开始时间戳
    private long m_nStarTime;

    /// <summary>
    /// These are absolute Unix seconds: the server's offset plus the activity start time passed to
    /// InitActivtyData.
    /// </summary>
    public long StartTime
    {
        get { return m_nStarTime; }
    }

    // 活动结束时间戳
    private long m_nEndTime;

    public long EndTime
    {
        get { return m_nEndTime; }
    }

    // 折扣力度
    private int m_nValue;

    public int Value
    {
        get { return m_nValue; }
    }

    // 图片路径
    private string m_strImgPath;

    /// <summary>
    /// The stored name gets a folder prefix, e.g. "a" becomes "Textures/LimitTimeGift/a".
    /// </summary>
    public string ImgPath
    {
        get { return string.Format("Textures/LimitTimeGift/{0}", m_strImgPath); }
    }

    /// <summary>
    /// 是否显示帮派大礼包
    /// </summary>
    /// <returns></returns>
    public bool IsShowSociatyGift()
    {
        // The price string is parsed as a float and compared with 29.9: "29.99" qualifies, "14.99"
        // does not. With no linked good the result is false.
        if (m_nGood != null && GameUtils.Str2Float(m_nGood.Amount) >= 29.9f)
        {
            return true;
        }
        return false;
    }

    // 初始化活动数据
    public void InitActivityData(string goodId, int activityId, List<AwardData> awards, int maxTime, long startTime, long endTime, int value, string path)
    {
        m_nGoodId = goodId;
        m_nActivityId = activityId;
        // The current list is emptied first. A non-null awards list then replaces it by reference,
        // while null leaves the emptied list.
        m_nAwards.Clear();
        if (awards != null)
        {
            m_nAwards = awards;
        }

        m_nMaxTime = maxTime;
        m_nStarTime = startTime;
        m_nEndTime = endTime;
        m_nValue = value;
        m_strImgPath = path;
    }

    // 初始化已经购买次数
    public void InitBuyTime(int curTime)
    {
        m_nCurTime = curTime;
    }

    // 初始化商品
    public void InitGood(Json_Goods goods)
    {
        // goods must be non-null. Its ID overwrites the good ID taken from the server row.
        m_nGood = goods;
        m_nGoodId = goods.ID;
    }
}

/// <summary>
/// 一定时间内特惠数据
/// </summary>
public class LimitTimeGiftData : LimitTimeGiftDataBase
{
    public LimitTimeGiftData()
    {
    }
}

/// <summary>
/// 限时特惠数据层
/// <para>主要数据项目：1，限时特惠商品的sdk获取，本地存储</para>
/// <para>                                       2，限时特惠的相关数据的获取，存储</para>
/// <para>                                       3，相关更新接口，比如购买成功时修改该商品的购买次数等等</para>
/// </summary>
public class LimitTimeGiftModelBase : ModelBase
{
    /// <summary>
    /// Activity rows from the server. They are cleared and rebuilt on each InitActivtyData call.
    /// </summary>
    private List<LimitTimeGiftDataBase> m_nDatas = new List<LimitTimeGiftDataBase>();

    /// <summary>
    /// Known store goods. OnReceiveSdkGoodList and CreateGoodsByLocalData append to this list, and
    /// Dispose does not clear it.
    /// </summary>
    public List<Json_Goods> nGoodList
    {
        get { return m_nGoodList; }
        set { m_nGoodList = value; }
    }

    private List<Json_Goods> m_nGoodList = new List<Json_Goods>();


    // 限时特惠的红点控制
    private bool m_bNeedShowRedpoint;

    public bool NeedShowRedPoint
    {
        get { return m_bNeedShowRedpoint; }
        set { m_bNeedShowRedpoint = value; }
    }

    // 限时特惠的界面数量的控制
    private int m_nCurShowGiftNum = 0;

    /// <summary>
    /// Offer count last recorded by UpdateCurGiftNum. The subclass override only ever raises it.
    /// </summary>
    public int NCurShowGiftNum
    {
        get { return m_nCurShowGiftNum; }
        set { m_nCurShowGiftNum = value; }
    }

    public override void Dispose()
    {
        base.Dispose();
        m_nDatas.Clear();
    }

    public virtual void OpenPanel()
    {

    }

    /// <summary>
    /// 获取按折扣排列的有效商品数表
    /// </summary>
    /// <returns></returns>
    public List<LimitTimeGiftDataBase> GetCurNeedShowDatas()
    {
        // A row qualifies when it has a good, StartTime <= now <= EndTime (both ends inclusive),
        // and CurTime < MaxTime.
        long nNow = TimeKit.GetNowUnixTime();
        List<LimitTimeGiftDataBase> showDatas = new List<LimitTimeGiftDataBase>();
        for (int i = 0; i < m_nDatas.Count; i++)
        {
            if (m_nDatas[i].Good != null && m_nDatas[i].StartTime <= nNow && m_nDatas[i].EndTime >= nNow && m_nDatas[i].CurTime < m_nDatas[i].MaxTime)
            {
                showDatas.Add(m_nDatas[i]);
            }
        }
        // Sorting is by parsed price ascending, then by the good's StartTime cast to int. Example:
        // prices "4.99" and "1.99" put the 1.99 offer first.
        showDatas = showDatas.OrderBy(v => GameUtils.Str2Float(v.Good.Amount)).ThenBy(v => (int)v.Good.StartTime).ToList();
        return showDatas;
    }

    /// <summary>
    /// 获取按时间排列的有效商品数表
    /// </summary>
    /// <returns></returns>
    public List<LimitTimeGiftDataBase> GetCurNeedShowDatas_NotOrder()
    {
        // Same filter as GetCurNeedShowDatas, but the result keeps the order of m_nDatas.
        long nNow = TimeKit.GetNowUnixTime();
        List<LimitTimeGiftDataBase> showDatas = new List<LimitTimeGiftDataBase>();
        for (int i = 0; i < m_nDatas.Count; i++)
        {
            if (m_nDatas[i].Good != null && m_nDatas[i].StartTime <= nNow && m_nDatas[i].EndTime >= nNow && m_nDatas[i].CurTime < m_nDatas[i].MaxTime)
            {
                showDatas.Add(m_nDatas[i]);
            }
        }
        return showDatas;
    }

    /// <summary>
    /// 获取当前有效个数
    /// </summary>
    /// <returns></returns>
    public int GetCurNeedShowDatasCount(bool updateRedPoint = true)
    {
        // Counting also passes the count to UpdateCurGiftNum, which may set the red point. Pass
        // false to count without turning it on.
        int item_count = GetCurNeedShowDatas_NotOrder().Count;
        UpdateCurGiftNum(item_count, updateRedPoint);
        return item_count;
    }

    /// <summary>
    /// 检测当前是否存在有效数据
    /// </summary>
    /// <returns></returns>
    public bool CheckHasNeedShowDatas()
    {
        if (GetCurNeedShowDatas_NotOrder().Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 初始化活动数据
    /// <para> [{12345616484,gift_001, [{1, v1, v2}, {ItemId, Num}], 1, 1456442211, 1456442211, 50,path}]</para>
    /// </summary>
    /// <param name="array"></param>
    public void InitActivtyData(ErlArray array, long activityStartTime)
    {

        // Earlier rows and their purchase counts are dropped, so InitActivtyBuyTime has to run
        // after this call.
        m_nDatas.Clear();
        Log.Warning("InitActivtyData:" + array.getValueString());
        int dataNum = array.Value.Length;
        int index = 0;
        for (int i = 0; i < dataNum; i++)
        {
            ErlArray kValue = array.Value[i] as ErlArray;

            index = 0;
            // Fields are read by position: activity id, good id, award array, max buys, start
            // offset, end offset, discount value, image path.
            int activityId = GameUtils.Str2Int(kValue.Value[index++].getValueString());

            string goodId = kValue.Value[index++].getValueString();

            ErlArray rewardErlArray = kValue.Value[index++] as ErlArray;
            List<AwardData> rewards = PlayerModel.Inst.ParseAward(rewardErlArray, BattleType.Levle0);

            int maxTime = GameUtils.Str2Int(kValue.Value[index++].getValueString());

            // Offsets are parsed as int and added to activityStartTime. Example: offset 3600 with
            // start 1000000 gives 1003600.
            long startTime = GameUtils.Str2Int(kValue.Value[index++].getValueString()) + activityStartTime;
            long endTime = GameUtils.Str2Int(kValue.Value[index++].getValueString()) + activityStartTime;

            int value = GameUtils.Str2Int(kValue.Value[index++].getValueString());
            string path = kValue.Value[index++].getValueString();

            LimitTimeGiftDataBase data = new LimitTimeGiftDataBase();
            data.InitActivityData(goodId, activityId, rewards, maxTime, startTime, endTime, value, path);

            // 关联已获取的商品信息
            if (m_nGoodList.Exists(v => v.ID == goodId))
            {
                // A good is linked only if one with exactly this ID is already known. GetData may
                // then return another ID from the same config group. Rows built before the goods
                // arrive stay unlinked until this method runs again.
                Json_Goods good = GetData(goodId);
                if (good != null)
                {
                    data.InitGood(good);
                }
            }

            m_nDatas.Add(data);
        }
    }

    // 服务器回包[{ActivityId, BuyTime}...]
    public void InitActivtyBuyTime(ErlArray array)
    {
        // Each entry is [activity id, count]. Entries with an unknown activity, or whose row has
        // no known good, are skipped.
        int dataNum = array.Value.Length;
        int index = 0;
        for (int i = 0; i < dataNum; i++)
        {
            ErlArray kValue = array.Value[i] as ErlArray;
            index = 0;
            int activeId = GameUtils.Str2Int(kValue.Value[index++].getValueString());
            int curTime = GameUtils.Str2Int(kValue.Value[index++].getValueString());

            LimitTimeGiftDataBase data = GetData(activeId);
            if (data == null)
                continue;

            Json_Goods good = GetData(data.GoodId);
            if (good == null)
                continue;
            // The count is stored on the first row whose GoodId equals the resolved good's ID.
            LimitTimeGiftDataBase dataGift = GetGiftData(good.ID);

            if (dataGift != null)
            {
                dataGift.InitBuyTime(curTime);
            }
        }
    }

    /// <summary>
    /// 发送获取商品信息的包
    /// </summary>
    public virtual void SendGetSdkGoodList()
    {

    }

    /// <summary>
    /// 根据本地的数据创建商品信息，方便测试
    /// </summary>
    public void CreateGoodsByLocalData()
    {

        // This test helper empties the activity rows and appends six fixed goods priced from 1.99
        // to 99.99. It does not call IsExist, so repeated calls append the same goods again.
        Log.Debug("CreateGoodsByLocalData~~~~");
        m_nDatas.Clear();

        Json_Goods good = new Json_Goods();
        good.Init("com.solnotix.sgksn.wld_cz1", Lang.get("LimitTimeGiftModel_1"), "1.99", "60", "", "", false, false, false, 0, 0, 0, "");
        m_nGoodList.Add(good);

        Json_Goods good1 = new Json_Goods();
        good1.Init("com.solnotix.sgksn.wld_cz2", Lang.get("LimitTimeGiftModel_2"), "4.99", "300", "", "", false, false, false, 0, 0, 0, "");
        m_nGoodList.Add(good1);

        Json_Goods good2 = new Json_Goods();
        good2.Init("com.solnotix.sgksn.wld_cz3", Lang.get("LimitTimeGiftModel_3"), "14.99", "980", "", "", false, false, false, 0, 0, 0, "");
        m_nGoodList.Add(good2);

        Json_Goods good3 = new Json_Goods();
        good3.Init("com.solnotix.sgksn.wld_cz4", Lang.get("LimitTimeGiftModel_4"), "29.99", "1980", "", "", false, false, false, 0, 0, 0, "");
       m_nGoodList.Add(good3);

        Json_Goods good4 = new Json_Goods();
        good4.Init("com.solnotix.sgksn.wld_cz5", Lang.get("LimitTimeGiftModel_5"), "49.99", "3280", "", "", false, false, false, 0, 0, 0, "");
      m_nGoodList.Add(good4);

        Json_Goods good5 = new Json_Goods();
        good5.Init("com.solnotix.sgksn.wld_cz6", Lang.get("LimitTimeGiftModel_6"), "99.99", "6480", "", "", false, false, false, 0, 0, 0, "");
        m_nGoodList.Add(good5);
    }

    /// <summary>
    /// 在获取到商品信息后，进行相关处理
    /// </summary>
    public virtual void OnReceiveSdkGoodList(params object[] args)
    {

    }

    /// <summary>
    /// 发送购买了
    /// </summary>
    /// <param name="data"></param>
    public void SendBuyItem(LimitTimeGiftDataBase data)
    {
        // When recharge runs through the SDK, the purchase goes there; otherwise it goes through
        // RechargeNet. Both receive the good id and the activity id as a string.
        if (Main.Inst.IsRechargeBySDK)
        {
            SDKHandler.inst.SendBuyLimitTimeGood(data.GoodId, data.ActivityId.ToString());
        }
        else
        {
            GameNetBase.getNet<RechargeNet>().SendBuyLimitTimeGift(data.GoodId, data.ActivityId.ToString());
        }
    }
    /// <summary>
    /// 发送购买了
    /// </summary>
    public void SendBuyItem(string _goodid,string _activityid)
    {
        // Same routing as the overload above, but it takes the raw id strings.
        if (Main.Inst.IsRechargeBySDK)
        {
            SDKHandler.inst.SendBuyLimitTimeGood(_goodid, _activityid);
        }
        else
        {
            GameNetBase.getNet<RechargeNet>().SendBuyLimitTimeGift(_goodid, _activityid);
        }
    }

    public void TipAfterBuy()
    {
        PopViewManager.Instance.ShowPopView(Lang.get("Recharge_Tip_8"),Lang.get("Common_Title"),"",Lang.get("Common_Sure"), 0);
    }
    /// <summary>
    /// 购买物品成功[ActivetyId, AwardList]
    /// </summary>
    /// <param name="array"></param>
    public void OnBuyItemSucceed(ErlArray array)
    {
        // The payload is [activity id, award array]. The awards are shown first, and TipAfterBuy
        // is passed to the award window as its callback.
        int activetyId = GameUtils.Str2Int(array.Value[0].getValueString());
        ErlArray awards = array.Value[1] as ErlArray;

        List<AwardData> datas = PlayerModel.Inst.ParseAward(awards, BattleType.PVP);
        GetAwardManager.Instance.ShowGetAwardWindow(datas,null,new CallBack(TipAfterBuy));

        LimitTimeGiftDataBase data = GetData(activetyId);

        Json_Goods good = GetData(data.GoodId);
        // This resolves the good back to the row that holds it and adds one to its count. Once
        // CurTime reaches MaxTime, the offer drops out of the listings.
        LimitTimeGiftDataBase dataGift = GetGiftData(good.ID);

        if (dataGift != null)
        {
            dataGift.InitBuyTime(dataGift.CurTime + 1);
            
            //将状态设置为购买成功，当下次刷新时要消失
            //福利活动专题功能
            LimitcuLiBao tempLimit = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBao, activetyId.ToString());
            // Matching entries in both recharge gift categories, keyed by the activity id as a
            // string, are marked as bought and their recharge-check events are removed.
            if (tempLimit != null)
            {
                tempLimit.isSuccessForLimit = true;
                RechargeModel.Instance.RemoveEventForReChangeCheck(RechargeType.LimitLiBao, activetyId.ToString());
            }
            LimitcuLiBao tempLimit1 = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBaoYuanZhu, activetyId.ToString());
            if (tempLimit1 != null)
            {
                tempLimit1.isSuccessForLimit = true;
                RechargeModel.Instance.RemoveEventForReChangeCheck(RechargeType.LimitLiBaoYuanZhu,activetyId.ToString());
            }

            RechargeModel.Instance.noNeedTimeHandler = true;

            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.BuyLimitTimeGiftSucceed);
        }
    }

    /// <summary>
    /// 刷新当前显示数量（同一时间相同的特惠显示数）
    /// </summary>
    /// <param name="num"></param>
    public virtual void UpdateCurGiftNum(int num, bool updateRedPoint = true)
    {

    }

    // 检测该商品是否已经从服务器中获取过
    public bool IsExist(string goodId)
    {
        // Matches the exact ID only, unlike GetData, which also matches IDs grouped in the config.
        for (int i = 0; i < m_nGoodList.Count; i++)
        {
            if (m_nGoodList[i].ID == goodId)
            {
                return true;
            }
        }
        return false;
    }

    // 检测该活动信息是否存在
    public bool IsExist(int activeId)
    {
        for (int i = 0; i < m_nDatas.Count; i++)
        {
            if (m_nDatas[i].ActivityId == activeId)
            {
                return true;
            }
        }
        return false;
    }

    // 获取商品信息
    public Json_Goods GetData(string goodId)
    {
        // Step one finds the first RechargeSpecialConfig whose ItemId list contains goodId and
        // keeps that whole group. Step two returns the first known good matching any ID in the
        // group, or matching goodId itself when no group contains it. Example: group [A, B] and a
        // goods list holding only B makes GetData(A) return B.
        RechargeSpecialConfig[] configArray = ConfigManager.Instance.GetConfigDic<RechargeSpecialConfig>();
        string[] itemIds = null;
        for (int i = 0; i < configArray.Length;i++)
        {
            if (itemIds != null)
                break;
            string[] ids = configArray[i].ItemId;
            for (int j = 0; j < ids.Length;j++)
            {
                if(ids[j] == goodId)
                {
                    itemIds = ids;
                    break;
                }
            }
        }

        // The outer loop runs over the goods, so the goods list order, not the group order,
        // decides which group member is returned.
        for (int i = 0; i < m_nGoodList.Count; i++)
        {
            if (itemIds != null)
            {
                for (int j = 0; j < itemIds.Length;j++)
                {
                    if (itemIds[j] == m_nGoodList[i].ID)
                        return m_nGoodList[i];
                }
            }
            else
            {
                if (m_nGoodList[i].ID == goodId)
                {
                    return m_nGoodList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 获取商品信息
    /// </summary>
    /// <param name="activeId"></param>
    /// <returns></returns>
    public LimitTimeGiftDataBase GetData(int activeId)
    {
        for (int i = 0; i < m_nDatas.Count; i++)
        {
            if (m_nDatas[i].ActivityId == activeId)
            {
                return m_nDatas[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 根据商品信息获取商品信息
    /// </summary>
    /// <param name="goodsId"></param>
    public LimitTimeGiftDataBase GetGiftData(string goodsId)
    {
        // Returns null unless some known good has exactly this ID; otherwise returns the first
        // activity row with that GoodId.
        if (m_nGoodList.Exists(v => v.ID == goodsId) == false)
        {
            return null;
        }

        for (int i = 0; i < m_nDatas.Count; i++)
        {
            if (m_nDatas[i].GoodId == goodsId)
            {
                return m_nDatas[i];
            }
        }
        return null;
    }
}

public class LimitTimeGiftModel : LimitTimeGiftModelBase
{
    #region 单例
    static LimitTimeGiftModel m_Instance;
    public static LimitTimeGiftModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new LimitTimeGiftModel();
            }
            return m_Instance;
        }
    }

    #endregion

    /// <summary>
    /// The listener is registered before the request is sent. It removes itself after handling one
    /// reply.
    /// </summary>
    public override void SendGetSdkGoodList()
    {
        Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetLimitTimeGoodsSuccess, OnReceiveSdkGoodList);
        SDKHandler.inst.SendSDKMsg("getGoodsList_pro");
    }

    /// <summary>
    /// 在获取到商品信息后，进行相关处理
    /// </summary>
    public override void OnReceiveSdkGoodList(params object[] args)
    {
        // args[0] must be the goods list. Goods whose ID is already known are skipped.
        List<Json_Goods> goods = args[0] as List<Json_Goods>;
        for (int i = 0; i < goods.Count; i++)
        {
            if (IsExist(goods[i].ID) == false)
            {
                nGoodList.Add(goods[i]);
            }
        }
        Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetLimitTimeGoodsSuccess, OnReceiveSdkGoodList);
    }

    /// <summary>
    /// 开启限时特惠的窗口
    /// </summary>
    public override void OpenPanel()
    {
        // Opening the panel clears the red point and raises LimitTimeGift_Update so indicators
        // refresh.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.LimitTimeGiftView);
        NeedShowRedPoint = false;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LimitTimeGift_Update);
    }

    public override void UpdateCurGiftNum(int num, bool updateRedpoint = true)
    {
        // Only an increase counts. Example: stored 2 and new 3 stores 3, turns on the red point if
        // requested, and raises the event. A new count of 1 changes nothing, so this method never
        // lowers the stored number.
        if (num > NCurShowGiftNum)
        {
            NCurShowGiftNum = num;
            if (updateRedpoint)
            {
                NeedShowRedPoint = true;
            }

            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LimitTimeGift_Update);
        }
    }
}

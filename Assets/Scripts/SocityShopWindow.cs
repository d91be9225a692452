/*
 * Shows the Sociaty shop for the fixed ArmyGroup shop type. The goods list comes from ShopModel,
 * is sorted, and its count is handed to a scroll list that calls RefreshItem with an item
 * transform and index. InitView shows the currency named by the shop config, asks the server for
 * shop data and rebuilds the list in the reply callback, while OnResUpdate keeps the currency
 * label current. RefreshItem also restarts a one-second countdown chain in TimeDown. When the
 * countdown passes zero, the shop is flagged refreshable and InitView runs again, which restarts
 * the whole cycle.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using Youkia;
using UnityEngine.UI;
using YoukiaCore;
using System.Collections.Generic;
using System.Text;
using System;

public class SocityShopWindow : GuiTreeController
{
    #region ui

    AorButton m_close;
    ScrollRect scrollview;
    MyScrollList scrollList;
    Text refreshText;
    Transform window;
    Transform ResTans;
    AorImage resIcon;
    Text coinCount;
    /// <summary>
    /// Seconds until the shop's next automatic refresh; set from the shop data in RefreshItem and
    /// decremented once per TimeDown tick.
    /// </summary>
    int m_remainRefreshTime;
    AorButton getResBtn;


    #endregion

    #region ParamsAndGetOnly


    /// <summary>
    /// Looked up from ShopModel on every access, so it always follows shopType.
    /// </summary>
    ShopConfig CurrShopConfig { get { return ShopModel.GetShopConfig(shopType); } }
    /// <summary>
    /// 这个默认是 公会
    /// 暂时想不出理由需要扩展商店的类型
    /// </summary>
    Def.ShopType shopType = Def.ShopType.ArmyGroup;
    /// <summary>
    /// 当前显示的列表
    /// </summary>
    List<ShopGoodsData> currGoodsList = new List<ShopGoodsData>();
    /// <summary>
    /// Localized buy-button label, fetched once in Initialization and passed to every item.
    /// </summary>
    string btnName;
    #endregion



    #region function
 
    public override void OnAwake()
    {
        base.OnAwake();

        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window").GetComponent<RectTransform>());
        }

        window = transform.Find("Window");
        m_close = window.Find("closeBtn").GetComponent<AorButton>();
        scrollview = window.Find("scrollView").GetComponent<ScrollRect>();
        scrollList = scrollview.transform.GetComponent<MyScrollList>();
        refreshText = window.Find("AutoRefreshTime").GetComponent<Text>();
        ResTans = window.Find("ResShow");
        coinCount = ResTans.Find("Text").GetComponent<Text>();
        resIcon = ResTans.Find("ResIcon").GetComponent<AorImage>();

        // Registered here and removed in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
        getResBtn = GameUtils.GetChild<AorButton>(transform, "Window/ResShow/Btn");
    }

    protected override void Initialization()
    {
        base.Initialization();

        m_close.onClick.AddListener(Close);

        btnName = Lang.get("Shop_Buy");
        InitView();
    }
    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyShopWindow);
    }


    void InitView()
    {
        // The config's useResType is an int cast to ResType; the same value is used below as the
        // ItemConfig key.
        var resType = (ResType)CurrShopConfig.useResType;
        string name = GameUtils.GetResSpriteNameByType_2(resType);
        resIcon.LoadImage("Ui/Common_New/Common_New_RGB", name);
        coinCount.text = Lang.get("SociatyShopWindow_1") + PlayerModel.Inst.GetCoinCount(resType);


        // The list is rebuilt only when the server reply arrives, through RefreshView.
        ShopModel.Instance.OnGetShopInfoFromServer(shopType,
            delegate (ShopData shop)
            {
                RefreshView();
            });

        ItemConfig config = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((int)resType);
        // The config is captured when InitView runs, so the button shows drop sources for the
        // current currency item.
        GameUtils.JustAddOneButtonEvent(getResBtn, () => { DropSourceModel.Instance.ShowDropSourceInfo(config); });

    }

    void OnResUpdate(params object[] _Args)
    {
        // The first event argument must be a ResType; updates for other resources leave the label
        // unchanged.
        var resType = (ResType)_Args[0];

        var needResType = (ResType)CurrShopConfig.useResType;

        if (needResType == resType)
        {
            coinCount.text = Lang.get("SociatyShopWindow_1") + PlayerModel.Inst.GetCoinCount(resType);
        }
    }

    //获取商品列表
    List<ShopGoodsData> GetNeedList()
    {
        var sd = ShopModel.Instance.ShopDic[shopType];

        List<ShopGoodsData> data = new List<ShopGoodsData>();
        if (sd == null)
            return data;
        // Returns the model's own list, not a copy, so the Sort in RefreshView reorders
        // ShopModel's data in place.
        data = sd.GoodsList;

        return data;
    }

    public void RefreshView()
    {
        currGoodsList = GetNeedList();
        // Sorted before the count goes to the scroll list, so the indices passed to RefreshItem
        // follow the sorted order.
        currGoodsList.Sort(SortGoodsList);

        scrollList.StartUpdataDragInfo(currGoodsList.Count, RefreshItem, "TSUprefabs/ShopMallView/SociatyShopItemPref");
    }

    /// <summary>
    /// Every item refresh resets the countdown from the shop data and restarts the timer;
    /// RemoveTimer first keeps a single TimeDown chain running, and the immediate call updates the
    /// label without waiting a second.
    /// </summary>
    public void RefreshItem(Transform itemTrans, int index)
    {
        var data = ShopModel.Instance.ShopDic[shopType];
        var shopData = currGoodsList[index];
        var item = itemTrans.GetComponent<ShopMallItem>();
        item.RefreshItem(data, shopData, btnName);

        //刷新倒计时
        m_remainRefreshTime = data.OnGetRemainRefreshTime();
        TimerManager.RemoveTimer(TimeDown);
        TimeDown();
    }

    /// <summary>
    /// 排序
    /// > 没有限时购买 / > 没有在限时返利期间 / 打折 / sortId小--大
    /// </summary>
    public int SortGoodsList(ShopGoodsData d1, ShopGoodsData d2)
    {
        // Order is limit-buy goods first, then goods in their rebate window, then hot goods, then
        // ascending config sort. Example: d1 limit-buy and d2 not returns -1, so d1 comes first;
        // with all flags equal and sorts 3 and 5, 3-5 = -2 also puts d1 first.
        if (d1.IsLimitBuy != d2.IsLimitBuy)
            return d1.IsLimitBuy == false ? 1 : -1;
        if (d1.IsInRebateLimitTime != d2.IsInRebateLimitTime)
            return d1.IsInRebateLimitTime == false ? 1 : -1;
        if (d1.hot != d2.hot)
            return d1.hot == false ? 1 : -1;
        return d1.Config.sort - d2.Config.sort;
    }


    /// <summary>
    /// 倒计时
    /// </summary>
    public void TimeDown()
    {
        // Unity's overloaded null check is true once this component is destroyed; returning here
        // skips the AddTimer below and ends the timer chain, which OnDestroy does not stop itself.
        if (this == null)
        {
            return;
        }
        //文本 
        StringBuilder richText = new StringBuilder(Lang.get("Shop_NextRef"));
        // The post-decrement shows the current value, then counts down: starting at 2, the label
        // shows 2, 1, 0 on successive ticks, and the tick that shows 0 leaves the field at -1.
        richText.Append(ColorTools.HandlerTextAddColor(new Color32(0xdb, (byte)0xdb, (byte)0xdb, 0),
            GameUtils.ConvertSecondSTo_h_m_s(m_remainRefreshTime--)));
        refreshText.text = richText.ToString();

        //刷新列表
        if (m_remainRefreshTime < 0)
        {
            // That tick marks the shop as refreshable and reruns InitView, whose server callback
            // rebuilds the list and resets the countdown through RefreshItem.
            ShopModel.Instance.ShopDic[shopType].OnAllowRefresh(true);
            InitView();
        }

        //再注册一个
        TimerManager.AddTimer(1.0f, TimeDown);
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnResUpdate);
    }
}

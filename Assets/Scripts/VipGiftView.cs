/*
 * VIP gift pack list with one row per VIP level, from 0 to MaxVIPLV inclusive. Rows are sorted so
 * that packs still available to buy come first, then by level. Each row shows up to five contents,
 * the prices and a buy button that checks the VIP level and currency. The panel is rebuilt on the
 * VipLVChange event and after each purchase, so the captured states and the order stay current.
 * The subscription is removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using Obnorio;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;

using UnityEngine;
using UnityEngine.UI;

class VipGiftView : GuiTreeController
{
    AorButton m_btnClose;
    MyScrollList _myScrollLiat;
    Transform m_parent;
    List<VipConfig> sortVipConfig;
    Transform m_Transform;
    ActivityShortInfo m_ActivityShortInfo;

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }

        m_Transform = transform;
        _myScrollLiat = m_Transform.Find("Window#/Panel/DataList").GetComponent<MyScrollList>();
        sortVipConfig = new List<VipConfig>();
        // The bound is inclusive, so the list holds MaxVIPLV + 1 configs, one for each level
        // starting at 0.
        for (int i = 0; i <= VIPModel.Inst.MaxVIPLV; i++)
        {
            sortVipConfig.Add(VIPModel.Inst.GetBaseConfigBy(i));
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        ShowPanel();

        // Called once per initialization, after the first draw; its effect lives in VIPModel.
        VIPModel.Inst.SetShowOverForActivity();
        // The VipLVChange subscription is matched by RemoveEvent in OnDestroy. Without the
        // removal, the handler would keep running on a destroyed view.
        Main.Inst.GlobalEvent.AddEvent(eName.VipLVChange, ShowPanel);
    }

    public void SetActivityShortInfo(ActivityShortInfo info)
    {
        m_ActivityShortInfo = info;
        // The object name becomes scriptName$sid, for example active_x$12, which ties the view to
        // that activity instance.
        gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
    }

    public void SetParent(Transform parent)
    {
        m_parent = parent;
        // Passing false keeps the local layout under the new parent, and the scale is reset
        // because parent scaling can change it.
        transform.SetParent(m_parent, false);
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The params signature lets the same method serve as the VipLVChange handler and also be
    /// called with no arguments.
    /// </summary>
    void ShowPanel(params object[] args)
    {
        //按购买情况及VIP等级排序
        sortVipConfig.Sort((VipConfig data1, VipConfig data2) =>
        {
            bool IsBuy1 = ShopModel.Instance.ShopDic[Def.ShopType.VIP].IsAbleToBuy(data1.GiftBag);
            bool IsBuy2 = ShopModel.Instance.ShopDic[Def.ShopType.VIP].IsAbleToBuy(data2.GiftBag);
            // Example: level 2 already bought and level 5 still buyable puts level 5 first. When
            // both have the same state, ids 3 and 7 compare as 3 - 7 = -4, so 3 comes first.
            if (IsBuy1 != IsBuy2)
            {
                if (IsBuy1)
                    return -1;
                else if (IsBuy2)
                    return 1;
            }
            return (int)(data1.id - data2.id);
        });
        _myScrollLiat.StartUpdataDragInfo(sortVipConfig.Count, RefreshItem, "TSUprefabs/ActivetySystem/Children/VipGiftViewItem");
    }

    void RefreshItem(Transform Trns, int index)
    {
        VipConfig curData = sortVipConfig[index];
        //VIP礼包
        long giftBagID = curData.GiftBag;

        ShopGoodsConfig goodsConfig = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(giftBagID);
        ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(goodsConfig.goodsId);
        //获得礼包内容祥细
        List<ItemData> showData = BagManager.Inst.GetItemListForConfig(itemConfig.useResult);

        //显示内容
        var itemTran = Trns.Find("Items");
        Transform itemTr = null;
        // The row template has five slots named "1" to "5". Contents past the fifth are not shown,
        // and unused slots are hidden.
        for (int i = 0; i < 5; i++)
        {
            itemTr = itemTran.Find((i + 1).ToString());
            itemTr.gameObject.SetActive(i < showData.Count);
            if (i < showData.Count)
            {
                var itemPref = itemTr.GetComponent<ItemPref>();
                itemPref.SetData(showData[i], true, true);
            }
        }

        Trns.Find("Title/Text").GetComponent<Text>().text = Lang.get("Vip_Gift_Tip1",curData.id);
        bool IsCanBuy = ShopModel.Instance.ShopDic[Def.ShopType.VIP].IsAbleToBuy(giftBagID);
        // IsCanBuy and lvEnough are fixed when the row is bound and captured by the click handler,
        // so they change only when ShowPanel rebinds the rows.
        bool lvEnough = PlayerModel.Inst.VipLv >= curData.id;
        //已经购买
        Trns.Find("Purchased").gameObject.SetActive(!IsCanBuy);
        //购买按钮
        AorButton btnSure = Trns.Find("SureBtn").GetComponent<AorButton>();
        AorImage btnBuyBg = btnSure.GetComponent<AorImage>();

        Text text = btnSure.transform.Find("Text").GetComponent<Text>();
        text.text = Lang.get("Shop_Buy");
        // The sprite btn_4 marks a level that is high enough and btn_3 one that is too low. The
        // button stays clickable either way so the recharge prompt can appear.
        btnBuyBg.LoadImage("Ui/Activity/Activity2_RGB", lvEnough? "btn_4":"btn_3");

        btnSure.gameObject.SetActive(IsCanBuy);
        // Rows are reused, so old listeners are cleared first; otherwise one click would fire the
        // handlers of every earlier binding.
        btnSure.onClick.RemoveAllListeners();

        ResType nowCostType = (ResType)goodsConfig.priceType;
        int depoit = ShopModel.Instance.ShopDic[Def.ShopType.VIP].OnNeedToCost(giftBagID);
        // The same cost call with true gives the price shown as current, and without it the price
        // shown as the old one.
        int nowcost = ShopModel.Instance.ShopDic[Def.ShopType.VIP].OnNeedToCost(giftBagID, true);

        var costTran = btnSure.transform.Find("Cost");
        Text nowText = costTran.Find("now").GetComponent<Text>();
        Text oldText = costTran.Find("now/old").GetComponent<Text>();
        nowText.text = nowcost + Lang.get(nowCostType.ToString());
        oldText.text = depoit.ToString();
        //增加事件
        btnSure.onClick.AddListener(() =>
        {
            if (!IsCanBuy)
            {
                return;
            }
            // A level that is too low opens a confirmation dialog whose confirm action leads to
            // the recharge guide, instead of buying.
            if (!lvEnough)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("SignInItem_2"), Lang.get("Common_Title"), "", obj =>
                {
                    FunctionGuide.Instance.GuideRecharge();
                });
                return;
            }
            if (!PlayerModel.Inst.CheckCoinEnough(nowCostType, nowcost))
            {
                return;
            }
            else
            {
                ShopModel.Instance.OnShopBuyAndUse(Def.ShopType.VIP, (int)(giftBagID), goodsConfig.goodsId, 1, () =>
                {
                    // The currency is deducted on the client after the server confirms. ShowPanel
                    // then re-sorts, so the bought pack moves below the ones still available.
                    PlayerModel.Inst.UseCoinResource(nowCostType, nowcost);
                    ShowPanel();
                });
            }
            
        });


    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.VipGiftView);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the handler added in Initialization so the event no longer calls into this
        // destroyed view.
        Main.Inst.GlobalEvent.RemoveEvent(eName.VipLVChange, ShowPanel);

    }
}

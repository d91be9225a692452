/*
 * Drives a two-tab fund window. Tab 0 shows the buyable fund: price, VIP requirement, participant
 * count and diamond totals. Tab 1 shows a server-wide panel with a participant count and a button
 * that jumps back to tab 0. Initialization looks up every widget by child path, wires the buttons
 * and tabs, then calls InitPanelView. InitPanelView is the single redraw path: it chooses a panel
 * from m_currentType, then reloads the scroll list and the tab red points from GrowUpFundsModel.
 * RefreshItem reads the shared nowDataList and m_currentType whenever the scroll list fills an
 * item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

/// <summary>
/// 成长基金界面
/// </summary>
public class GrowUpFundsView : GuiTreeController
{
    /// <summary>
    /// One red-point object per tab, added in tab order, so index i also serves as the fund type
    /// checked in UpdateRedPoint.
    /// </summary>
    List<GameObject> m_objRedPoints = new List<GameObject>();
    MyScrollList scrollList;
    /// <summary>
    /// 数据列表
    /// </summary>
    private List<GrowUpFundData> nowDataList;
    /// <summary>
    /// Built in Initialization with OnTagChange as its callback, which is what keeps m_currentType
    /// in step with the selected tab.
    /// </summary>
    private PageTagManager m_PageTagManager;
    /// <summary>
    /// 当前类型
    /// </summary>
    private int m_currentType;
    /// <summary>
    /// 成长基金界面
    /// </summary>
    private GameObject m_objGrowFund;
    /// <summary>
    /// 全服基金界面
    /// </summary>
    private GameObject m_objServerFund;
    /// <summary>
    /// 已购买标签
    /// </summary>
    private GameObject m_objGrowFund_HasBuy;
    /// <summary>
    /// 购买按钮
    /// </summary>
    private AorButton m_btnGrowFund_Buy;
    /// <summary>
    /// 购买界面
    /// </summary>
    private GameObject m_objGrowFund_Buy;
    /// <summary>
    /// 参与人数
    /// </summary>
    private Text m_txtGrowFund_BuyNum;
    /// <summary>
    /// 已购买VIP等级
    /// </summary>
    private Text m_txtGrowFund_Vip;
    /// <summary>
    /// 购买VIP等级
    /// </summary>
    private Text m_txtGrowFund_NeedVip;
    /// <summary>
    /// 获得钻石数
    /// </summary>
    private Text m_txtGrowFund_GetGold;
    /// <summary>
    /// 总钻石数
    /// </summary>
    private Text m_txtGrowFund_Gold;
    /// <summary>
    /// 物报带的金额
    /// </summary>
    private Text m_txtGrowFund_Price;
    /// <summary>
    /// 参与按钮
    /// </summary>
    private AorButton m_btnServerFund_BuyJump;
    /// <summary>
    /// 参与人数
    /// </summary>
    private Text m_txtServerFund_HasBuyNum;
    public override void OnAwake()
    {
        base.OnAwake();
    }
    protected override void Initialization()
    {
        base.Initialization();
        //设置关闭按钮
        AorButton AorBackBtn = GameUtils.GetChild<AorButton>(gameObject, "Window#/closeBtn");
        // Closing goes through ShowWindowManager with this window's type rather than hiding the
        // object directly.
        AorBackBtn.onClick.AddListener(delegate()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GrowUpFundsView);
        });
        scrollList = GameUtils.GetChild<MyScrollList>(gameObject, "Window#/Scroll");
        //获得标签列表
        List<string> tabList = new List<string>
                               {
                                   Lang.get("GrowUpFundsView_1"),
                                   Lang.get("GrowUpFundsView_2"),
                               };
        m_PageTagManager = GameUtils.GetChild<PageTagManager>(transform, "Window#/Tab/TopPageTagPref");
        m_PageTagManager.InitTopPageTag_V2(tabList, OnTagChange);
        var tagObjList = m_PageTagManager.GetTagObjects();
        for (int i = 0; i < tagObjList.Count; i++)
        {
            // Each tab object is expected to contain a RedPointPref child with a Tip image under
            // it; the icon is loaded once here, and only visibility changes later.
            var redPoint = GameUtils.GetChild(tagObjList[i], "RedPointPref");
            m_objRedPoints.Add(redPoint);
            AorImage iconTip = GameUtils.GetChild<AorImage>(redPoint, "Tip");
            iconTip.LoadImage("Ui/Common_New/Common_New_RGB", "Common_RedPoint", null, "Ui/Common_New/CommonMat_New");
        }
        m_objGrowFund = GameUtils.GetChild(gameObject, "Window#/GrowUpFund");
        m_objGrowFund_HasBuy = GameUtils.GetChild(m_objGrowFund, "Tip_Buy");
        m_txtGrowFund_Vip = GameUtils.GetChild<Text>(m_objGrowFund, "Buy/Text_Vip");
        m_txtGrowFund_BuyNum = GameUtils.GetChild<Text>(m_objGrowFund, "Txt_BuyNum");
        m_txtGrowFund_NeedVip = GameUtils.GetChild<Text>(m_objGrowFund, "Buy/Text_NeedVip");
        m_txtGrowFund_GetGold = GameUtils.GetChild<Text>(m_objGrowFund, "Text_Gold");
        m_txtGrowFund_Price = GameUtils.GetChild<Text>(m_objGrowFund, "Txt_Price");
        m_txtGrowFund_Gold = GameUtils.GetChild<Text>(m_objGrowFund, "Txt_Gold");
        m_objGrowFund_Buy = GameUtils.GetChild(m_objGrowFund, "Buy");
        m_btnGrowFund_Buy = GameUtils.GetChild<AorButton>(m_objGrowFund, "Buy/buyBtn");
        m_btnGrowFund_Buy.onClick.AddListener(OnBtnBuyClick);
        m_objServerFund = GameUtils.GetChild(gameObject, "Window#/ServerFund");
        m_txtServerFund_HasBuyNum = GameUtils.GetChild<Text>(m_objServerFund, "Text_BuyNum");
        m_btnServerFund_BuyJump = GameUtils.GetChild<AorButton>(m_objServerFund, "buyBtn");
        m_btnServerFund_BuyJump.onClick.AddListener(OnBtnBuyJumpClick);
        // m_currentType still holds its default 0 here unless the tab setup already reported a
        // selection, so the window normally opens on the growth fund panel.
        InitPanelView();
    }
    /// <summary>
    /// 刷新列表
    /// </summary>
    public void RefreshListPanel()
    {
        // nowDataList is replaced before the scroll list is started, because RefreshItem indexes
        // it and the count sets how many items the scroll list builds from the prefab path.
        nowDataList = GrowUpFundsModel.Instance.OnGetListByType(m_currentType);
        scrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem,
            "TSUprefabs/GrowUpFundsView/GrowUpFundItem");
        // Red points are recomputed for every tab, not only the current one, so the other tab's
        // marker reflects the latest model state too.
        UpdateRedPoint();
    }
    /// <summary>
    /// 刷新顶栏红点
    /// </summary>
    private void UpdateRedPoint()
    {
        for (int i = 0; i < m_objRedPoints.Count; i++)
        {
            m_objRedPoints[i].SetActive(GrowUpFundsModel.Instance.CheckHasFundEnableGet(i));
        }
    }
    /// <summary>
    /// 界面显示成长基金
    /// </summary>
    private void ShowGrowUpFund()
    {
        m_objGrowFund.SetActive(true);
        m_objServerFund.SetActive(false);
        m_txtGrowFund_Price.text = GrowUpFundsModel.Instance.Price.ToString();
        // For example a VipLvLimit of 3 is shown as "VIP3".
        m_txtGrowFund_NeedVip.text = string.Format("VIP{0}", GrowUpFundsModel.Instance.VipLvLimit);
        m_txtGrowFund_BuyNum.text = GrowUpFundsModel.Instance.ServerBuyCount.ToString();
        m_txtGrowFund_Gold.text = GrowUpFundsModel.Instance.TotalDiamondCount.ToString();
        m_txtGrowFund_GetGold.text = Lang.get("GrowUpFundsView_5",GrowUpFundsModel.Instance.GotDiamondCount,
            GrowUpFundsModel.Instance.RemainDiamondCount);
        m_txtGrowFund_Vip.text = Lang.get("GrowUpFundsView_4",PlayerModel.Inst.VipLv);
        // A bought fund hides the whole Buy group and shows the purchased tag; otherwise the
        // reverse, so exactly one of the two is visible.
        if (GrowUpFundsModel.Instance.Bought)
        {
            m_objGrowFund_Buy.gameObject.SetActive(false);
            m_objGrowFund_HasBuy.SetActive(true);
            return;
        }
        m_objGrowFund_Buy.gameObject.SetActive(true);
        m_objGrowFund_HasBuy.SetActive(false);
    }
    /// <summary>
    /// 点击购买
    /// </summary>
    private void OnBtnBuyClick()
    {
        // The VIP check runs first, so a player at VIP 2 facing a limit of 3 gets the VIP prompt
        // even with enough currency; both failing checks offer the recharge guide and stop before
        // any purchase request.
        if (PlayerModel.Inst.VipLv < GrowUpFundsModel.Instance.VipLvLimit)
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("GrowUpFundsView_10"),
                Lang.get("Common_Title"), Lang.get("GrowUpFundsView_11"), delegate { FunctionGuide.Instance.GuideRecharge(); });
            return;
        }
        // The price is compared against the Res_Rmb currency count held by the player.
        if (PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) < GrowUpFundsModel.Instance.Price)
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("GrowUpFundsView_12"),
                Lang.get("Common_Title"), Lang.get("GrowUpFundsView_11"), delegate { FunctionGuide.Instance.GuideRecharge(); });
            return;
        }
        // Once the purchase callback runs, InitPanelView redraws the current panel and the list so
        // Bought, counts and item states reflect the new model values.
        GrowUpFundsModel.Instance.BuyFunds(() =>
                                      {
                                          InitPanelView();
                                      });
    }
    /// <summary>
    /// 界面显示全服基金
    /// </summary>
    private void ShowServerFund()
    {
        m_objGrowFund.SetActive(false);
        m_objServerFund.SetActive(true);
        m_txtServerFund_HasBuyNum.text = GrowUpFundsModel.Instance.ServerBuyCount.ToString();
        // When the fund is already bought the jump button is hidden, since there is nothing left
        // to buy on tab 0.
        if (GrowUpFundsModel.Instance.Bought)
        {
            m_btnServerFund_BuyJump.gameObject.SetActive(false);
            return;
        }
        m_btnServerFund_BuyJump.gameObject.SetActive(true);
    }
    /// <summary>
    /// 点击参与
    /// </summary>
    private void OnBtnBuyJumpClick()
    {
        // Asks the tag manager to select tab 0, the growth fund tab where the Buy button lives.
        m_PageTagManager.TagClick(0);
    }
    /// <summary>
    /// 显示界面
    /// </summary>
    public void InitPanelView()
    {
        //成长基金
        if (m_currentType.Equals(0))
        {
            ShowGrowUpFund();
        }
        //全服基金
        else if (m_currentType.Equals(1))
        {
            ShowServerFund();
        }
        RefreshListPanel();
        
    }

    /// <summary>
    /// Called by the scroll list for each item it fills; index points into nowDataList, and the
    /// item also receives this view and the current type.
    /// </summary>
    void RefreshItem(Transform t, int index)
    {
        GrowUpFundItem item = t.GetComponent<GrowUpFundItem>();
        item.InitView(nowDataList[index], this,m_currentType);
    }

    void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // The tab index is used directly as the fund type passed to GrowUpFundsModel.
        m_currentType = index;
        InitPanelView();
    }
}

/*
 * Integral exchange shop for the palace treasure activity, with a buy sub-panel on top.
 * Initialization takes the activity data and an optional close callback from the window's start
 * arguments. RefreshView loads the shop list once through an async callback and binds it to the
 * scroll list. Each row's button opens the buy sub-panel with a count of 1. The plus and minus
 * buttons change the count. The buy button checks the activity state and the integral, then sends
 * a purchase request. When the reply arrives, the owned integral and the bought count are updated
 * locally and the views are redrawn. Closing the window runs the callback.
 */
using com.brirora.av1.enums;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

/// <summary>
/// 皇座夺宝 积分兑换面板
/// </summary>
class PalaceTreasureIntegralShopWindow : GuiTreeController
{
    AorButton mCloseBtn;
    MyScrollList mScrollList;
    //当前活动拥有的积分值
    Text mOwnIntegral;

    //当前活动数据
    ActivityDataPalaceTreasure mCurActivityData;
    //当前兑换商店数据
    List<PalaceTreasureShopData> mShopDatas;

    #region 购买面板
    /// <summary>
    /// 购买面板
    /// </summary>
    GameObject mBuyWindowNode;
    /// <summary>
    /// 道具展示的位置
    /// </summary>
    ItemPref mBuyWindowItemPref;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    AorButton mBuyWindowCloseBtn;
    /// <summary>
    /// 购买数量
    /// </summary>
    Text mBuyWindowUseNum;
    /// <summary>
    /// 加减号
    /// </summary>
    AorButton mBuyWindowSubBtn, mBuyWindowAddBtn;
    /// <summary>
    /// 兑换按钮
    /// </summary>
    AorButton mBuyWindowBuyBtn;
    /// <summary>
    /// 显示兑换消耗量
    /// </summary>
    Text mBuyWindowNeedCost;

    /// <summary>
    /// Quantity in the buy sub-panel. It is reset to 1 each time the sub-panel opens and stays
    /// between 1 and CanBuyCount through the plus and minus button states.
    /// </summary>
    int mBuyWindowNowCount = 1;

    /// <summary>
    /// 当前操作的数据
    /// </summary>
    PalaceTreasureShopData mBuyWindowNowData;
    #endregion

    /// <summary>
    /// Optional action run after the window closes, taken from start argument 1.
    /// </summary>
    CallBack mCallBack;
    public override void OnAwake()
    {
        base.OnAwake();
        mScrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        mOwnIntegral = transform.Find("OwnIntegral").GetComponent<Text>();
        mBuyWindowNode = transform.Find("BuyWindow").gameObject;
        mBuyWindowItemPref = mBuyWindowNode.transform.Find("ItemPref").GetComponent<ItemPref>();
        mBuyWindowCloseBtn = mBuyWindowNode.transform.Find("CloseBtn").GetComponent<AorButton>();
        mBuyWindowUseNum = mBuyWindowNode.transform.Find("Buy/UseBG/UseNum").GetComponent<Text>();
        mBuyWindowSubBtn = mBuyWindowNode.transform.Find("Buy/Btn_Sub").GetComponent<AorButton>();
        mBuyWindowAddBtn = mBuyWindowNode.transform.Find("Buy/Btn_Add").GetComponent<AorButton>();
        mBuyWindowBuyBtn = mBuyWindowNode.transform.Find("Buy/BuyBtn").GetComponent<AorButton>();
        mBuyWindowNeedCost = mBuyWindowBuyBtn.transform.Find("Text").GetComponent<Text>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.PalaceTreasureIntegralShopWindow);
        mCurActivityData = args[0] as ActivityDataPalaceTreasure;
        // Start argument 0 must be ActivityDataPalaceTreasure and argument 1 a CallBack; a wrong
        // type for argument 1 throws on this cast.
        mCallBack = (CallBack)args[1];
        RefreshView();
        GameUtils.JustAddOneButtonEvent(mCloseBtn, CloseView);
        GameUtils.JustAddOneButtonEvent(mBuyWindowSubBtn, OnBuyWindowSubBtn);
        GameUtils.JustAddOneButtonEvent(mBuyWindowAddBtn, OnBuyWindowAddBtn);
        GameUtils.JustAddOneButtonEvent(mBuyWindowBuyBtn, OnBuyWindowBuyBtn);
        GameUtils.JustAddOneButtonEvent(mBuyWindowCloseBtn, () => { mBuyWindowNode.SetActive(false); });
    }

    /// <summary>
    /// 刷新面板
    /// </summary>
    void RefreshView()
    {
        mOwnIntegral.text = Lang.get("PalaceTreaure_Title1", mCurActivityData.OwnedIntegral);
        // mShopDatas is null only before the first load. Later calls just redraw the visible rows,
        // so the changed CanBuyCount values show without fetching the list again.
        if (mShopDatas == null)
        {
            mCurActivityData.GetShopDatas((List<PalaceTreasureShopData> _Ret) =>
            {
                mShopDatas = _Ret;
                mScrollList.StartUpdataDragInfo(mShopDatas.Count, RefreshItem);
            });
        }
        else
        {
            mScrollList.RefreshAllShowItem();
        }
    }

    /// <summary>
    /// 列表项数据
    /// </summary>
    /// <param name="_Trans"></param>
    /// <param name="_Index"></param>
    void RefreshItem(Transform _Trans, int _Index)
    {
        ItemPref itemPref = _Trans.Find("BagItem").GetComponent<ItemPref>();
        // curdata is captured by the buy lambda below, so each row opens the sub-panel for its own
        // entry even when the row object is reused.
        var curdata = mShopDatas[_Index];
        //显示道具
        itemPref.SetData(curdata.ShopItemData);
        //剩余兑换次数
        _Trans.Find("Limit").GetComponent<Text>().text = curdata.CanBuyCount > 0 ? Lang.get("TreasurePalace_Limit", curdata.CanBuyCount) : "";
        //显示兑换所需积分
        _Trans.Find("Deposit/Writing").GetComponent<Text>().text = curdata.NeedCostIntegral.ToString();
        //点击兑换按钮
        AorButton buyBtn = _Trans.Find("BuyBtn").GetComponent<AorButton>();
        Text writing = buyBtn.transform.Find("Writing").GetComponent<Text>();
        writing.text = curdata.CanBuyCount > 0 ? Lang.get("TreasurePalace_Btn_Writing_1") : Lang.get("TreasurePalace_Btn_Writing_2");
        buyBtn.gameObject.SetActive(curdata.CanBuyCount > 0);

        //无库存显示
        _Trans.Find("NoStock").gameObject.SetActive(curdata.CanBuyCount <= 0);

        // The activity-over check runs at click time, not when the row is built, so a row drawn
        // earlier still refuses once the activity ends.
        GameUtils.JustAddOneButtonEvent(buyBtn, () =>
        {
            //显示购入面板
            if (mCurActivityData.ActivityOver)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"), 0.5f);
                return;
            }
            mBuyWindowNode.SetActive(true);
            mBuyWindowNowData = curdata;
            mBuyWindowItemPref.SetData(mBuyWindowNowData.ShopItemData);
            mBuyWindowNowCount = 1;
            RefreshAddSubBtnInteractable();
            RefreshBuyWindow();
        });
    }

    /// <summary>
    /// 刷新购买面板
    /// </summary>
    void RefreshBuyWindow()
    {
        mBuyWindowUseNum.text = mBuyWindowNowCount.ToString();
        // Example: a count of 3 at 50 integral each costs 150; with 120 owned, the cost shows in
        // red.
        var nowCost = mBuyWindowNowCount * mBuyWindowNowData.NeedCostIntegral;
        Color32 color = nowCost > mCurActivityData.OwnedIntegral ? Def.RedColor : Def.YellowColor2;
        mBuyWindowNeedCost.text = ColorTools.HandlerTextAddColor(color, nowCost.ToString());
    }
    /// <summary>
    /// 购入数量减少
    /// </summary>
    void OnBuyWindowSubBtn()
    {
        mBuyWindowNowCount--;
        RefreshAddSubBtnInteractable();
        RefreshBuyWindow();
    }
    /// <summary>
    /// 购入数量增加
    /// </summary>
    void OnBuyWindowAddBtn()
    {
        mBuyWindowNowCount++;
        RefreshAddSubBtnInteractable();
        RefreshBuyWindow();
    }
    /// <summary>
    /// 刷新加减号按钮状态
    /// </summary>
    void RefreshAddSubBtnInteractable()
    {
        // With CanBuyCount 3: at count 1 only plus is enabled; at count 3 only minus is enabled.
        mBuyWindowSubBtn.interactable = mBuyWindowNowCount > 1;
        mBuyWindowAddBtn.interactable = mBuyWindowNowCount < mBuyWindowNowData.CanBuyCount;
    }

    void OnBuyWindowBuyBtn()
    {
        if (mCurActivityData.ActivityOver)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"), 0.5f);
            return;
        }
        //购入．
        var nowCost = mBuyWindowNowCount * mBuyWindowNowData.NeedCostIntegral;
        if (nowCost > mCurActivityData.OwnedIntegral)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_achieve_integral_no_enough"), 0.5f);
            return;
        }
        // Keeps a reference to the item being bought, so the reply updates that item even if
        // another row's sub-panel has been opened in the meantime.
        PalaceTreasureShopData tempData = mBuyWindowNowData;
        GameNetBase.getNet<ActivityNet>().PalaceTreasureIntegralBuy(mCurActivityData.sid, (int)(mBuyWindowNowData.ShopItemData.sid), mBuyWindowNowCount, (ErlArray _Ret) =>
        {
            // The integral is deducted on the client when the server reply arrives, not reloaded,
            // so the title and the red cost colour rely on this local value.
            mCurActivityData.OwnedIntegral -= nowCost;
            
            var _RetData = PlayerModel.Inst.ParseAward(_Ret);
            tempData.HasBuyCount += mBuyWindowNowCount;
            RefreshBuyWindow();
            mScrollList.RefreshAllShowItem();
            mOwnIntegral.text = Lang.get("PalaceTreaure_Title1", mCurActivityData.OwnedIntegral);
            GetAwardManager.Instance.ShowGetAwardWindow(_RetData);
            // Once the item reports no remaining count, the sub-panel closes, because its plus and
            // minus bounds no longer allow a valid quantity.
            if (tempData.CanBuyCount <= 0)
            {
                mBuyWindowNode.SetActive(false);
            }
        });
    }

    /// <summary>
    /// 关闭本窗口
    /// </summary>
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.PalaceTreasureIntegralShopWindow);
        // The callback runs after CloseUI and only when one was passed in.
        if (mCallBack != null)
            mCallBack();
    }


}

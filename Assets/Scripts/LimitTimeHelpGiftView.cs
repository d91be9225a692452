/*
 * Shows a limited-time gift popup whose contents come from LimitTimeGiftHelpModel: the award list,
 * the price label, the gift image and texts, and a countdown to the activity's end. Initialization
 * looks up the controls. When recharge and Tencent coin display are both on, it loads a coin
 * widget asynchronously, and only inside that load callback does it start the one-second timer,
 * register the event listeners and call RefreshPanel for the first time. OnBtnBuyClick sends a
 * purchase and caches the activity ID. CheckShowTime and the pay-success handler use that cached
 * ID to rebuild the cooldown record, which grays the buy button and shows a countdown. OnDestroy
 * removes the timer and the listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaCore;


internal class LimitTimeHelpGiftView : MonoSwitch
{
    #region MyRegion
    /// <summary>
    /// Prefab path handed to the scroll list in RefreshPanel as the template for each award cell.
    /// </summary>
    string ItemPath = "TSUprefabs/Common/Items/BagItem";
    List<ItemPref> m_kAwards = new List<ItemPref>();






    #endregion


    AorButton m_btnClose;
    AorButton m_btnBuy;

    Text m_txtBuyNum;
    AorImage m_imgRole;

    AorRawImage m_imgGift;
    Text m_txtGold;
    Text m_txtValue;
    Text m_txtMaxBuyTimes;
    Text m_txtTime;
    Text m_txtGiftDesc;
    GameObject m_objTecentCoin;
    AorButton m_btnTecentCoin;
    RectTransform m_rectTecentCoin;
    Text m_txtTecentCoin;

    GameObject m_objGrid;
    MyScrollList m_MyScrollList;



    /// <summary>
    /// Cooldown record for the current activity, or null when RechargeModel holds none;
    /// CheckShowTime reads its _Time to decide whether the buy button shows a countdown.
    /// </summary>
    LimitcuLiBao m_nLibaoData;
    /// <summary>
    /// Set when a purchase is sent; compared with the model's current ActivityID to tell whether a
    /// pending purchase belongs to the activity on screen.
    /// </summary>
    string m_nCacheBuyActivityID;


    protected override void Initialization()
    {
        base.Initialization();

        // Every control except the coin widget is looked up under the "Window#" child.
        GameObject window = GameUtils.GetChild(gameObject, "Window#");

        //关闭
        m_btnClose = GameUtils.GetChild<AorButton>(window, "Btn_Close");
        m_btnClose.onClick.AddListener(OnBtnCloseClick);

        //购买
        m_btnBuy = GameUtils.GetChild<AorButton>(window, "Btn_Buy");
        m_btnBuy.onClick.AddListener(OnBtnBuyClick);
        // The price or countdown text lives inside the buy button, so RefreshPanel and
        // CheckShowTime both write to this one label.
        m_txtBuyNum = GameUtils.GetChild<Text>(m_btnBuy.gameObject, "Txt_Num");
        

        m_imgGift = GameUtils.GetChild<AorRawImage>(window.gameObject, "ImgBg/Img_Bg");
        m_txtGold = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Num");
        m_txtValue = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Value");
        m_txtMaxBuyTimes = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Limit");
        m_txtTime = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Time");
        m_txtGiftDesc = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_GiftDesc");

        m_objGrid = GameUtils.GetChild(window, "Item/ScrollRect/Grid");

        m_imgRole = GameUtils.GetChild<AorImage>(window, "ImgBg/Img_Role");
        m_imgRole.LoadImage("Textures/NPC/Npc_JoinSociatyAwardNew_RGB", "Npc_JoinSociatyAwardNew_RGB", null, "Textures/NPC/Npc_JoinSociatyAwardNew_Mat");


        m_MyScrollList = GameUtils.GetChild<MyScrollList>(window, "Item/ScrollRect");

        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            //腾讯币字体调整
            m_txtBuyNum.fontSize = 38;

            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Common/TecentCoin", delegate(object obj)
            {
                if (obj == null)
                {
                    return;
                }

                // Unity's overloaded == makes a destroyed view compare equal to null, so the
                // loaded widget is destroyed instead of being parented to a dead object.
                if (this == null)
                {
                    GameObject.Destroy(((FrameWork.FResourceRefKeeper)obj).gameObject);
                    return;
                }

                var tmp_res_obj = (obj as FrameWork.FResourceRefKeeper);
                // Passing false keeps the prefab's local layout rather than its world position.
                tmp_res_obj.transform.SetParent(transform, false);

                m_objTecentCoin = tmp_res_obj.gameObject;
                // Kept hidden until UpdateTecentInfo activates it.
                m_objTecentCoin.SetActive(false);

                //腾讯币信息
                Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
                
                // The balance reply arrives through GetTencentQSuccess, so the listener is
                // registered just before this request.
                SDKHandler.inst.SendSDKMsg("selectMoney");
                // UpdateTecentInfo must run after m_objTecentCoin is assigned, because it
                // activates that object and looks up children under "TecentCoin".
                UpdateTecentInfo();
                RefreshPanel();

                //检测时间大于0 显示冷却效果，禁用按钮
                TimerManager.AddTimer(1f, OnTimer);
                //监听购买成功通知
                Main.Inst.GlobalEvent.AddEvent(eName.BuyLimitTimeHelpGiftSucceed, RefreshPanel);
                //检测支付结果，是否支付成功 主要处理腾讯平台购买2次的相关事情
                YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
                YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_failed, ChenkGouMaiField);

                //增加通知
                Main.Inst.GlobalEvent.AddEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);
                
            });
            return;

        }
        else
        {
            m_txtBuyNum.fontSize = 40;
        }


        
    }


    /// <summary>
    /// Runs every tick. It reloads m_nLibaoData from RechargeModel. If there is no record but a
    /// purchase was sent for the current activity, it rewrites the normal price label, replacing
    /// any countdown. It then shows the cooldown only when a record exists, isSuccessForLimit is
    /// false and _Time is positive.
    /// </summary>
    private void CheckShowTime()
    {
        //防止已经购买的商品 显示购买冷却
        if (RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBaoYuanZhu, LimitTimeGiftHelpModel.Instance.ActivityID))
        {
            m_nLibaoData = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBaoYuanZhu, LimitTimeGiftHelpModel.Instance.ActivityID);
        }
        else
        {
            m_nLibaoData = null;

            if (m_nCacheBuyActivityID == LimitTimeGiftHelpModel.Instance.ActivityID)
            {
                //不存在
                float price;
                if (LimitTimeGiftHelpModel.Instance.Good == null)
                {
                    price = LimitTimeGiftHelpModel.Instance.Data.NeenMoney;
                }
                else
                {
                    // Good.Amount is a string, so it is parsed; without a Good the configured
                    // NeenMoney is used.
                    price = GameUtils.Str2Float(LimitTimeGiftHelpModel.Instance.Good.Amount);
                }

                if (!Main.Inst.IsShowTecentCoin)
                {
                    if (price == 0)
                    {
                        m_txtBuyNum.text = Lang.get("Common_Free");
                    }
                    else
                    {
                        m_txtBuyNum.text = Lang.get("Recharge_Unit_Simple", price);
                    }
                }
                else
                {
                    // Tencent coin prices are the base price times ten, for example 6 becomes 60.
                    float _v = price * 10;
                    m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", _v);
                }

            }         
        }

        if (m_nLibaoData == null)
            return;

        //冷却效果
        if (m_nLibaoData.isSuccessForLimit) 
            return;

        // _Time is compared with the current Unix time in actiondes, so it is an absolute end time
        // for the cooldown.
        if (m_nLibaoData._Time > 0)
        {
            actiondes();
        }

    }


    /// <summary>
    /// Restores the normal label through RefreshPanel, then re-enables the button's look.
    /// </summary>
    private void actiondesR()
    {
        RefreshPanel();
        m_btnBuy.SetGray(false);
    }


    private void actiondes()
    {
        //冷却效果

        m_txtBuyNum.text = GameUtils.ConvertSecondSTo_h_m_s(m_nLibaoData._Time - TimeKit.GetNowUnixTime());
        m_btnBuy.SetGray(true);
    }


    private void ChenkGouMaiField(params object[] args)
    {
    }



    /// <summary>
    /// Builds a record for the cached activity ID set in OnBtnBuyClick and marks it paid. It is
    /// stored in RechargeModel only when the model already holds a record for that ID.
    /// </summary>
    private void ChenkGouMaiSuccesed(params object[] args)
    {
        m_nLibaoData = new LimitcuLiBao(RechargeType.LimitLiBaoYuanZhu, m_nCacheBuyActivityID);


        //检测支付成功
        m_nLibaoData.ChenkPay_Succesed();

        //支付成功后临时存储该礼包金钱信息
        if (RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBaoYuanZhu, m_nCacheBuyActivityID))
        {
            RechargeModel.Instance.AddLimitcuLibaoData(m_nLibaoData);
        }
    }


    /// <summary>
    /// The GetTencentQSuccess removal uses the same condition as its registration in
    /// Initialization.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(OnTimer);


        //腾讯平台 腾讯币信息
        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
        }
        Main.Inst.GlobalEvent.RemoveEvent(eName.BuyLimitTimeHelpGiftSucceed, RefreshPanel);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);

        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_failed, ChenkGouMaiField);

    }

    private void OnReceiveColdDownFinish(params object[] args)
    {
        RefreshPanel();
    }

    /// <summary>
    /// The params signature lets this serve as a global event handler, a net callback and a direct
    /// call. If the activity is no longer open, it shows a tip and closes the window before
    /// touching any data.
    /// </summary>
    private void RefreshPanel(params object[] args)
    {
        if (!LimitTimeGiftHelpModel.Instance.IsOpen())
        {
            //活动时间结束 活动已结束
            PopViewManager.Instance.ShowFloatView(Lang.get("LimitTimeGiftHelpTip"), 0.5f);
            OnBtnCloseClick();
            return;
        }


        // The list is sized to the award count, and each cell is filled by its index, showing the
        // count but not the name.
        m_MyScrollList.StartUpdataDragInfo(LimitTimeGiftHelpModel.Instance.Data.AwardDataList.Count, (_obj, _selectNum) =>
        {
            var tmp_pref = _obj.GetComponent<ItemPref>();
            tmp_pref.SetData(LimitTimeGiftHelpModel.Instance.Data.AwardDataList[_selectNum]);

            tmp_pref.ShowCount(true);
            tmp_pref.ShowName(false);
        }, ItemPath);


        // Font size is reset on every refresh, because the same label may also hold a countdown.
        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            //腾讯币字体调整
            m_txtBuyNum.fontSize = 38;
        }
        else
        {
            m_txtBuyNum.fontSize = 40;
        }

        float price;
        if (LimitTimeGiftHelpModel.Instance.Good == null)
        {
            price = LimitTimeGiftHelpModel.Instance.Data.NeenMoney;
        }
        else
        {
            price = GameUtils.Str2Float(LimitTimeGiftHelpModel.Instance.Good.Amount);
        }

        //实际价格
        if (!Main.Inst.IsShowTecentCoin)
        {
            if (price == 0)
            {
                m_txtBuyNum.text = Lang.get("Common_Free");
            }
            else
            {
                m_txtBuyNum.text = Lang.get("Recharge_Unit_Simple", price);
            }
        }
        else
        {
            float _v = price * 10;
            m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", _v);
        }
     


        // The gold text is written twice with the same value, which has no extra effect.
        m_imgGift.LoadImage(LimitTimeGiftHelpModel.Instance.Data.TitlePath, null, "");
        m_txtGold.text = LimitTimeGiftHelpModel.Instance.Data.EntryTitleNum.ToString();

        m_txtGold.text = LimitTimeGiftHelpModel.Instance.Data.EntryTitleNum.ToString();
        m_txtValue.text = LimitTimeGiftHelpModel.Instance.Data.EntryDescNum.ToString();
        m_txtMaxBuyTimes.text = LimitTimeGiftHelpModel.Instance.Data.MaxBuyNum.ToString();

        // Remaining seconds until the activity ends; the same value is recomputed every second in
        // OnTimer.
        long time = LimitTimeGiftHelpModel.Instance.Data.EndTime - TimeKit.GetNowUnixTime();
        m_txtTime.text = string.Format("{0}{1}", GameUtils.GetTimeChineseDesc(time), Lang.get("ActivityModel_2"));

        //防止已经购买的商品 显示购买冷却本地验证
        if (m_nCacheBuyActivityID != LimitTimeGiftHelpModel.Instance.ActivityID)
        {
            //不存在
            m_btnBuy.SetGray(false);
        }
        else
        {
            if (!RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBao,m_nCacheBuyActivityID))
            {
                //不存在
                m_btnBuy.SetGray(false);
            }
        }

    }


    #region 腾讯平台


    /// <summary>
    /// Binds the coin widget's recharge button, which asks the SDK to buy Tencent coins, and shows
    /// the balance cached in PlayerModel until the SDK reply updates it.
    /// </summary>
    private void UpdateTecentInfo()
    {

        m_objTecentCoin.SetActive(true);
        m_btnTecentCoin = GameUtils.GetChild<AorButton>(this.gameObject, "TecentCoin/RechargeBtn");
        m_btnTecentCoin.onClick.AddListener(() =>
        {
            SDKHandler.inst.SendSDKMsg("buyTencent");
        });
        m_txtTecentCoin = GameUtils.GetChild<Text>(this.gameObject, "TecentCoin/Txt_Coin");
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", PlayerModel.Inst.GetTecentCoin());
        m_rectTecentCoin = GameUtils.GetChild(this.gameObject, "TecentCoin/Img_Coin").GetComponent<RectTransform>();
        // Waits one frame so the text's RectTransform has resized, then makes the background 40
        // wider than the text, for example 120 becomes 160.
        GameUtils.DelayFrameExcute(1, () =>
        {
            m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }

    private void OnGetTencentQSuccess(params object[] args)
    {
        // An event with no arguments is ignored, leaving the current balance shown.
        if (args == null || (args != null && args.Length == 0))
        {
            return;
        }

        // The first argument is the balance as a string, formatted into the same text key used at
        // setup.
        string _value = (string)args[0];
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", _value);
        GameUtils.DelayFrameExcute(1, () =>
        {
            m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }

    #endregion


    void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeHelpGiftView);
    }

    /// <summary>
    /// A gray button only shows a tip. A price of zero or less claims the gift for free and
    /// refreshes afterwards. Otherwise a purchase is sent and the activity ID cached; on Tencent
    /// this happens only when the coin balance covers Amount times ten, for example Amount "6"
    /// needs 60, and if it does not, a confirm dialog offers to buy coins.
    /// </summary>
    void OnBtnBuyClick()
    {
        if (m_btnBuy.IsGray)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Recharge_Tip_8"), Lang.get("Common_Title"), "", Lang.get("Common_Sure"), 0);
            return;
        }

        if (LimitTimeGiftHelpModel.Instance.NeedMoney() <= 0)
        {
            //领取免费物品
            GameNetBase.getNet<LimitTimeHelpGiftNet>().GetPushGiftActive(LimitTimeGiftHelpModel.Instance.ActivityID, RefreshPanel);
            return;
        }

        if (!Main.Inst.IsShowTecentCoin)
        {
            LimitTimeGiftModel.Instance.SendBuyItem(LimitTimeGiftHelpModel.Instance.ActivityID, LimitTimeGiftHelpModel.Instance.Good.ID);
            m_nCacheBuyActivityID = LimitTimeGiftHelpModel.Instance.ActivityID;
        }
        else
        {
            if (PlayerModel.Inst.GetTecentCoin() >= GameUtils.Str2Float(LimitTimeGiftHelpModel.Instance.Good.Amount) * 10)
            {
                m_nCacheBuyActivityID = LimitTimeGiftHelpModel.Instance.ActivityID;
                LimitTimeGiftModel.Instance.SendBuyItem(LimitTimeGiftHelpModel.Instance.ActivityID, LimitTimeGiftHelpModel.Instance.Good.ID);
            }
            else
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Recharge_TecentNotEnough"), "", "",
                    (args) =>
                    {
                        SDKHandler.inst.SendSDKMsg("buyTencent");
                    });
            }
        }
    }

    /// <summary>
    /// Skips all work until the model has Data. Once the end time passes, RefreshPanel is called
    /// each tick, and it closes the view as soon as the model reports the activity closed.
    /// </summary>
    void OnTimer()
    {
        //倒计时
        if (LimitTimeGiftHelpModel.Instance.Data != null)
        {
            long time = LimitTimeGiftHelpModel.Instance.Data.EndTime - TimeKit.GetNowUnixTime();
            if (time > 0)
            {
                m_txtTime.text = string.Format("{0}{1}", GameUtils.GetTimeChineseDesc(time), Lang.get("ActivityModel_2"));
            }
            else
            {
                Log.Warning("The ActivityData End!");
                RefreshPanel();
            }

            CheckShowTime();
        }
    }
}

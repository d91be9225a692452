/*
 * Shows a ranked leaderboard for a limited-time recruit activity, loading rows from the server in
 * windows of about 30 ranks around the scroll position. Initialization fetches the first window
 * and then starts the scroll list. OnUpdate fetches again when the scroll position nears the edge
 * of the loaded block, and at least every RefreshRankTime seconds. Each response updates the
 * player's own rank and score on the activity data. It then stores the returned rows by rank in
 * rankDataList, leaving null slots for ranks not yet loaded. RefreshItem draws one row from that
 * list and hides any row whose slot is still null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Resource;
using YoukiaUnity.App;
using YoukiaBridge;
using YoukiaUnity.GUI.AorUI.Core;
using System.Collections.Concurrent;

class LimitTimeHelpView : MonoSwitch
{
    private AorButton m_btnClose;
    private AorButton m_btnBuy;
    private Text m_txtBuyNum;
    private AorButton m_btnLeft;    
    private AorButton m_btnRight;
    private AorImage m_imgRole;
    private AorRawImage m_imgGift;
    private Text m_txtGold;
    private Text m_txtValue;
    private Text m_txtMaxBuyTimes;
    private Text m_txtTime;
    private Text m_txtGiftDesc;

    private GameObject m_objItemPref;
    private GameObject m_objGrid;

    private GameObject m_objTecentCoin;
    private AorButton m_btnTecentCoin;
    private RectTransform m_rectTecentCoin;
    private Text m_txtTecentCoin;

    private List<ItemPref> m_kAwards = new List<ItemPref>();    
    private List<LimitTimeGiftDataBase> m_nAllDatas = new List<LimitTimeGiftDataBase>();
    private int m_nCurIndex = 0;
    private LimitTimeGiftDataBase m_nCurData = null;

    private ActivityDataLottery m_nActivityData;
    protected override void Initialization()
    {
        base.Initialization();
        GameObject window = GameUtils.GetChild(gameObject, "Window#", true);
        m_btnClose = GameUtils.GetChild<AorButton>(window, "Btn_Close", true);
        m_btnClose.onClick.AddListener(OnBtnCloseClick);

        m_btnBuy = GameUtils.GetChild<AorButton>(window, "Btn_Buy", true);
        m_btnBuy.onClick.AddListener(OnBtnBuyClick);
        m_txtBuyNum = GameUtils.GetChild<Text>(m_btnBuy.gameObject, "Txt_Num", true);

        m_btnLeft = GameUtils.GetChild<AorButton>(window, "Btn_Left", true);
        m_btnLeft.onClick.AddListener(OnBtnLeftClick);
        m_btnRight = GameUtils.GetChild<AorButton>(window, "Btn_Right", true);
        m_btnRight.onClick.AddListener(OnBtnRightClick);

        m_imgGift = GameUtils.GetChild<AorRawImage>(window.gameObject,"ImgBg/Img_Bg", true);
        m_txtGold = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Num", true);
        m_txtValue = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Value", true);
        m_txtMaxBuyTimes = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Limit", true);
        m_txtTime = GameUtils.GetChild<Text>(m_imgGift.gameObject,"Txt_Time",true);
        m_txtGiftDesc = GameUtils.GetChild<Text>(m_imgGift.gameObject,"Txt_GiftDesc",true);

        m_objGrid = GameUtils.GetChild(window, "Item/ScrollRect/Grid", true);

        m_nActivityData = ActivityModel.Inst.GetActivityByScriptName("active_ld") as ActivityDataLottery;
        
        m_imgRole = GameUtils.GetChild<AorImage>(window, "Img_Role", true);
        m_imgRole.LoadImage("Textures/NPC/EveryDayRecharge_role_RGB", "EveryDayRecharge_role_RGB", null, "Textures/NPC/EveryDayRecharge_role_Mat");

        m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();

        refreshInfo();

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Common/Items/BagItem", delegate (object obj)
        {
            if (obj == null)
                return;

            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }            
            
            FResourceRefKeeper item = obj as FResourceRefKeeper;
            item.transform.SetParent(m_objGrid.transform, false);
            m_objItemPref = item.gameObject;
            m_objItemPref.SetActive(false);

            Main.Inst.GlobalEvent.AddEvent(eName.BuyLimitTimeGiftSucceed, OnReceiveBuySucceed);

            refreshAward();
            TimerManager.AddTimer(1f,OnTimer);
        });
        
        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            m_txtBuyNum.fontSize = 38;
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Common/TecentCoin", delegate (object obj)
            {
                if (obj == null)
                    return;

                if (this == null)
                {
                    GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                    return;
                }

                FResourceRefKeeper item = obj as FResourceRefKeeper;
                item.transform.SetParent(transform, false);
                m_objTecentCoin = item.gameObject;
                m_objTecentCoin.SetActive(false);

                Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
                SDKHandler.inst.SendSDKMsg("selectMoney");

                UpdateTecentInfo();
            });
        }
        else
        {
            m_txtBuyNum.fontSize = 40;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        TimerManager.RemoveTimer(OnTimer);

        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
        }

        Main.Inst.GlobalEvent.RemoveEvent(eName.BuyLimitTimeGiftSucceed, OnReceiveBuySucceed);        
    }

    void OnReceiveBuySucceed(params object[] args)
    {
        m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
        RefreshAll();
    }

    void RefreshAll()
    {
        refreshInfo();
        refreshAward();
    }

    void refreshInfo()
    {
        if(m_nAllDatas.Count == 0)
        {
            OnBtnCloseClick();
            return;
        }

        if (m_nAllDatas.Count > m_nCurIndex)
            m_nCurData = m_nAllDatas[m_nCurIndex];
        else
        {
            m_nCurIndex = m_nAllDatas.Count - 1;
            m_nCurData = m_nAllDatas[m_nCurIndex];
        }


        m_btnLeft.gameObject.SetActive(m_nCurIndex != 0);
        m_btnRight.gameObject.SetActive(m_nCurIndex < m_nAllDatas.Count - 1);

        m_imgGift.LoadImage(m_nCurData.ImgPath);
        m_txtGold.text = m_nCurData.Good.Rate;
        m_txtValue.text = m_nCurData.Value.ToString();
        m_txtMaxBuyTimes.text = (m_nCurData.MaxTime - m_nCurData.CurTime).ToString();

        long nSpaceSecond = m_nCurData.EndTime - TimeKit.GetNowUnixTime();
        m_txtTime.text = string.Format("{0}{1}", GameUtils.GetTimeChineseDesc(nSpaceSecond), Lang.get("ActivityModel_2"));
        m_txtGiftDesc.gameObject.SetActive(m_nCurData.IsShowSociatyGift());
    }

    void refreshAward()
    {
        if (m_nCurData == null)
            return;

        List<AwardData> awards = m_nCurData.AwardList;

        for (int i = 0; i < awards.Count; i ++)
        {
            if(m_kAwards.Count <= i)
            {
                GameObject go = GameUtils.addChild(m_objItemPref, m_objGrid.transform);
                ItemPref item = go.GetComponent<ItemPref>();
                m_kAwards.Add(item);
            }
            m_kAwards[i].gameObject.SetActive(true);
            m_kAwards[i].SetData(awards[i]);
            m_kAwards[i].ShowName(false);
        }

        for(int i = awards.Count; i < m_kAwards.Count; i ++)
        {
            m_kAwards[i].gameObject.SetActive(false);
        }

        if (Main.Inst.IsShowTecentCoin)
        {
            float value = GameUtils.Str2Float(m_nCurData.Good.Amount) * 10;
            m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", value);
        }
        else
        {
            m_txtBuyNum.text =string.Format("¥{0}",m_nCurData.Good.Amount);
        }
    }

    void UpdateTecentInfo()
    {
        m_objTecentCoin.SetActive(true);
        m_btnTecentCoin = GameUtils.GetChild<AorButton>(gameObject, "TecentCoin/RechargeBtn", true);
        m_btnTecentCoin.onClick.AddListener(()=> { SDKHandler.inst.SendSDKMsg("buyTencent"); });
        m_txtTecentCoin = GameUtils.GetChild<Text>(gameObject, "TecentCoin/Txt_Coin", true);
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin",PlayerModel.Inst.GetTecentCoin());
        m_rectTecentCoin = GameUtils.GetChild(gameObject, "TecentCoin/Img_Coin", true).GetComponent<RectTransform>();
        GameUtils.DelayFrameExcute(1, delegate
        {
            m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }

    void OnGetTencentQSuccess(params object[] args)
    {
        if (args == null || (args!=null && args.Length == 0))
            return;

        string value = (string)args[0];
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", value);
        GameUtils.DelayFrameExcute(1, delegate
        {
            m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }

    void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeGiftView);
    }

    void OnBtnBuyClick()
    {
        if (!Main.Inst.IsShowTecentCoin)
        {
            LimitTimeGiftModel.Instance.SendBuyItem(m_nCurData);
            return;
        }

        if (PlayerModel.Inst.GetTecentCoin() >= GameUtils.Str2Float(m_nCurData.Good.Amount) * 10)
        {
            LimitTimeGiftModel.Instance.SendBuyItem(m_nCurData);
            return;
        }
        else
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("Recharge_TecentNotEnough"), "", "", delegate (object[] arg)
            {
                SDKHandler.inst.SendSDKMsg("buyTencent", new object[0]);
            });
        }
    }

    void OnBtnLeftClick()
    {
        m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
        m_nCurIndex = m_nAllDatas.IndexOf(m_nCurData);
        m_nCurIndex--;
        RefreshAll();
    }

    void OnBtnRightClick()
    {
        m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
        m_nCurIndex = m_nAllDatas.IndexOf(m_nCurData);
        m_nCurIndex++;
        RefreshAll();
    }

    void OnTimer()
    {
        if (m_nCurData != null)
        {
            long nSpaceSecond = m_nCurData.EndTime - TimeKit.GetNowUnixTime();
            if (nSpaceSecond > 0)
            {                
                m_txtTime.text = string.Format("{0}{1}", GameUtils.GetTimeChineseDesc(nSpaceSecond), Lang.get("ActivityModel_2"));
            }
            else
            {
                Log.Warning("The ActivityData End!");
                m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
                m_nCurData = null;
                RefreshAll();
            }
        }        
    }
}

/*
 * Drives the VIP window: a header with the player's VIP level and progress toward the next level,
 * and a body that swaps between a VIP panel and a recharge panel. Initialization binds the header
 * widgets and reads the start arguments for the initial tab and an optional title offset. It then
 * subscribes to global events and loads the info prefab asynchronously. Only when that load
 * returns are m_kVip and m_kRecharge created and Init run, so handlers that use them depend on the
 * load having completed. OnDestroy removes the same subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SDK;
using YoukiaUnity.Resource;

public class VIPView : YoukiaUnity.GUI.GuiTreeController
{
    //heading
    UnityEngine.UI.Text mCurrentVIPLV;
    Slider mVIPLVProgressBarHandler;
    Text mProgressWriting;

    AorButton mCloseBtn;

    //info
    Text mRechargeWriting;
    Text mBecomeWriting;
    GameObject m_objInfo;
    GameObject m_objVipInfo;
    VipView_Vip m_kVip;
    VipView_Recharge m_kRecharge;

    //Tag
    VipViewTag m_curTag;

    RectTransform m_rectMoneyTitle;

    // 腾讯Q币信息
    GameObject m_objTecentCoin;
    AorButton m_btnTecentCoin;
    RectTransform m_rectTecentCoin;
    Text m_txtTecentCoin;
    AorRawImage m_imgVip;

    public override void OnAwake()
    {
        base.OnAwake();

        // When adaptation is needed, the four named top-level children have their pivots adjusted
        // through CommonModel.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("TopBounding").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Info").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("CloseBtn").GetComponent<RectTransform>());
        }

    }
    protected override void Initialization()
    {
        base.Initialization();

        m_objInfo = GameUtils.GetChild(gameObject, "Info");
        //get
        mCurrentVIPLV = GameUtils.GetChild<UnityEngine.UI.Text>(gameObject, "TopBounding/CurrentVIPLV/Writing");
        mVIPLVProgressBarHandler = GameUtils.GetChild<Slider>(gameObject, "TopBounding/UpgradeProgressBar");
        mProgressWriting = GameUtils.GetChild<Text>(mVIPLVProgressBarHandler.gameObject, "CountDown");
        mRechargeWriting = GameUtils.GetChild<Text>(gameObject, "TopBounding/Description/RechargeWriting");
        mBecomeWriting = GameUtils.GetChild<Text>(gameObject, "TopBounding/Description/BecomeWriting");
        m_imgVip = GameUtils.GetChild<AorRawImage>(gameObject, "TopBounding/CurrentVIPLV");

        // VIP标志 使用图片
        m_imgVip.LoadImage("Textures/VIP/VIP_Bottom");
        //init;
        m_objTecentCoin = GameUtils.GetChild(gameObject, "TecentCoin");
        m_objTecentCoin.SetActive(false);
        mCloseBtn = GameUtils.GetChild<AorButton>(gameObject, "CloseBtn");
        mCloseBtn.onClick.AddListener(OnCloseBtn);

        m_rectMoneyTitle = GameUtils.GetChild(gameObject, "MoneyTitle").GetComponent<RectTransform>();
        // The first argument selects the starting tab, and a second argument set to true shifts
        // the money title by a fixed offset. With no arguments m_curTag keeps its default value.
        object[] _Args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.VIPView);
        if (_Args.Length > 0)
        {
            m_curTag = (VipViewTag)_Args[0];
            if (_Args.Length > 1)
            {
                bool _NeedMoveUp = (bool)_Args[1];
                if (_NeedMoveUp)
                {
                    Vector3 _Pos = m_rectMoneyTitle.transform.localPosition;
                    m_rectMoneyTitle.transform.localPosition = new Vector3(_Pos.x + 102f, _Pos.y + 1f, _Pos.z);
                }
            }
        }

        // These subscriptions are removed in OnDestroy. RechargeSucceed and
        // Recharge_MonthCardUpdate both rebuild the recharge panel.
        Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshEvent, false, false);
        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, RefreshRecharge, false, false);
        Main.Inst.GlobalEvent.AddEvent(eName.Recharge_MonthCardUpdate, RefreshRecharge, false, false);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.VipView_Recharge, GuideRecharge, false, false);

        //加载预制体
        Main.Inst.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("TSUprefabs/VIP/VipView_Info", (object obj) =>
        {
            if (null == obj)
            {
                return;
            }
            // The window can be destroyed before the load returns; Unity's overloaded null check
            // on this catches that case, and the loaded object is destroyed instead of being
            // parented to a dead window.
            if (this == null)
            {
                UnityEngine.Object.Destroy(((FrameWork.FResourceRefKeeper)obj).gameObject);
                return;
            }
            var _Prefab = obj as FrameWork.FResourceRefKeeper;
            _Prefab.transform.SetParent(m_objInfo.transform, false);
            m_objVipInfo = _Prefab.gameObject;
            //get
            GameObject _VipObj = GameUtils.GetChild(m_objVipInfo, "Vip");
            m_kVip = new VipView_Vip(_VipObj.transform, this);
            GameObject _RechargeObj = GameUtils.GetChild(m_objVipInfo, "Recharge");
            m_kRecharge = new VipView_Recharge(_RechargeObj, this);
            // The balance arrives later through GetTencentQSuccess, so the listener is added
            // before the SDK message is sent.
            if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
            {
                Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess, false, false);
                SDKHandler.inst.SendSDKMsg("selectMoney");
            }

            Init();
        });
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Runs only from the prefab callback, after both sub-panels exist; UpdateView then shows
        // the panel matching m_curTag.
        m_kVip.Init();
        UpdateView();
        RefreshSelfVIPInfo();
        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            UpdateTecentInfo();
        }
        else
        {
            m_objTecentCoin.SetActive(false);
        }
    }

    /// <summary>
    /// 更新腾讯Q币显示
    /// </summary>
    private void UpdateTecentInfo()
    {
        // Shows the coin panel with the locally known balance. The coin image width is set one
        // frame later to the text width plus 40, so it reads the text size from that later frame.
        m_objTecentCoin.SetActive(true);
        m_btnTecentCoin = GameUtils.GetChild<AorButton>(gameObject, "TecentCoin/RechargeBtn");
        m_btnTecentCoin.onClick.AddListener(() =>
        {
            SDKHandler.inst.SendSDKMsg("buyTencent");
        });
        m_txtTecentCoin = GameUtils.GetChild<Text>(gameObject, "TecentCoin/Txt_Coin");
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", PlayerModel.Inst.GetTecentCoin());
        m_rectTecentCoin = GameUtils.GetChild(gameObject, "TecentCoin/Img_Coin").GetComponent<RectTransform>();
        GameUtils.DelayFrameExcute(1, () =>
        {
            // 计算size
            m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }

    private void RefreshEvent(params object[] _Args)
    {
        RefreshSelfVIPInfo();
    }
    /// <summary>
    /// 充值刷新事件
    /// </summary>
    /// <param name="_Args"></param>
    private void RefreshRecharge(params object[] _Args)
    {
        m_kRecharge.Init();
    }
    /// <summary>
    /// 引导充值
    /// </summary>
    /// <param name="_Args"></param>
    private void GuideRecharge(params object[] _Args)
    {
        // Switches only from the VIP tab, so repeated events while already on recharge do nothing.
        if (m_curTag == VipViewTag.Vip)
        {
            m_curTag = VipViewTag.Recharge;
            UpdateView();
        }
    }

    private void OnGetTencentQSuccess(params object[] args)
    {
        // Ignores empty payloads; otherwise args[0] is the balance string and gets the same
        // delayed resize as UpdateTecentInfo.
        if (args == null || (args != null && args.Length == 0))
        {
            return;
        }
        string data = (string)args[0];
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", data);
        GameUtils.DelayFrameExcute(1, () =>
        {
            // 计算size
            m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }
    /// <summary>
    /// 刷新
    /// </summary>
    public void RefreshSelfVIPInfo()
    {
        int viplv = PlayerModel.Inst.VipLv;
        int hasIngot = VIPModel.Inst.HasRechargeIngot;
        int needIngot = VIPModel.Inst.GetNextBaseConfig().NeedIngot;

        int maxVipLv = VIPModel.Inst.MaxVIPLV;
        // At MaxVIPLV, GetNextBaseConfig clamps to the top level, so its NeedIngot is not a real
        // target. This flag swaps those values for a full bar and blank texts, and hides the
        // description parent.
        bool isFullVipLv = viplv >= maxVipLv;

        mCurrentVIPLV.text = string.Format("VIP{0}", viplv);
        // Accumulated ingots over the next level's NeedIngot, scaled by 100. Example: 300 of 500
        // gives a slider value of 60, the text 300/500 and 200 remaining.
        mVIPLVProgressBarHandler.value = isFullVipLv ? 100 : ((float)hasIngot / (float)needIngot) * 100;
        mProgressWriting.text = isFullVipLv ? "" : string.Concat(hasIngot, "/", needIngot);
        mRechargeWriting.text = isFullVipLv ? "" : string.Format("{0}{1}", needIngot - hasIngot, Lang.get("rmb"));
        mBecomeWriting.text = isFullVipLv ? "" : string.Format("VIP{0}", viplv + 1);

        mRechargeWriting.transform.parent.gameObject.SetActive(!isFullVipLv);
    }

    //Tag_Handler
    /// <summary>
    /// ChangeTag_Pressed
    /// </summary>
    public void ChangeTag()
    {
        // On the VIP tab this starts the recharge guide instead of switching tabs, and on the
        // recharge tab it switches back to VIP.
        if (m_curTag == VipViewTag.Vip)
        {
            //引导
            FunctionGuide.Instance.GuideRecharge(false);
        }
        else
        {
            m_curTag = VipViewTag.Vip;
            UpdateView();
        }
    }

    private void UpdateView()
    {
        if (m_curTag == VipViewTag.Vip)
        {
            m_kRecharge.Hide();
            m_kVip.Show();
        }
        else
        {
            m_kRecharge.Show();
            m_kVip.Hide();
        }
    }

    private void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.VIPView);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RefreshRecharge);
        Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_MonthCardUpdate, RefreshRecharge);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.VipView_Recharge, GuideRecharge);
        // The TecentCoin listener is removed under the same two flags that guard its subscription.
        m_kRecharge.Hide();
        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
        }
    }
}

/*
 * Shows a modal pop-up describing one item, with an optional cost on the confirm button, an
 * optional purchase count set by buttons, long presses or a slider, and confirm, cancel and close
 * buttons. Initialization finds the child widgets, wires their listeners, subscribes to a global
 * close event and reads the PopViewInfo from the window's first start argument, which InitView
 * turns into the layout. Every count change goes through UpdateBuyNum, which refreshes labels,
 * button states and cost. Confirm and cancel only queue a handler in m_nCloseDoFunc and close the
 * window; OnDestroy runs that handler and removes the timers and the event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity;
using YoukiaUnity.Gesture;
using YoukiaBridge;

public class PopIconViewController : GuiTreeController
{
    /// <summary>
    /// The info read from the start arguments; InitData hands this same object to InitView, which
    /// stores it in m_curInfo, so both fields refer to one PopViewInfo.
    /// </summary>
    private PopViewInfo m_curShowInfo;
	private GameObject m_objConfirm;
	private AorText m_txtTitle;
	private GameObject m_objTitle;
    //确定
    private AorButton m_btnSure;
    private AorText m_txtSure;
    private GameObject m_objSureCost;
    private GameObject m_objCost;
    private AorImage m_imgSureCost;
    private Text m_txtSureCost;
    private Text m_txtSureFree;
    //取消
    private AorButton m_btnCancel;
    private AorText m_txtCancel;
    //中间物品信息项
    private GameObject m_objItem;
    private ItemPref m_kItemPref;
    private GameObject m_objDebris;
    private Text m_txtItemDesc;
    //提示
    private Text m_txtTip;
    //鼠标按下加减次数
	private RectTransform m_rectBgMiddle;
	private RectTransform m_rectOp;
	private GameObject m_objNumAdjust;
	private Text m_txtNum;
	private AorButton m_btnAdd;
	private AorButton m_btnSub;
	private AorButton m_btnMax;
	//拖动改变次数
	private GameObject m_objNumSlider;
	private Slider m_sldNum;
	private AorButton m_btnNumAdd;
	private AorButton m_btnNumSub;
	private Text m_txtBuyNum;
    //关闭按钮
	private AorButton m_btnClose;

    private AorWindowBase m_kAorWindow;

    /// <summary>
    /// UpdateNumSlider overwrites m_nMaxNum on this object when the count is unlimited, so later
    /// reads see the coin-based maximum instead of -1.
    /// </summary>
    private PopViewInfo m_curInfo;  //当前确认信息数据
    /// <summary>
    /// Written by the button and slider handlers and by UpdateBuyNum; in limited mode the add
    /// handlers clamp it to the range 0 to m_nMaxNum.
    /// </summary>
    private int m_nCurBuyNum = 1;   //当前购买个数，默认为1
    /// <summary>
    /// Total cost for the current count, shown on the confirm button; it is only recomputed when a
    /// cost type is set.
    /// </summary>
    private int m_nCurCostNum;         //当前需要消耗的花费
    private bool m_bNumNoLimit;     //次数没有限制
    /// <summary>
    /// Holds Time.realtimeSinceStartup captured when a long press starts; the pressing ticks
    /// measure the elapsed hold time from it.
    /// </summary>
    private float m_nPressTime;     //计时器
    /// <summary>
    /// Captured in InitView after the coin and item checks, so UpdateBuyNum can restore that state
    /// when the count leaves zero.
    /// </summary>
    private bool m_bSureEnable = true;  //确定按钮原本是否可用

    /// <summary>
    /// Deferred action set by the confirm or cancel handlers and invoked from OnDestroy, so the
    /// caller's handler runs when the window is torn down rather than at the moment of the click.
    /// </summary>
    private CallBack m_nCloseDoFunc;

    /// <summary>
    /// OnOpen runs last because InitView and its helpers write to every widget reference found
    /// above.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        m_objConfirm = transform.Find("Confirm").gameObject;
        //标题
        m_txtTitle = GameUtils.GetChild<AorText>(m_objConfirm, "Lbl_Title");
        m_objTitle = GameUtils.GetChild(m_objConfirm, "Bg/Title");
        //确定按钮 资源 消耗
        m_btnSure = GameUtils.GetChild<AorButton>(m_objConfirm, "Op/Btn_Sure");
        m_btnSure.onClick.AddListener(OnBtnSureClick);
        m_txtSure = GameUtils.GetChild<AorText>(m_objConfirm, "Op/Btn_Sure/Text");
        m_objCost = GameUtils.GetChild(m_objConfirm,"Op/Cost");
        m_objSureCost = GameUtils.GetChild(m_objCost,"Cost");
        m_imgSureCost = GameUtils.GetChild<AorImage>(m_objSureCost,"Icon");
        m_txtSureCost = GameUtils.GetChild<Text>(m_objSureCost,"Text");
        m_txtSureFree = GameUtils.GetChild<Text>(m_objCost.gameObject,"Free");

        //取消按钮
        m_btnCancel = GameUtils.GetChild<AorButton>(m_objConfirm,"Op/Btn_Cancel");
        m_btnCancel.onClick.AddListener(OnBtnCancelClick);
        m_txtCancel = GameUtils.GetChild<AorText>(m_objConfirm, "Op/Btn_Cancel/Text");
        //关闭按钮
        m_btnClose = GameUtils.GetChild<AorButton>(m_objConfirm, "btn_close");
        // The close button shares the cancel path, so closing the pop-up this way also queues the
        // cancel handler.
        m_btnClose.onClick.AddListener(OnBtnCancelClick);

        m_kAorWindow = GetComponent<AorWindowBase>();
        //图标
        m_objItem = GameUtils.GetChild(gameObject, "Confirm/Grid/Item");
		m_objDebris = GameUtils.GetChild (m_objItem, "ItemPref/debris");
		m_kItemPref = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
		//名称
        m_txtItemDesc = GameUtils.GetChild<Text>(m_objItem, "Txt_Desc");
        //提示
        m_txtTip = GameUtils.GetChild<Text>(gameObject,"Confirm/Lbl_Tip");

		m_rectBgMiddle = GameUtils.GetChild (gameObject, "Confirm/Bg/Middle").GetComponent<RectTransform> ();
		m_rectOp = GameUtils.GetChild (gameObject, "Confirm/Op").GetComponent<RectTransform> ();
		
		//添加刪减
		m_objNumAdjust = GameUtils.GetChild(gameObject,"Confirm/Buy");
		m_txtNum = GameUtils.GetChild<Text>(m_objNumAdjust,"UseBG/UseNum");
		m_btnAdd = GameUtils.GetChild<AorButton>(m_objNumAdjust,"Btn_Add");
		m_btnAdd.onClick.AddListener(OnBtnAddClick);
		// The plus and minus buttons of both the button row and the slider row use the same click,
		// long-press and release handlers, so either row drives the same m_nCurBuyNum.
		AorUIEventListener addEvent = m_btnAdd.GetComponent<AorUIEventListener>();
		addEvent.LongPress = true;  //监听长按
		// A long press starts a 0.2-second timer driving OnAddPressing; the matching Up listener
		// removes it when the pointer is released.
		addEvent.onEventLongPress.AddListener( (GameObject go, PointerEventData q) => { OnBtnAddPress();} );
		addEvent.Up = true;
		addEvent.onEventUp.AddListener( (GameObject go, PointerEventData q) => { OnAddUp();} );
		m_btnSub = GameUtils.GetChild<AorButton>(m_objNumAdjust,"Btn_Sub");
		m_btnSub.onClick.AddListener(OnBtnSubClick);
        AorUIEventListener subEvent = m_btnSub.GetComponent<AorUIEventListener>();
        subEvent.LongPress = true;  //监听长按
        subEvent.onEventLongPress.AddListener((GameObject go, PointerEventData q) => { OnBtnSubPress(); });
		subEvent.Up = true;
		subEvent.onEventUp.AddListener( (GameObject go, PointerEventData q) => { OnSubUp();} );

		m_btnMax = GameUtils.GetChild<AorButton>(m_objNumAdjust,"Btn_Max");
		m_btnMax.onClick.AddListener(OnBtnMaxClick);

		//滑动改变
		m_objNumSlider = GameUtils.GetChild(gameObject,"Confirm/Buy_Sld");
		m_txtBuyNum = GameUtils.GetChild<Text>(m_objNumSlider,"Num/Text");
		m_sldNum = GameUtils.GetChild<Slider>(m_objNumSlider,"Slider");
		// Slider moves feed back into the count through OnSliderValueChange.
		m_sldNum.onValueChanged.AddListener(OnSliderValueChange);
		m_btnNumAdd = GameUtils.GetChild<AorButton>(m_objNumSlider,"Btn_Add");
		m_btnNumAdd.onClick.AddListener(OnBtnAddClick);
		m_btnNumSub = GameUtils.GetChild<AorButton>(m_objNumSlider,"Btn_Sub");
		m_btnNumSub.onClick.AddListener(OnBtnSubClick);
		AorUIEventListener addNumEvent = m_btnNumAdd.GetComponent<AorUIEventListener>();
		addNumEvent.LongPress = true;  //监听长按
		addNumEvent.onEventLongPress.AddListener( (GameObject go, PointerEventData q) => { OnBtnAddPress();} );
		addNumEvent.Up = true;
		addNumEvent.onEventUp.AddListener( (GameObject go, PointerEventData q) => { OnAddUp();} );
		AorUIEventListener subNumEvent = m_btnNumSub.GetComponent<AorUIEventListener>();
		subNumEvent.LongPress = true;  //监听长按
		subNumEvent.onEventLongPress.AddListener( (GameObject go, PointerEventData q) => { OnBtnSubPress();} );
		subNumEvent.Up = true;
		subNumEvent.onEventUp.AddListener( (GameObject go, PointerEventData q) => { OnSubUp();} );

        // Lets other code close this pop-up through the global event; the subscription is removed
        // again in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);

        OnOpen();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The handler queued by a confirm or cancel click runs here; if the window closes through
        // the global event without a click, m_nCloseDoFunc stays null and no handler runs.
        if (m_nCloseDoFunc != null)
        {
            m_nCloseDoFunc();
        }
        // Stops the countdown and any held-button timer together with the view.
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.RemoveTimer(OnSubPressing);
        TimerManager.RemoveTimer(OnAddPressing);
        //防止多次弹窗时，中间弹窗收到关闭信息，statrArgs变成最后打开的，出现销毁异常
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close,OnReceieveCloseView);
    }

    /// <summary>
    /// Closes without queuing a handler, so this path triggers neither the ok nor the cancel
    /// callback unless a button click queued one first.
    /// </summary>
    private void OnReceieveCloseView(params object[] args)
    {
        CloseView();
    }

    private void OnOpen()
    {
        // The as cast yields null when the first start argument is anything other than a
        // PopViewInfo.
        m_curShowInfo = m_kAorWindow.StartArgs[0] as PopViewInfo;
        InitData();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    private void InitData()
    {
        // Only the Sure and Confirm types build the view; other types leave the widgets as the
        // prefab set them.
        switch (m_curShowInfo.m_Type)
        {
            case PopView_Type.Sure:
                InitView(m_curShowInfo);
                break;
            case PopView_Type.Confirm:
                InitView(m_curShowInfo);
                break;
            default:
                break;
        }
        
        // A nonzero m_nEndTime starts a one-second timer that OnTimer uses for the countdown.
        if (m_curShowInfo.m_nEndTime!= 0)
        {
            TimerManager.AddTimer(1.0f, OnTimer);
        }
    }

    private void OnTimer()
    {
        // Treats m_nEndTime as a Unix timestamp; once the current Unix time reaches it, the pop-up
        // closes as if cancel were pressed, so the cancel handler is queued.
        if (TimeKit.GetNowUnixTime() >= m_curShowInfo.m_nEndTime)
        {
            OnBtnCancelClick();
        }
    }

    /// <summary>
    /// Order matters here: UpdateBtnState may gray confirm when coins are short, and UpdateItem may
    /// then override that for a wisdom item. Only after both is the result saved in m_bSureEnable,
    /// which UpdateBuyNum inside UpdateNumSlider relies on. UpdateWidgetSize runs last because it
    /// reads which optional parts are on.
    /// </summary>
    public void InitView(PopViewInfo info)
    {
        m_curInfo = info;
        m_objConfirm.SetActive(true);

        // An empty title hides the title background, but the text is still assigned below.
        if (info.m_strTitle.Equals(string.Empty))
        {
            m_objTitle.SetActive(false);
        }
        else
        {
            m_objTitle.SetActive(true);
        }
        m_txtTitle.text = info.m_strTitle;
        m_txtTitle.spacing = GetSpacingByContent(m_txtTitle.text);

        m_btnClose.gameObject.SetActive(info.m_bShowExitBtn);

        //提示
        m_txtTip.gameObject.SetActive(!string.IsNullOrEmpty(info.m_strBottomTip));
        if (!string.IsNullOrEmpty(info.m_strBottomTip))
        {
            m_txtTip.text = info.m_strBottomTip;
        }
 
        UpdateBtnState();

        UpdateItem();

        m_bSureEnable = m_btnSure.interactable;
        UpdateNumSlider();

        UpdateWidgetSize();
    }

    /// <summary>
    /// Picks the description text, icon click behaviour and confirm state by the runtime type of
    /// m_ItemData, checked in this order: WisdomData, WisdomConfig, ShopGoodsConfig, ItemData,
    /// ItemConfig. A null item only hides the item prefab.
    /// </summary>
    private void UpdateItem()
    {
        m_kItemPref.gameObject.SetActive(m_curInfo.m_ItemData != null);
        if (m_curInfo.m_ItemData != null)
        {
            m_kItemPref.SetData(m_curInfo.m_ItemData);
            m_kItemPref.ShowCount(true);
            m_kItemPref.ShowName(true, true);
            //根据类型选择显示样式
            if (m_curInfo.m_ItemData is WisdomData)
            {
                WisdomData config = m_curInfo.m_ItemData as WisdomData;
                // Wisdom entries get a 180 minimum height to fit the upgrade description.
                m_objItem.GetComponent<LayoutElement>().minHeight = 180;

                string content = WisdomModel.Instance.GetUpgradeDesc(config.Sid, config.Lv);
                m_txtItemDesc.text = content;
                // A wisdom entry already at its base max level has confirm disabled; this runs
                // after UpdateBtnState and overrides its coin check.
                if (config.Lv >= config.BaseData.maxLv)
                {
                    m_btnSure.interactable = false;
                    m_btnSure.SetGray(true);
                }
                else
                {
                    m_btnSure.interactable = true;
                    m_btnSure.SetGray(false);
                }
            }
            else if (m_curInfo.m_ItemData is WisdomConfig)
            {
                WisdomConfig config = m_curInfo.m_ItemData as WisdomConfig;
                m_objItem.GetComponent<LayoutElement>().minHeight = 180;

                string content = WisdomModel.Instance.GetUpgradeDesc(config.id, 0);
                m_txtItemDesc.text = content;
            }
            else if (m_curInfo.m_ItemData is ShopGoodsConfig)
            {
                ShopGoodsConfig config = m_curInfo.m_ItemData as ShopGoodsConfig;
                // The goods id is turned into a fresh ItemData so that its base data can choose
                // the branch below.
                ItemData data = ItemData.GetNewItemData(config.goodsId, null);
                // For child type 7 the text combines the bought amount, the hero name coloured by
                // quality, the total after buying, the amount from the first cost row of the
                // compound config, the cost, the bag count and the currency name. For example,
                // buying 5 with 12 already in the bag shows a total of 17.
                if (data.baseData.childType == 7)
                {
                    int exChange = config.count;
                    int bagCount = BagManager.Inst.GetItemDataCountBySid(data.baseData.id);
                    int totalCount = exChange + bagCount;
                    CompoundConfig compInfo = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(data.baseData.roleId);
                    long need = compInfo.CostPropArray[0][1];
                    RoleConfig heroConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(compInfo.id);
                    string name = ColorTools.HandlerTextAddColorForquality(heroConfig.quality, heroConfig.name);

                    m_txtItemDesc.text = Lang.get("Shop_BuySense_ItemShow", exChange, name, totalCount, need, m_curInfo.m_nCostNum, bagCount, GameUtils.GetResChineseNameByType(m_curInfo.m_nCostType));
                    m_objDebris.SetActive(true);
                    m_kItemPref.SetClick(obj =>
                        {
                            CommonModel.Inst.OpenHeroInfoWindow(heroConfig);
                        });
                }
                else if (data.baseData.bagType == 4)
                {
                    // For bag type 4 the item is shown as a hero: the tip text depends on the cost
                    // currency, and clicking the icon opens that hero's info window.
                    RoleConfig RoleConfigConfig = data.GetBaseData<RoleConfig>();

                    if (m_curInfo.m_nCostType == ResType.Res_CardSoul)
                    {
                        //money
                        m_txtItemDesc.text = Lang.get("Common_BuyHeroTip1");
                    }
                    else if (m_curInfo.m_nCostType == ResType.Res_Rmb)
                    {
                        //zs
                        m_txtItemDesc.text = Lang.get("Common_BuyHeroTip2");
                    }
                    else if (m_curInfo.m_nCostType == ResType.Res_SociatyCoin)
                    {
                        //lm
                        m_txtItemDesc.text = Lang.get("Common_BuyHeroTip3");
                    }

                    m_kItemPref.SetClick(obj =>
                    {
                        CommonModel.Inst.OpenHeroInfoWindow(RoleConfigConfig);
                    });

                }
                else
                {
                    m_txtItemDesc.text = data.baseData.desc;
                }


                // The count label on the icon is hidden whenever the purchase count controls are
                // shown.
                m_kItemPref.ShowCount(!m_curInfo.m_bShowNumAdjust);
                m_kItemPref.SetCount(config.count.ToString(), TextAnchor.MiddleRight);
            }
            else if (m_curInfo.m_ItemData is ItemData)
            {
                ItemData config = m_curInfo.m_ItemData as ItemData;
                if (config.baseData.bagType == 4)
                {
                    // Hero items of bag type 4 return early, so the generic description at the end
                    // of this branch is skipped.
                    RoleConfig RoleConfigConfig = config.GetBaseData<RoleConfig>();

                    if (m_curInfo.m_nCostType == ResType.Res_CardSoul)
                    {
                        //money
                        m_txtItemDesc.text = Lang.get("Common_BuyHeroTip1");
                    }
                    else if (m_curInfo.m_nCostType == ResType.Res_Rmb)
                    {
                        //zs
                        m_txtItemDesc.text = Lang.get("Common_BuyHeroTip2");
                    }

            m_kItemPref.SetClick(obj =>
                {
                    CommonModel.Inst.OpenHeroInfoWindow(RoleConfigConfig);
                });
            return;
                }

                // Child type 7 shows the plain description for Normal buys and the compound
                // breakdown otherwise. In both cases the icon opens the hero info, and the branch
                // returns before the generic description.
                if (config.baseData.childType == 7)
                {
                    CompoundConfig compInfo = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(config.baseData.roleId);
                    RoleConfig heroConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(compInfo.id);
                    m_kItemPref.SetClick(obj =>
                        {
                            CommonModel.Inst.OpenHeroInfoWindow(heroConfig);
                        });

                    if (m_curInfo.m_BuyType == BuyPopType.Normal)
                    {
                        m_txtItemDesc.text = config.baseData.desc;
                    }
                    else
                    {

                        int exChange = config.count;
                        int bagCount = BagManager.Inst.GetItemDataCountBySid(config.baseData.id);
                        int totalCount = exChange + bagCount;
                        long need = compInfo.CostPropArray[0][1];
                        string name = ColorTools.HandlerTextAddColorForquality(heroConfig.quality, heroConfig.name);
                        m_txtItemDesc.text = Lang.get("Shop_BuySense_ItemShow", exChange, name, totalCount, need, m_curInfo.m_nCostNum, bagCount, GameUtils.GetResChineseNameByType(m_curInfo.m_nCostType));
                        m_objDebris.SetActive(true);
                        m_kItemPref.SetClick(obj =>
                            {
                                CommonModel.Inst.OpenHeroInfoWindow(heroConfig);
                            });
                    }

                    return;
                }
                m_txtItemDesc.text = config.baseData.desc;
            }
            else if (m_curInfo.m_ItemData is ItemConfig)
            {
                ItemConfig config = m_curInfo.m_ItemData as ItemConfig;
                CompoundConfig compInfo = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(config.roleId);
                RoleConfig heroConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(compInfo.id);

                if (m_curInfo.m_BuyType == BuyPopType.Normal)
                {
                    m_txtItemDesc.text = config.desc;
                }
                else
                {
                    // A bare ItemConfig carries no count, so the breakdown assumes one unit is
                    // exchanged.
                    int exChange = 1;
                    int bagCount = BagManager.Inst.GetItemDataCountBySid(config.id);
                    int totalCount = exChange + bagCount;
                    long need = compInfo.CostPropArray[0][1];
                    string name = ColorTools.HandlerTextAddColorForquality(heroConfig.quality, heroConfig.name);
                    m_txtItemDesc.text = Lang.get("Shop_BuySense_ItemShow", exChange, name, totalCount, need, m_curInfo.m_nCostNum, bagCount, GameUtils.GetResChineseNameByType(m_curInfo.m_nCostType));
                    m_objDebris.SetActive(true);
                    m_kItemPref.SetClick(obj =>
                        {
                            CommonModel.Inst.OpenHeroInfoWindow(heroConfig);
                        });
                }
            }
        }
        
    }

    /// <summary>
    /// Lays out the buttons, sets their labels and sets up the cost row; a null or empty custom
    /// text falls back to the localized default label.
    /// </summary>
    private void UpdateBtnState()
    {
        // Confirm type shows both buttons at ±120, with the cost row over the confirm side; Sure
        // type hides cancel and centres both confirm and the cost row.
        if (m_curInfo.m_Type == PopView_Type.Confirm)
        {
            m_btnCancel.gameObject.SetActive(true);
            m_btnSure.gameObject.SetActive(true);
			m_objCost.transform.localPosition = new Vector3(120,0,0);
            m_btnCancel.transform.localPosition = new Vector3(-120,0,0);
            m_btnSure.transform.localPosition = new Vector3(120, 0, 0);
        }
        else if (m_curInfo.m_Type == PopView_Type.Sure)
        {
			m_btnCancel.gameObject.SetActive(false);
            m_btnSure.gameObject.SetActive(true);
            m_btnSure.transform.localPosition = Vector3.zero;
			m_objCost.transform.localPosition = Vector3.zero;
        }

        if (m_curInfo.m_strCancelText != null && !m_curInfo.m_strCancelText.Equals(string.Empty))
        {
            m_txtCancel.text = m_curInfo.m_strCancelText;
        }
        else
        {
            m_txtCancel.text = Lang.get("Common_Cancel");
        }
        m_txtCancel.spacing = GetSpacingByContent(m_txtCancel.text);

        if (m_curInfo.m_strSureText != null && !m_curInfo.m_strSureText.Equals(string.Empty))
        {
            m_txtSure.text = m_curInfo.m_strSureText;
        }
        else
        {
            m_txtSure.text = Lang.get("Common_Sure");
        }
        m_txtSure.spacing = GetSpacingByContent(m_txtSure.text);

        // A positive cost shows the currency icon and the amount, or m_strSureBtnTip instead of
        // the number when that is set. Confirm is grayed when the player holds less than one
        // unit's cost. A zero cost with a currency shows the free label, and no currency hides
        // both.
        if (m_curInfo.m_nCostType != ResType.Null && m_curInfo.m_nCostNum > 0)
        {
            m_txtSureFree.gameObject.SetActive(false);
            m_objSureCost.SetActive(true);
			m_imgSureCost.LoadImage("Ui/Common_New/Common_New_RGB",GameUtils.GetResSpriteNameByType_2(m_curInfo.m_nCostType));
			if (m_curInfo.m_strSureBtnTip.Equals(string.Empty))
			{
				m_txtSureCost.text = m_curInfo.m_nCostNum.ToString();
			}
			else
			{
				m_txtSureCost.text = m_curInfo.m_strSureBtnTip;
			}

			// Places the icon to the left of the centred amount text: with a 40-pixel-wide amount,
			// x = 10 - 20 - 22 = -32.
			m_imgSureCost.transform.localPosition = new Vector3(10 - m_txtSureCost.preferredWidth * 0.5f - 22.0f, 2, 0);

			long curCoin = PlayerModel.Inst.GetCoinCount(m_curInfo.m_nCostType);
			if (curCoin >= m_curInfo.m_nCostNum)
			{
				m_btnSure.SetGray(false);
				m_btnSure.interactable = true;
			}
			else
			{
				m_btnSure.SetGray(true);
				m_btnSure.interactable = false;
			}

        }
        else if (m_curInfo.m_nCostType != ResType.Null && m_curInfo.m_nCostNum == 0)
        {
            m_txtSureFree.gameObject.SetActive(true);
            m_objSureCost.SetActive(false);
        }
		else
		{
			m_txtSureFree.gameObject.SetActive(false);
			m_objSureCost.SetActive(false);
		}
    }
	
	private void UpdateNumAdjust()//按键控制增减次数
	{
		m_objNumAdjust.SetActive(m_curInfo.m_bShowNumAdjust);
		if (m_curInfo.m_bShowNumAdjust)
		{
            m_bNumNoLimit = m_curInfo.m_nMaxNum == -1;  //-1则次数无限制
            if (m_bNumNoLimit) //无限制则根据当前货币量计算次数
			{
				long curCoin = PlayerModel.Inst.GetCoinCount(m_curInfo.m_nCostType);
				m_curInfo.m_nMaxNum = (int)(curCoin / m_curInfo.m_nCostNum);
				m_sldNum.maxValue = m_curInfo.m_nMaxNum;
			}
			else
			{
				m_sldNum.maxValue = m_curInfo.m_nMaxNum;
			}
				
			if (m_bNumNoLimit || m_curInfo.m_nMaxNum > 0)
			{
				UpdateBuyNum(1);
			}
			else
			{
				UpdateBuyNum(0);
			}
		}
	}

	/// <summary>
	/// A maximum of -1 means no limit. The maximum is then replaced by how many units the player's
	/// coins can pay for, for example 1000 coins at 30 each gives 33, and this value is written
	/// back into m_curInfo.
	/// </summary>
	private void UpdateNumSlider() //slider控制增减次数
	{
		m_objNumSlider.SetActive(m_curInfo.m_bShowNumAdjust);
		if (m_curInfo.m_bShowNumAdjust)
		{
			m_bNumNoLimit = m_curInfo.m_nMaxNum == -1;  //-1则次数无限制
			if (m_bNumNoLimit) //无限制则根据当前货币量计算次数
			{
				long curCoin = PlayerModel.Inst.GetCoinCount(m_curInfo.m_nCostType);
				m_curInfo.m_nMaxNum = (int)(curCoin / m_curInfo.m_nCostNum);
			}

			m_sldNum.minValue = 0;
			m_sldNum.maxValue = m_curInfo.m_nMaxNum;
			// Whole numbers keep the slider on integer counts so that its value matches
			// m_nCurBuyNum.
			m_sldNum.wholeNumbers = true;

		 	//无限制则固定次数，根据初始化次数
			if (m_bNumNoLimit)
			{
				m_sldNum.value = m_curInfo.m_nInitNum;
				UpdateBuyNum(m_curInfo.m_nInitNum);
			}
			else
			{
				if (m_curInfo.m_nMaxNum > 0)	//可购买次数大于0，根据可购买次数，和初始化次数选择一个较小的更新
				{
					// With a limit, the start count is the smaller of m_nInitNum and m_nMaxNum;
					// for example, init 5 with max 3 starts at 3.
					if (m_curInfo.m_nInitNum <= m_curInfo.m_nMaxNum)
					{
						m_sldNum.value = m_curInfo.m_nInitNum;
						UpdateBuyNum(m_curInfo.m_nInitNum);
					}
					else
					{
						m_sldNum.value = m_curInfo.m_nMaxNum;
						UpdateBuyNum(m_curInfo.m_nMaxNum);
					}
					if (m_curInfo.m_nMaxNum == 1)	//为1时就不能减少次数
					{
						m_sldNum.interactable = false;
					}
				}
				else
				{
					// Nothing can be bought, so the count is 0, which also disables confirm in
					// UpdateBuyNum.
					m_sldNum.value = 0;
					UpdateBuyNum(0);
				}
			}
		}
	}

	/// <summary>
	/// Height starts at 360 and grows by 30 for a cost row, 30 for a bottom tip and 50 for count
	/// controls, so all three together give 470; the width is fixed at 550.
	/// </summary>
	private void UpdateWidgetSize()//重新确定窗体大小
	{
		//550宽度要求
		int height = 360;
		bool bShowSureCost = false;
		bool bShowBottomTip = false;
		bool bShowNumAdjust = false;

		if (m_curInfo.m_nCostType != ResType.Null)
		{
			height += 30;
			bShowSureCost = true;
		}
		if (m_curInfo.m_strBottomTip != string.Empty)
		{
			height += 30;
			bShowBottomTip = true;
		}
		if (m_curInfo.m_bShowNumAdjust)
		{
			height += 50;
			bShowNumAdjust = true;
		}

		// With count controls, both count rows move further down as more rows are present, for
		// example to -68 with both cost and tip; with neither, they keep their prefab position.
		if (bShowNumAdjust)
		{
			if (bShowSureCost && bShowBottomTip)
			{
				m_objNumAdjust.transform.localPosition = new Vector3(0,-68,0);
				m_objNumSlider.transform.localPosition = new Vector3(-55,-68,0);
			}
			else if (bShowSureCost)
			{
				m_objNumAdjust.transform.localPosition = new Vector3(0,-53,0);
				m_objNumSlider.transform.localPosition = new Vector3(-55,-53,0);
			}
			else if (bShowBottomTip)
			{
				m_objNumAdjust.transform.localPosition = new Vector3(0,-78,0);
				m_objNumSlider.transform.localPosition = new Vector3(-55,-78,0);
			}
		}
		else
		{
			if (bShowSureCost)
			{
				// Without count controls, a cost row instead enlarges the middle background by 30
				// and moves the button row down 15, half of that growth. Both changes add to the
				// current values rather than setting absolute ones.
				m_rectBgMiddle.sizeDelta = new Vector2(m_rectBgMiddle.sizeDelta.x,m_rectBgMiddle.sizeDelta.y + 30);//中间框高度增加
				m_rectOp.localPosition = new Vector2(m_rectOp.localPosition.x,m_rectOp.localPosition.y - 15);
			}
		}

		m_objConfirm.GetComponent<RectTransform>().sizeDelta = new Vector2(550,height);
	}

	/// <summary>
	/// The single place that applies a new count. It updates both labels (num/max when limited, for
	/// example 3/10), enables plus only below the maximum and minus from 1 up, and recomputes the
	/// cost. It then forces confirm off at 0 and otherwise restores it to m_bSureEnable.
	/// </summary>
	private void UpdateBuyNum(int num) //刷新次数
	{
		m_nCurBuyNum = num;
		m_txtNum.text = num.ToString();
        if (false == m_bNumNoLimit)
        {
            m_txtBuyNum.text = string.Format("{0}/{1}", num, m_curInfo.m_nMaxNum);
        }
        else
        {
            m_txtBuyNum.text = num.ToString();
        }

		//加减按键控制可用状态
		if (m_curInfo.m_nMaxNum == 1)
		{
			// Only the buttons of an active row are changed; an inactive row keeps its current
			// state.
			if (m_objNumAdjust.activeSelf)
			{
				SetBtnEnableClick(m_btnAdd,false);
				SetBtnEnableClick(m_btnSub,false);
			}
			if (m_objNumSlider.activeSelf)
			{
				SetBtnEnableClick(m_btnNumAdd,false);
				SetBtnEnableClick(m_btnNumSub,false);
			}
		}
		else
		{
			if (m_objNumAdjust.activeSelf)
			{
                SetBtnEnableClick(m_btnAdd, m_bNumNoLimit || num != m_curInfo.m_nMaxNum);
                SetBtnEnableClick(m_btnSub, m_bNumNoLimit || num >= 1);
			}
			if (m_objNumSlider.activeSelf)
			{
				SetBtnEnableClick(m_btnNumAdd, m_bNumNoLimit || num != m_curInfo.m_nMaxNum);
                SetBtnEnableClick(m_btnNumSub, m_bNumNoLimit || num >= 1);
			}
		}
		UpdateCost();
		
		if (m_nCurBuyNum == 0)
		{
			m_btnSure.SetGray(true);
			m_btnSure.interactable = false;
		}
		else
		{
			m_btnSure.SetGray(!m_bSureEnable);
			m_btnSure.interactable = m_bSureEnable;
		}
	}

	/// <summary>
	/// Normal buys multiply the count by the unit cost, for example 4 × 25 = 100. Shop-based types
	/// ask the matching shop for the cost of that many, counted against daily buy times, and need
	/// m_ItemData to be a ShopGoodsConfig. Other buy types keep the previous m_nCurCostNum.
	/// </summary>
	private void UpdateCost()	//更新花费
	{
		if (m_curInfo.m_nCostType == ResType.Null)
		{
			return;
		}
		
		if (m_curInfo.m_BuyType == BuyPopType.Normal)
			m_nCurCostNum = m_nCurBuyNum * (int)m_curInfo.m_nCostNum;
		else if (m_curInfo.m_BuyType == BuyPopType.Mall) {
			m_nCurCostNum = ShopModel.Instance.ShopDic[Def.ShopType.Mall].OnNeedToCost((m_curInfo.m_ItemData as ShopGoodsConfig).id, true, m_nCurBuyNum, ShopBoughtGoodsData.BuyTimesType.day);
		} else if (m_curInfo.m_BuyType == BuyPopType.CrossBattleMall) {
			m_nCurCostNum = ShopModel.Instance.ShopDic[Def.ShopType.CrossBattleMall].OnNeedToCost((m_curInfo.m_ItemData as ShopGoodsConfig).id, true, m_nCurBuyNum, ShopBoughtGoodsData.BuyTimesType.day);
		} else if (m_curInfo.m_BuyType == BuyPopType.ArmyGroup) {
			m_nCurCostNum = ShopModel.Instance.ShopDic[Def.ShopType.ArmyGroup].OnNeedToCost((m_curInfo.m_ItemData as ShopGoodsConfig).id, true, m_nCurBuyNum, ShopBoughtGoodsData.BuyTimesType.day);
		} 

		m_txtSureCost.text = m_nCurCostNum.ToString();
		// Uses the same icon placement as UpdateBtnState but with a 17-pixel offset, so a 40-pixel
		// amount gives x = -27.
		m_imgSureCost.transform.localPosition = new Vector3(10 - m_txtSureCost.preferredWidth * 0.5f - 17.0f, 2, 0);
	}
	
	/// <summary>
	/// Limited counts are clamped to 0 through m_nMaxNum, so add at the maximum changes nothing.
	/// Setting the slider afterwards fires OnSliderValueChange, which skips the update because the
	/// count already matches.
	/// </summary>
	private void OnBtnAddClick()
	{
		m_nCurBuyNum++;
		if (!m_bNumNoLimit)
		{
			m_nCurBuyNum = Mathf.Max(0,Mathf.Min(m_nCurBuyNum,m_curInfo.m_nMaxNum));
		}
		UpdateBuyNum(m_nCurBuyNum);
		m_sldNum.value = m_nCurBuyNum;
	}

	private void OnBtnAddPress() //长按时切换为按百分之10增加
	{
		m_nPressTime = Time.realtimeSinceStartup;
		TimerManager.AddTimer(0.2f, OnAddPressing);
	}

	/// <summary>
	/// For the first 3 seconds of a hold, each tick adds 1. After that, a limited count moves up by
	/// a tenth of the remaining gap (20 toward 100 gains 8 to reach 28). An unlimited count gains a
	/// power of ten that grows every 3 seconds: 1 from 3 to 6 s, 10 from 6 to 9 s, and 100 from 9
	/// to 12 s.
	/// </summary>
	private void OnAddPressing()
	{
		float deltTime = Time.realtimeSinceStartup - m_nPressTime;
		if (deltTime < 3.0f)
		{
			m_nCurBuyNum++;
			if (!m_bNumNoLimit)
			{
				m_nCurBuyNum = Mathf.Max(0,Mathf.Min(m_nCurBuyNum,m_curInfo.m_nMaxNum));
			}
		}
		else
		{
			if (!m_bNumNoLimit)
			{
				m_nCurBuyNum += (m_curInfo.m_nMaxNum - m_nCurBuyNum) / 10;
				m_nCurBuyNum = Mathf.Max(0,Mathf.Min(m_nCurBuyNum,m_curInfo.m_nMaxNum));
			}
			else
			{
				int minNum = (int)Mathf.Pow(10.0f,(int)((deltTime - 3.0f) / 3));
				m_nCurBuyNum += minNum;
			}
		}
		UpdateBuyNum(m_nCurBuyNum);
		m_sldNum.value = m_nCurBuyNum;
	}

	/// <summary>
	/// Stops the add ticks on pointer release; OnDestroy also removes this timer in case the view
	/// closes during a hold.
	/// </summary>
	private void OnAddUp()
	{
		TimerManager.RemoveTimer(OnAddPressing);
	}
	
	/// <summary>
	/// Floors at 0; decreasing never needs a maximum check.
	/// </summary>
	private void OnBtnSubClick()
	{
		m_nCurBuyNum--;
		m_nCurBuyNum = Mathf.Max(0,m_nCurBuyNum);
		UpdateBuyNum(m_nCurBuyNum);
		m_sldNum.value = m_nCurBuyNum;
	}

	private void OnBtnSubPress() //长按时切换为按百分之10减少
	{
		m_nPressTime = Time.realtimeSinceStartup;
		TimerManager.AddTimer(0.2f, OnSubPressing);
	}

	/// <summary>
	/// Steps down by 1 for the first 6 seconds, then removes a tenth of the current count rounded
	/// up: 25 drops by 3 to 22, and 1 drops to 0.
	/// </summary>
	private void OnSubPressing()
	{
		float deltTime = Time.realtimeSinceStartup - m_nPressTime;
		if (deltTime < 6.0f)
		{
			m_nCurBuyNum--;
			m_nCurBuyNum = Mathf.Max(0,m_nCurBuyNum);
		}
		else
		{
			m_nCurBuyNum -= Mathf.CeilToInt(m_nCurBuyNum / 10.0f);
			m_nCurBuyNum = Mathf.Max(0,m_nCurBuyNum);
		}
		UpdateBuyNum(m_nCurBuyNum);
		m_sldNum.value = m_nCurBuyNum;
	}

	private void OnSubUp()
	{
		TimerManager.RemoveTimer(OnSubPressing);
	}
	
	/// <summary>
	/// Jumps to m_nMaxNum, which in unlimited mode is the coin-based maximum computed in
	/// UpdateNumSlider; a negative maximum becomes 0.
	/// </summary>
	private void OnBtnMaxClick()
	{
		m_nCurBuyNum = Mathf.Max(0,m_curInfo.m_nMaxNum);
		UpdateBuyNum(m_nCurBuyNum);
		m_sldNum.value = m_nCurBuyNum;
	}

	private void OnSliderValueChange(float value)//滑动条
	{
		// Slider values are whole numbers. The equality check keeps the update from running twice
		// when a button handler sets the slider value after it has already applied the count.
		int newNum = Mathf.FloorToInt(value);
		if (m_nCurBuyNum != newNum)
		{
			m_nCurBuyNum = newNum;
			UpdateBuyNum(m_nCurBuyNum);
		}
	}

    /// <summary>
    /// Hides the panel right away and defers the callback to OnDestroy. m_okHandler receives
    /// m_opArgs, or else m_buyHandler receives the chosen count plus m_opArgs; at most one of them
    /// runs.
    /// </summary>
    private void OnBtnSureClick()
    {
        m_objConfirm.SetActive(false);
        m_nCloseDoFunc = () =>
            {
                if(m_curInfo.m_okHandler != null)
                {
                    m_curInfo.m_okHandler(m_curInfo.m_opArgs);
                }
                else if(m_curInfo.m_buyHandler != null)
                {
                    m_curInfo.m_buyHandler(m_nCurBuyNum, m_curInfo.m_opArgs);
                }
            };
        CloseView();
    }

    /// <summary>
    /// Queues m_cancelHandler with m_cancelArgs; this path is shared by the cancel button, the
    /// close button and the countdown.
    /// </summary>
    private void OnBtnCancelClick()
    {
        m_objConfirm.SetActive(false);
        m_nCloseDoFunc = () =>
            {
                if (m_curInfo.m_cancelHandler != null)
                {
                    m_curInfo.m_cancelHandler(m_curInfo.m_cancelArgs);
                }
            };
        CloseView();
    }

	/// <summary>
	/// Strings of two characters or fewer get spacing 40 and longer ones get 0, so a two-character
	/// label is spread out while a three-character one is not.
	/// </summary>
	private int GetSpacingByContent(string content)
	{	
		if (content.Length > 2)
		{
			return 0;
		}
		return 40;
	}
	
    /// <summary>
    /// Closes through the window manager by window type rather than by instance, and passes the
    /// optional callback through unchanged.
    /// </summary>
    private void CloseView(CallBack back = null)
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.PopIconWindow, back);
    }

	/// <summary>
	/// Sets interactivity and the grey look together so the visual state matches whether the button
	/// responds.
	/// </summary>
	private void SetBtnEnableClick(AorButton btn, bool bEnable)
	{
		btn.interactable = bEnable;
		GameUtils.SetButtonGrey(btn, !bEnable);
	}
}

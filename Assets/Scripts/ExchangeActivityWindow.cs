/*
 * Shows an exchange activity window with a description, images, a countdown, the player's count of
 * the exchange item and a list of exchange rows. Initialization reads the short info from the
 * start arguments, and ShowPanel loads the ActivityExchange detail by sid and fills everything;
 * CountDown refreshes the duration text every second while enabled. Each ExchangeActivityItem row
 * gets the activity, its row data and this window. A purchase confirmation overlay opens on the
 * global ActivityStartBuy event, which is registered in OnAwake and removed in OnDestroy.
 * Confirming calls the caller's handler, can store a do-not-show-again preference, and hides the
 * overlay and mask.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YKBridge;

public class ExchangeActivityWindow : GuiTreeController
{

    private AorButton m_btnClose; //关闭按钮

    private Text m_Desc;        //描述
    private Text m_countDown;   //倒计时

    private MyScrollList m_MyScrollList; //滚动区

    #region 数据
    private List<ActivityExchangeData> nowDataList; //滚动区数据源
    private ActivityExchange m_currentData;
    private Transform m_parent;
    private AorRawImage m_InfoRootImage;
    private AorRawImage m_TypeImage;

    #endregion

    #region 购买界面
    private Transform m_Transform;
    private const int MaxCount = 100;
    private GameObject m_BuyWindowObj;
    private AorButton m_CloseBtn;
    private Toggle m_TipTgl;
    private AorButton m_BuyBtn;
    private Text m_BuyDecsTxt;

    private ActivityShortInfo m_ActivityShortInfo;

    private GameObject m_Mask;

    #endregion
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter) //是否需要全面屏适配
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
        m_Transform = transform;
        m_Desc = m_Transform.Find("Window#/Panel/InfoRoot/Desc").GetComponent<Text>();
        m_countDown = m_Transform.Find("Window#/Panel/InfoRoot/Time/CountDown").GetComponent<Text>();
        m_MyScrollList = m_Transform.Find("Window#/Panel/panel/ScrollList").GetComponent<MyScrollList>();
        m_InfoRootImage = m_Transform.Find("Window#/Panel/InfoRoot").GetComponent<AorRawImage>();
        m_TypeImage = m_Transform.Find("Window#/Panel/InfoRoot/TypeImage").GetComponent<AorRawImage>();

        m_BuyWindowObj = m_Transform.Find("Window#/Panel/BuyWindow").gameObject;
        m_CloseBtn = m_Transform.Find("Window#/Panel/BuyWindow/CloseBtn").GetComponent<AorButton>();
        m_TipTgl = m_Transform.Find("Window#/Panel/BuyWindow/TogShow").GetComponent<Toggle>();
        m_BuyBtn = m_Transform.Find("Window#/Panel/BuyWindow/Buy/BuyBtn").GetComponent<AorButton>();
        m_BuyDecsTxt = m_Transform.Find("Window#/Panel/BuyWindow/Desc").GetComponent<Text>();
        m_Mask = m_Transform.Find("Mask").gameObject;

        // Registered in OnAwake rather than Initialization, so the listener lasts for the object's
        // whole life until OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eName.ActivityStartBuy, ActivityStartBuy); //注册购买打开	
    }
    protected override void Initialization()
    {
        base.Initialization();
        m_ActivityShortInfo = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ExchangeActivityWindow)[0] as ActivityShortInfo;
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        ShowPanel();
    }
    protected void OnEnable()
    {
        InvokeRepeating("CountDown", 0f, 1f);
    }

    protected void OnDisable()
    {
        if (IsInvoking("CountDown"))
        {
            CancelInvoke("CountDown");
        }
    }

    private void CountDown()
    {
        if (m_currentData == null)
        {
            return;
        }
        m_countDown.supportRichText = true;
        m_countDown.text = m_currentData.DurationTimeCountDownContent;
    }

    public void SetParent(Transform parent)
    {
        m_parent = parent;
        m_Transform.SetParent(m_parent, false);
        m_Transform.localScale = Vector3.one;
    }
    public void SetActivityShortInfo(ActivityShortInfo info)
    {
        m_ActivityShortInfo = info;
        gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
    }




    //界面刷新
    public void ShowPanel()
    {
        //赋值 
        m_currentData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityExchange>(m_ActivityShortInfo.sid);
        nowDataList = m_currentData.ActivityExchangeDataList;

        //描述
        m_Desc.text = m_currentData.desc;       
        //需要兑换的物品
        m_InfoRootImage.LoadImage(m_currentData.IconArray[1]);
        // Falls back to a fixed texture when IconArray holds only two entries; index 1 must always
        // exist.
        m_TypeImage.LoadImage(m_currentData.IconArray.Length>2? m_currentData.IconArray[2] : "Textures/Activity/treasurebox");
        //倒计时
        CountDown();
        //刷新兑换说明信息   
        RefreshOwnCount();
        //初始化滚动区大小
        m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/ExchangeActivityItem", 0);

    }
    //刷新拥有的兑换道具
    public void RefreshOwnCount()
    {
        //兑换条件
        ItemConfig _Config = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_currentData.ActivityExchangeDataList[0].ConditionList[0].sid);
        Text itemname = m_Transform.Find("Window#/Panel/panel/Top/tittle2").GetComponent<Text>();
        itemname.text = Lang.get("ExchangeActivityWindow_1") + " " + _Config.name + Lang.get("ExchangeActivityWindow_2");
        //拥有的兑换数量
        Text ownCount = m_Transform.Find("Window#/Panel/panel/Top/Back/Text").GetComponent<Text>();
        // The owned count is read from the bag by the item's config id and formatted by
        // ResCountToString.
        int baoguozhongdeshuliang = BagManager.Inst.GetItemDataCountBySid(_Config.id);
        ownCount.text = GameUtils.ResCountToString(baoguozhongdeshuliang);

    }

    private void RefreshItem(Transform Trns, int index)
    {
        ExchangeActivityItem dropDownData = Trns.GetComponent<ExchangeActivityItem>();
        if (null == dropDownData)
        {
            dropDownData = Trns.gameObject.AddComponent<ExchangeActivityItem>();
        }
        // The window itself is passed to each row together with the activity and the row's data.
        dropDownData.InitView(m_currentData, nowDataList[index], this);
    }


    #region 购买
    //开启购买界面 
    private void ActivityStartBuy(params object[] args)
    {
        List<AwardData> _awardData = args[0] as List<AwardData>;
        CallBack<object[]> _okHandler = args[1] as CallBack<object[]>;
        // The event arguments must be, in order, a List<AwardData>, a CallBack<object[]> and a
        // boxed int; a different type at index 2 makes the cast throw.
        RefreshBuyWindow(true, _awardData, _okHandler, (int)args[2]);
        m_Mask.SetActive(true);
    }

    private void ActivityEndBuy(params object[] args)
    {
        m_Mask.SetActive(false);
    }

    /// <summary>
    ///  刷新购买界面
    /// </summary>
    private void RefreshBuyWindow(bool _flag, List<AwardData> _awardData, CallBack<object[]> _okHandler, int Entrysid)
    {
        // The text is built as a prefix, then for each award its count in green, a separator word
        // and its name in its quality colour, with commas between awards, then a suffix. For
        // example, two awards give prefix, 3 A, 1 B and then the suffix.
        string allContent = Lang.get("ExchangeActivityItem_1");
        for (int i = 0; i < _awardData.Count; i++)
        {
            allContent += ColorTools.HandlerTextAddColor(ColorTools.Qulity_Green, _awardData[i].num.ToString());
            allContent += Lang.get("ExchangeActivityItem_2");
            allContent += ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_awardData[i].GetItemData.baseData.quality),
                                                  _awardData[i].GetItemData.baseData.name);
            if (i != _awardData.Count - 1)
            {
                allContent += ",";
            }
        }
        allContent += Lang.get("ExchangeActivityItem_3");
        // Needs at least one award, since element 0 is read.
        var itemData = ItemData.GetNewItemData(_awardData[0].sid);
        //flag 打开/关闭
        if (_flag)
        {
            m_BuyWindowObj.SetActive(true);
            m_BuyDecsTxt.text = allContent;
        }
        // Handlers are bound on each open with the _okHandler of that request. Both paths hide the
        // overlay and the mask.
        GameUtils.JustAddOneButtonEvent(m_BuyBtn, () =>
       {
           if (_okHandler != null)
           {
               _okHandler(null);
           }
           // If the toggle is on when buying, the do-not-show state for ExchangeActivity is stored
           // through PlayerPrefsManager.
           if (m_TipTgl.isOn)
           {
               PlayerPrefsManager.Instance.SetNotPopState(POP_TYPE.ExchangeActivity);
           }
           m_BuyWindowObj.SetActive(false);
           ActivityEndBuy();
       });
        GameUtils.JustAddOneButtonEvent(m_CloseBtn, () =>
       {
           m_BuyWindowObj.SetActive(false);
           ActivityEndBuy();
       });
    }
    #endregion
    #region 公共方法
    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ExchangeActivityWindow);
    }
    /// <summary>
    /// Pairs with the registration in OnAwake, so the global event does not keep calling this
    /// destroyed window.
    /// </summary>
    private void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eName.ActivityStartBuy, ActivityStartBuy); //注册购买打开
    }
    #endregion
}

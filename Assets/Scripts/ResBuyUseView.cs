/*
 * Shows a resource panel with a left tab strip. Tab 0 is an overview of every resource in
 * m_nShowType, and each later tab lists items that help produce or protect one resource.
 * Initialization reads the start arguments and then loads a row template asynchronously. The tabs,
 * the speed-up markers, the refresh event and a one-second timer are set up only inside that load
 * callback, so nothing that needs the template runs before it exists. Tab changes go through
 * OnTagChange and UpdateView to UpdateAll or UpdateRes, which reuse pooled rows by position. Row
 * buttons call back into the view to use or buy-and-use a prop, and each success refreshes the
 * row, the buff timers and the speed-up markers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

public class ResBuyUseView : GuiTreeController
{
    private GameObject m_objItemTemp;                             //item物品
    private GameObject m_objTitle_1;                              //功能宝箱
    /// <summary>
    /// Pool of resource-tab rows. Slot i is set up again on each UpdateRes, and slots past the
    /// current count are hidden rather than destroyed.
    /// </summary>
    private List<ResUseBuyItem> m_dataList = new List<ResUseBuyItem>();

    private GameObject m_objRes;
    private ScrollRect mScrollRect;

    private AorButton m_btnClose;
    bool m_bShowResTitle; //是否展示资源的title，如果是点击获取时间的要展示，战力界面之类的不用

    private PageTagManager m_kPageTagManager;   //页签
    /// <summary>
    /// Read once in Initialization and not fetched again. GetGoodsListWithResType filters it into a
    /// new list each time, so removals made in UpdateRes never touch it.
    /// </summary>
    private List<ShopGoodsData> m_nGoodsList;    //增益buff物品
    private RichGrid m_kRichGrid;                //综合列表相关


    private RectTransform m_rectMoneyTitle;

    private GameObject m_objAll;
    private GameObject m_objAllItem;
    private GameObject m_objAllItemParent;
    /// <summary>
    /// Overview rows, created lazily in UpdateAll, one per entry of m_nShowType and in the same
    /// order as m_bSpeedUp.
    /// </summary>
    private List<ResAllItem> m_kAllItemList = new List<ResAllItem>();

    //参数
    int m_nShowTypeIndex = 0;
    /// <summary>
    /// This order fixes the tab order: tab k (k ≥ 1) shows m_nShowType[k - 1], while tab 0 is the
    /// overview.
    /// </summary>
    List<ResType> m_nShowType = new List<ResType>() { ResType.Res_Forage, ResType.Res_Wood, ResType.Res_Mineral, ResType.Res_Iron };

    ResType m_nNowShowType
    {
        get
        {
            // Valid only while m_nShowTypeIndex is 1 or more. UpdateView calls UpdateRes, which
            // reads this, only in that case. Example: tab 2 gives m_nShowType[1], Res_Wood.
            return m_nShowType[m_nShowTypeIndex - 1];
        }
    }

    /// <summary>
    /// One speed-up flag per resource, written by ShowStuffUpIcon and copied to the overview rows
    /// by index.
    /// </summary>
    List<bool> m_bSpeedUp = new List<bool>() { false, false, false, false };
    /// <summary>
    /// Maps an integer key to the StuffUp marker of one tab child; keys are assigned in descending
    /// order once the template has loaded.
    /// </summary>
    Dictionary<int, GameObject> m_stuffIcon = new Dictionary<int, GameObject>();

    private AorButton m_btnHelp;
    private AorImage m_imgHelp;
    private AorButton m_btnHelpHide;
    private GameObject m_objHelpContent;

    //界面适配
    public override void OnAwake()
    {
        base.OnAwake();

        if (CommonModel.Inst.IsNeedAdapter)
        {
            //这里写下界面让中心点都变份，设置回位置，不然中心点变份会导致偏移错误
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("LeftPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Btn_Help").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("All").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Res").GetComponent<RectTransform>());
        }
    }

    //初始化
    protected override void Initialization()
    {
        // The child lookups below assume these prefab paths exist. Everything except the tab setup
        // is wired here synchronously, while the tabs wait for the async template load.
        base.Initialization();

        m_kRichGrid = GameUtils.GetChild<RichGrid>(this.gameObject, "Res/Scroll/VisableView/Grid");
        m_kRichGrid.sorting = RichGrid.Sorting.Alphabetic;

        m_btnClose = GameUtils.GetChild<AorButton>(this.gameObject, "closeBtn");
        m_objTitle_1 = GameUtils.GetChild(this.gameObject, "Res/Scroll/VisableView/Grid/A_Title_1");
        m_kPageTagManager = GameUtils.GetChild<PageTagManager>(this.gameObject, "LeftPageTagPref");
        m_objRes = GameUtils.GetChild(this.gameObject, "Res");
        mScrollRect = GameUtils.GetChild<ScrollRect>(m_objRes, "Scroll");
        m_rectMoneyTitle = GameUtils.GetChild(this.gameObject, "MoneyTitle").GetComponent<RectTransform>();

        // Listeners run in the order they are added, so the window closes first and
        // OnResBuyUsePanelClose is broadcast after.
        m_btnClose.onClick.AddListener(CloseView);
        m_btnClose.onClick.AddListener(() => { Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnResBuyUsePanelClose); });

        //获得商店里的币种物品列表
        m_nGoodsList = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Res);

        //取得Help的预置体
        m_imgHelp = GameUtils.GetChild<AorImage>(this.gameObject, "Btn_Help");
        m_imgHelp.LoadImage("Ui/MainViewNew/MainViewNew_RGB", "MianView_Help", null, "Ui/MainViewNew/MainViewNewMat");
        m_objHelpContent = GameUtils.GetChild(this.gameObject, "HelpContent");

        m_btnHelp = GameUtils.GetChild<AorButton>(this.gameObject, "Btn_Help");
        m_btnHelp.onClick.AddListener(ShowHelpContent);

        m_btnHelpHide = GameUtils.GetChild<AorButton>(this.gameObject, "HelpContent");
        m_btnHelpHide.onClick.AddListener(HideHelpContent);


        m_objAll = GameUtils.GetChild(this.gameObject, "All");
        m_objAllItemParent = GameUtils.GetChild(m_objAll, "Scroll/VisableView/Grid");
        m_objAllItem = GameUtils.GetChild(m_objAllItemParent, "Item");

        int index = 0;

        // Start arguments: args[0] is the ResType to open on, args[1] is the res-title flag, and
        // an optional args[2] shifts the money title.
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ResBuyUseView);
        if (args != null)
        {
            // IndexOf returns -1 for a type not in m_nShowType, and the +1 turns that into 0, so
            // the overview tab opens. A listed type gives its own tab, e.g. Res_Mineral gives 3.
            index = m_nShowType.IndexOf((ResType)args[0]) + 1;
            m_bShowResTitle = (bool)args[1];

            if (args.Length > 2)
            {
                bool isTitleUp = (bool)args[2];
                if (isTitleUp)
                {
                    Vector3 oldPos = m_rectMoneyTitle.transform.localPosition;
                    // Moves the money title 102 units right and 1 unit up from its prefab
                    // position.
                    m_rectMoneyTitle.transform.localPosition = new Vector3(oldPos.x + 102, oldPos.y + 1, oldPos.z);
                }
            }
        }

        if (index < 0)
        {
            index = 0;
        }

        //加载预置体Item到m_objItemTemp
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/ResBuyUseView/ResBuyUseView_Item", (obj) =>
        {
            // A failed load leaves the panel without rows or tabs.
            if (obj == null)
            {
                return;
            }

            // Unity's overloaded == reports a destroyed view as null. The loaded instance is then
            // destroyed so it is not left behind without an owner.
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            (obj as FResourceRefKeeper).transform.SetParent(m_kRichGrid.transform, false);
            // The instance stays inactive under the grid as the template that UpdateRes clones
            // rows from.
            m_objItemTemp = (obj as FResourceRefKeeper).gameObject;
            m_objItemTemp.SetActive(false);

            //初始化左边的页签，预设为点击币种的页签选择
            m_kPageTagManager.needInitCallBack = true;
            // Tags come from tagNameList and tagIconList, whose first entry is the overview tab,
            // and open on the index worked out above. OnTagChange receives later tab changes.
            m_kPageTagManager.InitData(tagNameList(), tagIconList(), tagIconList(), OnTagChange, null, new Vector2(0, -100), index, false);

            // length starts at the number of resources and counts down, so child 0 gets key 4,
            // child 1 gets key 3, and so on. The loop stops one short of childCount.
            // ShowStuffUpIcon later reads key 0 and keys 1 up to its buff-goods count.
            int length = m_nShowType.Count;
            // 这里需要注意 第一个是出现增益buff的子物体一定要排在最前面
            for (int i = 0; i < m_kPageTagManager.transform.childCount - 1; i++)
            {
                GameObject spGo = m_kPageTagManager.transform.GetChild(i).Find("StuffUp").gameObject;
                m_stuffIcon.Add(length, spGo);

                length--;
            }

            // Markers are set once here and again after each use, buy-and-use or refresh event.
            ShowStuffUpIcon();
            YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ResBuyUse_Refresh, OnUpdateView);
            // Buff countdowns tick once per second through OnTimer. OnDestroy removes both this
            // timer and the event handler.
            TimerManager.AddTimer(1f, OnTimer);
        });
    }

    //销毁
    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(OnTimer);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ResBuyUse_Refresh, OnUpdateView);
    }

    void OnTimer()
    {
        // The buff queue is fetched once per tick and shared by all rows. Rows with buff id 0
        // (plain items) are skipped. A buff row whose id has no queue entry gets null, which hides
        // its time text.
        List<MSGQueueItemData> spMSGList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);

        for (int i = 0; i < m_dataList.Count; i++)
        {
            if(m_dataList[i].m_nBuffId == 0)
            {
                continue;
            }
            MSGQueueItemData buffData = GetItemByBuffId(m_dataList[i].m_nBuffId, spMSGList);

            m_dataList[i].OnTimer(buffData);
        }
    }

    private void OnTagChange(int index, GameObject oldobj, GameObject newobj)
    {
        // Stored before UpdateView because m_nNowShowType reads it.
        m_nShowTypeIndex = index;
        UpdateView();
    }

    void OnUpdateView(object[] param)
    {
        int index = 0;
        // An event with no argument selects the overview tab, and an unknown ResType also maps to
        // 0 through IndexOf.
        if (param != null && param.Length > 0)
        {
            index = m_nShowType.IndexOf((ResType)param[0]) + 1;
        }

        if (index < 0)
        {
            index = 0;
        }

        // TagClick takes the same tab-change path as a click. The markers are then recomputed
        // because buffs may have changed.
        m_kPageTagManager.TagClick(index);
        ShowStuffUpIcon();
    }

    //更新view
    void UpdateView()
    {
        // Index 0 is the overview; any other index is a single-resource list.
        if (m_nShowTypeIndex == 0)
        {
            UpdateAll();
        }
        else
        {
            UpdateRes();
        }
    }

    void UpdateAll()
    {
        m_objAll.SetActive(true);
        m_objRes.SetActive(false);

        for (int i = 0; i < m_nShowType.Count; i++)
        {
            // Rows are created only while fewer exist than resources, so later visits reuse them.
            if (m_kAllItemList.Count <= i)
            {
                GameObject tempObj = GameUtils.addChild(m_objAllItem, m_objAllItemParent.transform);
                ResAllItem temp = new ResAllItem(tempObj);

                m_kAllItemList.Add(temp);
            }

            m_kAllItemList[i].UpdateData(m_nShowType[i]);
        }
    }

    void UpdateRes()
    {
        m_objAll.SetActive(false);
        m_objRes.SetActive(true);

        //获得商店里的buff物品列表
        List<ShopGoodsData> buffCurrentShpoGoodsList = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Buff);

        //缓存建筑改变效果的buff陈列出来
        List<ShopGoodsData> tmp_buffShopGoodsList = new List<ShopGoodsData>();
        // Keeps mall buff goods whose config is a buff_goods item with a first useResult field
        // equal to the current resource's numeric value as a string. These fill the top of the
        // list.
        for (int i = 0; i < buffCurrentShpoGoodsList.Count; i++)
        {
            ItemConfig spConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(buffCurrentShpoGoodsList[i].Config.goodsId);

            //判断是不是buff且是不是保证生产出产量的buff
            if ((int)ItemChildType.buff_goods == spConfig.childType && spConfig.useResult[0].Length > 0)
            {
                //判断是不是当前页签的资源
                if (spConfig.useResult[0][0] == ((int)m_nNowShowType).ToString())
                {
                    tmp_buffShopGoodsList.Add(buffCurrentShpoGoodsList[i]);
                }
            }
        }

        //判断是不是有buff显示
        if (tmp_buffShopGoodsList.Count > 0)
        {
            // The functional-chest title shows only when at least one buff row exists.
            m_objTitle_1.SetActive(true);
        }
        else
        {
            m_objTitle_1.SetActive(false);
        }

        //往下挨着陈列出包内仓库保护道具
        List<ItemData> iDataList = BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.goods, ItemChildType.box_Res);
        //往下挨着陈列出商城保护道具
        List<ShopGoodsData> tmp_shopGoodsList = GetGoodsListWithResType(m_nNowShowType);

        //如果包里边已经有方法物品 商城里边将不再显示
        for (int i = iDataList.Count - 1; i >= 0; i--)
        {
            // Walking from the end keeps indices valid while RemoveAt drops entries. Each kept bag
            // item removes at most one shop entry with the same goods id, so a prop the player
            // already owns is not listed twice.
            ItemData data = iDataList[i];
            //战力buff和不属于这个页签的资源的物品就会被过滤掉
            if (data.baseData.useResult[0][0] != ((int)m_nNowShowType).ToString() || data.baseData.childType == (int)ItemChildType.buff_goods)
            {
                iDataList.RemoveAt(i);
            }
            else
            {
                //如果有包内和商城都有的物品就会隐藏列表的显示
                for (int j = tmp_shopGoodsList.Count - 1; j >= 0; j--)
                {
                    if (tmp_shopGoodsList[j].goodsId == data.sid)
                    {
                        tmp_shopGoodsList.RemoveAt(j);
                        break;
                    }
                }
            }
        }

        //道具数量的排序
        iDataList.Sort((_data1, _data2) =>
        {
            // Bag items sort ascending by the integer in the second field of their first useResult
            // entry; shop goods sort by their configured sort value.
            return GameUtils.Str2Int(_data1.baseData.useResult[0][1]) - GameUtils.Str2Int(_data2.baseData.useResult[0][1]);
        });

        tmp_shopGoodsList.Sort((_data1, _data2) =>
        {
            return _data1.Config.sort - _data2.Config.sort;
        });

        // Slots are filled in three runs: buff goods, then bag items, then shop goods. Example: 2
        // buffs, 3 bag items and 1 shop good give 6 slots. Slots 0–1 take the buffs, slots 2–4
        // take bag items 0–2, and slot 5 takes shop good 5 − 3 − 2 = 0.
        for (int i = 0; i < iDataList.Count + tmp_shopGoodsList.Count + tmp_buffShopGoodsList.Count; i++)
        {
            if (m_dataList.Count <= i)
            {
                // New rows are cloned from the hidden template loaded in Initialization, so this
                // path needs that load to have finished.
                GameObject tempObj = GameUtils.addChild(m_objItemTemp, m_kRichGrid.transform);

                ResUseBuyItem itemData = new ResUseBuyItem(tempObj, this);
                m_dataList.Add(itemData);
            }

            if (i < tmp_buffShopGoodsList.Count)
            {
                m_dataList[i].InitBuffData(tmp_buffShopGoodsList[i], i);
            }
            else if (i < tmp_buffShopGoodsList.Count + iDataList.Count)
            {
                m_dataList[i].Init(iDataList[i - tmp_buffShopGoodsList.Count], i);
            }
            else
            {
                m_dataList[i].Init(tmp_shopGoodsList[i - iDataList.Count - tmp_buffShopGoodsList.Count], i);
            }
        }

        //隐藏不需要操作的item
        for (int i = iDataList.Count + tmp_shopGoodsList.Count + tmp_buffShopGoodsList.Count; i < m_dataList.Count; i++)
        {
            // Extra rows left over from a longer earlier list are hidden, not destroyed, so they
            // can be reused.
            m_dataList[i].Hide();
        }

        m_kRichGrid.repositionNow = true;
        // In a ScrollRect, 1 is the top, so each tab change starts scrolled to the top.
        mScrollRect.verticalNormalizedPosition = 1;
        // Fills in the remaining buff times at once instead of waiting up to a second for the next
        // tick.
        OnTimer();
    }

    //显示加速图标
    private void ShowStuffUpIcon()
    {
        //获得商店里的buff物品列表
        List<ShopGoodsData> buffCurrentShpoGoodsList = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Buff);

        //缓存建筑改变效果的buff陈列出来
        List<ShopGoodsData> tmp_buffShopGoodsList = new List<ShopGoodsData>();
        // Collects matching buff goods for every resource, grouped in m_nShowType order, whereas
        // UpdateRes looks at only one resource.
        for (int j = 0; j < m_nShowType.Count; j++)
        {
            int showType = (int)m_nShowType[j];
            for (int i = 0; i < buffCurrentShpoGoodsList.Count; i++)
            {
                ItemConfig spConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(buffCurrentShpoGoodsList[i].Config.goodsId);

                //判断是不是buff且是不是加资源的buff
                if ((int)ItemChildType.buff_goods == spConfig.childType && spConfig.useResult[0].Length > 0 && spConfig.useResult[0][0] == showType.ToString())
                {
                    tmp_buffShopGoodsList.Add(buffCurrentShpoGoodsList[i]);
                }
            }
        }

        //遍历这些类型不是BUFF的物品列表是不是有对应的buffID
        //获得当前在消息队列里的所有消息
        List<MSGQueueItemData> spMSGList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
        // i starts at 1, so buff good i drives marker key i and flag i − 1. A buff counts as
        // active when the buff queue holds an entry whose SID equals its item's buffId.
        for (int i = 1; i <= tmp_buffShopGoodsList.Count; i++)
        {
            ItemData iData = ItemData.GetNewItemData(tmp_buffShopGoodsList[i - 1].Config.goodsId);
            //获得在BUFF消息队列里的是否有对应的消息
            Int64 buffId = iData.baseData.buffId;
            MSGQueueItemData singMSGItemData = GetItemByBuffId(buffId, spMSGList);

            if (singMSGItemData == null)
            {
                m_stuffIcon[i].SetActive(false);
                m_bSpeedUp[i - 1] = false;
            }
            else
            {
                m_stuffIcon[i].SetActive(true);
                m_bSpeedUp[i - 1] = true;
            }
        }
        // Key 0 is always hidden.
        m_stuffIcon[0].SetActive(false);

        // Overview rows mirror the flags by position.
        for (int i = 0; i < m_kAllItemList.Count; i++)
        {
            m_kAllItemList[i].ShowSpeedUp(m_bSpeedUp[i]);
        }
    }

    void OnBtnUseClick(ResUseBuyItem child)
    {
        // Uses one unit. In the callback, a row that still has stock refreshes in place, while a
        // row with none left triggers a full UpdateView so the lists and slots are rebuilt.
        PropUseManager.Inst.UseProp(child.itemdata.sid, 1, () =>
        {
            int count = BagManager.Inst.GetItemDataCountBySid(child.itemdata.sid);
            if (count > 0)
            {
                child.Refresh();
                OnTimer();
            }
            else
            {
                UpdateView();
            }

            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_UseSucceed"), 0.5f);

            // Markers are recomputed after the tip, since using a buff item can start a buff.
            ShowStuffUpIcon();
        });
    }

    void OnBtnBuyAndUseClick(ResUseBuyItem child)
    {
        //先验证购买方式是不是钻石购买的而且钻石是不是足够 为的是方便引导钻石充值
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, child.m_Config.price[0]))
        {
            return;
        }

        // Runs only when the first price entry is covered by the Res_Rmb balance. In the callback,
        // the purchase of one unit is recorded on the mall ShopData before the row refreshes.
        SendBuyAndUseProp(child.m_Data.id, child.m_Data.goodsId, () =>
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(29);
            ShopData shopDataSM = ShopModel.Instance.ShopDic[Def.ShopType.Mall];
            shopDataSM.Buy(child.m_Data.id, 1);
            child.Refresh();
            OnTimer();

            ShowStuffUpIcon();
        });
    }

    /// <summary>
    /// 按照资源类型，选出当前商城里面宝箱数据
    /// </summary>
    /// <returns></returns>
    List<ShopGoodsData> GetGoodsListWithResType(ResType type)
    {
        // Returns an empty new list when no resource goods were loaded. Otherwise FindAll builds a
        // new list of goods whose item config's first useResult field parses to the requested
        // type's value. Goods with no config or an empty useResult log a warning and are dropped.
        List<ShopGoodsData> dataList = new List<ShopGoodsData>();
        if (m_nGoodsList == null || m_nGoodsList.Count == 0)
        {
            return dataList;
        }

        dataList = m_nGoodsList.FindAll(data =>
        {
            ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(data.goodsId);
            if (itemConfig == null || itemConfig.useResult.Length == 0)
            {
                Log.Warning(new string[] { "未配置宝箱掉落数据" });
                return false;
            }

            return GameUtils.Str2Int(itemConfig.useResult[0][0]).Equals((int)type);
        });
        return dataList;
    }

    private List<string> tagNameList()
    {
        List<string> nameList = new List<string>();
        // Entry 0 names the overview tab, and the rest follow m_nShowType, so tag index k lines up
        // with m_nShowType[k - 1].
        nameList.Add(Lang.get("ResBuyUseView_13"));
        //静态类型的资源
        for (int i = 0; i < m_nShowType.Count; i++)
        {
            nameList.Add(Lang.get(m_nShowType[i].ToString()));
        }

        return nameList;
    }

    private List<string> tagIconList()
    {
        List<string> tagIcon = new List<string>();
        // An empty icon name for the overview tab keeps this list aligned with tagNameList.
        tagIcon.Add("");
        //静态类型的资源
        for (int i = 0; i < m_nShowType.Count; i++)
        {
            tagIcon.Add(GameUtils.GetResSpriteNameByType_2(m_nShowType[i]));
        }

        return tagIcon;
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ResBuyUseView);
    }

    #region 以下代码是宝箱的界面元素 描述 购买使用 之类的

    /// <summary>
    /// One row of a resource tab. Its mode depends on which setup method ran: InitBuffData (shop
    /// buff, buffId kept), Init(ShopGoodsData) (shop good) or Init(ItemData) (bag item, no shop
    /// data). The row object is renamed with a B_, D_ or E_ prefix plus its slot index.
    /// </summary>
    class ResUseBuyItem
    {
        GameObject m_objItem;
        ResBuyUseView m_parent;

        ItemPref m_kIcon;
        Text m_txtName;
        Text m_txtNum;
        Text m_txtLimit;
        AorButton m_btnUse;
        AorButton m_btnBuyAndUse;
        Text m_txtCost;
        Transform buyLimit;


        GameObject m_objItemInfo;
        Text  m_txtItemDesc;
        GameObject m_objBuffInfo;
        Text  m_txtBuffTime;
        Text  m_txtBuffDesc;
        public ShopGoodsData m_Data;
        public ShopGoodsConfig m_Config;
        ShopData m_ShopData;
        public ItemData itemdata;

        /// <summary>
        /// Nonzero only for rows set up by InitBuffData. The view's OnTimer skips rows where it is
        /// 0, and Refresh picks the buff layout when it is not.
        /// </summary>
        public Int64 m_nBuffId;

        public bool m_bIsProtectedItem;
        public ResUseBuyItem(GameObject obj, ResBuyUseView parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_kIcon = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
            m_kIcon.PrefType = ItemPref.ItemPrefType.prop;
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Name");
            m_txtLimit = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Limit");
            m_txtNum = GameUtils.GetChild<Text>(m_objItem, "root/Btn_Use/Txt_Num");

            m_objItemInfo = GameUtils.GetChild(m_objItem, "root/Item");
            m_txtItemDesc = GameUtils.GetChild<Text>(m_objItemInfo, "Txt_Desc");

            m_objBuffInfo = GameUtils.GetChild(m_objItem, "root/Buff");
            m_txtBuffTime = GameUtils.GetChild<Text>(m_objBuffInfo, "Txt_Time");
            m_txtBuffDesc = GameUtils.GetChild<Text>(m_objBuffInfo, "Txt_Desc");

            m_txtCost = GameUtils.GetChild<Text>(m_objItem, "root/Btn_BuyAndUse/Cost");

            buyLimit = m_objItem.transform.Find("root/BuyLimit");
            m_btnUse = GameUtils.GetChild<AorButton>(m_objItem, "root/Btn_Use");
            m_btnUse.onClick.AddListener(OnBtnUseClick);
            m_btnBuyAndUse = GameUtils.GetChild<AorButton>(m_objItem, "root/Btn_BuyAndUse");
            m_btnBuyAndUse.onClick.AddListener(OnBtnBuyAndUseClick);

            // Cached mall shop data, used for the purchase and limit checks in Refresh.
            m_ShopData = ShopModel.Instance.ShopDic[Def.ShopType.Mall];
        }

        public void Init(ShopGoodsData data, int index)
        {
            m_Data = data;

            m_objItem.name = string.Format("D_{0}", index);
            itemdata = ItemData.GetNewItemData(data.Config.goodsId);

            this.m_nBuffId = 0;
            Refresh();
        }

        public void Init(ItemData data, int index)
        {
            m_Data = null;
            m_objItem.name = string.Format("E_{0}", index);
            itemdata = data;

            this.m_nBuffId = 0;
            Refresh();
        }

        public void InitBuffData(ShopGoodsData data, int index)
        {
            m_Data = data;
            m_objItem.name = string.Format("B_{0}", index);
            itemdata = ItemData.GetNewItemData(data.Config.goodsId);

            this.m_nBuffId = itemdata.baseData.buffId;
            Refresh();
        }

        /// <summary>
        /// Bag stock comes first: when any is owned, only the use button shows, with the count.
        /// With none owned, a shop-backed row shows buy-and-use if the shop allows it, otherwise
        /// the buy-limit marker, plus the cost and limit text. A bag row with none left hides
        /// itself.
        /// </summary>
        public void Refresh()
        {
            if (m_Data == null && itemdata == null)
            {
                Hide();
                return;
            }

            ItemConfig data = itemdata.baseData;
            if(this.m_nBuffId != 0)
            {
                m_objBuffInfo.SetActive(true);
                m_txtBuffDesc.text = data.desc;

                m_objItemInfo.SetActive(false);
            }
            else
            {
                m_objBuffInfo.SetActive(false);
                m_objItemInfo.SetActive(true);
                m_txtItemDesc.text = data.desc;
            }
            m_kIcon.SetData(data);
            m_objItem.SetActive(true);
            //名字
            m_txtName.text = data.name;
            m_txtName.color = GameUtils.GetColorByQuality(data.quality);
            //按钮     
            int leftCount = BagManager.Inst.GetItemDataCountBySid(data.id);
            if (leftCount > 0)
            {
                m_txtNum.text = Lang.get("Common_HasHad1", leftCount);
                m_btnUse.gameObject.SetActive(true);
                m_btnBuyAndUse.gameObject.SetActive(false);
                buyLimit.gameObject.SetActive(false);
                m_txtLimit.text = "";
                return;
            }

            if (m_Data != null)
            {
                m_Config = m_Data.Config;
                m_txtNum.text = "";
                m_btnUse.gameObject.SetActive(false);
                // Shows exactly one of the buy-and-use button and the limit marker, never both.
                bool isAbleToBuy = m_ShopData.IsAbleToBuy(m_Data.id,false,"");
                m_btnBuyAndUse.gameObject.SetActive(isAbleToBuy);
                buyLimit.gameObject.SetActive(!isAbleToBuy);
                m_txtCost.text = ShopModel.Instance.ShopDic[Def.ShopType.Mall].OnNeedToCost(m_Config.id).ToString();

                //限购显示
                if (m_Data.IsLimitBuy == true)
                {
                    // Limited goods show remaining/maximum, e.g. 2/5; when nothing remains, the
                    // text is cleared.
                    int AllAmount = m_ShopData.MaxBuyCount(m_Data.id);
                    int CanBuy = m_ShopData.CanBuyCount(m_Data.id);
                    //剩余数量显示
                    if (CanBuy > 0)
                    {
                        m_txtLimit.text = Lang.get("Shop_TimeLimit", string.Format("{0}/{1}", CanBuy, AllAmount));
                    }
                    else //售罄
                    {
                        m_txtLimit.text = "";
                    }
                }
                else
                {
                    m_txtLimit.text = Lang.get("ShopMallItem_2");
                }
            }
            else
            {
                Hide();
            }
        }

        public void OnTimer(MSGQueueItemData data)
        {
            // null means no matching queue entry, so the time line is hidden; otherwise LeftTime
            // is formatted through GetTimeDesc.
            if (data == null)
            {
                m_txtBuffTime.gameObject.SetActive(false);
            }
            else
            {
                m_txtBuffTime.gameObject.SetActive(true);
                m_txtBuffTime.text = Lang.get("InternalAffair_PersistTime", GameUtils.GetTimeDesc(data.LeftTime,3));
            }
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }

        void OnBtnUseClick()
        {
            // Button handlers pass this row to the view, which owns the use and buy-and-use
            // requests.
            m_parent.OnBtnUseClick(this);
        }

        void OnBtnBuyAndUseClick()
        {
            m_parent.OnBtnBuyAndUseClick(this);
        }
    }

    #endregion

    private void SendBuyAndUseProp(Int64 shopSid, Int64 itemId, CallBack callBack)
    {
        // The coin deduction happens only inside this callback, using the amount OnNeedToCost
        // gives for this shop id. The reward tip follows, then the caller's callback, which may be
        // null.
        PropUseManager.Inst.BuyAndUseProp(Def.ShopType.Mall, shopSid, itemId, 1, (arr) =>
        {
            ShopGoodsConfig sgCinfig = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(shopSid);
            //成功以后才扣除钻石
            PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, ShopModel.Instance.ShopDic[Def.ShopType.Mall].OnNeedToCost(shopSid));

            PropUseManager.Inst.ShowUsePropTip(arr, ItemData.GetNewItemData(sgCinfig.goodsId), 1);

            if (callBack != null)
            {
                callBack();
            }
        });
    }

    private MSGQueueItemData GetItemByBuffId(Int64 buffId, List<MSGQueueItemData> dataList)
    {
        // Linear scan that returns the first entry whose SID matches, or null.
        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].SID == buffId)
            {
                return dataList[i];
            }
        }
        return null;
    }

    void ShowHelpContent()
    {
        m_objHelpContent.SetActive(true);
    }

    void HideHelpContent()
    {
        m_objHelpContent.SetActive(false);
    }

    /// <summary>
    /// Overview row for one resource: name, icon, output rate, and the total, safe, unsafe and
    /// warehouse-protected amounts.
    /// </summary>
    class ResAllItem
    {
        GameObject m_objItem;
        ItemPref m_kItem;     //道具图片
        Text m_txtName;
        Text m_txtSpeed;
        Text m_txtSumCount;
        Text m_txtSafeCount;
        Text m_txtUnsafeCount;
        Text m_txtWarehouseCount;
        GameObject m_objSpeedUp;

        public ResAllItem(GameObject obj)
        {
            m_objItem = obj;

            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Txt_Name");
            m_txtSpeed = GameUtils.GetChild<Text>(m_objItem, "Txt_Count");
            m_txtSumCount = GameUtils.GetChild<Text>(m_objItem, "Txt_Num_All");
            m_txtSafeCount = GameUtils.GetChild<Text>(m_objItem, "Txt_Num_Safe");
            m_txtUnsafeCount = GameUtils.GetChild<Text>(m_objItem, "Txt_Num_Unsafe");
            m_txtWarehouseCount = GameUtils.GetChild<Text>(m_objItem, "Txt_Num_WareHorse");
            m_objSpeedUp = GameUtils.GetChild(m_objItem, "Img_SpeedUp");
        }

        public void UpdateData(ResType type)
        {
            // Names are chosen per type; a type outside these four keeps the previous text.
            if (type == ResType.Res_Wood)
            {
                m_txtName.text = Lang.get("ResBuyUseView_1");
            }
            else if (type == ResType.Res_Forage)
            {
                m_txtName.text = Lang.get("ResBuyUseView_4");
            }
            else if (type == ResType.Res_Mineral)
            {
                m_txtName.text = Lang.get("ResBuyUseView_5");
            }
            else if (type == ResType.Res_Iron)
            {
                m_txtName.text = Lang.get("ResBuyUseView_6");
            }

            // The item config is looked up by the resource type's numeric value.
            ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)type);
            m_kItem.SetData(itemConfig);

            ResType safeType = GameUtils.GetSafeResType(type);

            m_txtSpeed.text = Lang.get("ResBuyUseView_12", BuildingManager.Inst.GetTotalOutputRate(type, true));

            long sumCount = PlayerModel.Inst.GetCoinCount(type);
            long safeCount = PlayerModel.Inst.GetCoinCount(safeType);
            // Unsafe is the total minus the amount held as the paired safe resource type.
            long unSafeCount = sumCount - safeCount;

            m_txtSumCount.text = sumCount + "";
            m_txtSafeCount.text = safeCount + "";
            m_txtUnsafeCount.text = unSafeCount + "";

            long protectedCount = WarehouseModel.Inst.GetNowLvProtectedLimit(type);
            // Shows the smaller of the unsafe amount and the warehouse limit. Example: total 1000
            // and safe 300 give unsafe 700, so a limit of 500 shows 500.
            long canProtectedCount = (unSafeCount > protectedCount) ? protectedCount : unSafeCount;
            m_txtWarehouseCount.text = Lang.get("ResBuyUseView_14", canProtectedCount);
        }

        public void ShowSpeedUp(bool bShow)
        {
            m_objSpeedUp.SetActive(bShow);
        }
    }
}

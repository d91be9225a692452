/*
 * Drives a two-sided treasure lottery panel: the left side draws once with coins, and the right
 * side draws once or ten times with gold. The constructor caches widgets by child path, loads the
 * two icon textures and wires the draw buttons. It also reads both LotteryData entries and their
 * item configs from WineShopModel, along with the panels' starting x positions. RefreshView counts
 * the matching items held in the bag, then redraws the coin single, gold single and gold ten-draw
 * areas. Each draw button sends a lottery request; on success it refreshes the view, and on
 * failure ShowWgt slides the two panels back, undoing HideWgt.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using YoukiaCore;

/// <summary>
/// 抽奖 聚宝视图
/// </summary>
public class WineShopView_Treasure
{
    /// <summary>
    /// Root object of the panel; every widget path below is resolved relative to it.
    /// </summary>
    private GameObject m_objWgt;
    private WineShopController m_parent;

    private RectTransform m_rectLeft;
    private RectTransform m_rectRight;

    // left
    private AorRawImage m_imgIcon_1;
    private Text m_left_TextTop;
    private Text m_left_TextDown;

    private GameObject m_objCoinOnceCost;
    private GameObject m_objCoinOnceCostIcon;
    private Text m_txtCoinOnceCost;

    // 免费次数
    private GameObject m_objCoinOnce_RemainTime;
    private Text m_txtCoinOnce_RemainTime;

    private GameObject m_objCoinOnce_CountDown;
    private Text m_txtCoinOnce_CountDown;

    // right
    private AorRawImage m_imgIcon_2;
    private Text m_right_TextTop;
    private Text m_right_TextDown;
    
    private GameObject m_objGoldOnceCost;
    private GameObject m_objGoldOnceCostIcon;
    private Text m_txtGoldOnceCost;

    private GameObject m_objGoldOnce_CountDown;
    private Text m_txtGoldOnce_CountDown;

    private Text m_txtGoldTenTimeCost;
    private Text m_txtGoldTenTimeCost_Origin;

    private WineShopModel m_kModel;
    private LotteryData m_nCoinData;
    private LotteryData m_nGoldData;
    /// <summary>
    /// Counts of the lottery items held in the bag, set by RefreshView; a positive count makes a
    /// single draw show the item instead of a currency price.
    /// </summary>
    private int m_nCoinItemNum;
    private int m_nGoldItemNum;
    private ItemConfig m_nCoinItemConfig;
    private ItemConfig m_nGoldItemConfig;

    /// <summary>
    /// Resting x positions of the two panels, captured in the constructor so ShowWgt can slide them
    /// back.
    /// </summary>
    private float m_nLeft_x_1;
    private float m_nRight_x_1;
    /// <summary>
    /// Target x positions for HideWgt, which moves the left and right panels apart in opposite
    /// directions over m_nDuration seconds.
    /// </summary>
    private float m_nLeft_x_2 = -1200;
    private float m_nRight_x_2 = 1200;
    private float m_nDuration = 1;

    public WineShopView_Treasure(GameObject gameObject, WineShopController parent)
    {
        m_objWgt    = gameObject;
        m_parent    = parent;

        // left
        m_imgIcon_1                 = GameUtils.GetChild<AorRawImage>(gameObject, "Left/Content/Frame/Border/Icon");
        m_imgIcon_2                 = GameUtils.GetChild<AorRawImage>(gameObject, "Right/Content/Frame/Border/Icon");


        // 聚宝盆
        m_imgIcon_1.LoadImage("Textures/Common/wineShop_3");
        // 珊瑚树
        m_imgIcon_2.LoadImage("Textures/Common/wineShop_4");

        m_rectLeft                  = GameUtils.GetChild<RectTransform>(gameObject, "Left");
        m_rectRight                 = GameUtils.GetChild<RectTransform>(gameObject, "Right");

        m_left_TextTop              = GameUtils.GetChild<Text>(gameObject, "Left/Content/Frame/TextTop");
        m_left_TextDown             = GameUtils.GetChild<Text>(gameObject, "Left/Content/Frame/TextDown");
        m_right_TextTop             = GameUtils.GetChild<Text>(gameObject, "Right/Content/Frame/TextTop");
        m_right_TextDown            = GameUtils.GetChild<Text>(gameObject, "Right/Content/Frame/TextDown");

        m_left_TextTop.text         = Lang.get("WineShop_treasure_left_TextTop");

        m_left_TextDown.text        = Lang.get("WineShop_treasure_left_TextDown");
        m_right_TextTop.text        = Lang.get("WineShop_treasure_right_TextTop");

        m_objCoinOnceCost           = GameUtils.GetChild<Transform>(gameObject, "Left/Once/Cost").gameObject;
        m_objCoinOnceCostIcon       = GameUtils.GetChild<Transform>(gameObject, "Left/Once/Cost/TypeIcon").gameObject;
        m_txtCoinOnceCost           = GameUtils.GetChild<Text>(gameObject, "Left/Once/Cost/Text");

        m_objCoinOnce_RemainTime    = GameUtils.GetChild<Transform>(gameObject, "Left/Once/RemainTimes").gameObject;
        m_txtCoinOnce_RemainTime    = GameUtils.GetChild<Text>(gameObject, "Left/Once/RemainTimes/Text");
        m_objCoinOnce_CountDown     = GameUtils.GetChild<Transform>(gameObject, "Left/Once/CountDown").gameObject;
        m_txtCoinOnce_CountDown     = GameUtils.GetChild<Text>(gameObject, "Left/Once/CountDown/Text");

        m_objGoldOnceCost           = GameUtils.GetChild<Transform>(gameObject, "Right/Once/Cost").gameObject;
        m_objGoldOnceCostIcon       = GameUtils.GetChild<Transform>(gameObject, "Right/Once/Cost/TypeIcon").gameObject;
        m_txtGoldOnceCost           = GameUtils.GetChild<Text>(gameObject, "Right/Once/Cost/Text");

        m_objGoldOnce_CountDown     = GameUtils.GetChild<Transform>(gameObject, "Right/Once/CountDown").gameObject;
        m_txtGoldOnce_CountDown     = GameUtils.GetChild<Text>(gameObject, "Right/Once/CountDown/Text");
        m_txtGoldTenTimeCost        = GameUtils.GetChild<Text>(gameObject, "Right/Ten/Cost/Text");
        m_txtGoldTenTimeCost_Origin = GameUtils.GetChild<Text>(gameObject, "Right/Ten/Cost_Origin/Text");

        AorButton btnCoinOnce       = GameUtils.GetChild<AorButton>(gameObject, "Left/Once/Button");
        btnCoinOnce.onClick.AddListener(OnBtnCoinOnceClick);

        AorButton btnGoldOnce       = GameUtils.GetChild<AorButton>(gameObject, "Right/Once/Button");
        btnGoldOnce.onClick.AddListener(OnBtnGoldOnceClick);
        
        AorButton btnGoldTenTimes   = GameUtils.GetChild<AorButton>(gameObject, "Right/Ten/Button");
        btnGoldTenTimes.onClick.AddListener(OnBtnGoldTenTimesClick);

        AorButton btnIllustrate     = GameUtils.GetChild<AorButton>(gameObject, "Left/Btn_Illustrate");
        btnIllustrate.onClick.AddListener(() => {
        });
        AorImage img            = (btnIllustrate.transform.Find("InnerIcon")).GetComponent<AorImage>();
        //初始未选中
        img.LoadImage("Ui/TagIcon/TagIcon2_RGB", GameUtils.GetTagIconName(TagIconType.Basic, TagState.UnSelect));


        // Both lottery entries and their item configs are fetched once here and kept for the life
        // of the view; the Update methods read NextTime and FreeTime from these kept objects.
        m_kModel                = WineShopModel.Instance;
        m_nCoinData             = m_kModel.GetData(LotteryType.Treasure_CoinLottery);
        m_nGoldData             = m_kModel.GetData(LotteryType.Treasure_GoldLottery);

        m_nCoinItemConfig       = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_nCoinData.GetItemID());
        m_nGoldItemConfig       = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_nGoldData.GetItemID());

        // Read at construction, before any tween has moved the panels, so these are the positions
        // ShowWgt returns to.
        m_nLeft_x_1        = m_rectLeft.transform.localPosition.x;
        m_nRight_x_1       = m_rectRight.transform.localPosition.x;
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    public void RefreshView()
    {
        // An item id of 0 skips the bag lookup, so the count keeps its earlier value, which is 0
        // until first set.
        if (m_nCoinData.GetItemID() != 0)
        {
            m_nCoinItemNum  = BagManager.Inst.GetItemDataCountBySid(m_nCoinData.GetItemID());
        }

        if (m_nGoldData.GetItemID() != 0)
        {
            m_nGoldItemNum  = BagManager.Inst.GetItemDataCountBySid(m_nGoldData.GetItemID());
        }

        // All three update methods read the item counts set just above, so the counts must be
        // refreshed first.
        UpdateCoinOnce();
        UpdateGoldOnce();
        UpdateGoldTenTimes();
    }

    /// <summary>
    /// 更新免费抽奖时间（银两单抽）
    /// </summary>
    public void UpdateCoinOnce()
    {
        // With a free-draw limit, the status row shows one of three things: free draws used up
        // (FreeTime below 0), a countdown to the next free draw (NextTime above 0), or the free
        // count against the maximum. Without a limit, it shows the remaining draws against the
        // maximum and is hidden when that maximum is 0.
        if (m_nCoinData.GetMaxFreeTime() > 0)
        {   
            if (m_nCoinData.FreeTime< 0)
            {
                m_objCoinOnce_RemainTime.SetActive(true);
                m_txtCoinOnce_RemainTime.text       = Lang.get("WineShop_FreeTimeRunOut");
                m_objCoinOnce_CountDown.SetActive(false);
            }
            else
            {
                if (m_nCoinData.NextTime > 0)
                {
                    m_objCoinOnce_CountDown.SetActive(true);
                    m_txtCoinOnce_CountDown.text        = Lang.get("WineShop_FreeNextTime", GameUtils.GetTimeChineseDesc(m_nCoinData.NextTime));
                    m_objCoinOnce_RemainTime.SetActive(false);
                }
                else
                {

                    m_objCoinOnce_RemainTime.SetActive(true);
                    m_txtCoinOnce_RemainTime.text   = Lang.get("WineShop_FreeTime", m_nCoinData.FreeTime, m_nCoinData.GetMaxFreeTime());
                    m_objCoinOnce_CountDown.SetActive(false);
                }
            }
        }
        else
        {
            m_objCoinOnce_CountDown.SetActive(false);
            m_objCoinOnce_RemainTime.SetActive(WineShopModel.Instance.GetMaxTime(LotteryType.Treasure_CoinLottery)> 0);
            m_txtCoinOnce_RemainTime.text           = Lang.get("WineShop_RemainTime_Treasure", m_kModel.GetRemainTime(LotteryType.Treasure_CoinLottery), m_kModel.GetMaxTime(LotteryType.Treasure_CoinLottery));
        }

        // The cost label is chosen in order: free now when free draws remain and no countdown
        // runs, else the held item as name：1/held, else the coin price with its icon. For example,
        // FreeTime 2 and NextTime 0 shows free, while FreeTime 2, NextTime 30 and 3 items held
        // shows name：1/3.
        if (m_nCoinData.FreeTime > 0 && m_nCoinData.NextTime <= 0)
        {
            m_objCoinOnceCostIcon.SetActive(false);
            m_txtCoinOnceCost.text                  = Lang.get("WineShop_FreeNow");
        }
        else
        {
            if (m_nCoinItemNum > 0)
            {
                m_objCoinOnceCostIcon.SetActive(false);
                m_txtCoinOnceCost.text                  = string.Format("{0}：{1}/{2}", m_nCoinItemConfig.name, 1, m_nCoinItemNum);  // 设计要求改动-不需要多语言支持
            }
            else
            {
                m_objCoinOnceCostIcon.SetActive(true);
                m_txtCoinOnceCost.text                  = GameUtils.GetChineseNum(m_nCoinData.GetOnceCost());
            }
        }
    }

    /// <summary>
    /// 更新免费抽奖/单次金币抽次数时间
    /// </summary>
    public void UpdateGoldOnce()
    {
        // NextTime at or below 0 means the gold single draw is free now, so the price icon and
        // countdown are hidden. Otherwise the price uses a held item first and falls back to gold,
        // and the countdown shows the time until the next free draw.
        if (m_nGoldData.NextTime<=0)
        {
            m_objGoldOnceCostIcon.SetActive(false);
            m_txtGoldOnceCost.text          = Lang.get("WineShop_FreeNow");
            m_objGoldOnce_CountDown.SetActive(false);
        }
        else
        {
            if (m_nGoldData.NextTime > 0)
            {
                // 有聚宝盆 使用聚宝盆道具
                if (m_nGoldItemNum > 0)
                {
                    m_objGoldOnceCostIcon.SetActive(false);
                    m_txtGoldOnceCost.text          = string.Format("{0}：{1}/{2}", m_nGoldItemConfig.name, 1, m_nGoldItemNum); // 设计要求改动-不需要多语言支持
                }
                // 没有聚宝盆 使用金币
                else
                {
                    m_objGoldOnceCostIcon.SetActive(true);
                    m_txtGoldOnceCost.text      = GameUtils.GetChineseNum(m_nGoldData.GetOnceCost());
                }            
                m_objGoldOnce_CountDown.SetActive(true);
                m_txtGoldOnce_CountDown.text    = Lang.get("WineShop_FreeNextTime", GameUtils.GetTimeChineseDesc(m_nGoldData.NextTime));
            }
        }
    }

    /// <summary>
    /// 更新金币10连抽
    /// </summary>
    public void UpdateGoldTenTimes()
    {
        // Shows both the current and the original ten-draw price; the lower text on the right side
        // is cleared on each refresh.
        m_txtGoldTenTimeCost.text               = GameUtils.GetChineseNum(m_nGoldData.GetTenTimesCost());

        m_txtGoldTenTimeCost_Origin.text        = GameUtils.GetChineseNum(m_nGoldData.GetTenTimesCost_Origin());

        m_right_TextDown.text                   = "";
    }

    /// <summary>
    /// 隐藏（向左右移动动画）
    /// </summary>
    public void HideWgt()
    {
        // Both panels slide horizontally in opposite directions to the hide positions; their
        // resting positions stay in m_nLeft_x_1 and m_nRight_x_1 for ShowWgt.
        m_rectLeft.DOLocalMoveX(m_nLeft_x_2, m_nDuration);
        m_rectRight.DOLocalMoveX(m_nRight_x_2, m_nDuration);
    }

    /// <summary>
    /// 显示（聚宝盆和珊瑚树会回归原位）
    /// </summary>
    public void ShowWgt()
    {
        // Reverses HideWgt by tweening each panel back to the x position captured in the
        // constructor, over the same duration.
        m_rectLeft.DOLocalMoveX(m_nLeft_x_1, m_nDuration).OnComplete(() =>
        {

        });
        m_rectRight.DOLocalMoveX(m_nRight_x_1, m_nDuration);
    }
    // -------------------------- 按钮点击事件 --------------------------
    // 银两单抽
    private void OnBtnCoinOnceClick()
    {
        // Single coin draw; on success the item counts and labels are recomputed, and on failure
        // the panels are slid back into place.
        m_kModel.SendLottery(LotteryType.Treasure_CoinLottery, 1, (bSucceed) =>
        {
            if (bSucceed)
            {
                RefreshView();
            }
            else
            {
                ShowWgt();
            }
        });
    }

    // 金币单抽
    private void OnBtnGoldOnceClick()
    {
        m_kModel.SendLottery(LotteryType.Treasure_GoldLottery, 1, (bSucceed) =>
        {
            if (bSucceed)
            {
                RefreshView();
            }
            else
            {
                ShowWgt();
            }
        });
    }

    // 金币10连抽
    private void OnBtnGoldTenTimesClick()
    {
        // Same as the gold single draw but requests 10 draws; the ten-draw price shown beside it
        // comes from UpdateGoldTenTimes.
        m_kModel.SendLottery(LotteryType.Treasure_GoldLottery, 10, (bSucceed) =>
        {
            if (bSucceed)
            {
                RefreshView();
            }
            else
            {
                ShowWgt();
            }
        });
    }
}

/*
 * Runs the hero draw panel of the wine shop, with a coin-draw column (Sv/1) and a gold-draw column
 * (Sv/2). The constructor finds the child widgets, sets fixed texts and icons, wires the buttons,
 * gets the two LotteryData objects and their item configs from the model, and records each
 * column's starting x. RefreshView reads the bag count of each draw item and then redraws the
 * three sections from that cached data. Each draw button sends a lottery request. On success the
 * view refreshes; on failure ShowWgt tweens the columns back to their stored x.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;

/*
    挂载点：WineShopController:Hero/Info
 */
public class WineShopView_Hero
{
    private GameObject m_objWgt;
    private WineShopController m_parent;

    private RectTransform m_rectLeft;
    private RectTransform m_rectRight;
    private AorRawImage m_imgIcon_1;
    private Text m_left_TextTop;
    private Text m_left_TextTop1;
    private Text m_left_TextDown;
    private GameObject m_objCoinOnceCost;
    private GameObject m_objCoinOnceCostIcon;
    private Text m_txtCoinOnceCost;
    private GameObject m_objCoinOnce_RemainTime;
    private Text m_txtCoinOnce_RemainTime;
    private GameObject m_objCoinOnce_CountDown;
    private Text m_txtCoinOnce_CountDown;
    private AorRawImage m_imgIcon_2;
    private Text m_right_TextTop;
    private Text m_right_TextTop1;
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
    /// Bag count of the coin-draw item. It is only updated when the item ID is nonzero, so
    /// otherwise it keeps its earlier value, which is 0 at start.
    /// </summary>
    private int m_nCoinItemNum;
    private int m_nGoldItemNum;
    private ItemConfig m_nCoinItemConfig;
    private ItemConfig m_nGoldItemConfig;

    /// <summary>
    /// Set in the constructor from the left column's position, and used by ShowWgt as the return
    /// target.
    /// </summary>
    private float m_nLeft_x_1;
    private float m_nRight_x_1;
    /// <summary>
    /// HideWgt tweens the left column to this x and the right column to the mirrored +1200.
    /// </summary>
    private float m_nLeft_x_2 = -1200;
    private float m_nRight_x_2 = 1200;
    /// <summary>
    /// Tween length in seconds, shared by both show and hide.
    /// </summary>
    private float m_nDuration = 1;

    public WineShopView_Hero(GameObject gameObject, WineShopController parent)
    {
        m_objWgt = gameObject;
        m_parent = parent;

        var info =  GameUtils.GetChild(m_objWgt, "Hero/Info");
        m_rectLeft = GameUtils.GetChild(info, "Sv/1").GetComponent<RectTransform>();
        m_rectRight = GameUtils.GetChild(info, "Sv/2").GetComponent<RectTransform>();

        m_imgIcon_1 = GameUtils.GetChild<AorRawImage>(info, "Sv/1/Content/Frame/Border/Icon");
        m_imgIcon_2 = GameUtils.GetChild<AorRawImage>(info, "Sv/2/Content/Frame/Border/Icon");
        m_imgIcon_1.LoadImage("Textures/Common/wineShop_2");
        m_imgIcon_2.LoadImage("Textures/Common/wineShop_1");

        m_left_TextTop = GameUtils.GetChild<Text>(info, "Sv/1/Content/Frame/TextTop");
        m_left_TextTop1 = GameUtils.GetChild<Text>(info, "Sv/1/Content/Frame/TextTop1");
        m_left_TextDown = GameUtils.GetChild<Text>(info, "Sv/1/Content/Frame/TextDown");
        m_right_TextTop = GameUtils.GetChild<Text>(info, "Sv/2/Content/Frame/TextTop");
        m_right_TextTop1 = GameUtils.GetChild<Text>(info, "Sv/2/Content/Frame/TextTop1");
        m_right_TextDown = GameUtils.GetChild<Text>(info, "Sv/2/Content/Frame/TextDown");
        m_left_TextTop.text = Lang.get("WineShop_left_TextTop");
        m_left_TextTop1.text = Lang.get("WineShop_left_TextTop1");
        m_left_TextDown.text = Lang.get("WineShop_left_TextDown");
        m_right_TextTop.text = Lang.get("WineShop_right_TextTop");
        m_right_TextTop1.text = Lang.get("WineShop_left_TextTop2");

        m_objCoinOnceCost = GameUtils.GetChild(info, "Sv/1/Once/Cost");
        m_objCoinOnceCostIcon = GameUtils.GetChild(info, "Sv/1/Once/Cost/TypeIcon");
        m_txtCoinOnceCost = GameUtils.GetChild<Text>(info, "Sv/1/Once/Cost/Text");
        m_objCoinOnce_RemainTime = GameUtils.GetChild(info, "Sv/1/Once/RemainTimes");
        m_txtCoinOnce_RemainTime = GameUtils.GetChild<Text>(info, "Sv/1/Once/RemainTimes/Text");
        m_objCoinOnce_CountDown = GameUtils.GetChild(info, "Sv/1/Once/CountDown");
        m_txtCoinOnce_CountDown = GameUtils.GetChild<Text>(info, "Sv/1/Once/CountDown/Text");

        m_objGoldOnceCost = GameUtils.GetChild(info, "Sv/2/Once/Cost");
        m_objGoldOnceCostIcon = GameUtils.GetChild(info, "Sv/2/Once/Cost/TypeIcon");
        m_txtGoldOnceCost = GameUtils.GetChild<Text>(info, "Sv/2/Once/Cost/Text");
        m_objGoldOnce_CountDown = GameUtils.GetChild(info, "Sv/2/Once/CountDown");
        m_txtGoldOnce_CountDown = GameUtils.GetChild<Text>(info, "Sv/2/Once/CountDown/Text");

        m_txtGoldTenTimeCost = GameUtils.GetChild<Text>(info, "Sv/2/Ten/Cost/Text");
        m_txtGoldTenTimeCost_Origin = GameUtils.GetChild<Text>(info, "Sv/2/Ten/Cost_Origin/Text");

        var btnCoin = GameUtils.GetChild<AorButton>(info, "Sv/1/Once/Button");
        btnCoin.onClick.AddListener(OnBtnCoinOnceClick);
        var btnGold1 = GameUtils.GetChild<AorButton>(info, "Sv/2/Once/Button");
        btnGold1.onClick.AddListener(OnBtnGoldOnceClick);
        var btnGold10 = GameUtils.GetChild<AorButton>(info, "Sv/2/Ten/Button");
        btnGold10.onClick.AddListener(OnBtnGoldTenTimesClick);
        
        //奖池介绍
        var btnIllustrate = GameUtils.GetChild<AorButton>(info,"Sv/1/Btn_Illustrate");
        btnIllustrate.onClick.AddListener(()=>
            {
            }
        );
        AorImage btnImg = btnIllustrate.transform.Find("InnerIcon").GetComponent<AorImage>();
        btnImg.LoadImage("Ui/TagIcon/TagIcon2_RGB", GameUtils.GetTagIconName(TagIconType.Hero, TagState.UnSelect));

        m_kModel = WineShopModel.Instance;
        // Both data objects are fetched once and kept. The methods that follow read their current
        // fields each time they are called rather than fetching them again.
        m_nCoinData = m_kModel.GetData(LotteryType.Hero_CoinLottery);
        m_nGoldData = m_kModel.GetData(LotteryType.Hero_GoldLottery);
        m_nCoinItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_nCoinData.GetItemID());
        m_nGoldItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_nGoldData.GetItemID());

        // Records the layout x before any tween runs, so ShowWgt can restore the columns after
        // HideWgt has moved them.
        m_nLeft_x_1 = m_rectLeft.transform.localPosition.x;
        m_nRight_x_1 = m_rectRight.transform.localPosition.x;
    }

    public void RefreshView()
    {
        // An item ID of 0 skips the bag lookup, which leaves the count unchanged.
        if (m_nCoinData.GetItemID() != 0)
        {
            m_nCoinItemNum = BagManager.Inst.GetItemDataCountBySid(m_nCoinData.GetItemID());
        }
        if (m_nGoldData.GetItemID() != 0)
        {
            m_nGoldItemNum = BagManager.Inst.GetItemDataCountBySid(m_nGoldData.GetItemID());
        }
        UpdateCoinOnce();
        UpdateGoldOnce();
        UpdateGoldTenTimes();
    }

    public void UpdateCoinOnce()
    {
        // A coin draw with free draws (max above 0) shows one of three states. A negative FreeTime
        // shows the run-out text, a pending NextTime shows a cooldown, and otherwise the count of
        // free draws left out of the max is shown.
        if (m_nCoinData.GetMaxFreeTime() > 0)
        {
            if (m_nCoinData.FreeTime < 0)
            {
                m_objCoinOnce_RemainTime.SetActive(true);
                m_txtCoinOnce_RemainTime.text = Lang.get("WineShop_FreeTimeRunOut");
                m_objCoinOnce_CountDown.SetActive(false);
            }
            else if (m_nCoinData.NextTime > 0)
            {
                m_objCoinOnce_CountDown.SetActive(true);
                m_txtCoinOnce_CountDown.text = Lang.get("WineShop_FreeNextTime", GameUtils.GetTimeChineseDesc(m_nCoinData.NextTime));
                m_objCoinOnce_RemainTime.SetActive(false);
            }
            else
            {
                m_objCoinOnce_RemainTime.SetActive(true);
                // With FreeTime 2 and a max of 5, the localized text is formatted with 2 and 5.
                m_txtCoinOnce_RemainTime.text = Lang.get("WineShop_FreeTime", m_nCoinData.FreeTime, m_nCoinData.GetMaxFreeTime());
                m_objCoinOnce_CountDown.SetActive(false);
            }
        }
        else
        {
            m_objCoinOnce_CountDown.SetActive(false);
            m_objCoinOnce_RemainTime.SetActive(true);
            // With no free draws configured, the line shows the model's remaining and maximum draw
            // counts for the coin lottery instead.
            m_txtCoinOnce_RemainTime.text = Lang.get("WineShop_RemainTime", m_kModel.GetRemainTime(LotteryType.Hero_CoinLottery), m_kModel.GetMaxTime(LotteryType.Hero_CoinLottery));
        }

        // The cost label reads free only when free draws remain and no cooldown is running.
        // Otherwise, owning the draw item shows "name：1/count" with the currency icon hidden, and
        // having none shows the icon and the single-draw price.
        if (m_nCoinData.FreeTime > 0 && m_nCoinData.NextTime <= 0)
        {
            m_objCoinOnceCostIcon.SetActive(false);
            m_txtCoinOnceCost.text = Lang.get("WineShop_FreeNow");
        }
        else
        {
            if (m_nCoinItemNum > 0)
            {
                m_objCoinOnceCostIcon.SetActive(false);
                // Holding 3 draw items gives "name：1/3", meaning one item is spent per draw out of
                // 3 owned.
                m_txtCoinOnceCost.text = string.Format("{0}：{1}/{2}", m_nCoinItemConfig.name, 1, m_nCoinItemNum);
            }
            else
            {
                m_objCoinOnceCostIcon.SetActive(true);
                m_txtCoinOnceCost.text = GameUtils.GetChineseNum(m_nCoinData.GetOnceCost());
            }
        }
    }

    public void UpdateGoldOnce()
    {
        // The gold draw has no free-draw counter; a NextTime of zero or less alone means a free
        // draw is available now.
        if (m_nGoldData.NextTime <= 0)
        {
            m_objGoldOnceCostIcon.SetActive(false);
            m_txtGoldOnceCost.text = Lang.get("WineShop_FreeNow");
            m_objGoldOnce_CountDown.SetActive(false);
        }
        else if (m_nGoldData.NextTime > 0)
        {
            if (m_nGoldItemNum > 0)
            {
                m_objGoldOnceCostIcon.SetActive(false);
                m_txtGoldOnceCost.text = string.Format("{0}：{1}/{2}", m_nGoldItemConfig.name, 1, m_nGoldItemNum);
            }
            else
            {
                m_objGoldOnceCostIcon.SetActive(true);
                m_txtGoldOnceCost.text = GameUtils.GetChineseNum(m_nGoldData.GetOnceCost());
            }
            m_objGoldOnce_CountDown.SetActive(true);
            m_txtGoldOnce_CountDown.text = Lang.get("WineShop_FreeNextTime", GameUtils.GetTimeChineseDesc(m_nGoldData.NextTime));
        }
    }

    public void UpdateGoldTenTimes()
    {
        // Both the charged ten-draw price and the original price are shown, each formatted by
        // GetChineseNum.
        m_txtGoldTenTimeCost.text = GameUtils.GetChineseNum(m_nGoldData.GetTenTimesCost());
        m_txtGoldTenTimeCost_Origin.text = GameUtils.GetChineseNum(m_nGoldData.GetTenTimesCost_Origin());


        int getGoldLotteryGetAward = WineShopModel.Instance.GetGoldLotteryGetAwardRemainTimes();
        // A remaining count above 1 uses the numbered text, such as 3 passed into
        // WineShop_right_TextDown1. A count of 1 or less uses the fixed WineShop_right_TextDown2
        // text.
        if (getGoldLotteryGetAward > 1)
        {
            m_right_TextDown.text = Lang.get("WineShop_right_TextDown1", getGoldLotteryGetAward);
        }
        else
        {
            m_right_TextDown.text = Lang.get("WineShop_right_TextDown2");
        }
    }

    public void HideWgt()
    {
        // Both columns slide apart at the same time, to -1200 and +1200.
        m_rectLeft.DOLocalMoveX(m_nLeft_x_2, m_nDuration);
        m_rectRight.DOLocalMoveX(m_nRight_x_2, m_nDuration);
    }

    public void ShowWgt()
    {
        // Returns both columns to the x values captured in the constructor.
        m_rectLeft.DOLocalMoveX(m_nLeft_x_1, m_nDuration).OnComplete(()=> {

        });
        m_rectRight.DOLocalMoveX(m_nRight_x_1, m_nDuration);
    }

    private void OnBtnCoinOnceClick()
    {
        // Requests one coin draw. On success, RefreshView re-reads the bag counts and redraws
        // every section. On failure, ShowWgt moves the columns back into place.
        m_kModel.SendLottery(LotteryType.Hero_CoinLottery, 1, (bool bSucceed) => {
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

    private void OnBtnGoldOnceClick()
    {
        // Same as the coin button, but for a single gold draw.
        m_kModel.SendLottery(LotteryType.Hero_GoldLottery, 1, (bool bSucceed) => {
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

    private void OnBtnGoldTenTimesClick()
    {
        // Requests ten gold draws in a single call, with the same success and failure handling as
        // the single draws.
        m_kModel.SendLottery(LotteryType.Hero_GoldLottery, 10, (bool bSucceed) => {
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

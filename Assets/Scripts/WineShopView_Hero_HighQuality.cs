/*
 * Drives a three-card hero draw panel whose cards sit on a curved scroll view: card "1" draws with
 * coin data, card "2" with gold data (single or ten draws), and card "3" runs the activity-gated
 * high draw. The constructor wires widgets, buttons and scroll callbacks, then caches the two
 * lottery data objects and their item configs, which RefreshView and the Update methods read to
 * fill texts. OnFinish records which card is centred in m_nCurIndex, and every draw button does
 * nothing unless its own card holds the centre. HideWgt and ShowWgt share the captured card list
 * and positions: HideWgt records where the cards are and tweens them out, and ShowWgt later tweens
 * them back, which is what a failed draw callback calls.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaCore;

public class WineShopView_Hero_HighQuality
{
    private GameObject m_objWgt;

    private WineShopController m_parent;

    private RectTransform m_rectLeft;

    private RectTransform m_rectRight;

    private AorRawImage m_imgIcon_1;

    private Text m_left_TextTop;

    private Text m_left_TextTops;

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

    private Text m_right_TextTops;

    private Text m_right_TextDown;

    private GameObject m_objGoldOnceCost;

    private GameObject m_objGoldOnceCostIcon;

    private Text m_txtGoldOnceCost;

    private GameObject m_objGoldOnce_CountDown;

    private Text m_txtGoldOnce_CountDown;

    private Text m_txtGoldTenTimeCost;

    private Text m_txtGoldTenTimeCost_Origin;

    private AorRawImage m_imgIcon_3;

    private Text m_right_TextTop_2;

    private Text m_right_TextTop_2s;

    private Text m_right_TextDown_2;

    private Text m_txtGoldOnceCost_2;

    private Text m_txtGoldTenTimeCost_2;

    private UIScrollViewCurve m_kScrollViewCurve;

    private UIScrollViewCurve_Item m_kItem_1;

    private UIScrollViewCurve_Item m_kItem_2;

    private UIScrollViewCurve_Item m_kItem_3;

    private AorScrollRect m_svInfo;

    private RectTransform m_rectPanel;

    private WineShopModel m_kModel;

    private LotteryData m_nCoinData;

    private LotteryData m_nGoldData;

    private int m_nCoinItemNum;

    private int m_nGoldItemNum;

    private ItemConfig m_nCoinItemConfig;

    private ItemConfig m_nGoldItemConfig;

    private CanvasGroup m_kCanvasGroup;

    /// <summary>
    /// Index of the centred card: 0, 1 or 2 for items "1", "2", "3". It starts at 1 because the
    /// constructor makes item 2 the centre item, so it matches before any scroll has finished.
    /// </summary>
    private int m_nCurIndex = 1;

    /// <summary>
    /// Length in seconds of every DOLocalMove tween used to hide and show the cards.
    /// </summary>
    private float m_nDuration = 1f;

    /// <summary>
    /// True while the cards are in place; HideWgt runs only when it is true and clears it, ShowWgt
    /// sets it again, so repeated hides before a show do nothing.
    /// </summary>
    private bool m_bShow = true;

    /// <summary>
    /// Activity data read once here for the card "3" labels and costs; it stays null when the
    /// activity lookup gives nothing or another type.
    /// </summary>
    private ActivityDataVipLimitLottery m_nActivityData;

    /// <summary>
    /// Set by the first HideWgt; ShowWgt acts only after this, so its lists are filled before it
    /// indexes them.
    /// </summary>
    private bool m_bInitAnimation;

    /// <summary>
    /// Positions captured by InitAnimation just before hiding, in the same order as m_rectItem;
    /// ShowWgt tweens each card back to its entry.
    /// </summary>
    private List<Vector3> m_nVecList = new List<Vector3>();

    /// <summary>
    /// Cards in the order next, centre, previous relative to m_nCurIndex, rebuilt on each hide.
    /// </summary>
    private List<RectTransform> m_rectItem = new List<RectTransform>();

    /// <summary>
    /// Fixed hide targets matched by index with m_rectItem: next card, centre card, previous card.
    /// </summary>
    private List<Vector3> m_nResultVecList = new List<Vector3>();

    public WineShopView_Hero_HighQuality(GameObject gameObject, WineShopController parent)
    {
        this.m_objWgt = gameObject;
        this.m_parent = parent;
        // The activity is looked up by its script name; the "as" cast yields null for a missing or
        // different activity, which the high-draw update methods check.
        this.m_nActivityData = (ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery);
        GameObject child = GameUtils.GetChild(this.m_objWgt, "Hero/Info/Sv", true);
        this.m_kCanvasGroup = child.GetComponent<CanvasGroup>();
        this.m_kScrollViewCurve = GameUtils.GetChild(this.m_objWgt, "Hero/Info", true).GetComponent<UIScrollViewCurve>();
        this.m_rectPanel = GameUtils.GetChild(this.m_objWgt, "Hero/Info/Panel", true).GetComponent<RectTransform>();
        this.m_svInfo = child.GetComponent<AorScrollRect>();
        this.m_svInfo.onEndDragUnityEvent.AddListener(new UnityAction<PointerEventData>(this.OnDragEnd));
        this.m_kItem_1 = GameUtils.GetChild<UIScrollViewCurve_Item>(child, "1", true);
        this.m_kItem_1.scrollViewYx = this.m_kScrollViewCurve;
        this.m_kItem_2 = GameUtils.GetChild<UIScrollViewCurve_Item>(child, "2", true);
        this.m_kItem_2.scrollViewYx = this.m_kScrollViewCurve;
        this.m_kItem_3 = GameUtils.GetChild<UIScrollViewCurve_Item>(child, "3", true);
        this.m_kItem_3.scrollViewYx = this.m_kScrollViewCurve;
        // OnFinish runs when the curve finishes moving and keeps m_nCurIndex in step with the
        // centred card.
        this.m_kScrollViewCurve.SetOnFinished(new CallBack(this.OnFinish));
        // Adding the items in the order 1, 2, 3 is what lets OnFinish's indices and
        // InitAnimation's positions 0, 1, 2 refer to cards "1", "2", "3", as long as these are the
        // list's only entries.
        this.m_kScrollViewCurve.scrollViewItems.Add(this.m_kItem_1);
        this.m_kScrollViewCurve.scrollViewItems.Add(this.m_kItem_2);
        this.m_kScrollViewCurve.scrollViewItems.Add(this.m_kItem_3);
        this.m_kScrollViewCurve.centerItem = this.m_kItem_2;
        // Init is called after the three items and the centre item are set, so it sees the full
        // layout.
        this.m_kScrollViewCurve.Init();
        this.m_rectLeft = GameUtils.GetChild(child, "1", true).GetComponent<RectTransform>();
        this.m_rectRight = GameUtils.GetChild(child, "2", true).GetComponent<RectTransform>();
        this.m_imgIcon_1 = GameUtils.GetChild<AorRawImage>(child, "1/Content/Frame/Border/Icon", true);
        this.m_imgIcon_1.LoadImage("Textures/Common/wineShop_2", null, "");
        this.m_imgIcon_2 = GameUtils.GetChild<AorRawImage>(child, "2/Content/Frame/Border/Icon", true);
        this.m_imgIcon_2.LoadImage("Textures/Common/wineShop_1", null, "");
        this.m_imgIcon_3 = GameUtils.GetChild<AorRawImage>(child, "3/Content/Frame/Border/Icon", true);
        this.m_imgIcon_3.LoadImage("Textures/Common/wineShop_5", null, "");
        this.m_left_TextTop = GameUtils.GetChild<Text>(child, "1/Content/Frame/TextTop", true);
        this.m_left_TextTops = GameUtils.GetChild<Text>(child, "1/Content/Frame/TextTop1", true);
        this.m_left_TextDown = GameUtils.GetChild<Text>(child, "1/Content/Frame/TextDown", true);
        this.m_right_TextTop = GameUtils.GetChild<Text>(child, "2/Content/Frame/TextTop", true);
        this.m_right_TextTops = GameUtils.GetChild<Text>(child, "2/Content/Frame/TextTop1", true);
        this.m_right_TextDown = GameUtils.GetChild<Text>(child, "2/Content/Frame/TextDown", true);
        this.m_right_TextTop_2 = GameUtils.GetChild<Text>(child, "3/Content/Frame/TextTop", true);
        this.m_right_TextTop_2s = GameUtils.GetChild<Text>(child, "3/Content/Frame/TextTop1", true);
        this.m_right_TextDown_2 = GameUtils.GetChild<Text>(child, "3/Content/Frame/TextDown", true);
        this.m_left_TextTop.text = Lang.get("WineShop_left_TextTop", new object[0]);
        this.m_left_TextTops.text = Lang.get("WineShop_left_TextTop1", new object[0]);
        this.m_left_TextDown.text = Lang.get("WineShop_left_TextDown", new object[0]);
        this.m_right_TextTop.text = Lang.get("WineShop_right_TextTop", new object[0]);
        // This label takes the "left_TextTop2" key even though it sits on card 2.
        this.m_right_TextTops.text = Lang.get("WineShop_left_TextTop2", new object[0]);
        this.m_right_TextTop_2.text = Lang.get("WineShop_right_TextTop_2", new object[0]);
        // Without activity data the card 3 subtitle and bottom text keep whatever the prefab
        // holds.
        if (this.m_nActivityData != null)
        {
            this.m_right_TextTop_2s.text = this.m_nActivityData.GetLotteryGetItemDesc_1();
            this.m_right_TextDown_2.text = this.m_nActivityData.GetLotteryGetItemDesc_2();
        }
        this.m_objCoinOnceCost = GameUtils.GetChild(child, "1/Once/Cost", true);
        this.m_objCoinOnceCostIcon = GameUtils.GetChild(child, "1/Once/Cost/TypeIcon", true);
        this.m_txtCoinOnceCost = GameUtils.GetChild<Text>(child, "1/Once/Cost/Text", true);
        this.m_objCoinOnce_RemainTime = GameUtils.GetChild(child, "1/Once/RemainTimes", true);
        this.m_txtCoinOnce_RemainTime = GameUtils.GetChild<Text>(child, "1/Once/RemainTimes/Text", true);
        this.m_objCoinOnce_CountDown = GameUtils.GetChild(child, "1/Once/CountDown", true);
        this.m_txtCoinOnce_CountDown = GameUtils.GetChild<Text>(child, "1/Once/CountDown/Text", true);
        this.m_objGoldOnceCost = GameUtils.GetChild(child, "2/Once/Cost", true);
        this.m_objGoldOnceCostIcon = GameUtils.GetChild(child, "2/Once/Cost/TypeIcon", true);
        this.m_txtGoldOnceCost = GameUtils.GetChild<Text>(child, "2/Once/Cost/Text", true);
        this.m_objGoldOnce_CountDown = GameUtils.GetChild(child, "2/Once/CountDown", true);
        this.m_txtGoldOnce_CountDown = GameUtils.GetChild<Text>(child, "2/Once/CountDown/Text", true);
        this.m_txtGoldTenTimeCost = GameUtils.GetChild<Text>(child, "2/Ten/Cost/Text", true);
        this.m_txtGoldTenTimeCost_Origin = GameUtils.GetChild<Text>(child, "2/Ten/Cost_Origin/Text", true);
        this.m_txtGoldOnceCost_2 = GameUtils.GetChild<Text>(child, "3/Once/Cost/Text", true);
        this.m_txtGoldTenTimeCost_2 = GameUtils.GetChild<Text>(child, "3/Ten/Cost/Text", true);
        AorButton btnCoinOnce = GameUtils.GetChild<AorButton>(child, "1/Once/Button", true);
        btnCoinOnce.onClick.AddListener(new UnityAction(this.OnBtnCoinOnceClick));
        AorButton btnGoldOnce = GameUtils.GetChild<AorButton>(child, "2/Once/Button", true);
        btnGoldOnce.onClick.AddListener(new UnityAction(this.OnBtnGoldOnceClick));
        AorButton btnGoldTenTimes = GameUtils.GetChild<AorButton>(child, "2/Ten/Button", true);
        btnGoldTenTimes.onClick.AddListener(new UnityAction(this.OnBtnGoldTenTimesClick));
        AorButton btnGoldOnceHighQuality = GameUtils.GetChild<AorButton>(child, "3/Once/Button", true);
        btnGoldOnceHighQuality.onClick.AddListener(new UnityAction(this.OnBtnGoldOnceClick_HighQuality));
        AorButton btnGoldTenTimesHighQuality = GameUtils.GetChild<AorButton>(child, "3/Ten/Button", true);
        btnGoldTenTimesHighQuality.onClick.AddListener(new UnityAction(this.OnBtnGoldTenTimesClick_HighQuality));
        AorButton illustrate = GameUtils.GetChild<AorButton>(child, "1/Btn_Illustrate", true);
        illustrate.onClick.AddListener(delegate
        {
        });
        AorImage innerIcon = illustrate.transform.Find("InnerIcon").GetComponent<AorImage>();
        innerIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", GameUtils.GetTagIconName(TagIconType.Hero, TagState.UnSelect), null, "");
        this.m_kModel = WineShopModel.Instance;
        this.m_nCoinData = this.m_kModel.GetData(LotteryType.Hero_CoinLottery);
        this.m_nGoldData = this.m_kModel.GetData(LotteryType.Hero_GoldLottery);
        // Item configs are looked up once here; the Update methods read their names when the
        // player holds draw items.
        this.m_nCoinItemConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(this.m_nCoinData.GetItemID(), null);
        this.m_nGoldItemConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(this.m_nGoldData.GetItemID(), null);
        // Hide targets in local space: index 0 to x -750, index 1 down to y -1000, index 2 to x
        // 1450.
        this.m_nResultVecList.Add(new Vector3(-750f, 0f, 0f));
        this.m_nResultVecList.Add(new Vector3(350f, -1000f, 0f));
        this.m_nResultVecList.Add(new Vector3(1450f, 0f, 0f));
    }

    /// <summary>
    /// Turns a drag release into one step of the curve: a panel x above 0 calls OnBtnRightClick,
    /// below 0 calls OnBtnLeftClick, and exactly 0 moves nothing.
    /// </summary>
    private void OnDragEnd(PointerEventData eventData)
    {
        float x = this.m_rectPanel.localPosition.x;
        if (x > 0f)
        {
            this.m_kScrollViewCurve.OnBtnRightClick();
        }
        else if (x < 0f)
        {
            this.m_kScrollViewCurve.OnBtnLeftClick();
        }
    }

    /// <summary>
    /// Maps the centred item's name to m_nCurIndex ("1" to 0, "2" to 1, "3" to 2); a null or other
    /// name leaves the index as it was, which keeps the draw buttons' checks on the last known
    /// card.
    /// </summary>
    private void OnFinish()
    {
        string name = this.m_kScrollViewCurve.centerItem.name;
        if (name != null)
        {
            if (!(name == "1"))
            {
                if (!(name == "2"))
                {
                    if (name == "3")
                    {
                        this.m_nCurIndex = 2;
                        return;
                    }
                }
                else
                {
                    this.m_nCurIndex = 1;
                    return;
                }
            }
            else
            {
                this.m_nCurIndex = 0;
                return;
            }
        }
    }

    /// <summary>
    /// Reloads the bag counts of the coin and gold draw items, then redraws all five cost areas;
    /// the draw callbacks call it after a successful draw.
    /// </summary>
    public void RefreshView()
    {
        // An item ID of 0 skips the bag lookup, so the count keeps its last value (0 if never set)
        // and the cost text falls back to the currency price.
        if (this.m_nCoinData.GetItemID() != 0L)
        {
            this.m_nCoinItemNum = BagManager.Inst.GetItemDataCountBySid(this.m_nCoinData.GetItemID());
        }
        if (this.m_nGoldData.GetItemID() != 0L)
        {
            this.m_nGoldItemNum = BagManager.Inst.GetItemDataCountBySid(this.m_nGoldData.GetItemID());
        }
        this.UpdateCoinOnce();
        this.UpdateGoldOnce();
        this.UpdateGoldTenTimes();
        this.UpdateGoldOnce_HighQuality();
        this.UpdateGoldTenTimes_HighQuality();
    }

    /// <summary>
    /// Fills card 1 in two steps: the status line (free draws left, countdown, or draws left
    /// today), then the cost line (free, item, or currency).
    /// </summary>
    public void UpdateCoinOnce()
    {
        // A maximum free count above 0 means the coin draw has free draws; otherwise the status
        // shows the model's remaining and maximum draw counts.
        if (this.m_nCoinData.GetMaxFreeTime() > 0)
        {
            // A negative FreeTime is shown as free draws used up, before the countdown is even
            // considered.
            if (this.m_nCoinData.FreeTime < 0)
            {
                this.m_objCoinOnce_RemainTime.SetActive(true);
                this.m_txtCoinOnce_RemainTime.text = Lang.get("WineShop_FreeTimeRunOut", new object[0]);
                this.m_objCoinOnce_CountDown.SetActive(false);
            }
            else if (this.m_nCoinData.NextTime > 0)
            {
                this.m_objCoinOnce_CountDown.SetActive(true);
                this.m_txtCoinOnce_CountDown.text = Lang.get("WineShop_FreeNextTime", new object[]
                {
                    GameUtils.GetTimeChineseDesc(this.m_nCoinData.NextTime)
                });
                this.m_objCoinOnce_RemainTime.SetActive(false);
            }
            else
            {
                this.m_objCoinOnce_RemainTime.SetActive(true);
                // Shows the current free count against the maximum, for example 2 of 5.
                this.m_txtCoinOnce_RemainTime.text = Lang.get("WineShop_FreeTime", new object[]
                {
                    this.m_nCoinData.FreeTime,
                    this.m_nCoinData.GetMaxFreeTime()
                });
                this.m_objCoinOnce_CountDown.SetActive(false);
            }
        }
        else
        {
            this.m_objCoinOnce_CountDown.SetActive(false);
            this.m_objCoinOnce_RemainTime.SetActive(true);
            this.m_txtCoinOnce_RemainTime.text = Lang.get("WineShop_RemainTime", new object[]
            {
                this.m_kModel.GetRemainTime(LotteryType.Hero_CoinLottery),
                this.m_kModel.GetMaxTime(LotteryType.Hero_CoinLottery)
            });
        }
        // Free only when a free draw is left and no cooldown runs; otherwise held items come
        // before currency, for example 3 items give "name：1/3", meaning one item per draw out of
        // three held.
        if (this.m_nCoinData.FreeTime > 0 && this.m_nCoinData.NextTime <= 0)
        {
            this.m_objCoinOnceCostIcon.SetActive(false);
            this.m_txtCoinOnceCost.text = Lang.get("WineShop_FreeNow", new object[0]);
        }
        else if (this.m_nCoinItemNum > 0)
        {
            this.m_objCoinOnceCostIcon.SetActive(false);
            this.m_txtCoinOnceCost.text = string.Format("{0}：{1}/{2}", this.m_nCoinItemConfig.name, 1, this.m_nCoinItemNum);
        }
        else
        {
            this.m_objCoinOnceCostIcon.SetActive(true);
            this.m_txtCoinOnceCost.text = GameUtils.GetChineseNum(this.m_nCoinData.GetOnceCost());
        }
    }

    /// <summary>
    /// Card 2's single draw is free when NextTime is 0 or below; otherwise it shows item or
    /// currency cost like card 1 plus the countdown to the next free draw.
    /// </summary>
    public void UpdateGoldOnce()
    {
        if (this.m_nGoldData.NextTime <= 0)
        {
            this.m_objGoldOnceCostIcon.SetActive(false);
            this.m_txtGoldOnceCost.text = Lang.get("WineShop_FreeNow", new object[0]);
            this.m_objGoldOnce_CountDown.SetActive(false);
        }
        else if (this.m_nGoldData.NextTime > 0)
        {
            // Held gold draw items take priority over the currency price, shown as one used per
            // draw out of the count held.
            if (this.m_nGoldItemNum > 0)
            {
                this.m_objGoldOnceCostIcon.SetActive(false);
                this.m_txtGoldOnceCost.text = string.Format("{0}：{1}/{2}", this.m_nGoldItemConfig.name, 1, this.m_nGoldItemNum);
            }
            else
            {
                this.m_objGoldOnceCostIcon.SetActive(true);
                this.m_txtGoldOnceCost.text = GameUtils.GetChineseNum(this.m_nGoldData.GetOnceCost());
            }
            this.m_objGoldOnce_CountDown.SetActive(true);
            this.m_txtGoldOnce_CountDown.text = Lang.get("WineShop_FreeNextTime", new object[]
            {
                GameUtils.GetTimeChineseDesc(this.m_nGoldData.NextTime)
            });
        }
    }

    /// <summary>
    /// Shows the ten-draw price next to its original price, and a note that depends on the model's
    /// remaining count before a guaranteed award.
    /// </summary>
    public void UpdateGoldTenTimes()
    {
        this.m_txtGoldTenTimeCost.text = GameUtils.GetChineseNum(this.m_nGoldData.GetTenTimesCost());
        this.m_txtGoldTenTimeCost_Origin.text = GameUtils.GetChineseNum(this.m_nGoldData.GetTenTimesCost_Origin());
        int goldLotteryGetAwardRemainTimes = WineShopModel.Instance.GetGoldLotteryGetAwardRemainTimes();
        // Counts above 1 use the text that shows the count, for example 5 gives TextDown1 with 5;
        // a count of 1 or less uses the fixed TextDown2 message.
        if (goldLotteryGetAwardRemainTimes > 1)
        {
            this.m_right_TextDown.text = Lang.get("WineShop_right_TextDown1", new object[]
            {
                goldLotteryGetAwardRemainTimes
            });
        }
        else
        {
            this.m_right_TextDown.text = Lang.get("WineShop_right_TextDown2", new object[0]);
        }
    }

    /// <summary>
    /// Shows the high single-draw price from the activity data; with no activity data the label
    /// keeps its prefab text.
    /// </summary>
    public void UpdateGoldOnce_HighQuality()
    {
        if (this.m_nActivityData == null)
        {
            return;
        }
        this.m_txtGoldOnceCost_2.text = GameUtils.GetChineseNum(this.m_nActivityData.m_nLotteryOnceCost);
    }

    /// <summary>
    /// Same as the single high draw but with the ten-draw price from the activity.
    /// </summary>
    public void UpdateGoldTenTimes_HighQuality()
    {
        if (this.m_nActivityData == null)
        {
            return;
        }
        this.m_txtGoldTenTimeCost_2.text = GameUtils.GetChineseNum(this.m_nActivityData.m_nLotteryTenTimesCost);
    }

    /// <summary>
    /// Captures the cards' current order and positions, then tweens them to the fixed targets over
    /// m_nDuration; the flags make it run once per show cycle and allow ShowWgt afterwards.
    /// </summary>
    public void HideWgt()
    {
        if (this.m_bShow)
        {
            this.InitAnimation();
            this.m_rectItem[0].DOLocalMove(this.m_nResultVecList[0], this.m_nDuration, false);
            this.m_rectItem[1].DOLocalMove(this.m_nResultVecList[1], this.m_nDuration, false);
            this.m_rectItem[2].DOLocalMove(this.m_nResultVecList[2], this.m_nDuration, false);
            this.m_bInitAnimation = true;
            this.m_bShow = false;
        }
    }

    /// <summary>
    /// Picks the cards by index around the centre: with m_nCurIndex 1, next is (1+1)%3 = 2 and
    /// previous is (1+2)%3 = 0, giving cards "3", "2", "1", so card "3" goes to x -750, card "2"
    /// drops to y -1000 and card "1" goes to x 1450.
    /// </summary>
    private void InitAnimation()
    {
        int nextIndex = (this.m_nCurIndex + 1) % 3;
        int prevIndex = (this.m_nCurIndex + 2) % 3;
        int curIndex = this.m_nCurIndex;
        // Both lists are cleared first so each hide captures exactly three entries for the card
        // now centred.
        this.m_rectItem.Clear();
        this.m_nVecList.Clear();
        RectTransform rectNext = this.m_kScrollViewCurve.scrollViewItems[nextIndex].GetComponent<RectTransform>();
        RectTransform rectCur = this.m_kScrollViewCurve.scrollViewItems[curIndex].GetComponent<RectTransform>();
        RectTransform rectPrev = this.m_kScrollViewCurve.scrollViewItems[prevIndex].GetComponent<RectTransform>();
        this.m_rectItem.Add(rectNext);
        this.m_rectItem.Add(rectCur);
        this.m_rectItem.Add(rectPrev);
        // The positions are read at this moment, and ShowWgt returns each card to the spot it had
        // when the hide began.
        this.m_nVecList.Add(rectNext.transform.localPosition);
        this.m_nVecList.Add(rectCur.transform.localPosition);
        this.m_nVecList.Add(rectPrev.transform.localPosition);
    }

    /// <summary>
    /// Tweens each captured card back to its saved position; before any HideWgt the flag stays
    /// false and nothing moves. m_bInitAnimation is not cleared, so later calls reuse the last
    /// capture.
    /// </summary>
    public void ShowWgt()
    {
        if (this.m_bInitAnimation)
        {
            this.m_rectItem[0].DOLocalMove(this.m_nVecList[0], this.m_nDuration, false);
            this.m_rectItem[1].DOLocalMove(this.m_nVecList[1], this.m_nDuration, false);
            this.m_rectItem[2].DOLocalMove(this.m_nVecList[2], this.m_nDuration, false);
            this.m_bShow = true;
        }
    }

    /// <summary>
    /// Acts only while card 1 is centred, so a tap on a side card does not draw. Sends one coin
    /// draw; on success the view is refreshed, on failure ShowWgt returns hidden cards.
    /// </summary>
    private void OnBtnCoinOnceClick()
    {
        if (this.m_nCurIndex != 0)
        {
            return;
        }
        this.m_kModel.SendLottery(LotteryType.Hero_CoinLottery, 1, delegate(bool bSucceed)
        {
            if (bSucceed)
            {
                this.RefreshView();
            }
            else
            {
                this.ShowWgt();
            }
        });
    }

    /// <summary>
    /// Card 2 must be centred; sends one gold draw with the same success and failure handling as
    /// the coin draw.
    /// </summary>
    private void OnBtnGoldOnceClick()
    {
        if (this.m_nCurIndex != 1)
        {
            return;
        }
        this.m_kModel.SendLottery(LotteryType.Hero_GoldLottery, 1, delegate(bool bSucceed)
        {
            if (bSucceed)
            {
                this.RefreshView();
            }
            else
            {
                this.ShowWgt();
            }
        });
    }

    /// <summary>
    /// Card 2 must be centred; sends ten gold draws, refreshing on success and restoring hidden
    /// cards on failure.
    /// </summary>
    private void OnBtnGoldTenTimesClick()
    {
        if (this.m_nCurIndex != 1)
        {
            return;
        }
        this.m_kModel.SendLottery(LotteryType.Hero_GoldLottery, 10, delegate(bool bSucceed)
        {
            if (bSucceed)
            {
                this.RefreshView();
            }
            else
            {
                this.ShowWgt();
            }
        });
    }

    /// <summary>
    /// Card 3 must be centred; the draw needs the activity open, its data in State 1, and a VIP
    /// level at least the configured limit, checked in that order. A closed activity or any other
    /// state shows the same floating tip.
    /// </summary>
    private void OnBtnGoldOnceClick_HighQuality()
    {
        if (this.m_nCurIndex != 2)
        {
            return;
        }
        if (!ActivityModel.Inst.IsActivityOpen("active_sworn_brothers", ""))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_HighQualityTip", new object[0]), 0.5f, 0f, false);
            return;
        }
        // The activity is looked up again at click time rather than taken from the constructor's
        // field, so its current state is checked.
        ActivityDataVipLimitLottery activityDataVipLimitLottery = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;
        if (activityDataVipLimitLottery != null && activityDataVipLimitLottery.State == 1)
        {
            int vipUseLimit = WineShopModel.Instance.GetVipUseLimit(LotteryType.Hero_GoldLottery_High);
            // Below the VIP limit a confirm dialog shows the required level; confirming opens the
            // recharge guide, and no draw is sent.
            if (PlayerModel.Inst.VipLv < vipUseLimit)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("WineShop_LotteryHighType", new object[]
                {
                    vipUseLimit
                }), "", "", Lang.get("Common_Recharge", new object[0]), Lang.get("Common_Cancel", new object[0]), delegate(object[] obj)
                {
                    FunctionGuide.Instance.GuideRecharge(false);
                }, null, 0L, new object[0]);
                return;
            }
            // Every check passed: one high draw, refreshing on success and restoring hidden cards
            // on failure.
            this.m_kModel.SendLottery(LotteryType.Hero_GoldLottery_High, 1, delegate(bool bSucceed)
            {
                if (bSucceed)
                {
                    this.RefreshView();
                }
                else
                {
                    this.ShowWgt();
                }
            });
            return;
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_HighQualityTip", new object[0]), 0.5f, 0f, false);
        }
    }

    /// <summary>
    /// Same checks as the single high draw, in the same order, but sends ten draws.
    /// </summary>
    private void OnBtnGoldTenTimesClick_HighQuality()
    {
        if (this.m_nCurIndex != 2)
        {
            return;
        }
        if (!ActivityModel.Inst.IsActivityOpen("active_sworn_brothers", ""))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_HighQualityTip", new object[0]), 0.5f, 0f, false);
            return;
        }
        ActivityDataVipLimitLottery activityDataVipLimitLottery = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;
        // Only State 1 allows the draw; a missing activity or any other state ends in the floating
        // tip.
        if (activityDataVipLimitLottery != null && activityDataVipLimitLottery.State == 1)
        {
            int vipUseLimit = WineShopModel.Instance.GetVipUseLimit(LotteryType.Hero_GoldLottery_High);
            // A VIP level below the limit returns after the recharge prompt and sends no draw.
            if (PlayerModel.Inst.VipLv < vipUseLimit)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("WineShop_LotteryHighType", new object[]
                {
                    vipUseLimit
                }), "", "", Lang.get("Common_Recharge", new object[0]), Lang.get("Common_Cancel", new object[0]), delegate(object[] obj)
                {
                    FunctionGuide.Instance.GuideRecharge(false);
                }, null, 0L, new object[0]);
                return;
            }
            // Every check passed: ten high draws, refreshing on success and restoring hidden cards
            // on failure.
            this.m_kModel.SendLottery(LotteryType.Hero_GoldLottery_High, 10, delegate(bool bSucceed)
            {
                if (bSucceed)
                {
                    this.RefreshView();
                }
                else
                {
                    this.ShowWgt();
                }
            });
            return;
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_HighQualityTip", new object[0]), 0.5f, 0f, false);
        }
    }
}

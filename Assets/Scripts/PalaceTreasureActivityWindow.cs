/*
 * Runs a prize-wheel activity window. It has twenty item cells in a loop, one-draw and ten-draw
 * buttons paid in a coin item, a list of past awards, an integral total, a countdown, and a popup
 * that trades Rmb for more coins. Initialization reads the activity data through ShowPanel, and
 * RefreshView then redraws the record, integral and coin texts from the shared mCurAcitvityData. A
 * draw goes from OnDraw to the server request, updates local counters, then runs the
 * StartRollTurnPlate coroutine, which walks a highlight around the cells and stops on the last
 * cell won. mIsInDraw blocks further draws from the request until shortly after the award window
 * opens, and a coin shortfall leads through the hint window into the exchange popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaCore;


/// <summary>
/// Window controller: OnAwake caches child objects by path, Initialization loads data and binds
/// events, and OnDestroy drops the resource-update listener.
/// </summary>
internal class PalaceTreasureActivityWindow : GuiTreeController
{
    /// <summary>
    /// Used in GetLightSize, where the value times two picks the pair in mAllLight, so Roll uses
    /// entries 0 and 1 and HighLight uses entries 2 and 3.
    /// </summary>
    public enum CellLightType
    {
        Roll,
        HighLight,
    }

    private Transform mRightPanel;
    private Text mCountDown;
    private Text mDesc;
    private MyScrollList mMyRecordScrollList;
    private AorButton mIntegralShop;
    private Text mIntegralNum;

    private Transform mRollPanel;
    private RectTransform mSelectLight;
    private GameObject mBigEffect;
    private GameObject mSmallEffect;
    /// <summary>
    /// Filled in OnAwake from children named 0 to 19, so a cell's list index equals its child name
    /// and the server's cell index minus one.
    /// </summary>
    private List<ItemPref> mAllRollCells = new List<ItemPref>();
    private AorButton mDrawOne;
    private Text mDrawOneCost;
    private AorButton mDrawTen;
    private Text mDrawTenCost;
    private Text mCurOwnPalaceCoin;
    private AorRawImage mMidImage;
    private GameObject mLeftTimesBg;
    private Text mLeftTimes;
    private string basePath = "Textures/PalaceTreasure/";
    private List<PalaceTreasureRecord> mRecordlistData;

    /// <summary>
    /// Values equal the number of draws; the int cast is sent to the server and multiplies the
    /// integral and draw-count gains.
    /// </summary>
    public enum DrawTimesType
    {
        Once = 1,
        Ten = 10,
    }
    private DrawTimesType mCurDrawTyp;
    /// <summary>
    /// Steps the highlight takes before stopping, set by CalculateTotalRollStep;
    /// CalCulateNeedWaitTime also reads it to time the slowdown.
    /// </summary>
    private int mTotalRollSteps;
    /// <summary>
    /// Zero-based cells won in the current draw, in server order; the last entry decides where the
    /// highlight stops.
    /// </summary>
    private List<int> mCurDrawGetCellIndex;
    private const int TotalCellsNum = 20;
    /// <summary>
    /// Indexed by GetLightSize: entries 0 and 1 are Roll sizes for cells in mBigIndex and for other
    /// cells, entries 2 and 3 the HighLight sizes.
    /// </summary>
    private List<Vector2> mAllLight = new List<Vector2>() { new Vector2(120, 120), new Vector2(120, 120), new Vector2(90, 90), new Vector2(80, 80) };

    //依次指的是 0，6，10，16 特殊光效的位置
    private List<int> mBigIndex = new List<int>() { 0, 6, 10, 16 };

    /// <summary>
    /// Awards from the latest draw, kept so the award window can show them once the roll animation
    /// ends.
    /// </summary>
    private List<AwardData> mRetAward;
    private AorButton mCloseBtn;
    private ActivityShortInfo mCurActivityShortInfo;
    private ActivityDataPalaceTreasure mCurAcitvityData;

    /// <summary>
    /// Maps a cell index to the effect placed on that cell and how many times it was hit;
    /// RefreshView destroys the effects and empties it.
    /// </summary>
    Dictionary<int, PalaceHasGetCellIndexPair> mHasGetCellDic = new Dictionary<int, PalaceHasGetCellIndexPair>();

    /// <summary>
    /// Roll timing: the first step waits mStartRollTime, each of the first mSpeedStep steps cuts
    /// mSpeedCapacity, and each of the last mSlowStep steps adds mSlowCapacity.
    /// </summary>
    public float mStartRollTime = 0.5f;
    public int mSpeedStep = 2;
    public float mSpeedCapacity = 0.15f;
    public int mSlowStep = 6;
    public float mSlowCapacity = 0.2f;

    /// <summary>
    /// Set before the draw request and cleared on failure, or 0.8 seconds after the award window
    /// opens; OnDraw ignores clicks while it is set.
    /// </summary>
    private bool mIsInDraw = false;

    private ItemConfig mPalaceCoinConfig;

    private GameObject mHintWindow;
    private Text mHintDesc;
    private AorButton mHintCancleBtn;
    private AorButton mHintSureBtn;

    private GameObject mExchangeWindow;
    private ItemPref mExchangeLeftItem;
    private ItemPref mExchangeRightItem;
    private Text mExchangeDesc;
    private AorButton mExchangeCloseBtn;
    private AorInputField mExchangeBuyNum;
    private Text mExchangeNeedCost;
    private AorButton mExchangeSubBtn;
    private AorButton mExchangeAddBtn;
    private AorButton mExchangeMaxBtn;
    private AorButton mExchangeBuyBtn;

    /// <summary>
    /// Coins to buy in the exchange popup; reset to 1 each time the popup opens and clamped to
    /// 1..99 on typed input.
    /// </summary>
    private int mExchageNowBuyCount = 1;

    /// <summary>
    /// Only caches references by fixed child paths; the cell children must be named 0 to
    /// TotalCellsNum minus one.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        mRightPanel = this.transform.Find("RightPanel");
        mCountDown = mRightPanel.Find("CountDown").GetComponent<Text>();
        mDesc = mRightPanel.Find("Desc").GetComponent<Text>();
        mMyRecordScrollList = mRightPanel.Find("MyRecord/ScrollRect").GetComponent<MyScrollList>();
        mIntegralShop = mRightPanel.Find("IntegralShop").GetComponent<AorButton>();
        mIntegralNum = mIntegralShop.transform.Find("Deposit/Writing").GetComponent<Text>();

        mRollPanel = this.transform.Find("RollPanel");
        mSelectLight = mRollPanel.Find("SelectLight").GetComponent<RectTransform>();
        mBigEffect = mRollPanel.Find("BigEffect").gameObject;
        mSmallEffect = mRollPanel.Find("SmallEffect").gameObject;
        for (int i = 0; i < TotalCellsNum; ++i)
        {
            mAllRollCells.Add(mRollPanel.Find(i.ToString()).GetComponent<ItemPref>());
        }
        mDrawOne = mRollPanel.Find("DrawOne").GetComponent<AorButton>();
        mDrawOneCost = mDrawOne.transform.Find("Rmb/Writing").GetComponent<Text>();
        mDrawTen = mRollPanel.Find("DrawTen").GetComponent<AorButton>();
        mDrawTenCost = mDrawTen.transform.Find("Rmb/Writing").GetComponent<Text>();

        mCurOwnPalaceCoin = mRollPanel.Find("MidBG/Deposit/Writing").GetComponent<Text>();

        mLeftTimesBg = mRollPanel.Find("MidBG/LeftTimesBG/LeftTimes").gameObject;
        mLeftTimes = mRollPanel.Find("MidBG/LeftTimesBG/LeftTimes/Writing").GetComponent<Text>();

        mMidImage = mRollPanel.Find("MidBG/MidImage").GetComponent<AorRawImage>();

        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();

        mHintWindow = transform.Find("HintWindow").gameObject;
        mHintDesc = mHintWindow.transform.Find("Desc").GetComponent<Text>();
        mHintCancleBtn = mHintWindow.transform.Find("Cancel").GetComponent<AorButton>();
        mHintSureBtn = mHintWindow.transform.Find("Sure").GetComponent<AorButton>();

        mExchangeWindow = transform.Find("ExchangeWindow").gameObject;
        mExchangeLeftItem = mExchangeWindow.transform.Find("LeftItem").GetComponent<ItemPref>();
        mExchangeRightItem = mExchangeWindow.transform.Find("RightItem").GetComponent<ItemPref>();
        mExchangeDesc = mExchangeWindow.transform.Find("Desc").GetComponent<Text>();
        mExchangeCloseBtn = mExchangeWindow.transform.Find("CloseBtn").GetComponent<AorButton>();
        mExchangeBuyNum = mExchangeWindow.transform.Find("Buy/ChooseCount").GetComponent<AorInputField>();
        mExchangeSubBtn = mExchangeWindow.transform.Find("Buy/Btn_Sub").GetComponent<AorButton>();
        mExchangeAddBtn = mExchangeWindow.transform.Find("Buy/Btn_Add").GetComponent<AorButton>();
        mExchangeMaxBtn = mExchangeWindow.transform.Find("Buy/Btn_Max").GetComponent<AorButton>();
        mExchangeBuyBtn = mExchangeWindow.transform.Find("Buy/BuyBtn").GetComponent<AorButton>();
        mExchangeNeedCost = mExchangeBuyBtn.transform.Find("Rmb/Writing").GetComponent<Text>();
    }

    /// <summary>
    /// Popups start hidden; the activity comes from the first start argument of this window type,
    /// and it must be set before ShowPanel reads its sid.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        mHintWindow.SetActive(false);
        mExchangeWindow.SetActive(false);

        mHintDesc.text = Lang.get("TreasurePalace_Tip4");
        // The id of this coin item is used both for the owned count and for the draw cost check.
        mPalaceCoinConfig = BagManager.GetItemConfigByChildType(ItemChildType.PalaceTreasure_Coin);
        mCurActivityShortInfo = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.PalaceTreasureActivityWindow)[0] as ActivityShortInfo;
        ShowPanel();

        GameUtils.JustAddOneButtonEvent(mCloseBtn, CloseView);
        GameUtils.JustAddOneButtonEvent(mIntegralShop, OnIntegralShopBtn);
        GameUtils.JustAddOneButtonEvent(mDrawOne, OnDrawOneBtn);
        GameUtils.JustAddOneButtonEvent(mDrawTen, OnDrawTenBtn);

        GameUtils.JustAddOneButtonEvent(mHintCancleBtn, OnHintCancleBtn);
        GameUtils.JustAddOneButtonEvent(mHintSureBtn, OnHintSureBtn);

        mExchangeBuyNum.onEndEdit.AddListener(OnExchageBuyNumChange);

        // Random.Range with int bounds excludes the upper bound, so one of three textures,
        // suffixes 1 to 3, is picked each time the window initializes.
        mMidImage.LoadImage(basePath + UnityEngine.Random.Range(1, 4));

        // Removed again in OnDestroy; only Rmb updates are acted on.
        Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshViewByResUpdate);
    }

    /// <summary>
    /// TurnplateItems needs at least TotalCellsNum entries, since each of the 20 cells takes the
    /// item at its own index.
    /// </summary>
    private void ShowPanel()
    {
        mCurAcitvityData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataPalaceTreasure>(mCurActivityShortInfo.sid);
        // The remaining-draws display is hidden when the daily maximum is 999999; otherwise it
        // shows the maximum minus the draws done.
        mLeftTimesBg.SetActive(mCurAcitvityData.PerDayMaxDrawCount != 999999);
        mDesc.text = mCurAcitvityData.desc;
        // Starts the countdown, which reschedules itself every second.
        CountDown();
        for (int i = 0; i < TotalCellsNum; ++i)
        {
            mAllRollCells[i].SetData(mCurAcitvityData.TurnplateItems[i]);
            mAllRollCells[i].ShowName(false);
        }
        RefreshView();
    }

    /// <summary>
    /// _Args[0] must be a ResType; an Rmb change recolors the exchange cost and refreshes the popup
    /// step buttons.
    /// </summary>
    private void RefreshViewByResUpdate(params object[] _Args)
    {
        ResType tempResType = (ResType)_Args[0];
        if (tempResType == ResType.Res_Rmb)
        {
            RefreshAddSubBtnInteractable();
            RefreshBuyWindow();
        }
    }

    /// <summary>
    /// Resets the wheel after a draw. Effects are copied out of the dictionary before they are
    /// destroyed, then the dictionary and the highlight are cleared so the next draw starts from an
    /// empty wheel.
    /// </summary>
    private void RefreshView()
    {
        List<PalaceHasGetCellIndexPair> tempValueList = new List<PalaceHasGetCellIndexPair>(mHasGetCellDic.Values);
        for (int i = 0; i < tempValueList.Count; ++i)
        {
            Object.Destroy(tempValueList[i].LightObj.gameObject);
        }
        mHasGetCellDic.Clear();

        mSelectLight.gameObject.SetActive(false);

        RefreshMyRecord();
        RefreshIntegralInfo();
        RefrshRollPanelInfo();
    }

    //倒计时
    private void CountDown()
    {
        // Timer callback. The Unity null check stops it once the window object is destroyed, and
        // removing before adding leaves only one pending timer when it is started again.
        if (this == null || gameObject == null)
        {
            return;
        }
        if (mCurAcitvityData == null)
        {
            return;
        }

        mCountDown.supportRichText = true;
        mCountDown.text = mCurAcitvityData.DurationTimeCountDownContent;

        TimerManager.RemoveTimer((System.Action)CountDown);
        TimerManager.AddTimer(1, (System.Action)CountDown);
    }

    private void RefreshMyRecord()
    {
        // This is the activity's own list, which AddRecordAward extends after each draw, so the
        // next RefreshView shows the new awards.
        mRecordlistData = mCurAcitvityData.Record;
        // The scroll list calls RefreshItem with a row transform and an index for each row it
        // shows.
        mMyRecordScrollList.StartUpdataDragInfo(mRecordlistData.Count, RefreshItem);
    }

    private void RefreshItem(Transform _Tran, int _Index)
    {
        ItemData tempItemData = mRecordlistData[_Index].GetAward;
        // Even indices get a transparent background and odd ones a brown tint, which stripes the
        // rows: index 0 is clear, index 1 is tinted.
        bool Odd = _Index % 2 == 0;
        if (Odd)
        {
            _Tran.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }
        else
        {
            _Tran.GetComponent<Image>().color = new Color32(137, 65, 42, 180);
        }
        // Row text is the item name and count; a count of 5 shows name*5.
        _Tran.Find("Left").GetComponent<Text>().text = tempItemData.name + "*" + tempItemData.count;
    }

    private void RefreshIntegralInfo()
    {
        mIntegralNum.text = mCurAcitvityData.OwnedIntegral.ToString();

        // Remaining draws for the day: a maximum of 50 with 12 done shows 38.
        mLeftTimes.text = (mCurAcitvityData.PerDayMaxDrawCount - mCurAcitvityData.CurHasDrawCount).ToString();
    }

    private void RefrshRollPanelInfo()
    {
        // These values are checked against the coin item count in OnDraw, so the buttons show coin
        // costs.
        mDrawOneCost.text = mCurAcitvityData.PerOnceDrawCostRmb.ToString();
        mDrawTenCost.text = mCurAcitvityData.PerTenDrawCostRmb.ToString();
        int tempOwnCount = BagManager.Inst.GetItemDataCountBySid(mPalaceCoinConfig.id);
        mCurOwnPalaceCoin.text = tempOwnCount.ToString();
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.PalaceTreasureActivityWindow);
    }

    //积分兑换
    private void OnIntegralShopBtn()
    {
        // An ended activity only shows a tip; otherwise the shop window gets the activity data and
        // a callback that refreshes the integral text on return.
        if (mCurAcitvityData.ActivityOver)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"));
            return;
        }
        CallBack tempCallBack = new CallBack(() =>
        {
            RefreshIntegralInfo();
        });
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.PalaceTreasureIntegralShopWindow, mCurAcitvityData, tempCallBack);
    }

    private void OnExchageBuyNumChange(string _InputString)
    {
        // Empty input becomes 0 and the clamp turns it into 1; typing 0 also gives 1, and the
        // two-character limit keeps typed values at 99 or below.
        int tempNowInputNum = string.IsNullOrEmpty(_InputString) ? 0 : GameUtils.Str2Int(_InputString);
        int tempEnd = Mathf.Clamp(tempNowInputNum, 1, 99);
        mExchageNowBuyCount = tempEnd;
        RefreshAddSubBtnInteractable();
        RefreshBuyWindow();
    }

    private void OnHintCancleBtn()
    {
        mHintWindow.SetActive(false);
    }

    /// <summary>
    /// Confirming the coin shortfall hint opens the exchange popup with the count reset to 1;
    /// RefreshExchageWindow binds its buttons before it is shown.
    /// </summary>
    private void OnHintSureBtn()
    {
        mHintWindow.SetActive(false);
        mExchageNowBuyCount = 1;
        RefreshExchageWindow();
        RefreshAddSubBtnInteractable();
        RefreshBuyWindow();
        mExchangeWindow.SetActive(true);
    }

    /// <summary>
    /// Runs each time the popup opens: it binds the popup buttons and fills both slots, the left
    /// with the item from mExchageLeftDataSID and the right with the coin item.
    /// </summary>
    private void RefreshExchageWindow()
    {
        GameUtils.JustAddOneButtonEvent(mExchangeCloseBtn, 
            () => 
            {
                mExchangeWindow.SetActive(false);
            });

        ItemConfig tempItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(mCurAcitvityData.mExchageLeftDataSID);
        mExchangeLeftItem.SetData(tempItemConfig);
        mExchangeLeftItem.ShowName(false);
        mExchangeRightItem.SetData(mPalaceCoinConfig);
        mExchangeRightItem.ShowName(false);
        mExchangeDesc.text = Lang.get("TreasurePalace_Tip5"
            , ColorTools.HandlerTextAddColorForquality(tempItemConfig.quality, tempItemConfig.name));

        GameUtils.JustAddOneButtonEvent(mExchangeSubBtn, OnExchangeWindowSubBtn);
        GameUtils.JustAddOneButtonEvent(mExchangeAddBtn, OnExchangeWindowAddBtn);
        GameUtils.JustAddOneButtonEvent(mExchangeMaxBtn, OnExchangeWindowMaxBtn);
        GameUtils.JustAddOneButtonEvent(mExchangeBuyBtn, OnExchangeWindowBuyBtn);
    }

    /// <summary>
    /// Writes the count back into the input so a clamped value replaces what was typed, then shows
    /// count times ExchageCostRmb, red when above the owned Rmb; 3 at 50 each shows 150.
    /// </summary>
    private void RefreshBuyWindow()
    {
        mExchangeBuyNum.text = mExchageNowBuyCount.ToString();
        // 99 has two characters, so the field accepts at most two.
        mExchangeBuyNum.characterLimit = 99.ToString().Length;
        int tempNeedRmb = mExchageNowBuyCount * mCurAcitvityData.ExchageCostRmb;
        Color32 tempCostColor = tempNeedRmb > PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb)
            ? Def.RedColor 
            : Def.YellowColor2;
        mExchangeNeedCost.text = ColorTools.HandlerTextAddColor(tempCostColor, tempNeedRmb.ToString());
    }

    /// <summary>
    /// The lower bound comes from RefreshAddSubBtnInteractable, which disables this button at 1.
    /// </summary>
    private void OnExchangeWindowSubBtn()
    {
        mExchageNowBuyCount--;
        RefreshAddSubBtnInteractable();
        RefreshBuyWindow();
    }

    /// <summary>
    /// The upper bound comes from the add button being disabled at 99.
    /// </summary>
    private void OnExchangeWindowAddBtn()
    {
        mExchageNowBuyCount++;
        RefreshAddSubBtnInteractable();
        RefreshBuyWindow();
    }

    private void OnExchangeWindowMaxBtn()
    {
        mExchageNowBuyCount = 99;
        RefreshAddSubBtnInteractable();
        RefreshBuyWindow();
    }

    private void RefreshAddSubBtnInteractable()
    {
        mExchangeSubBtn.interactable = mExchageNowBuyCount > 1;
        mExchangeAddBtn.interactable = mExchageNowBuyCount < 99;
    }

    //购买
    private void OnExchangeWindowBuyBtn()
    {
        // The cost is fixed before the request, so the local Rmb deduction in the callback uses
        // the count at the time of the click.
        if (mCurAcitvityData.ActivityOver)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"));
            return;
        }
        int nowCost = mExchageNowBuyCount * mCurAcitvityData.ExchageCostRmb;
        if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, nowCost, true))
        {
            // On reply the popup closes, Rmb is deducted locally, the award window shows the
            // bought coins, and RefrshRollPanelInfo re-reads the owned coin count.
            GameNetBase.getNet<ActivityNet>().PalaceTreasureExchageBuy(mCurAcitvityData.sid, mExchageNowBuyCount, (_Ret) =>
            {
                mExchangeWindow.SetActive(false);
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, nowCost);
                List<AwardData> tempRetAward = PlayerModel.Inst.ParseAward(_Ret, 2);
                RefreshBuyWindow();
                RefrshRollPanelInfo();
                GetAwardManager.Instance.ShowGetAwardWindow(tempRetAward);
            });
        }
    }

    //一次抽奖
    private void OnDrawOneBtn()
    {
        OnDraw(DrawTimesType.Once);
    }

    //十次抽奖
    private void OnDrawTenBtn()
    {
        OnDraw(DrawTimesType.Ten);
    }

    /// <summary>
    /// Checks run in order: draw in progress, activity over, no draws left, ten draws with fewer
    /// than ten left, not enough coins. With 7 left, Once passes and Ten shows Tip2; a coin
    /// shortfall opens the hint window instead of a float tip.
    /// </summary>
    private void OnDraw(DrawTimesType _DrawTyp)
    {
        if (mIsInDraw)
        {
            return;
        }
        if (mCurAcitvityData.ActivityOver)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"));
            return;
        }
        mCurDrawTyp = _DrawTyp;
        int tempDrawCount = (int)mCurDrawTyp;
        int tempLeftTimes = mCurAcitvityData.PerDayMaxDrawCount - mCurAcitvityData.CurHasDrawCount;
        if (tempLeftTimes <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip1"));
            return;
        }
        if (mCurDrawTyp == DrawTimesType.Ten && tempLeftTimes < tempDrawCount)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip2"));
            return;
        }

        // Once uses PerOnceDrawCostRmb and Ten uses PerTenDrawCostRmb; both are compared against
        // the coin item count.
        int tempNeedCost = _DrawTyp == DrawTimesType.Once ? mCurAcitvityData.PerOnceDrawCostRmb : mCurAcitvityData.PerTenDrawCostRmb;

        if (!BagManager.Inst.CheckItemCountEnough(mPalaceCoinConfig.id, tempNeedCost))
        {
            mHintWindow.SetActive(true);
            return;
        }

        int tempDrawTyp = (int)_DrawTyp;
        DrawTimesType tempType = _DrawTyp;

        // Set before the request so repeated clicks during the network wait are ignored.
        mIsInDraw = true;
        GameNetBase.getNet<ActivityNet>().PalaceTreasureDraw(mCurAcitvityData.sid, tempDrawTyp, (_IsSuc, _Ret) =>
        {
            if (_IsSuc)
            {
                // Counters are updated locally from the known cost and gains; a Ten draw with
                // PerDrawGetIntegral 5 adds 50 integral and 10 draws.
                BagManager.Inst.RemoveItemData(mPalaceCoinConfig.id, tempNeedCost);
                mCurAcitvityData.OwnedIntegral = mCurAcitvityData.OwnedIntegral + mCurAcitvityData.PerDrawGetIntegral * tempDrawTyp;
                mCurAcitvityData.CurHasDrawCount = mCurAcitvityData.CurHasDrawCount + tempDrawTyp;
                // Input is turned off for the animation and turned back on by the timer at its
                // end.
                EffectPositionModel.Inst.SetEventSystemState(false);
                // Reply value 0 holds the awards, and value 1 holds the won cell indices.
                ErlArray tempAwardErlArray = _Ret.Value[0] as ErlArray;
                ErlArray tempGetCellIndexErlArray = _Ret.Value[1] as ErlArray;
                mRetAward = PlayerModel.Inst.ParseAward(tempAwardErlArray, 2);
                mCurAcitvityData.AddRecordAward(mRetAward);
                mCurDrawGetCellIndex = new List<int>();
                for (int i = 0; i < tempGetCellIndexErlArray.Value.Length; ++i)
                {
                    mCurDrawGetCellIndex.Add(GameUtils.Str2Int(tempGetCellIndexErlArray.Value[i].getValueString()) - 1);//下多减1 lua从1开始 c#从0
                }
                // Emptied so the Once branch can Add the landing cell without a key clash.
                mHasGetCellDic.Clear();
                // The roll length is built from the last won cell, so the highlight stops on it.
                mTotalRollSteps = CalculateTotalRollStep(tempType, mCurDrawGetCellIndex[mCurDrawGetCellIndex.Count - 1]);
                StartCoroutine(StartRollTurnPlate());
            }
            else
            {
                mIsInDraw = false;
            }
        });
    }

    //转圈圈
    IEnumerator StartRollTurnPlate()
    {
        // Starts the highlight on cell 0. Each frame it then adds deltaTime, and once the wait
        // from CalCulateNeedWaitTime has passed it moves one cell, wrapping modulo 20, until
        // curWalkStep reaches mTotalRollSteps.
        int curWalkStep = 0;
        float waitTime = 0;
        float needWaitTime = 0;
        needWaitTime = CalCulateNeedWaitTime(curWalkStep);
        mSelectLight.SetParent(mAllRollCells[curWalkStep].transform, false);
        mSelectLight.localPosition = new Vector3(0, -5, 0);
        mSelectLight.gameObject.SetActive(true);
        GameAudioManager.Inst.PlaySoundWithConfigID(10006);
        yield return null;
        while (true)
        {
            waitTime += Time.deltaTime;
            if (waitTime >= needWaitTime)
            {
                waitTime = 0;
                curWalkStep++;
                // Step 43 lands on cell 3.
                int tempCurIndex = curWalkStep % TotalCellsNum;
                mSelectLight.SetParent(mAllRollCells[tempCurIndex].transform, false);
                mSelectLight.localPosition = new Vector3(0, -5, 0);
                GameAudioManager.Inst.PlaySoundWithConfigID(10006);
                mSelectLight.sizeDelta = GetLightSize(CellLightType.Roll, tempCurIndex);
                needWaitTime = CalCulateNeedWaitTime(curWalkStep);

                // Ten draws light won cells as the highlight passes. Lap n, from step / 20, checks
                // results 3n to 3n+2, capped at the result count; with 10 results, laps 0 to 2
                // take three each and lap 3 takes the tenth, where the roll also stops.
                if (mCurDrawTyp == DrawTimesType.Ten)
                {
                    int tempNowFlag = curWalkStep / TotalCellsNum;
                    int tempMaxIndex = (tempNowFlag + 1) * 3;
                    tempMaxIndex = tempMaxIndex > mCurDrawGetCellIndex.Count ? mCurDrawGetCellIndex.Count : tempMaxIndex;
                    for (int i = tempNowFlag * 3; i < tempMaxIndex; ++i)
                    {
                        if (tempCurIndex == mCurDrawGetCellIndex[i])
                        {
                            // A repeat hit on a cell raises its count and writes X plus the count
                            // into its Writing text; the first hit only adds the effect, with a
                            // count of 1.
                            if (mHasGetCellDic.ContainsKey(tempCurIndex))
                            {
                                mHasGetCellDic[tempCurIndex].TotalCount++;
                                mHasGetCellDic[tempCurIndex].LightObj.Find("Writing").GetComponent<Text>().text = "X" + mHasGetCellDic[tempCurIndex].TotalCount;
                            }
                            else
                            {
                                // Cells in mBigIndex get the big effect prefab, and the others get
                                // the small one.
                                bool tempIsBig = mBigIndex.Contains(tempCurIndex);
                                GameObject tempPrefab = tempIsBig ? mBigEffect : mSmallEffect;
                                GameObject tempGo = GameUtils.addChild(tempPrefab, mAllRollCells[tempCurIndex].transform);
                                tempGo.transform.localPosition = new Vector3(0, -5, 0);
                                mHasGetCellDic.Add(tempCurIndex, new PalaceHasGetCellIndexPair(tempGo.transform));
                            }
                        }
                    }
                }

                // The total is whole laps plus the last index, so the final cell is that index; 60
                // + 7 for a Ten draw ends on cell 7.
                if (curWalkStep >= mTotalRollSteps)
                {
                    // Once draws mark the cell only on stopping; a cell other than the result is
                    // logged but still marked.
                    if (mCurDrawTyp == DrawTimesType.Once)
                    {
                        if (tempCurIndex != mCurDrawGetCellIndex[0])
                        {
                            Log.Error("palace data is error!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                        }
                        bool tempIsBig = mBigIndex.Contains(tempCurIndex);
                        GameObject tempPrefab = tempIsBig ? mBigEffect : mSmallEffect;
                        GameObject tempGo = GameUtils.addChild(tempPrefab, mAllRollCells[tempCurIndex].transform);
                        tempGo.transform.localPosition = new Vector3(0, -5, 0);
                        mHasGetCellDic.Add(tempCurIndex, new PalaceHasGetCellIndexPair(tempGo.transform));
                    }
                    // After 0.8 s the wheel is reset, the awards are shown and input is restored;
                    // after another 0.8 s draws are allowed again.
                    TimerManager.AddTimer(0.8f, () =>
                    {
                        RefreshView();
                        GetAwardManager.Instance.ShowGetAwardWindow(mRetAward, null, null, false, 1);
                        EffectPositionModel.Inst.SetEventSystemState(true);
                        TimerManager.AddTimer(0.8f, () =>
                        {
                            mIsInDraw = false;
                        }, true);
                    }, true);

                    break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// The pair comes from the light type and the column from whether the cell is in mBigIndex:
    /// Roll on cell 6 gives entry 0, and HighLight on cell 3 gives entry 3.
    /// </summary>
    private Vector2 GetLightSize(CellLightType _LightType, int _Index)
    {
        int tempRetIndex = 0;
        bool tempIsBig = mBigIndex.Contains(_Index);
        tempRetIndex = (int)_LightType * 2 + (tempIsBig ? 0 : 1);
        return mAllLight[tempRetIndex];
    }

    /// <summary>
    /// Wait before the next step. With the defaults and a total of 45, step 0 waits 0.5, step 1
    /// waits 0.35 and steps 2 to 39 wait 0.2. Step 40 waits 0.4, and the wait rises 0.2 per step to
    /// 1.2 at step 44.
    /// </summary>
    private float CalCulateNeedWaitTime(int _CurWalkStep)
    {
        return mStartRollTime
             - (_CurWalkStep >= mSpeedStep ? mSpeedStep : _CurWalkStep) * mSpeedCapacity
             + ((mTotalRollSteps - _CurWalkStep <= mSlowStep) ? (_CurWalkStep + mSlowStep - mTotalRollSteps) : 0) * mSlowCapacity;
    }

    /// <summary>
    /// Once draws run one lap plus the index for cells 8 and up and two laps plus the index
    /// otherwise, so a roll is never shorter than 28 steps; Ten draws run three laps plus the
    /// index. A Once draw ending on 5 takes 45 steps, and one ending on 12 takes 32.
    /// </summary>
    private int CalculateTotalRollStep(DrawTimesType _DrawType, int _LastIndex)
    {
        int tempRetNumber = 0;
        if (_DrawType == DrawTimesType.Once)
        {
            if (_LastIndex >= 8)
            {
                tempRetNumber = TotalCellsNum + _LastIndex;
            }
            else
            {
                tempRetNumber = TotalCellsNum * 2 + _LastIndex;
            }
        }
        else if (_DrawType == DrawTimesType.Ten)
        {
            tempRetNumber = TotalCellsNum * 3 + _LastIndex;
        }
        return tempRetNumber;
    }

    /// <summary>
    /// Drops the resource listener added in Initialization.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshViewByResUpdate);
    }
}

/// <summary>
/// Holds one cell's won effect; the constructor raises TotalCount from 0 to 1 for the hit that
/// created it.
/// </summary>
public class PalaceHasGetCellIndexPair
{
    public Transform LightObj;
    public int TotalCount;

    public PalaceHasGetCellIndexPair(Transform _Light)
    {
        LightObj = _Light;
        TotalCount++;
    }
}

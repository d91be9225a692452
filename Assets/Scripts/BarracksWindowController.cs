/*
 * Runs the barracks recruit window. Initialization finds each widget by its child path, wires
 * button, slider and input listeners, subscribes to global events through SetEvent and then calls
 * RefreshView. RefreshView chooses between two panels from BarracksModel.Inst.IsRecruit. With no
 * recruit running, the "Before" panel lets the player pick a count, and RefreshCost prices it.
 * With a recruit running, the "After" panel shows progress, and a one-second timer keeps calling
 * RefreshPBH to update it. The chooseCount field is shared: the slider and the input write it, and
 * the recruit buttons and RefreshCost read it. OnDestroy undoes the timer and every subscription
 * that SetEvent made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;

public class BarracksWindowController : GuiTreeController
{
    /// <summary>
    /// Only one of beforePanel and afterPanel is active at a time; RefreshView toggles them from
    /// IsRecruit.
    /// </summary>
    private Transform beforePanel;
    private Transform afterPanel;
    private Transform InfoPanel;
    private AorRawImage imgBg;
    private AorButton m_close;
    private AorButton rightBtn;
    private AorButton leftBtn;
    private AorButton afterRightBtn;
    private AorButton afterLeftBtn;
    private AorButton afterItemSpeedBtn;

    private Text buildingName;
    private Text buildingLv;

    private AorImage costItemImage;
    private Text costItemLabel;
    private Text costTimeLabel;
    private Text costRmbLabel;

    private Text surplusTimeLabel;
    private Text surplusTimeCostLabel;
    private Text afterLeftBtnWriting;
    private Text maxChooseCount;

    /// <summary>
    /// Holds the Text1..Text4 labels in that order; RefreshView writes indices 0, 1 and 3.
    /// </summary>
    private List<Text> infoTrans;
    private Text recruitingTip;
    private Slider slider;//招募兵数量滑动条
    private Slider slider_Time;
    private AorInputField nowChooseCountInput;
    /// <summary>
    /// Number of soldiers currently selected; SliderValueChange sets it. The server callbacks below
    /// read it when they run, not as a copy taken at click time.
    /// </summary>
    private int chooseCount;

    protected override void Initialization()
    {
        base.Initialization();
        // Every Find path must match the prefab hierarchy; if a child is missing, Find returns
        // null and the following GetComponent call throws.
        Transform wind = transform.Find("Window#");

        buildingName = wind.Find("Background/Txt_Title").GetComponent<Text>();
        buildingLv = wind.Find("Lv/Txt_Level").GetComponent<Text>();
        buildingName.text = BuildingManager.Inst.GetBuildingName(BuildingSID.Barrack);
        buildingLv.text = Lang.get("Common_Level", BarracksModel.Inst.Data.LV);
        imgBg = wind.Find("Background/Barrack_Image").GetComponent<AorRawImage>();
        imgBg.LoadImage("Textures/bg/Bg_Barrack");

        beforePanel = wind.transform.Find("Before");
        leftBtn = beforePanel.Find("leftBtn").GetComponent<AorButton>();
        leftBtn.onClick.AddListener(LeftBtnClick);
        // The instant pay-to-finish button is hidden whenever CrossBattleModel.Inst.IsInServer is
        // true.
        leftBtn.gameObject.SetActive(!CrossBattleModel.Inst.IsInServer);

        rightBtn = beforePanel.Find("rightBtn").GetComponent<AorButton>();
        rightBtn.onClick.AddListener(RightBtnClick);
        slider = beforePanel.Find("Slider").GetComponent<Slider>();

        costItemImage = beforePanel.Find("costItem/Image").GetComponent<AorImage>();
        costItemLabel = beforePanel.Find("costItem/SumNum").GetComponent<Text>();
        costTimeLabel = beforePanel.Find("rightBtn/Cost").GetComponent<Text>();
        costRmbLabel = beforePanel.Find("leftBtn/Cost").GetComponent<Text>();

        nowChooseCountInput = beforePanel.Find("chooseCount/InputField").GetComponent<AorInputField>();
        // onEndEdit fires once editing ends, not per keystroke; the handler clamps the typed value
        // and pushes it into the slider.
        nowChooseCountInput.onEndEdit.AddListener(OnChooseCountFiledChange);
        maxChooseCount = beforePanel.Find("chooseCount/SumNum").GetComponent<Text>();

        afterPanel = wind.transform.Find("After");
        m_close = wind.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);
        afterRightBtn = afterPanel.Find("Btn_Cancel").GetComponent<AorButton>();
        afterRightBtn.onClick.AddListener(AfterRightBtnClick);
        afterLeftBtn = afterPanel.Find("Btn_UpgradeImmediate").GetComponent<AorButton>();
        afterLeftBtn.onClick.AddListener(AfterLeftBtnClick);
        afterItemSpeedBtn = afterPanel.Find("Btn_UpgradeItemSpeed").GetComponent<AorButton>();
        afterItemSpeedBtn.onClick.AddListener(AfterItemSpeedBtnClick);
        slider_Time = afterPanel.Find("Slider").GetComponent<Slider>();
        surplusTimeLabel = afterPanel.Find("surplusTime").GetComponent<Text>();
        surplusTimeCostLabel = afterPanel.Find("Btn_UpgradeImmediate/Cost").GetComponent<Text>();
        afterLeftBtnWriting = afterPanel.Find("Btn_UpgradeImmediate/Text").GetComponent<Text>();
        recruitingTip = afterPanel.Find("Tip").GetComponent<Text>();

        InfoPanel = wind.transform.Find("infoPanel/InfoGrid");
        infoTrans = new List<Text>();
        for (int i = 1; i <= 4; ++i)
        {
            Text label = GameUtils.GetChild<Text>(InfoPanel, string.Format("Text{0}", i), true);
            infoTrans.Add(label);
        }
        AorButton goBtn = GameUtils.GetChild<AorButton>(wind, "infoPanel/Btn_Go", true);
        // Navigates to the Invalides building only when at least one soldier is wounded; otherwise
        // it shows a floating tip and stays here.
        goBtn.onClick.AddListener(() =>
        {
            if (InvalidesModel.Inst.Data.NowWoundedCount <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Invalides_Tip3"), 0.5f, 0f);
                return;
            }

            FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Invalides);
        });
        // Subscriptions are made before the first RefreshView, which may start the RefreshPBH
        // timer.
        SetEvent();
        RefreshView();
        // Resets a static flag on AorButton, so it affects every AorButton and not just this
        // window's.
        AorButton.IsDisableAllBtn = false;

        // Plays the same sound config that RightBtnClick plays when a recruit starts.
        if (BarracksModel.Inst.IsRecruit)
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(24);
        }
    }

    /// <summary>
    /// Each AddEvent here must be matched by a RemoveEvent with the same handler in OnDestroy, or
    /// the destroyed window stays subscribed.
    /// </summary>
    private void SetEvent()
    {
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.Barracks_Update, OnQueueOver);
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueOver);
        YKApplication.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
    }

    /// <summary>
    /// 初始化滑块数值变化
    /// </summary>
    private void InitSlider()
    {
        slider.minValue = 0.0f;
        slider.maxValue = BarracksModel.Inst.Data.CanRecruitNum;
        slider.wholeNumbers = true;
        int count = BarracksModel.Inst.Data.GetCurrentUseItemCanRecruitCount();
        // Default is the smaller of the item-affordable count and CanRecruitNum: a count of 250
        // with a max of 200 gives 200, and a count of 50 gives 50.
        float defaultValue = count >= BarracksModel.Inst.Data.CanRecruitNum ? slider.maxValue : count;
        slider.value = defaultValue;
        // Called directly because the listener is attached only below. Replacing onValueChanged
        // with a new SliderEvent drops earlier listeners, so repeated InitSlider calls do not
        // stack handlers.
        SliderValueChange(defaultValue);//直接调用更新cost
        slider.onValueChanged = new Slider.SliderEvent();
        slider.onValueChanged.AddListener(SliderValueChange);
    }

    /// <summary>
    /// Refreshes only for relevant events. With no arguments, as in Barracks_Update, it always
    /// refreshes. If the first argument is BuildingUpgrade, it refreshes only when the second
    /// argument is 32401. If it is Formation, it refreshes. Any other type returns.
    /// </summary>
    private void OnQueueOver(params object[] objs)
    {
        if (objs != null && objs.Length > 0)
        {
            MSGQueueType type = (MSGQueueType)objs[0];
            if (type == MSGQueueType.BuildingUpgrade)
            {
                long sid = (long)objs[1];
                if (sid != 32401)
                {
                    return;
                }
            }
            else if (type != MSGQueueType.Formation)
            {
                return;
            }
        }

        RefreshView();
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
    }

    private void OnReceiveVipFreeReachUpdate(params object[] args)
    {
        // Assumes args[0] exists and is an MSGQueueType.
        MSGQueueType type = (MSGQueueType)args[0];
        if (type == MSGQueueType.Barrack)
        {
            RefreshView();
        }
    }

    /// <summary>
    /// 关闭
    /// </summary>
    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BarracksWindow);
    }

    /// <summary>
    /// 滑动条数值变化
    /// </summary>
    private void SliderValueChange(float value)
    {
        // The cast truncates, but wholeNumbers on the slider keeps the value integral.
        chooseCount = (int)value;
        RefreshCost();
    }

    /// <summary>
    /// 花费钻石立即招募
    /// </summary>
    private void LeftBtnClick()
    {
        // Checks run in order: storage limit (tip), recruit already running (silent), then a zero
        // count (tip).
        if (BarracksModel.Inst.IsBeyondStorageLimit)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip5"), 0.5f, 0f);
            return;
        }

        if (BarracksModel.Inst.IsRecruit)
        {
            return;
        }

        if (chooseCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip4"), 0.5f, 0f);
            return;
        }

        List<ItemData> costList = BarracksModel.Inst.Data.CalcCostItemWithNum(chooseCount);
        long costTime = BarracksModel.Inst.Data.CalcCostTimeWithNum(chooseCount);
        // The premium price covers both the recruit time and the item cost; if the player cannot
        // afford it, nothing more happens here.
        int rmb = GameUtils.GetTimeAndResChangeRmb(costTime, costList);
        if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, rmb))
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp2", rmb, Lang.get("Barrack_Summon")), Lang.get("Common_Title"), string.Empty, btn =>
            {
                // Passes flag 1 here, where RightBtnClick passes 0. On this path the callback
                // finishes the recruit locally through RecruitOver instead of queueing it.
                GameNetBase.getNet<BuildingNet>().BarrackRecruit(32401, chooseCount, 1, startTime =>
                {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, rmb);
                    BarracksModel.Inst.RecruitOver(chooseCount);

                    RefreshView();
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                    // This window also listens to Barracks_Update, so OnQueueOver runs with no
                    // arguments and refreshes once more.
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Barracks_Update);
                });
            });
        }
    }

    /// <summary>
    /// 消耗资源招募
    /// </summary>
    private void RightBtnClick()
    {
        if (BarracksModel.Inst.IsBeyondStorageLimit)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip5"), 0.5f, 0f);
            return;
        }

        if (chooseCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip4"), 0.5f, 0f);
            return;
        }

        if (!BarracksModel.Inst.IsRecruit)
        {
            List<ItemData> costList = BarracksModel.Inst.Data.CalcCostItemWithNum(chooseCount);
            // Cross-server play keeps a protected reserve. Example: with 1000 owned, a cost of 600
            // and a reserve of 500, 400 would remain, which is below 500. The recruit is refused,
            // and the slider drops to the count affordable with 500. If only 300 are owned,
            // filterMax floors at 0.
            if (CrossBattleModel.Inst.IsInServer)
            {
                // Only costList[0] is checked, so the list must be non-empty and its first entry
                // is treated as a coin resource type.
                long haveNum = PlayerModel.Inst.GetCoinCount((ResType)costList[0].sid);
                long forage = CrossBattleSeasonModel.Instance.GetProtectForageNum();
                bool isFilter = false;
                if (haveNum - costList[0].count < forage)
                {
                    isFilter = true;
                }

                if (isFilter)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CrossBattleProtectForage", forage), 0.5f, 0f);

                    long filterMax = (haveNum - forage) >= 0 ? (haveNum - forage) : 0;
                    int maxCount = BarracksModel.Inst.Data.GetCanRecruitCountByNum((int)filterMax);
                    // Setting slider.value fires onValueChanged, so SliderValueChange updates
                    // chooseCount and the cost labels.
                    slider.value = maxCount;
                    return;
                }
            }

            // Returns here when the items are short; this method shows nothing in that case.
            if (!BagManager.Inst.CheckItemCountEnough(costList))
            {
                return;
            }

            GameNetBase.getNet<BuildingNet>().BarrackRecruit(32401, chooseCount, 0, msg =>
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(24);
                // Items are deducted locally only after the server accepts the recruit.
                BagManager.Inst.RemoveItemData(costList);

                MSGQueueItemData queue = new MSGQueueItemData();
                queue.QueueType = MSGQueueType.Barrack;
                queue.DisplayTitle = Lang.get("Barrack_Tip2");
                // The queue's SID carries the recruit count, which RefreshPBH later shows in the
                // tip.
                queue.SID = chooseCount;
                // The reply must be an ErlArray whose first two values hold the start and need
                // times as integer strings; Int32.Parse throws on anything else.
                ErlArray erlArray = msg as ErlArray;
                queue.StartTime = System.Int32.Parse(erlArray.Value[0].getValueString());
                queue.NeedTime = System.Int32.Parse(erlArray.Value[1].getValueString());

                MSGQuequeManager.Inst.AddToMSGQueue(queue);

                RefreshView();
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_StartSummon"), 0.5f, 0f);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
            });
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip1"), 0.5f, 0f);
        }
    }

    /// <summary>
    /// 取消招募
    /// </summary>
    private void AfterRightBtnClick()
    {
        if (!BarracksModel.Inst.IsRecruit)
        {
            return;
        }

        PopViewManager.Instance.ShowConfirmView(Lang.get("Barrack_Cancel_Tip"), "", "", btn =>
        {
            // Checks IsRecruit again because the recruit may finish while the confirm dialog is
            // open.
            if (!BarracksModel.Inst.IsRecruit)
            {
                return;
            }

            MSGQuequeManager.Inst.CancleQueue(BarracksModel.Inst.GetQueueBarracks.QueueType, BarracksModel.Inst.GetQueueBarracks.SID, -1, () =>
            {
                RefreshView();
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
            });
        }, null, BarracksModel.Inst.GetQueueBarracks.StartTime + BarracksModel.Inst.GetQueueBarracks.NeedTime);
    }

    /// <summary>
    /// 加速
    /// </summary>
    private void AfterLeftBtnClick()
    {
        // During the guide, the speed-up runs with no confirmation dialog.
        if (GuideView.Inst.IsInGuide())
        {
            BarracksModel.Inst.AfterLeftBtnClick(_IsSucess =>
            {
                if (_IsSucess)
                {
                    RefreshView();
                }
            });
        }
        else
        {
            // The confirm message reuses the cost text that RefreshPBH last put on the label, so
            // both show the same price.
            PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp2", surplusTimeCostLabel.text.Trim(), Lang.get("Barrack_Summon")), Lang.get("Common_Title"), string.Empty, btn =>
            {
                BarracksModel.Inst.AfterLeftBtnClick(_IsSucess =>
                {
                    if (_IsSucess)
                    {
                        RefreshView();
                    }
                });
            });
        }
    }

    private void AfterItemSpeedBtnClick()
    {
        FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.Barrack, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingFunction);
    }
    /// <summary>
    /// 刷新界面
    /// </summary>
    public void RefreshView()
    {
        if (CrossBattleModel.Inst.IsInServer)
        {
            // Hidden in cross-server mode; nothing in this method turns it back on.
            afterItemSpeedBtn.gameObject.SetActive(false);
        }

        bool isRecruit = BarracksModel.Inst.IsRecruit;
        beforePanel.gameObject.SetActive(!isRecruit);
        afterPanel.gameObject.SetActive(isRecruit);

        if (isRecruit)
        {
            RefreshPBH();  //增加1秒调用1次驱动自己，避免时间没到期收不到通知
            TimerManager.AddTimer(1, RefreshPBH);
        }
        else
        {
            TimerManager.RemoveTimer(RefreshPBH);

            // InitSlider then overwrites this value through SliderValueChange with the slider's
            // default.
            chooseCount = (BarracksModel.Inst.Data.CanRecruitNum > 0) ? 1 : 0;
            InitSlider();
            RefreshCost();
        }

        buildingLv.text = Lang.get("Common_Level", BarracksModel.Inst.Data.LV);
        // RefrsehInfoLabel formats each line as "name:value", for example "capacity:120/500".
        RefrsehInfoLabel(infoTrans[0], Lang.get("Barrack_Capacity"), BarracksModel.Inst.Data.TotalSoldierCount + "/" + BarracksModel.Inst.NowLvConfig.countLimit.ToString());
        RefrsehInfoLabel(infoTrans[1], Lang.get("Barrack_EnableSummomNum"), BarracksModel.Inst.NowLvConfig.recruitOnceLimit.ToString());
        RefrsehInfoLabel(infoTrans[3], Lang.get("Barrack_Injured"), InvalidesModel.Inst.Data.NowWoundedCount.ToString());
    }

    /// <summary>
    /// 刷新投入资源显示
    /// </summary>
    public void RefreshCost()
    {
        nowChooseCountInput.text = chooseCount.ToString();
        string maxVal = BarracksModel.Inst.Data.CanRecruitNum.ToString();//最大数
        maxChooseCount.text = string.Format("/{0}", maxVal);
        // Limits typing to the digit count of the max: with a max of 200, up to 3 digits fit, so
        // 999 can be typed and is then clamped in OnChooseCountFiledChange.
        nowChooseCountInput.characterLimit = maxVal.Length;

        var costList = BarracksModel.Inst.Data.CalcCostItemWithNum(chooseCount);
        long costTime = BarracksModel.Inst.Data.CalcCostTimeWithNum(chooseCount);

        // Only the first cost item is displayed.
        costItemImage.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)costList[0].sid));
        string numStr = costList[0].count.ToString();
        bool isEnough = PlayerModel.Inst.CheckCoinEnough((ResType)costList[0].sid, costList[0].count, false);
        bool isFilter = false;
        if (CrossBattleModel.Inst.IsInServer)
        {
            long haveNum = PlayerModel.Inst.GetCoinCount((ResType)costList[0].sid);
            if (haveNum - costList[0].count < CrossBattleSeasonModel.Instance.GetProtectForageNum())
            {
                isFilter = true;
            }
        }
        // The amount turns red if the player cannot afford it, or if paying would break the
        // cross-server protected reserve.
        if (!isEnough || isFilter)
        {
            numStr = ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, numStr);
        }
        costItemLabel.text = numStr;

        costTimeLabel.text = Lang.get("Common_CostTime", GameUtils.ConvertSecondSTo_h_m_s(costTime));

        string picString = BriefTextPicHandler.GetPicString(ItemData.GetNewItemData(90101));
        // Shows the premium price for finishing this count instantly, from both its time and its
        // items.
        costRmbLabel.text = picString + GameUtils.GetTimeAndResChangeRmb(costTime, costList);
        BriefTextPicHandler.ShowLabel(costRmbLabel);
    }

    /// <summary>
    /// 刷新时间进度条
    /// </summary>
    public void RefreshPBH()
    {
        // Returns early when no barracks queue entry exists, since the timer can fire after the
        // recruit ends.
        if (BarracksModel.Inst.GetQueueBarracks == null)
        {
            return;
        }

        MSGQueueItemData info = BarracksModel.Inst.GetQueueBarracks;
        // Progress counts both elapsed time and time already cut by speed-ups: origin 100, need 80
        // and spent 30 give (30 + 20) / 100 = 0.5.
        slider_Time.value = (info.SpendTime + (info.OriginNeedTime - info.NeedTime)) / (float)info.OriginNeedTime;
        surplusTimeLabel.text = GameUtils.ConvertSecondSTo_h_m_s(info.LeftTime);

        string picString = BriefTextPicHandler.GetPicString(ItemData.GetNewItemData(90101));
        // When the VIP free speed-up applies and the time left is within the free window, the cost
        // is hidden and the button reads "free". Example: a window of 300 with 200 left is free.
        surplusTimeCostLabel.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Barrack) || info.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
        afterLeftBtnWriting.text = (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Barrack) && info.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime) ? Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
        surplusTimeCostLabel.text = picString + GameUtils.GetTimeAndResChangeRmb(info.LeftTime);
        BriefTextPicHandler.ShowLabel(surplusTimeCostLabel);

        recruitingTip.text = Lang.get("Barrack_RecruitingTip", info.SID);
    }

    private void RefrsehInfoLabel(Text _txt, string _name, string _value)
    {
        _txt.text = string.Format("{0}:{1}", _name, _value);
    }

    private void OnChooseCountFiledChange(string str)
    {
        // Empty input becomes 0, and the value is clamped to 0..CanRecruitNum, so "500" with a max
        // of 200 becomes 200.
        int count = string.IsNullOrEmpty(str) ? 0 : GameUtils.Str2Int(str);
        int finalCount = Mathf.Clamp(count, 0, BarracksModel.Inst.Data.CanRecruitNum);
        nowChooseCountInput.text = finalCount.ToString();
        // Setting the slider fires SliderValueChange, which updates chooseCount and RefreshCost;
        // when the value is unchanged, nothing needs to update.
        if (slider.value != finalCount)
        {
            slider.value = finalCount;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the progress timer and removes the four subscriptions that SetEvent added, with
        // the same handlers.
        TimerManager.RemoveTimer(RefreshPBH);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.Barracks_Update, OnQueueOver);
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueOver);
        YKApplication.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
    }
}

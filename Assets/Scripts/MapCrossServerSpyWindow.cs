/*
 * Runs the cross-server spy recruitment window. OnAwake caches the controls under "Window#" and
 * wires the buttons, the slider and the input field. Initialization seeds the chosen count from
 * the model, draws everything once, then subscribes to queue-change and refresh events; OnDestroy
 * removes both subscriptions. RefreshView redraws the queue list and the info texts. It then shows
 * either the "before" panel, for choosing a count and seeing its cost when no recruitment is
 * running, or the "after" panel with progress and cancel while one is running. The count flows
 * from the input field to the slider, then to currRecruitNum, then to RefreshCost. The recruit
 * button checks limits and resources, sends the request, and on reply updates the bag and the
 * model and redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;

public class MapCrossServerSpyWindow : MonoSwitch
{
    private AorButton closeBtn;
    private MyScrollList myScrollList;
    private AorRawImage rawImage;

    //基础信息
    private Text infoText1;
    private Text infoText2;
    private Text infoText3;
    private Text infoText4;

    //使用预计招募信息
    private Transform beforePanel;

    [System.Obsolete("当前版本暂不用")]
    private AorButton leftBtn;
    private AorButton rightBtn;
    private Slider beforeSlider;
    private AorInputField numInputField;
    private Text maxNumText;
    private AorImage costIcon;
    private Text costText;
    private Text costTimeText;

    //正在招募信息
    private Transform afterPanel;
    private Slider afterSlider;
    private AorButton cancelBtn;
    private Text timeText;
    private Text tipText;

    /// <summary>
    /// Count chosen for the next recruitment; it is set from the slider in
    /// OnBeforeSliderValueChange and clamped to the allowed range in RefreshBeforePanel.
    /// </summary>
    private int currRecruitNum;
    private const string ImagePatch = "Textures/bg/Bg_Barrack";
    public override void OnAwake()
    {
        base.OnAwake();

        // Every control below is found relative to this "Window#" child.
        Transform trans = base.transform.Find("Window#");

        //Init UI
        closeBtn = trans.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);
        rawImage = trans.Find("Background/Bg/RawImage").GetComponent<AorRawImage>();

        // infoPanel
        Transform infoTrans = trans.Find("infoPanel/InfoGrid");
        infoText1 = infoTrans.Find("Text1").GetComponent<Text>();
        infoText2 = infoTrans.Find("Text2").GetComponent<Text>();
        infoText3 = infoTrans.Find("Text3").GetComponent<Text>();
        infoText4 = infoTrans.Find("Text4").GetComponent<Text>();
        // 使用预计招募信息
        beforePanel = trans.Find("Before");
        leftBtn = beforePanel.Find("leftBtn").GetComponent<AorButton>();

        rightBtn = beforePanel.Find("rightBtn").GetComponent<AorButton>();
        rightBtn.onClick.AddListener(OnRecruitBtnClick);
        costTimeText = rightBtn.transform.Find("Cost").GetComponent<Text>();

        beforeSlider = beforePanel.Find("Slider").GetComponent<Slider>();
        beforeSlider.onValueChanged.AddListener(OnBeforeSliderValueChange);
        numInputField = beforePanel.Find("chooseCount/InputField").GetComponent<AorInputField>();
        // The count is only applied when editing ends, not on every keystroke.
        numInputField.onEndEdit.AddListener(OnChooseCountFiledChange);
        maxNumText = beforePanel.Find("chooseCount/SumNum").GetComponent<Text>();

        costIcon = beforePanel.Find("costItem/Image").GetComponent<AorImage>();
        costText = beforePanel.Find("costItem/SumNum").GetComponent<Text>();

        afterPanel = trans.Find("After");
        afterSlider = afterPanel.Find("Slider").GetComponent<Slider>();
        cancelBtn = afterPanel.Find("Btn_Cancel").GetComponent<AorButton>();
        cancelBtn.onClick.AddListener(OnRecruitCancelBtnClick);
        timeText = afterPanel.Find("surplusTime").GetComponent<Text>();
        tipText = afterPanel.Find("Tip").GetComponent<Text>();

        myScrollList = trans.Find("QueueList").GetComponent<MyScrollList>();

        rawImage.LoadImage(ImagePatch);

    }

    public void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapCrossServerSpyWindow);
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Seeded before RefreshView so that RefreshBeforePanel clamps it and shows it on the
        // slider.
        currRecruitNum = MapCrossServerSpyModel.Inst.GetCurrentUseItemCanRecruitCount();

        RefreshView();

        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueChange);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshCrossServerSpyWindow, RefreshView);
    }

    private void OnQueueChange(params object[] args)
    {
        // args[0] must be a MSGQueueType; only the three spy-related queues cause a redraw, and
        // other queue changes are ignored.
        switch ((MSGQueueType)args[0])
        {
            case MSGQueueType.MapSpyQueue:
            case MSGQueueType.MapSpyRecruitQueue:
            case MSGQueueType.MapSpyStationQueue:
                RefreshView();
                break;
        }
    }

    //刷新逻辑区
    private void RefreshView(params object[] args)
    {
        // Guards against a call arriving after the window's object is destroyed, using Unity's
        // overloaded null check.
        if (this == null)
        {
            return;
        }

        RefreshListPanel();
        RefreshInfoPanel();

        MSGQueueItemData _quedata = MapCrossServerSpyModel.Inst.GetCurrSpyRecruitQueueData();
        bool isRecruiting = _quedata != null;
        // The before panel shows only when no recruit queue exists; RefreshAfterPanel shows its
        // panel only when one does, so exactly one of the two is visible.
        beforePanel.gameObject.SetActive(!isRecruiting);
        if (!isRecruiting)
        {
            RefreshBeforePanel();
        }

        RefreshAfterPanel(_quedata);
    }

    //刷新列表Item
    private void RefreshListPanel()
    {
        //派遣队列
        List<int> spyStationList = new List<int>(MapCrossServerSpyModel.Inst.SpyStationgDic.Keys);
        int nowTime = TimeKit.GetSecondTime();
        // Keeps only stations whose stored time is still later than the current time in seconds,
        // dropping expired ones.
        spyStationList = spyStationList.FindAll(value => MapCrossServerSpyModel.Inst.SpyStationgDic[value] > nowTime);
        //侦查队列
        List<MSGQueueItemData> _quedata = MapCrossServerSpyModel.Inst.GetCurrSpyQueueData();
        //最大数量
        int maxNum = MapCrossServerSpyModel.Inst.GetMaxQueueMaxNum();

        // Rows are ordered as live stations, then spy-queue entries, then idle slots; with 1
        // station and 2 queue entries, index 0 is the station, indexes 1–2 use queue entries 0–1
        // (index minus station count), and higher indexes are idle.
        myScrollList.StartUpdataDragInfo(maxNum, (_trans, index) =>
        {
            if (index < spyStationList.Count)
            {
                _trans.GetComponent<MapCrossServerSpyItem>().RefreshData(spyStationList[index], index);
            }
            else if (index - spyStationList.Count < _quedata.Count)
            {

                _trans.GetComponent<MapCrossServerSpyItem>().RefreshData(_quedata[index - spyStationList.Count].Arg as MapArmyData, index);
            }
            else
            {
                _trans.GetComponent<MapCrossServerSpyItem>().RefreshDefaultData(index);
            }
        });
    }

    //刷新信息区
    private void RefreshInfoPanel()
    {
        MapCrossServerSpyModel model = MapCrossServerSpyModel.Inst;
        infoText1.text = Lang.get("SpyWindow_Info_1", model.TotalSpyNum, model.GetSpyMaxNum());
        infoText2.text = Lang.get("SpyWindow_Info_2", model.GetSpyRecruitOnceLimit());
        infoText3.text = Lang.get("SpyWindow_Info_3", model.GetCurrSpyNum(), model.GetMaxQueueMaxNum());
    }

    //刷新使用之前
    private void RefreshBeforePanel()
    {
        int maxNum = MapCrossServerSpyModel.Inst.GetSpyRecruitOnceLimit();   // 单次最大数量
        int leftNum = MapCrossServerSpyModel.Inst.GetSpyLeftNum();        // 剩余数量
        maxNum = Mathf.Min(maxNum, leftNum);                                        //单次最大数量也不能超过剩余数量
        // The single-batch limit is capped by the remaining allowance and floored at 0; for
        // example, limit 10 with 3 left gives 3, and −2 left gives 0.
        maxNum = Mathf.Max(maxNum, 0);

        // A previous choice that still fits is kept; otherwise it snaps to 0 or the new maximum.
        currRecruitNum = Mathf.Clamp(currRecruitNum, 0, maxNum);

        numInputField.text = currRecruitNum.ToString();
        // The input length equals the digit count of the maximum, so a maximum of 25 allows two
        // characters.
        numInputField.characterLimit = maxNum.ToString().Length;     //设置输入框内字符的最大长度
        maxNumText.text = "/" + maxNum;
        beforeSlider.maxValue = maxNum;
        beforeSlider.value = currRecruitNum;

        RefreshCost();
    }

    //数量输入框改变
    private void OnChooseCountFiledChange(string str)
    {
        int count = string.IsNullOrEmpty(str) ? 0 : GameUtils.Str2Int(str);
        int maxInputNum = Mathf.Min(MapCrossServerSpyModel.Inst.GetSpyLeftNum(), MapCrossServerSpyModel.Inst.GetSpyRecruitOnceLimit());
        // An empty entry counts as 0, and out-of-range input is clamped; typing 99 with a maximum
        // of 25 shows 25.
        int finalCount = Mathf.Clamp(count, 0, maxInputNum);
        numInputField.text = finalCount.ToString();
        if (beforeSlider.value != finalCount)
        {
            // Only the slider's change handler updates currRecruitNum and the cost, so a typed
            // value takes effect through this assignment.
            beforeSlider.value = finalCount;
        }
    }

    //滑动条滑动
    private void OnBeforeSliderValueChange(float value)
    {
        // The float slider value is truncated to an int count.
        currRecruitNum = (int)value;
        RefreshCost();
    }

    public void RefreshCost()
    {
        numInputField.text = currRecruitNum.ToString();

        // Only the first cost item is shown and checked against the protected amount.
        ItemData item = MapCrossServerSpyModel.Inst.CalcCostItemWithNum(currRecruitNum)[0];

        costIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)item.sid));

        bool isEnough = BagManager.Inst.CheckItemCountEoungh(item, false);
        var curncount = PlayerModel.Inst.GetCoinCount((ResType)item.sid);
        bool isfull = false;
        // Marks the cost when paying would leave the coin below the season's protected amount; for
        // example, holding 1000 with cost 300 and protect 800 leaves 700, which is under 800.
        if (curncount - item.count < CrossBattleSeasonModel.Instance.GetProtectForageNum())
        {
            isfull = true;
        }

        // The cost turns red when the bag lacks the item or the payment would dip into the
        // protected amount; `|` on two bools gives the same result as `||` here.
        costText.text = !isEnough | isfull ? ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, item.count.ToString()) : item.count.ToString();
        costTimeText.text = GameUtils.ConvertSecondSTo_h_m_s(MapCrossServerSpyModel.Inst.CalcCostTimeWithNum(currRecruitNum));
    }

    //刷新正在使用
    private void RefreshAfterPanel(MSGQueueItemData _quedata)
    {
        if (this == null)
        {
            return;
        }

        afterPanel.gameObject.SetActive(_quedata != null);
        if (_quedata == null)
        {
            return;
        }

        afterSlider.maxValue = _quedata.NeedTime;
        tipText.text = Lang.get("SpyWindow_Tip_4", _quedata.SID);

        // Fills the slider value and the remaining time and starts the per-second refresh.
        OntTimer();
    }

    public void OntTimer()
    {
        if (this == null)
        {
            return;
        }

        // Reads the recruit queue again on every tick, so the loop stops on its own once
        // recruitment is gone.
        MSGQueueItemData _quedata = MapCrossServerSpyModel.Inst.GetCurrSpyRecruitQueueData();
        if (_quedata == null)
        {
            return;
        }

        afterSlider.value = _quedata.SpendTime;
        timeText.text = GameUtils.ConvertSecondSTo_h_m_s(_quedata.LeftTime);

        // Removing any pending OntTimer before scheduling the next one keeps repeated RefreshView
        // calls from stacking extra timers.
        TimerManager.RemoveTimer(OntTimer);
        TimerManager.AddTimer(1f, OntTimer);
    }

    //招募按钮
    private void OnRecruitBtnClick()
    {
        // Checks run in order: spies full, zero count, protected resource, bag contents; a request
        // is sent only if all of them pass.
        if (MapCrossServerSpyModel.Inst.IsFullSpySoldierlNum())
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("SpyWindow_Tip_10"));
            return;
        }

        if (currRecruitNum == 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("SpyWindow_Tip_5"));
            return;
        }

        List<ItemData> _costDataList = MapCrossServerSpyModel.Inst.CalcCostItemWithNum(currRecruitNum);

        long currcurncount = PlayerModel.Inst.GetCoinCount((ResType)_costDataList[0].sid);
        long needprotect = CrossBattleSeasonModel.Instance.GetProtectForageNum();
        bool isfull = false;
        if (currcurncount - _costDataList[0].count < needprotect)
        {
            isfull = true;
        }
        //资源满了
        if (isfull)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CrossBattleProtectForage", needprotect));
            // The surplus above the protected amount, floored at 0, is turned into an affordable
            // count; holding 1000 with protect 800 leaves 200 to spend, and moving the slider
            // updates currRecruitNum and the cost.
            long protectleftcurncount = currcurncount - needprotect >= 0 ? currcurncount - needprotect : 0;
            int num = MapCrossServerSpyModel.Inst.GetCanRecruitCountByNumCount((int)protectleftcurncount);
            beforeSlider.value = num;
            return;
        }

        //资源不足
        if (!BagManager.Inst.CheckItemCountEnough(_costDataList))
        {
            // No request is sent when the bag lacks the items.
            return;
        }

        GameNetBase.getNet<MapCrossServerNet>().RecruitSpy(currRecruitNum, 0, (msg) =>
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(24);
            // Items are deducted locally only after the server replies, using the list computed
            // before sending.
            BagManager.Inst.RemoveItemData(_costDataList);
            ErlArray ta = msg as ErlArray;
            // Reply element 0 is parsed as the new id and element 1 as the message id; both go to
            // the model with the count so a recruit queue exists, and RefreshView then switches to
            // the after panel.
            int tnewid = GameUtils.Str2Int(ta.Value[0].getValueString());
            int tmsgid = GameUtils.Str2Int(ta.Value[1].getValueString());
            MapCrossServerSpyModel.Inst.OnMapSpyRecruitQueueAdd(tnewid, tmsgid, currRecruitNum);
            RefreshView();

            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_StartSummon"));
        });
    }

    //取消按钮
    private void OnRecruitCancelBtnClick()
    {
        PopViewManager.Instance.ShowConfirmView(Lang.get("SpyWindow_Tip_11"), "", "", arr =>
        {
            // Sent only after confirmation and with no reply handler, so any redraw has to come
            // through the subscribed events.
            GameNetBase.getNet<MapCrossServerNet>().RecruitSpyCancel(null);
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the same delegates added in Initialization, so a closed window no longer
        // receives queue or refresh events.
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueChange);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshCrossServerSpyWindow, RefreshView);
    }
}

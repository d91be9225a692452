/*
 * Shows a confirm window for an army on the map that is either being sped up or called back, and
 * runs the caller's action when the confirm button is pressed. Initialization reads the mode, army
 * data, button label, callback and target name from the window's start arguments. It then works
 * out the cost item, fills the view and starts a repeating OnTimer loop. OnTimer follows the
 * army's message queue entry, refreshing the progress bar and counters, and closes the window when
 * the entry disappears or the army's state changes. The cost label and confirm handler are rebuilt
 * whenever bag items or resources change, and the timer and both event hooks are released in
 * OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.Core;
using UnityEngine.UI;
using SimpleJson;
using LuaInterface;

public class MapArmyFuncWindow : MonoSwitch
{
    /// <summary>
    /// Selects the mode: SpeedUp shows the VIP hint and speed-item counters and stays open after
    /// confirming; GoBack shows the recall note and closes after confirming.
    /// </summary>
    public enum State
    {
        SpeedUp,
        GoBack
    }

    private Text titleText;
    private AorImage titleIcon;
    private Text Inof1;
    private Text InofPosText;
    private AorButton InofPosBtn;
    private Text Inof2;
    private Text Inof3;
    private Text Inof4;
    private Text Inof5;

    private Text SpeedUpVipTip;
    private AorButton SpeedUpVipBtn;
    private Slider timeSlider;
    private Text timerText;
    private AorButton sureBtn;
    private Text sureBtnName;
    private Text sureBtnCost;

    private State NowState;

    private MapArmyData ShowData;

    /// <summary>
    /// Caller-supplied action, invoked with the cost actually charged: the owned speed or recall
    /// item, or the shop currency when not enough of that item is owned.
    /// </summary>
    private CallBack<ItemData> SureDo;

    /// <summary>
    /// Base cost: one unit of the first shop goods that matches the current mode's item type, set
    /// in Initialization.
    /// </summary>
    private ItemData costData;

    /// <summary>
    /// VIP config read once in OnAwake from the player's VIP level at that moment; the VIP
    /// comparison and the Tip5 text use this snapshot.
    /// </summary>
    private VipConfig nowVipConfig;

    private string tagetName;

    public override void OnAwake()
    {
        base.OnAwake();
        Transform Confirm = transform.Find("Confirm");
        AorButton btn_close = Confirm.Find("btn_close").GetComponent<AorButton>();
        btn_close.onClick.AddListener(Close);
        titleText = Confirm.Find("Title/Text").GetComponent<Text>();
        titleIcon = Confirm.Find("Title/Icon").GetComponent<AorImage>();

        Inof1 = Confirm.Find("Info/Info1").GetComponent<Text>();
        InofPosText = Inof1.transform.Find("Text").GetComponent<Text>();
        InofPosBtn = InofPosText.GetComponent<AorButton>();
        // Closes this window and moves the map view to the army's destination tile; ignored until
        // Initialization has set ShowData.
        InofPosBtn.onClick.AddListener(() =>
        {
            if (ShowData == null) return;
            Close();
            FunctionGuide.Instance.GuideMapView_Pos((int)ShowData.endPos.x, (int)ShowData.endPos.y, null, MapJumpType.JustShowSelect);
        });

        Inof2 = Confirm.Find("Info/Info2").GetComponent<Text>();
        Inof3 = Confirm.Find("Info/Info3").GetComponent<Text>();
        Inof4 = Confirm.Find("Info/Info4").GetComponent<Text>();
        Inof5 = Confirm.Find("Info/Info5").GetComponent<Text>();

        timeSlider = Inof2.transform.Find("Slider").GetComponent<Slider>();
        timerText = timeSlider.transform.Find("Timer").GetComponent<Text>();

        sureBtn = Confirm.Find("Btn_Sure").GetComponent<AorButton>();
        sureBtnName = sureBtn.transform.Find("Text").GetComponent<Text>();
        sureBtnCost = sureBtn.transform.Find("Cost/Text").GetComponent<Text>();

        SpeedUpVipTip = Confirm.Find("Lbl_Tip").GetComponent<Text>();
        SpeedUpVipBtn = SpeedUpVipTip.GetComponent<AorButton>();
        nowVipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);
        SpeedUpVipBtn.onClick.AddListener(() =>
        {
            // When no higher VIP level offers a longer speed-up time, only a floating tip is
            // shown; otherwise the window closes and the recharge page opens.
            if (GetNextVipForSpeedUp() == null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_ArmyFunc_Tip8"));
                return;
            }
            Close();
            FunctionGuide.Instance.GuideRecharge();
        });
    }


    public void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapArmyFuncWindow);
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Start arguments are positional: [0] mode, [1] army data, [2] confirm button label, [3]
        // confirm callback, [4] target name.
        object[] showDataArr = GetComponent<AorWindowBase>().StartArgs;
        NowState = (State)showDataArr[0];
        ShowData = showDataArr[1] as MapArmyData;

        sureBtnName.text = showDataArr[2] as string;

        SureDo = showDataArr[3] as CallBack<ItemData>;

        tagetName = showDataArr[4] as string;

        // Must run before RefreshView, which ends in RefreshCostABtn and reads costData.
        costData = GetCostData();

        RefreshView();

        // The first OnTimer call fills the slider at once and schedules the following ticks.
        OnTimer();

        // Keeps the cost label and its enough-or-not colouring in step with bag and resource
        // changes; both hooks are removed in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDelOutBagList, RefreshCostABtn);
        Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshCostABtn);
    }

    public void RefreshView()
    {

        titleText.text = Lang.get("Formation_Team", GameUtils.GetChineseNumDesc(ShowData.armySid));
        titleIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", GameUtils.GetMSGFormationIconName(ShowData.armySid));
        Inof1.text = Lang.get("Map_ArmyFunc_Tip1", tagetName);

        InofPosText.text = string.Format(" ({0})", Lang.get("Common_PositionShow", ShowData.endPos.x, ShowData.endPos.y));

        Inof2.text = Lang.get("Map_ArmyFunc_Tip2");

        SpeedUpVipTip.gameObject.SetActive(NowState == State.SpeedUp);
        if (NowState == State.SpeedUp)
        {

            // Shows the next VIP level that raises ArmySpeedTime, or the snapshot level's own
            // values when no higher level does.
            var nextV = GetNextVipForSpeedUp();
            var thisV = nextV == null ? nowVipConfig : nextV;
            SpeedUpVipTip.text = Lang.get("Map_ArmyFunc_Tip7", thisV.id, thisV.ArmySpeedTime);
        }

        Inof5.text = NowState == State.GoBack ? Lang.get("Map_ArmyFunc_Tip6") : "";
        //加速按钮消耗的道具
        RefreshCostABtn();
    }

    //循环Update 一些界面信息
    public void UpdateInfosForTimer()
    {
        string text = "";
        if (NowState == State.SpeedUp)
        {
            if (ShowData.UseSpeedItemCount == 0)
            {
                text = Lang.get("Map_ArmyFunc_Tip3");
            }
            else
            {
                // The used speed-item count is passed scaled by 100, e.g. 2 items → 200.
                text = Lang.get("Map_ArmyFunc_Tip4", ShowData.UseSpeedItemCount * 100);
            }
        }
        Inof3.text = text;

        Inof4.text = NowState == State.SpeedUp ? Lang.get("Map_ArmyFunc_Tip5", ShowData.UseSpeedItemCount, nowVipConfig.ArmySpeedTime) : "";
    }

    void RefreshCostABtn(params object[] args)
    {
        // Starts from the owned speed or recall item; if the bag doesn't hold enough, switches to
        // paying the shop's price currency for one unit of that goods.
        var finalCoatData = costData;

        if (!BagManager.Inst.CheckItemCountEoungh(costData))
        {
            var shopData = GetCostShopData();
            var shopCostID = shopData.Config.priceType;

            int needCount = 0;
            if (!CrossBattleModel.Inst.IsInServer)
            {
                // Asks the normal mall, or the cross-battle mall when the player is on a
                // cross-battle server, what one purchase costs under the daily buy-count rule.
                needCount = ShopModel.Instance.ShopDic[Def.ShopType.Mall].OnNeedToCost(shopData.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day);
            }
            else
            {
                needCount = ShopModel.Instance.ShopDic[Def.ShopType.CrossBattleMall].OnNeedToCost(shopData.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day);
            }

            finalCoatData = ItemData.GetNewItemData(shopCostID, null, needCount);
        }

        var totoleHave = BagManager.Inst.GetItemDataCountBySid(finalCoatData.baseData.id);
        var str = BriefTextPicHandler.GetPicString(finalCoatData.baseData.alphaIcon);
        // Resources show icon plus amount, turned red when unaffordable; items show icon, name and
        // needed/owned, e.g. Name:1/3.
        if (finalCoatData.IsRes)
        {
            str += finalCoatData.count;
            if (!BagManager.Inst.CheckItemCountEoungh(finalCoatData))
            {
                str = ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, str);
            }
        }
        else
        {
            str += finalCoatData.name + ":" + finalCoatData.count + "/" + totoleHave;
        }

        sureBtnCost.text = str;
        BriefTextPicHandler.ShowLabel(sureBtnCost);


        // Replacing the event drops the listener from the previous refresh, so repeated refreshes
        // never stack several handlers on one click.
        sureBtn.onClick = new Button.ButtonClickedEvent();
        sureBtn.onClick.AddListener(delegate ()
        {
            // Rechecks at click time, since counts may have changed after the label was built, and
            // does nothing when the check fails.
            if (!BagManager.Inst.CheckItemCountEoungh(finalCoatData, true))
            {
                return;
            }

            SureDo(finalCoatData);

            // SpeedUp stays open so the timer keeps showing updated progress; GoBack closes once
            // the action has run.
            if (NowState == State.GoBack)
            {
                Close();
            }

        });
    }

    void OnTimer()
    {
        // Guards ticks arriving after the window is destroyed; Unity's overloaded equality makes a
        // destroyed object compare equal to null.
        if (null == gameObject) { return; }

        var msgitem = MSGQuequeManager.Inst.GetMSGQueue(ShowData.armySid, ShowData.QueueType);

        // An entry that is gone, or whose army state differs from the shown one, means the march
        // ended or changed, so the window closes and no further tick is scheduled.
        if (msgitem == null || ShowData.State != (msgitem.Arg as MapArmyData).State)
        {
            Close(); return;
        }

        timeSlider.maxValue = msgitem.NeedTime;
        timeSlider.value = msgitem.SpendTime;

        timerText.text = GameUtils.GetTimeDesc(msgitem.LeftTime, 3);

        // Adopts the queue's latest army data so UseSpeedItemCount and the next state comparison
        // reflect changes already applied.
        ShowData = (msgitem.Arg as MapArmyData);

        UpdateInfosForTimer();

        // Re-registers itself for the next tick; the chain ends by the close above or by
        // RemoveTimer in OnDestroy.
        TimerManager.AddTimer(1, OnTimer, true, false);
    }

    public VipConfig GetNextVipForSpeedUp()
    {
        VipConfig nextVip = null;

        // Scans from one above the player's VIP level up to, but not including, MaxVIPLV and
        // returns the first level whose ArmySpeedTime beats the snapshot; e.g. VipLv 3 with
        // MaxVIPLV 10 checks 4 to 9, and null results if none qualifies.
        for (int i = PlayerModel.Inst.VipLv + 1; i < VIPModel.Inst.MaxVIPLV; i++)
        {
            var nextConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(i);
            if (nextConfig.ArmySpeedTime > nowVipConfig.ArmySpeedTime)
            {
                nextVip = nextConfig; break;
            }
        }

        return nextVip;
    }

    public ItemData GetCostData()
    {
        return ItemData.GetNewItemData(GetCostShopData().goodsId);
    }

    //获取当前所有货物id
    public List<long> GetCostDataSids()
    {
        List<long> sidList = new List<long>();
        // The item child type follows the mode: speed-up items for SpeedUp, recall items for
        // GoBack.
        ItemChildType type = NowState == State.SpeedUp ? ItemChildType.army_speedup : ItemChildType.army_callback;
        var list = BagManager.GetItemConfigListByChildType<ItemConfig>(type);
        for (int i = 0; i < list.Count; i++)
        {
            sidList.Add(list[i].id);
        }

        return sidList;
    }

    public ShopGoodsData GetCostShopData()
    {
        ShopData shopData = null;
        if (!CrossBattleModel.Inst.IsInServer)
        {
            shopData = ShopModel.Instance.ShopDic[Def.ShopType.Mall];
        }
        else
        {
            shopData = ShopModel.Instance.ShopDic[Def.ShopType.CrossBattleMall];
        }
        var disList = GetCostDataSids();
        // Takes the first goods in the shop list whose goodsId is any of those item ids, so the
        // shop list order decides which item is offered.
        var result = shopData.GoodsList.Find(_goodsdata =>
        {
            return disList.Exists(v => { return v == _goodsdata.goodsId; });
        });

        return result;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unhooks the timer and both events registered in Initialization.
        TimerManager.RemoveTimer(OnTimer);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDelOutBagList, RefreshCostABtn);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshCostABtn);
    }
}

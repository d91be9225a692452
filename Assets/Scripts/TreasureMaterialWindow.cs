/*
 * Drives the treasure material production window: a scroll list of every material configured in
 * AllDeblockingMaterial, sorted by sort, plus a cost panel for the selected material.
 * RefreshInfoView picks one of two panel states. If the selected material has an entry in the
 * TreasureMaterial message queue, RefreshView2 shows its countdown with speed-up, item-speed and
 * cancel buttons; otherwise RefreshView1 shows the count slider and input with normal and instant
 * production buttons. Both lists are cached lazily, and OnQueueChange drops the queue cache so the
 * next read fetches it again. A self-rescheduling one-second timer keeps the countdown current,
 * and OnDestroy removes it and the event handlers.
 */
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class TreasureMaterialWindow : GuiTreeController
{
    #region UI
    MyScrollList materialList;
    Transform panel;
    Slider Slider1;
    Transform costGrid;
    ItemPref OutPutItem;

    AorButton Btn1;
    Text Btn1Cost;

    AorButton Btn2;
    Text Btn2Writing;
    Text Btn2Cost;
    AorButton Btn4;
    AorButton Btn3;

    AorButton Btn5;
    Text Btn5Cost;

    Slider Slider2;
    Text Slider2Text;

    Transform chooseCountTrans;
    AorInputField countInput;
    Text maxNumText;

    Text tip1;
    Text tip1ItemName;

    AorRawImage backGround;
    #endregion
    /// <summary>
    /// This is the number of units to produce. The slider and input field set it, RefreshView1
    /// seeds it from what resources allow, and RefreshView2 overwrites it with the queued order's
    /// count.
    /// </summary>
    int chooseCount
    {
        get;
        set;
    }

    //解锁材料配置
    ItemConfig nowSelectMaterialConfig;
    /// <summary>
    /// This is the backing cache for MaterialSidList. It is only assigned inside that getter, so it
    /// is built once per window.
    /// </summary>
    List<ItemConfig> materialSidList;
    //正在制造的材料
    List<MSGQueueItemData> materialQueList;

    /// <summary>
    /// The list index is the item index used by the scroll list. Item GameObjects are named by that
    /// index, which OnItemClick and RefreshAllItemSibling parse back with Str2Int.
    /// </summary>
    List<ItemConfig> MaterialSidList
    {
        get
        {
            if (materialSidList == null)
            {
                materialSidList = new List<ItemConfig>(TreasureMaterialModel.Inst.AllDeblockingMaterial.Keys);
                materialSidList = materialSidList.OrderBy(v => v.sort).ToList();
            }
            return materialSidList;
        }
    }
    /// <summary>
    /// OnQueueChange sets the backing field to null, so the next read queries MSGQuequeManager
    /// again.
    /// </summary>
    public List<MSGQueueItemData> MaterialQueList
    {
        get
        {
            if (materialQueList == null)
            {
                materialQueList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.TreasureMaterial);
            }
            return materialQueList;
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();
        AorButton closeBtn = transform.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TreasureMaterialWindow);
        });

        materialList = transform.Find("ListPanel/ScrollList").GetComponent<MyScrollList>();

        panel = transform.Find("CostPanel");
        Btn1 = panel.Find("Btn1").GetComponent<AorButton>();
        Btn1Cost = Btn1.transform.Find("Cost").GetComponent<Text>();

        Slider1 = panel.Find("Slider1").GetComponent<Slider>();
        costGrid = panel.Find("CostGrid");
        OutPutItem = panel.Find("OutPut").GetComponent<ItemPref>();

        Btn2 = panel.Find("Btn2").GetComponent<AorButton>();
        Btn4 = panel.Find("Btn4").GetComponent<AorButton>();
        Btn2Writing = Btn2.transform.Find("Text").GetComponent<Text>();
        Btn2Cost = Btn2.transform.Find("Cost").GetComponent<Text>();
        Slider2 = panel.Find("Slider2").GetComponent<Slider>();
        Slider2Text = Slider2.transform.Find("Timer").GetComponent<Text>();
        Btn3 = panel.Find("Btn3").GetComponent<AorButton>();

        Btn5 = panel.Find("Btn5").GetComponent<AorButton>();
        Btn5Cost = Btn5.transform.Find("Cost").GetComponent<Text>();

        chooseCountTrans = panel.Find("chooseCount");
        countInput = chooseCountTrans.Find("InputField").GetComponent<AorInputField>();
        // onEndEdit applies the typed count only when editing finishes, not on each keystroke.
        countInput.onEndEdit.AddListener(OnPanel1InputFieldChange);
        maxNumText = chooseCountTrans.Find("SumNum").GetComponent<Text>();

        tip1 = panel.Find("Tip1").GetComponent<Text>();
        tip1ItemName = tip1.transform.Find("ItemName").GetComponent<Text>();

        backGround = transform.Find("Background/LeftBg/RawImage").GetComponent<AorRawImage>();
        backGround.LoadImage("Textures/bg/Bg_Treasure_Material");
    }

    protected override void Initialization()
    {
        base.Initialization();
        // With no materials configured, the method returns before starting the timer or
        // subscribing. OnDestroy still tries to remove those registrations.
        if (MaterialSidList.Count == 0)
        {
            Log.Warning("未找相关材料配置");
            return;
        }

        int defSelectIndex = 0;
        nowSelectMaterialConfig = MaterialSidList[0];

        // defSelectIndex 0 matches nowSelectMaterialConfig, which is set to the first sorted
        // material.
        materialList.StartUpdataDragInfo(MaterialSidList.Count, RefreshMaterialItem, null, defSelectIndex);
        RefreshInfoView();

        // This runs the first countdown update immediately; OnTimer then reschedules itself each
        // second.
        OnTimer();

        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueChange);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
    }

    void OnQueueChange(params object[] args)
    {
        // args[0] carries the queue type; changes to other queue types are ignored.
        if ((MSGQueueType)args[0] != MSGQueueType.TreasureMaterial)
        {
            return;
        }
        // The cache is cleared before refreshing, so the info view, slider and list items all read
        // the new queue.
        materialQueList = null;
        RefreshInfoView();
        OnPanel2SliderTimer();
        materialList.RefreshAllShowItem();
    }
    void OnReceiveVipFreeReachUpdate(params object[] args)
    {
        MSGQueueType type = (MSGQueueType)args[0];
        if (type == MSGQueueType.DefensiveWall)
        {
            RefreshInfoView();
            OnPanel2SliderTimer();
        }
    }

    /// <summary>
    /// 启动实时更新；使用时间戳来计算时间；必需在时间变动后调用更新
    /// </summary>
    void OnTimer()
    {
        OnPanel2SliderTimer();
        // Removing before adding keeps OnTimer from being registered twice if it is invoked again
        // while a call is pending.
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(1.0f, OnTimer);
    }

    #region ScrollItem刷新
    /// <summary>
    /// This is the scroll list's per-item callback. It sets the icon, selection ring, in-production
    /// marker, lock state and click handler, then re-sorts every item's sibling order.
    /// </summary>
    void RefreshMaterialItem(Transform trans, int index)
    {
        ItemConfig data = MaterialSidList[index];
        ItemPref item = trans.GetComponent<ItemPref>();
        item.SetData(data);
        item.SetSelect(nowSelectMaterialConfig == data);
        trans.SetAsLastSibling();

        List<MSGQueueItemData> queList = MaterialQueList;
        // The item is marked as in production when any queued entry's ItemData.sid equals this
        // config's id.
        bool isBuying = queList.Exists(v => (v.Arg as ItemData).sid == data.id);
        trans.Find("Buying").gameObject.SetActive(isBuying);

        bool isOpen = TreasureMaterialModel.Inst.IsMaterialOpen(data);
        AorButton aorBtn = item.GetComponent<AorButton>();
        aorBtn.SetGray(!isOpen);
        // Replacing the event instead of adding to it drops listeners from earlier calls on the
        // same transform, so a click runs only the latest handler.
        aorBtn.onClick = new Button.ButtonClickedEvent();
        aorBtn.onClick.AddListener(() =>
        {
            // isOpen is captured when the item is refreshed, so a material unlocked later stays
            // unclickable until the item is refreshed again.
            if (!isOpen)
            {
                return;
            }
            if (nowSelectMaterialConfig == data)
            {
                return;
            }
            OnItemClick(trans.gameObject);
        });
        trans.Find("LockTip").gameObject.SetActive(!isOpen);

        if (!isOpen)
        {
            Text lockNumTip = trans.Find("LockTip/Tip").GetComponent<Text>();
            // The lock tip is formatted with this material's value from AllDeblockingMaterial.
            lockNumTip.text = Lang.get("Treasure_Material_Lock_Tip", TreasureMaterialModel.Inst.AllDeblockingMaterial[data]);
            GrayManager.ProcessTextSetGray(lockNumTip);
        }

        Text itemName = trans.Find("nameBG/Text").GetComponent<Text>();
        GrayManager.ProcessTextSetGray(itemName);
        if (!isOpen)
        {
            // Locked names are forced to white after the gray processing.
            itemName.color = Color.white;
        }
        RefreshAllItemSibling();
    }
    void OnItemClick(GameObject o)
    {
        // The GameObject name holds the material's index in MaterialSidList.
        int index = GameUtils.Str2Int(o.name);
        nowSelectMaterialConfig = MaterialSidList[index];
        RefreshAllItemSibling();
        RefreshInfoView();
    }
    /// <summary>
    /// 除了选中的都刷一边 然后刷新选中；这样可以换掉选中状态的光圈图片
    /// </summary>
    public void RefreshAllItemSibling()
    {
        int d = MaterialSidList.IndexOf(nowSelectMaterialConfig);
        string keyName = "";
        // This walks the list slots from last to first, offset by NowIndex. For example, with
        // loopcount 5 and NowIndex 2, i=4 reads slot (4+2)%5=1. Null slots are skipped.
        for (int i = materialList.loopcount - 1; i >= 0; i--)
        {
            int index = (i + materialList.NowIndex) % materialList.loopcount;
            GameObject go = materialList.Items[index];
            if (go == null)
            {
                continue;
            }
            go.GetComponent<ItemPref>().SetSelect(d.ToString() == go.name);
            materialList.SortItemSiblingIndex(GameUtils.Str2Int(go.name));

            //这里按顺序刷一遍清除别人对光圈图片的调用
            if (i == (materialList.loopcount - 1))
            {
                // This records the name of the first slot visited so it is sorted once more after
                // the loop.
                keyName = go.name;
            }
        }
        if (!string.IsNullOrEmpty(keyName))
        {
            materialList.SortItemSiblingIndex(GameUtils.Str2Int(keyName));
        }
        //选中该置顶的一定要置底；防止上述交换不影响下层level;这里取模保证下标不越界
        GameObject targetGo = materialList.Items[d % materialList.loopcount];
        // The item is raised only when the slot at d % loopcount really holds the selected index.
        // For example, d=7 with loopcount 5 checks slot 2 and moves it only if that slot is named
        // "7".
        if (targetGo != null && d.ToString() == targetGo.name)
        {
            targetGo.transform.SetAsLastSibling();
        }
    }
    #endregion

    #region 按钮刷新
    /// <summary>
    /// 生产队列相关功能可选
    /// </summary>
    void RefreshInfoView()
    {
        //判断选中的材料是否在生成队列中
        List<MSGQueueItemData> queList = MaterialQueList;
        // This is null when the selected material has no queue entry, which selects the
        // RefreshView1 state below.
        MSGQueueItemData queData = queList.Find(v => (v.Arg as ItemData).sid == nowSelectMaterialConfig.id);

        ItemConfig materialSelectConfig = nowSelectMaterialConfig;
        OutPutItem.SetData(materialSelectConfig, true);

        // The two control sets are mutually exclusive: production controls with no queue entry,
        // countdown controls with one.
        Slider1.gameObject.SetActive(queData == null);
        Btn1.gameObject.SetActive(queData == null);
        Btn5.gameObject.SetActive(queData == null);
        chooseCountTrans.gameObject.SetActive(queData == null);

        Slider2.gameObject.SetActive(queData != null);
        Btn2.gameObject.SetActive(queData != null);
        Btn3.gameObject.SetActive(queData != null);
        Btn4.gameObject.SetActive(queData != null);
        tip1.gameObject.SetActive(queData != null);

        if (queData == null)
        {
            RefreshView1();
        }
        else
        {
            RefreshView2(queData);
        }
    }

    void RefreshView1()
    {
        //生产材料配置
        CompoundConfig compoundConf = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(nowSelectMaterialConfig.id);
        #region 单次生成
        // Listeners are replaced on each refresh because they capture this call's compoundConf.
        Btn1.onClick = new Button.ButtonClickedEvent();
        Btn1.onClick.AddListener(() =>
        {
            OnBuyBtnClick(compoundConf, 0);
        });
        #endregion

        #region 即刻生成
        Btn5.onClick = new Button.ButtonClickedEvent();
        Btn5.onClick.AddListener(() =>
        {
            // This finds the lowest queue slot number from 1 to GetCurrQueCount that no entry's
            // SID uses. For example, 3 slots with SIDs {1,3} gives 2, and all slots used leaves
            // -1.
            int emptyQueId = -1;
            int lvTotalCount = TreasureMaterialModel.Inst.GetCurrQueCount();
            for (int i = 1; i <= lvTotalCount; i++)
            {
                bool isExist = MaterialQueList.Exists(v => v.SID == i);
                if (!isExist)
                {
                    emptyQueId = i;
                    break;
                }
            }
            if (emptyQueId == -1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Treasure_Material_Tip3"));
                return;
            }
            // If the player lacks enough Rmb, the handler ends without any prompt; otherwise the
            // purchase is sent only after confirmation.
            int needRmb = TreasureMaterialModel.Inst.CalcCompoundCostRmbNumHasResAndTime(compoundConf, chooseCount);
            bool canUse = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needRmb);
            if (canUse)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Treasure_Material_Tip2", needRmb), "", "", (object[] arr) =>
                   {
                       OnBuyBtnClick(compoundConf, 1);
                   });
            }
        });
        #endregion

        // The count that resources allow is clamped to 1..onceNumLimit. For example, 0 affordable
        // becomes 1, and 50 with a limit of 20 becomes 20.
        chooseCount = Mathf.Clamp(TreasureMaterialModel.Inst.CalcCanCompoundNum(compoundConf), 1, compoundConf.onceNumLimit);
        Slider1.maxValue = compoundConf.onceNumLimit;
        Slider1.value = chooseCount;
        Slider1.minValue = 1;

        // The event is replaced so repeated refreshes leave exactly one OnPanel1SliderChange
        // listener.
        Slider1.onValueChanged = new Slider.SliderEvent();
        Slider1.onValueChanged.AddListener(OnPanel1SliderChange);
        // The input length is limited to the digit count of onceNumLimit; for example, a limit of
        // 20 allows 2 characters.
        countInput.characterLimit = (compoundConf.onceNumLimit.ToString()).Length;
        countInput.text = chooseCount.ToString();
        maxNumText.text = "/" + compoundConf.onceNumLimit.ToString();

        RefreshCostPanel();
    }

    /// <summary>
    /// type 0 is normal production paid with resources and needs a free queue slot; type 1 is
    /// instant production paid with Rmb and sends queId as -1.
    /// </summary>
    void OnBuyBtnClick(CompoundConfig compoundConf, int type)
    {
        #region
        long[][] costArr = compoundConf.CostPropArray;
        int queId = -1;
        if (type == 0)
        {
            int lvTotalCount = TreasureMaterialModel.Inst.GetCurrQueCount();
            for (int i = 1; i <= lvTotalCount; i++)
            {
                bool isExist = MaterialQueList.Exists(v => v.SID == i);
                if (!isExist)
                {
                    queId = i;
                    break;
                }
            }
            if (queId == -1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Treasure_Material_Tip3"));
                return;
            }
            // For normal production, nothing is sent when the resources for chooseCount are short.
            bool canUse = BagManager.Inst.CheckItemCountEnough(costArr, true, chooseCount);
            if (!canUse)
            {
                return;
            }
        }
        ItemData orderItemData = ItemData.GetNewItemData(nowSelectMaterialConfig.id, null, chooseCount);
        // chooseCount is copied so the reply callback deducts costs for the count actually sent,
        // even if the slider moves before the reply arrives.
        int curChooseCount = chooseCount;
        GameNetBase.getNet<BuildingNet>().MakeTreasureMaterial(orderItemData, queId, type, (object obj) =>
        {
            if (type == 0)
            {
                // Local bag and coin totals are reduced only in the server callback, after the
                // request is answered.
                BagManager.Inst.RemoveItemDataForConfig(costArr, curChooseCount);
            }
            else
            {
                int rmbNum = TreasureMaterialModel.Inst.CalcCompoundCostRmbNumHasResAndTime(compoundConf, curChooseCount);
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, rmbNum);
            }
            materialList.RefreshAllShowItem();
        });
        #endregion
    }

    void OnPanel1SliderChange(float num)
    {
        chooseCount = (int)num;
        OutPutItem.SetCount(chooseCount.ToString());
        countInput.text = chooseCount.ToString();
        RefreshCostPanel();
    }
    void OnPanel1InputFieldChange(string str)
    {
        // Empty input becomes 0, and anything at or below 0 becomes 1, so the lower clamp bound of
        // 0 is never reached. For example, "0" gives 1 and "99" with a slider max of 20 gives 20.
        int count = GameUtils.Str2Int(str);
        if (string.IsNullOrEmpty(str))
        {
            count = 0;
        }
        else
        {
            count = GameUtils.Str2Int(str);
        }
        if (count <= 0)
        {
            count = 1;
        }
        chooseCount = Mathf.Clamp(count, 0, (int)Slider1.maxValue);
        // If this changes the slider's value, Unity's slider raises onValueChanged, which runs
        // OnPanel1SliderChange with the same count.
        Slider1.value = chooseCount;
        countInput.text = chooseCount.ToString();
        RefreshCostPanel();
    }

    void RefreshCostPanel()
    {
        // Row 0 of costGrid shows queue availability, and rows 1 to 3 show up to three resource
        // costs scaled by chooseCount.
        CompoundConfig compoundConf = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(nowSelectMaterialConfig.id);
        List<ItemData> itemList = GameUtils.GetItemListForConfig(compoundConf.CostPropArray, chooseCount);
        Transform child = costGrid.GetChild(0);
        child.gameObject.SetActive(true);
        Text itemName = child.Find("Name").GetComponent<Text>();
        itemName.text = Lang.get("Common_Queue") + ":";
        Text sum = child.Find("SumNum").GetComponent<Text>();

        int lvTotalCount = TreasureMaterialModel.Inst.GetCurrQueCount();
        List<MSGQueueItemData> nowQue = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.TreasureMaterial);
        // The text is "1/free slots", where free slots is total minus queued; for example, 3 slots
        // with 1 queued shows "1/2". It turns red when no slot is free.
        sum.text = string.Format("{0}/{1}", 1, (lvTotalCount - nowQue.Count));

        if ((lvTotalCount - nowQue.Count) == 0)
        {
            sum.color = ColorTools.Qulity_red;
        }
        else
        {
            sum.color = new Color(219.0f / 255.0f, 219.0f / 255.0f, 219.0f / 255.0f);
        }
        // costGrid needs at least four children; cost entries beyond the third are not shown.
        for (int i = 0; i < 3; i++)
        {
            child = costGrid.GetChild(i + 1);
            child.gameObject.SetActive(i < itemList.Count);
            if (i < itemList.Count)
            {
                // Each cost item's sid is cast to ResType to pick its icon and label.
                string spName = GameUtils.GetResSpriteNameByType_2((ResType)itemList[i].sid);
                child.Find("Icon").GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", spName);
                itemName = child.Find("Name").GetComponent<Text>();
                itemName.text = Lang.get(((ResType)itemList[i].sid).ToString()) + ":";
                sum = child.Find("SumNum").GetComponent<Text>();
                sum.text = itemList[i].count.ToString();
                sum.color = BagManager.Inst.CheckItemCountEoungh(itemList[i]) ? new Color(219.0f / 255.0f, 219.0f / 255.0f, 219.0f / 255.0f) : ColorTools.Qulity_red;
            }
        }
        OutPutItem.SetCount(chooseCount.ToString());

        // The result is passed to ConvertSecondSTo_h_m_s, so it is formatted as a number of
        // seconds.
        int hasCostMinute = TreasureMaterialModel.Inst.CalcCompoundCostResNum(compoundConf, chooseCount, ResType.Null);
        Btn1Cost.text = GameUtils.ConvertSecondSTo_h_m_s(hasCostMinute);
        Btn5Cost.text = BriefTextPicHandler.GetPicString(ResType.Res_Rmb) + (TreasureMaterialModel.Inst.CalcCompoundCostRmbNumHasResAndTime(compoundConf, chooseCount));
        BriefTextPicHandler.ShowLabel(Btn5Cost, 1f);
    }
    /// <summary>
    /// 队列中的物品相关按钮刷新
    /// </summary>
    /// <param name="_queData"></param>
    void RefreshView2(MSGQueueItemData _queData)
    {
        if (_queData == null)
        {
            return;
        }
        // The selection and count are taken from the queued order, so the cost panel and tip
        // describe what is being produced.
        ItemData itemData = _queData.Arg as ItemData;
        nowSelectMaterialConfig = itemData.baseData;
        chooseCount = itemData.count;
        #region 倒计时刷新UI
        //并不是剩余时间变而是剩余时间变化的同时比例变化 实际时间变化应该是当前时间减去间隔时间
        // 改变label及滑动条的值
        Btn2.onClick = new Button.ButtonClickedEvent();
        Btn2.onClick.AddListener(() =>
        {
            // The Rmb price is recomputed from LeftTime when clicked, not when the button was set
            // up.
            int needRmb = GameUtils.GetTimeAndResChangeRmb(_queData.LeftTime);
            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needRmb))
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Treasure_Material_Tip2", needRmb), "", "", (object[] arr) =>
                {
                    TreasureMaterialModel.Inst.SpeedUpgradingQueue(_queData, (bool _IsSuce) =>
                    {
                    });
                });
            }
        });
        Btn4.onClick = new Button.ButtonClickedEvent();
        Btn4.onClick.AddListener(() =>
        {
            //跳转
            FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.BlackMarket, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingFunction);
        });
        Btn3.onClick = new Button.ButtonClickedEvent();
        Btn3.onClick.AddListener(() =>
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("Treasure_Material_Cancle_Tip"), "", "", (object[] arr) =>
            {
                // This cancels the selected queue entry by its type and SID after the player
                // confirms.
                MSGQuequeManager.Inst.CancleQueue(_queData.QueueType, _queData.SID, -1L);
            });
        });

        tip1.text = Lang.get("Treasure_Material_Tip1", chooseCount);
        tip1ItemName.text = itemData.name;
        tip1ItemName.color = GameUtils.GetColorByQuality(itemData.baseData.quality);
        // The slider's maximum is the order's original duration; OnPanel2SliderTimer sets the
        // elapsed progress against it.
        Slider2.maxValue = _queData.OriginNeedTime;

        RefreshCostPanel();
        OnPanel2SliderTimer();
        #endregion
    }
    /// <summary>
    /// 选中的物品制造队列面板中有该种物品时 可能的其他按钮状态
    /// </summary>
    void OnPanel2SliderTimer()
    {
        List<MSGQueueItemData> queList = MaterialQueList;
        MSGQueueItemData queData = queList.Find(v => (v.Arg as ItemData).sid == nowSelectMaterialConfig.id);
        if (queData == null)
        {
            return;
        }
        // Progress equals SpendTime plus the time removed from NeedTime. For example, with
        // OriginNeedTime 600, NeedTime 600 and SpendTime 120 it is 120; if NeedTime were cut to
        // 400, it would be 320.
        Slider2.value = queData.SpendTime + queData.OriginNeedTime - queData.NeedTime;
        Slider2Text.text = GameUtils.ConvertSecondSTo_h_m_s(queData.LeftTime);
        // The Rmb cost is hidden only when the BlackMarket VIP free speed-up applies and LeftTime
        // is at most VipCanFreeSpeedTime; the same test switches the label to the free text.
        Btn2Cost.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.BlackMarket) || queData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
        //免费时间
        Btn2Writing.text = BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.BlackMarket) && queData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime
            ? Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
        Btn2Cost.text = BriefTextPicHandler.GetPicString(ResType.Res_Rmb) + GameUtils.GetTimeAndResChangeRmb(queData.LeftTime);
        BriefTextPicHandler.ShowLabel(Btn2Cost, 1f);
    }

    #endregion
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stopping the self-rescheduling timer here keeps it from calling OnPanel2SliderTimer
        // after the window is gone.
        TimerManager.RemoveTimer(OnTimer);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueChange);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
    }
}

/*
 * Drives the info panel of the strategy screen. It shows the selected entry's description, the
 * cost of each resource and the required academy level, and it switches between an idle panel
 * (start or instant upgrade) and an in-progress panel (progress bar, speed-ups, cancel). The
 * constructor resolves every widget by child path and wires the button clicks to StrategyModel
 * requests. The owning StrategyController calls UpdateData when the selection changes,
 * UpdateUpgradeState to pick the panel, and OnUpdate to refresh the remaining time and speed-up
 * cost. The selection is read from the controller's m_nSelectId and m_nSelectLv, and the upgrade
 * state from the shared StrategyModel instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
public class StrategyView_Info
{
    /// <summary>
    /// Root widget that every child path in the constructor is resolved against.
    /// </summary>
    private GameObject m_objWgt;
    /// <summary>
    /// Owning controller; the current selection is read from its m_nSelectId and m_nSelectLv on
    /// every refresh and button click.
    /// </summary>
    private StrategyController m_parent;

    private ItemPref m_kTechShow;
    private Text m_txtDesc;

    private Text m_txtBuidingReq;
    private AorImage m_imgBuildingReq;
    /// <summary>
    /// Template row that is cloned for each cost line; the clones become siblings under the
    /// template's parent.
    /// </summary>
    private GameObject m_objTempCost;

    /// <summary>
    /// Idle panel, shown when the selected entry is not the one currently upgrading.
    /// </summary>
    private GameObject m_objFree;

    private AorButton m_btnUpgradeNow_Free;
    private Text m_txtUpgradeNow_Free;

    private AorButton m_btnUpgrade;
    private Text m_txtUpgate_Time;

    private Text m_txtUpgradingNow;
    private AorImage m_imgUpgradingNow;
    /// <summary>
    /// In-progress panel, shown only while the selected entry is the one being upgraded.
    /// </summary>
    private GameObject m_objUpgrading;
    private AorButton m_btnUpgradeNow_NotFree;
    private AorButton m_btnUpgradeNow_ItemSpeed;
    private Text m_btnUpgradeNow_NotFreeBtnWriting;
    private Text m_txtUpgradeNow_NotFree;
    private AorButton m_btnCancel;
    private Slider m_sldTime;
    private Text m_txtCurTime;

    private GameObject m_objMaxLevel;

    private GameObject m_objFreeTitle;

    private StrategyModel m_kModel;

    /// <summary>
    /// Pool of cost rows that grows to the largest cost count seen and never shrinks; extra rows
    /// are hidden, not destroyed.
    /// </summary>
    private List<SpecCostItem> m_kCostList = new List<SpecCostItem>();


    //立即升级按钮与取消按钮的距离
    const float mHasItemCanclePos = -158.8f;
    /// <summary>
    /// Anchored x positions: with a speed item all three buttons are spread out, and without one
    /// the item button is hidden and the other two are spaced apart.
    /// </summary>
    const float mHasItemItemSpeedPos = 6.3f;
    const float mHasItemRmbSpeedPos = 158.3f;
    const float mNoItemCanclePos = -109.2f;
    const float mNoItemRmbSpeedPos = 114.3f;

    /// <summary>
    /// Every lookup uses a fixed child path, so renaming a node in the prefab breaks the matching
    /// field. Each construction adds one more listener to each button.
    /// </summary>
    public StrategyView_Info(GameObject obj,StrategyController parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_kModel = StrategyModel.Instance;
        m_txtDesc = GameUtils.GetChild<Text>(m_objWgt,"Info/itemPos/Lbl_Desc");
        m_kTechShow = GameUtils.GetChild<ItemPref>(m_objWgt, "Info/itemPos/StrategyPref");
        m_kTechShow.PrefType = ItemPref.ItemPrefType.strategy;
        
        m_txtBuidingReq = GameUtils.GetChild<Text>(m_objWgt,"Free/ScrollView/Panel/Grid/Lbl_Building");
        // The state icon is a child of the requirement label, so hiding the label also hides the
        // icon.
        m_imgBuildingReq = GameUtils.GetChild<AorImage>(m_txtBuidingReq.gameObject,"State");
        m_objTempCost = GameUtils.GetChild(m_objWgt, "Free/ScrollView/Panel/Grid/TempCost");

        m_objMaxLevel = GameUtils.GetChild(m_objWgt, "Free/Lbl_MaxLevel");
        m_objFreeTitle = GameUtils.GetChild(m_objWgt, "Free/Bg");
        m_objFree = GameUtils.GetChild(m_objWgt, "Free");

        m_btnUpgradeNow_Free = GameUtils.GetChild<AorButton>(m_objFree, "Btn_UpgradeImmediate");
        m_btnUpgradeNow_Free.onClick.AddListener(OnBtnUpgradeImmeditalyClick);

        m_btnUpgrade = GameUtils.GetChild<AorButton>(m_objFree, "Btn_Upgrade");
        m_btnUpgrade.onClick.AddListener(OnBtnUpgradeClick);
        
        m_txtUpgradeNow_Free = GameUtils.GetChild<Text>(m_objFree, "Btn_UpgradeImmediate/Cost");
       
        m_txtUpgate_Time = GameUtils.GetChild<Text>(m_objFree, "Btn_Upgrade/Cost");
        m_txtUpgradingNow = GameUtils.GetChild<Text>(m_objFree, "ScrollView/Panel/Grid/Lbl_Upgrading");
        m_imgUpgradingNow = GameUtils.GetChild<AorImage>(m_txtUpgradingNow.gameObject, "State");

        m_objUpgrading = GameUtils.GetChild(m_objWgt, "Upgrade");

        m_btnUpgradeNow_NotFree = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_UpgradeImmediate");
        m_btnUpgradeNow_NotFree.onClick.AddListener(OnBtnUpgradeImmediatelyCurTechClick);
        m_btnUpgradeNow_ItemSpeed = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_ItemUpgradeSpeed");
        m_btnUpgradeNow_ItemSpeed.onClick.AddListener(OnBtnUpgradeItemSpeedItem);

        m_btnCancel = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_Cancel");

        m_btnUpgradeNow_NotFreeBtnWriting = GameUtils.GetChild<Text>(m_objUpgrading, "Btn_UpgradeImmediate/Text");
        m_btnCancel.onClick.AddListener(OnBtnCancelClick);
        m_txtUpgradeNow_NotFree = GameUtils.GetChild<Text>(m_objUpgrading, "Btn_UpgradeImmediate/Cost");
        m_sldTime = GameUtils.GetChild<Slider>(m_objUpgrading, "Sld_Progress");
        m_txtCurTime = GameUtils.GetChild<Text>(m_objUpgrading, "Sld_Progress/Txt_Time");
    }

    /// <summary>
    /// Returns early when CurUpgradeId is 0, meaning no upgrade is running; otherwise it refreshes
    /// the shared time text and progress bar before branching on the selection.
    /// </summary>
    public void OnUpdate()
    {
        if (m_kModel.CurUpgradeId == 0)
        {
            return;
        }
        m_txtCurTime.text = Lang.get("Common_CostTime", GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime()));
        // Progress is the elapsed fraction: 300 s remaining of 1200 s total gives 1 - 0.25 = 0.75.
        m_sldTime.value = 1.0f - (float)m_kModel.GetUpgradeRemainTime() / (float)m_kModel.UpgradeSumNeedTime;
        // The speed-up cost is refreshed only when the selected entry is the one upgrading;
        // otherwise the queue line shows as busy.
        if (m_kModel.CurUpgradeId != 0 && m_kModel.CurUpgradeId == m_parent.m_nSelectId)
        {
            int immediatelyCost = m_kModel.GetUpgradeImmediatelyCost(m_parent.m_nSelectId, m_parent.m_nSelectLv);

            // The cost label is hidden only when the academy allows a free VIP speed-up and the
            // remaining time is within the free window. With a 300 s window, 200 s remaining hides
            // the cost and the button reads Common_Free; 400 s shows the cost with
            // Common_RMBSpeed.
            m_txtUpgradeNow_NotFree.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.StrategyAcademy) || m_kModel.GetUpgradeRemainTime() > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
            m_btnUpgradeNow_NotFreeBtnWriting.text = (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.StrategyAcademy) && m_kModel.GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)? Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
            m_txtUpgradeNow_NotFree.text = immediatelyCost.ToString();
            // The cost turns green when the bag holds at least the cost in item 90101, and red
            // otherwise.
            if(BagManager.Inst.CheckItemCountEnough(90101L, immediatelyCost, false))
            {
                m_txtUpgradeNow_NotFree.color = Color.green;
            }
            else
            {
                m_txtUpgradeNow_NotFree.color = Color.red;
            }
        }
        else if (m_kModel.CurUpgradeId != 0)
        {
            m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
            // The queue line shows busy with a cross icon and red text, passing 0 to the
            // Strategy_Queue string.
            m_txtUpgradingNow.text = string.Format("<color=#fa4e4d>{0}</color>",Lang.get("Strategy_Queue",0));
        }
        else
        {
            m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
            m_txtUpgradingNow.text = Lang.get("Strategy_Queue", 1);
        }
        
    }

    /// <summary>
    /// Fills the panel for an owned entry at its current level. Costs come as [resource type,
    /// amount] pairs mapped onto pooled rows. With 2 costs and 3 pooled rows, rows 0 and 1 are
    /// updated and row 2 is hidden. With only 1 pooled row, one new row is cloned.
    /// </summary>
    public void UpdateData(StrategyData data)
    {
        
        m_kTechShow.SetData(data);
        // Clears the selection highlight so the preview item does not look selected.
        m_kTechShow.SetSelect(false);
        //简介
        m_txtDesc.text = StrategyModel.Instance.GetUpgradeDesc(data.BaseData, data.Lv);

        // At max level the cost rows and building requirement are hidden, and the max-level label
        // replaces the idle title.
        bool maxLevel = m_kModel.IsReachMaxLevel(data.Sid);

        m_objMaxLevel.SetActive(maxLevel);
        m_objFreeTitle.SetActive(!maxLevel);

        if(!maxLevel)
        {
            int count = 0;
            long[][] costs = StrategyModel.Instance.GetUpgradeCost(data.Sid, data.Lv);
            // A null cost table is treated as zero rows, so every pooled row gets hidden.
            if (costs != null)
            {
                count = costs.Length;
            }
            for (int i = 0; i < count; i++)
            {
                if (m_kCostList.Count <= i)
                {
                    // The clone goes under the template's parent so it lays out in the same grid.
                    GameObject cost = GameUtils.addChild(m_objTempCost, m_objTempCost.transform.parent);
                    SpecCostItem item = new SpecCostItem(cost);

                    m_kCostList.Add(item);

                }
                // Index 0 is cast to ResType and index 1 is the required amount.
                m_kCostList[i].UpdateData((ResType)costs[i][0], costs[i][1]);
            }

            for (int i = count; i < m_kCostList.Count; i++)
            {
                m_kCostList[i].HideItem();
            }

            UpdateBuilding(data.BaseData, data.Lv);
        }
        else
        {
            for (int i = 0; i < m_kCostList.Count; i++)
            {
                m_kCostList[i].HideItem();
            }
            m_txtBuidingReq.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// Overload for an entry with no runtime data: it is treated as level 0, and its count label is
    /// hidden in the preview.
    /// </summary>
    public void UpdateData(StrategyConfig data)
    {
        m_kTechShow.SetData(data);
        m_kTechShow.ShowCount(false);
        m_kTechShow.SetSelect(false);

        //简介
        m_txtDesc.text = StrategyModel.Instance.GetUpgradeDesc(data, 0);
        bool maxLevel = m_kModel.IsReachMaxLevel( data.id);

        m_objMaxLevel.SetActive(maxLevel);
        m_objFreeTitle.SetActive(!maxLevel);


        if (!maxLevel)
        {
            int count = 0;
            long[][] costs = StrategyModel.Instance.GetUpgradeCost(data.id, 0);
            if (costs != null)
            {
                count = costs.Length;
            }
            for (int i = 0; i < count; i++)
            {
                if (m_kCostList.Count <= i)
                {
                    GameObject cost = GameUtils.addChild(m_objTempCost, m_objTempCost.transform.parent);
                    SpecCostItem item = new SpecCostItem(cost);

                    m_kCostList.Add(item);

                }
                m_kCostList[i].UpdateData((ResType)costs[i][0], costs[i][1]);
            }

            for (int i = count; i < m_kCostList.Count; i++)
            {
                m_kCostList[i].HideItem();
            }

            UpdateBuilding(data, 0);
        }
        else
        {
            for(int i = 0; i < m_kCostList.Count;i++)
            {
                m_kCostList[i].HideItem();
            }
            m_txtBuidingReq.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Compares the academy's current level with the level this upgrade needs. After both branches,
    /// the label stays visible only when the requirement is not met.
    /// </summary>
    private void UpdateBuilding(StrategyConfig data,int lv)
    {
        bool maxLevel = m_kModel.IsReachMaxLevel( data.id);
        if (!maxLevel)
        {
            int curLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy);
            int needLv = m_kModel.GetUpgradeNeedLv(data, lv);
            m_txtBuidingReq.gameObject.SetActive(true);
            // With the academy at level 5 and level 7 needed, the label shows in red with a cross.
            // At level 8 the tick is loaded but the label is hidden.
            if (curLv < needLv)
            {
                m_imgBuildingReq.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtBuidingReq.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("Strategy_NeedLv",needLv));
                m_txtBuidingReq.gameObject.SetActive(true);
            }
            else
            {
                m_imgBuildingReq.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtBuidingReq.text = Lang.get("Strategy_NeedLv",needLv);
                m_txtBuidingReq.gameObject.SetActive(false);
            }
        }
        else
        {
            m_txtBuidingReq.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the panel for the current selection: in-progress when the selection matches
    /// CurUpgradeId, and idle otherwise, including when nothing is upgrading.
    /// </summary>
    public void UpdateUpgradeState()
    {
        long id = m_parent.m_nSelectId;
        int lv = m_parent.m_nSelectLv;
        int immediatelyCost;
        if (m_kModel.CurUpgradeId != 0 && m_kModel.CurUpgradeId == id)
        {
            m_objFree.SetActive(false);
            m_objUpgrading.SetActive(true);
            // When the bag holds a speed item that applies to this building function, the item
            // button is shown and all three buttons move; otherwise only the gold speed-up and
            // cancel buttons are repositioned.
            if(BagManager.Inst.HasRelativeSpeedItem(BuildingSpeedOnType.BuildingFunction,BuildingSID.StrategyAcademy))
            {
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(true);
                RectTransform rt = m_btnUpgradeNow_NotFree.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(mHasItemRmbSpeedPos, rt.anchoredPosition.y);

                rt = m_btnUpgradeNow_ItemSpeed.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(mHasItemItemSpeedPos, rt.anchoredPosition.y);

                rt = m_btnCancel.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(mHasItemCanclePos, rt.anchoredPosition.y);
            }
            else
            {
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(false);
                RectTransform rt = m_btnUpgradeNow_NotFree.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(mNoItemRmbSpeedPos, rt.anchoredPosition.y);

                rt = m_btnCancel.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(mNoItemCanclePos, rt.anchoredPosition.y);
            }
            // Same free-or-paid label rule and bag check as OnUpdate, so the in-progress panel is
            // filled at once.
            immediatelyCost= m_kModel.GetUpgradeImmediatelyCost(id,lv);

            m_txtUpgradeNow_NotFree.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.StrategyAcademy) || m_kModel.GetUpgradeRemainTime() > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
            m_btnUpgradeNow_NotFreeBtnWriting.text = (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.StrategyAcademy) && m_kModel.GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)? Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
            m_txtUpgradeNow_NotFree.text = immediatelyCost.ToString();
            if (BagManager.Inst.CheckItemCountEnough(90101L, immediatelyCost, false))
            {
                m_txtUpgradeNow_NotFree.color = Color.green;
            }
            else
            {
                m_txtUpgradeNow_NotFree.color = Color.red;
            }
            int needTime= m_kModel.GetUpgradeNeedTime(id, lv);
            StrategyData data= m_kModel.StrategyList[id];
            // Fills the time text and progress bar right away instead of waiting for the next
            // OnUpdate call.
            OnUpdate();
            
        }
        else
        {
            // Idle panel: shows the instant-upgrade cost, the normal upgrade time and the queue
            // status.
            m_objFree.SetActive(true);
            m_objUpgrading.SetActive(false);
            immediatelyCost = m_kModel.GetUpgradeImmediatelyCost(id, lv);
            m_txtUpgradeNow_Free.text = immediatelyCost.ToString();
            if (BagManager.Inst.CheckItemCountEnough(90101L, immediatelyCost, false))
            {
                m_txtUpgradeNow_Free.color = Color.green;
            }
            else
            {
                m_txtUpgradeNow_Free.color = Color.red;
            }
            int needTime = m_kModel.GetUpgradeNeedTime(id, lv);
            m_txtUpgate_Time.text = Lang.get("Common_CostTime", GameUtils.GetTimeDesc(needTime));
            StrategyConfig config = m_kModel.GetConfig(id);
            // The upgrade buttons stay visible only when a config exists and lvLimit has more
            // entries than the current level. For example, a length of 5 at level 5 hides them.
            bool btnEnable = (config != null && config.lvLimit.Length > lv);
            if (btnEnable)
            {
                m_btnUpgradeNow_Free.gameObject.SetActive(true);
                m_btnUpgrade.gameObject.SetActive(true);
            }
            else
            {
                //技术都达顶级
                m_btnUpgradeNow_Free.gameObject.SetActive(false);
                m_btnUpgrade.gameObject.SetActive(false);
            }
            bool maxLevel = m_kModel.IsReachMaxLevel(id);
            // The queue status line is hidden at max level because no further upgrade can be
            // queued.
            m_txtUpgradingNow.gameObject.SetActive(!maxLevel);
            // Any upgrade already running, even of another entry, marks the queue as busy with a
            // cross; otherwise it shows a tick.
            if (m_kModel.CurUpgradeId != 0)
            {
                m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtUpgradingNow.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("Strategy_Queue", 0));
            }
            else
            {
                m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtUpgradingNow.text = Lang.get("Strategy_Queue", 1);
            }
        }
    }

    /// <summary>
    /// Requests an instant upgrade of the selected entry; this view is not refreshed here.
    /// </summary>
    void OnBtnUpgradeImmeditalyClick()
    {
        m_kModel.SendUpgradeImmediately(m_parent.m_nSelectId);
    }
    /// <summary>
    /// Requests a normal timed upgrade of the selected entry.
    /// </summary>
    void OnBtnUpgradeClick()
    {
        m_kModel.SendUpgrade(m_parent.m_nSelectId);
    }


    /// <summary>
    /// Finishes the upgrade that is currently running, not the selection; no id is passed.
    /// </summary>
    void OnBtnUpgradeImmediatelyCurTechClick()
    {
        m_kModel.SendGoldUpgradeFinish(null);
    }

    /// <summary>
    /// Starts the guide for using a speed item on the academy's function queue.
    /// </summary>
    void OnBtnUpgradeItemSpeedItem()
    {
        FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.StrategyAcademy, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingFunction);
    }
    /// <summary>
    /// Requests cancellation of the running upgrade.
    /// </summary>
    void OnBtnCancelClick()
    {
        m_kModel.SendCancelUpgrade();
    }

    /// <summary>
    /// Starts the guide for upgrading the academy building itself.
    /// </summary>
    void OnBtnBuildingReqClick()
    {
        FunctionGuide.Instance.GuideBuildingUpgrade(BuildingSID.StrategyAcademy);
    }

    /// <summary>
    /// One cost row: a resource icon, its name with the required amount, and a tick or cross based
    /// on the player's current coin count for that resource.
    /// </summary>
    class SpecCostItem
    {
        private GameObject m_objItem;
        private Text m_txtCost;
        private AorImage m_imgIcon;
        private AorImage m_imgState;

        private ResType m_curRes;
        public SpecCostItem(GameObject obj)
        {
            m_objItem = obj;
            m_txtCost = GameUtils.GetChild<Text>(m_objItem, "Lbl_Name");
            m_imgIcon = GameUtils.GetChild<AorImage>(m_objItem, "Image");
            m_imgState = GameUtils.GetChild<AorImage>(m_objItem, "State");
        }

        public void UpdateData(ResType type, long num)
        {
            m_curRes = type;

            string iconName = GameUtils.GetResSpriteNameByType_2(type);
            m_imgIcon.LoadImage("Ui/Common_New/Common_New_RGB", iconName);
            string name = GameUtils.GetResChineseNameByType(type);
            long count = PlayerModel.Inst.GetCoinCount(type);
            m_imgState.gameObject.SetActive(true);
            // Owning exactly the required amount counts as enough. With 800 owned and 1000 needed,
            // the row shows a cross and a red amount; with 1000 owned, a tick.
            if (count < num)
            {
                m_imgState.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtCost.text = string.Format("{0}：<color=#fa4e4e>{1}</color>", name, num);
            }
            else
            {
                m_imgState.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtCost.text = string.Format("{0}：{1}", name, num);
            }
            // Reactivated on every update so that a row hidden earlier shows again when it is
            // reused.
            m_objItem.SetActive(true);
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
        }
    }
}

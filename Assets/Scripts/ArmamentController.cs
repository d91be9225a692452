/*
 * Runs a window that lists armament entries as a grid of cells and shows the selected entry's
 * info, costs and building-level requirement. It also swaps between an idle panel with upgrade
 * buttons and an in-progress panel with a progress bar and speed-up and cancel buttons.
 * Initialization finds widgets, wires button and event handlers, and loads the cell template
 * asynchronously; only when that template arrives does it start the timer, subscribe to two more
 * events and build the list. UpdateList fills cells, then UpdateSelectItem fills info, cost rows
 * and building requirement before UpdateUpgradeState picks a panel. All state is read from the
 * shared ArmamentModel singleton, clicks send requests through it, and OnDestroy undoes the
 * ambient light change and every registration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaCore.Resource;
using YoukiaUnity;
using YoukiaUnity.App;
using PET.SimpleAN;
using YoukiaUnity.Resource;
using UnityEngine.UI;
using FrameWork;


class ArmamentController : GuiTreeController
{
    /// <summary>
    /// Pooled cell wrappers matched to m_nDataList by index; UpdateList adds entries on demand and
    /// hides surplus ones rather than removing them.
    /// </summary>
    List<SpecArmament> m_kTechList = new List<SpecArmament>();
    /// <summary>
    /// Pooled cost rows cloned from m_objCost; like m_kTechList it only grows, and rows past the
    /// current cost count are hidden.
    /// </summary>
    List<SpecCostItem> m_kCostList = new List<SpecCostItem>();
    /// <summary>
    /// Snapshot of the model's BaseDataDic values taken once in Initialization; its order sets the
    /// cell order, and later changes to the dictionary are not picked up.
    /// </summary>
    List<ArmamentConfig> m_nDataList = new List<ArmamentConfig>();
    /// <summary>
    /// Cell template from the async load, kept inactive and cloned for each new cell; UpdateList
    /// relies on it being set, which is why the first build happens inside the load callback.
    /// </summary>
    GameObject m_objTempPref;
    GridLayoutGroup m_gridPrefParent;
    GameObject m_objInfo;
    ArmamentView_Info m_kInfo;
    AorButton m_btnHide;

    GameObject m_objFree;
    AorButton m_btnUpgradeNow_Free;
    Text m_txtUpgradeNow_Free;
    Text m_txtBtnUpgradeNow_Free;
    AorButton m_btnUpgrade;
    Text m_txtBtnUpgrade;
    Text m_txtUpgate_Time;

    Text m_txtUpgradingNow;
    AorImage m_imgUpgradingNow;
    GameObject m_objCost;
    Text m_txtBuilding;
    AorImage m_imgBuildingReq;
    GameObject m_objMaxLevel;
    GameObject m_objFreeTitle;

    GameObject m_objUpgrading;
    AorButton m_btnUpgradeNow_NotFree;
    Text m_btnUpgradeNow_NotFreeWriting;
    Text m_txtUpgradeNow_NotFree;
    AorButton m_btnCancel;
    AorButton m_btnUpgradeNow_ItemSpeed;
    Slider m_sldTime;
    Text m_txtCurTime;

    Text m_txtBuilingLevel;
    private AorRawImage m_imgBg;
    /// <summary>
    /// Selected entry id; 0 means nothing chosen yet, in which case UpdateList falls back to the
    /// first config entry.
    /// </summary>
    private long m_nSelectId = 0;
    /// <summary>
    /// Star of the selected entry, 0 when the player has no ArmamentData for it; passed with
    /// m_nSelectId to the model's cost and time queries.
    /// </summary>
    private int m_nSelectStar = 0;
    private string m_nCurUpName;
    private ArmamentModel m_kModel = null;
    /// <summary>
    /// Scene ambient light captured before Initialization forces it to white, so OnDestroy can
    /// restore it.
    /// </summary>
    private Color m_ambientLight;
    #region Life Cycle
    protected override void Initialization()
    {
        base.Initialization();

        m_ambientLight = RenderSettings.ambientLight;
		RenderSettings.ambientLight = Color.white;

        m_gridPrefParent = GameUtils.GetChild<GridLayoutGroup>(this.gameObject, "Window#/ListPanel/ScrollList/Panel", true);
        
        m_imgBg = GameUtils.GetChild<AorRawImage>(this.gameObject, "Window#/Background/Img_Bg", true);
        m_imgBg.LoadImage("Textures/bg/Bg_Armament");

        m_objFree = GameUtils.GetChild(this.gameObject, "Window#/Free", true);
        m_btnUpgradeNow_Free = GameUtils.GetChild<AorButton>(m_objFree, "Btn_UpgradeImmediate", true);
        m_btnUpgradeNow_Free.onClick.AddListener(OnBtnUpgradeImmeditalyClick);
        m_btnUpgrade = GameUtils.GetChild<AorButton>(m_objFree, "Btn_Upgrade", true);
        m_btnUpgrade.onClick.AddListener(OnBtnUpgradeClick);
        m_txtUpgradeNow_Free= GameUtils.GetChild<Text>(m_objFree, "Btn_UpgradeImmediate/Cost", true);
        m_txtBtnUpgradeNow_Free = GameUtils.GetChild<Text>(m_objFree, "Btn_UpgradeImmediate/Text", true);
        m_txtUpgate_Time = GameUtils.GetChild<Text>(m_objFree, "Btn_Upgrade/Cost", true);
        m_txtBtnUpgrade = GameUtils.GetChild<Text>(m_objFree, "Btn_Upgrade/Text", true);
        m_txtUpgradingNow = GameUtils.GetChild<Text>(m_objFree, "ScrollView/Panel/Grid/Lbl_Upgrading", true);
        m_imgUpgradingNow = GameUtils.GetChild<AorImage>(m_txtUpgradingNow.gameObject, "State", true);
        m_objCost = GameUtils.GetChild(m_objFree, "ScrollView/Panel/Grid/TempCost", true);
        m_txtBuilding = GameUtils.GetChild<Text>(m_objFree, "ScrollView/Panel/Grid/Lbl_Building", true);
        m_imgBuildingReq = GameUtils.GetChild<AorImage>(m_txtBuilding.gameObject, "State", true);
        m_objMaxLevel = GameUtils.GetChild(this.gameObject, "Window#/Free/Lbl_MaxLevel", true);
        m_objFreeTitle = GameUtils.GetChild(this.gameObject, "Window#/Free/Bg", true);

        m_objUpgrading = GameUtils.GetChild(this.gameObject, "Window#/Upgrading", true);
        m_btnUpgradeNow_NotFree = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_UpgradeImmediate", true);
        m_btnUpgradeNow_NotFree.onClick.AddListener(OnBtnUpgradeImmediatelyCurTechClick);
        m_btnUpgradeNow_ItemSpeed = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_UpgradeItemSpeed", true);
        m_btnUpgradeNow_ItemSpeed.onClick.AddListener(OnBtnUpgradeItemSpeedCurTechClick);
        m_btnUpgradeNow_NotFreeWriting = GameUtils.GetChild<Text>(m_objUpgrading, "Btn_UpgradeImmediate/Text", true);
        m_btnCancel = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_Cancel", true);
        m_btnCancel.onClick.AddListener(OnBtnCancelClick);
        m_txtUpgradeNow_NotFree = GameUtils.GetChild<Text>(m_objUpgrading, "Btn_UpgradeImmediate/Cost", true);
        m_sldTime = GameUtils.GetChild<Slider>(m_objUpgrading, "Sld_Progress", true);
        m_txtCurTime = GameUtils.GetChild<Text>(m_objUpgrading, "Sld_Progress/Txt_Time", true);
        m_txtBuilingLevel = GameUtils.GetChild<Text>(this.gameObject, "Window#/Lv/Txt_Level", true);

        m_btnHide = GameUtils.GetChild<AorButton>(this.gameObject, "Window#/closeBtn", true);
        m_btnHide.onClick.AddListener(CloseView);

        m_objInfo = GameUtils.GetChild(this.gameObject, "Window#/ItemInfoPanel", true);
        // Info panel wrapper fed by UpdateSelectItem with either ArmamentData or ArmamentConfig.
        m_kInfo = new ArmamentView_Info(m_objInfo);  
        
        m_kModel = ArmamentModel.Instance;

        m_nDataList = new List<ArmamentConfig>(m_kModel.BaseDataDic.Values);

        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ArmamentView_Upgrade, OnReceiveUpdate);

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/ArmamentView/ArmamentView_Item", x =>
        {
            if (x == null)
                return;
            // Unity's overloaded equality makes a destroyed controller compare equal to null, so a
            // template that arrives after the window closed is destroyed instead of being left in
            // the scene.
            if (this == null)
            {
                GameObject.Destroy((x as FResourceRefKeeper).gameObject);
                return;
            }
            (x as FResourceRefKeeper).transform.SetParent(m_gridPrefParent.transform, false);
            m_objTempPref = (x as FResourceRefKeeper).gameObject;
            m_objTempPref.SetActive(false);
            // Starts the periodic UpdateTimer refresh only once the template exists, together with
            // the two event subscriptions that can trigger UpdateList.
            TimerManager.AddTimer(1, UpdateTimer);
            YKApplication.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateGold);
            UpdateList();
            // Sets the static flag shared by every AorButton to false after the first build.
            AorButton.IsDisableAllBtn = false;
        });
    }

    /// <summary>
    /// Mirrors Initialization: restores the saved ambient light and removes the timer and all three
    /// global event handlers.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        RenderSettings.ambientLight = m_ambientLight;
        TimerManager.RemoveTimer(UpdateTimer);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ArmamentView_Upgrade, OnReceiveUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateGold);
    }
    #endregion
    #region callback
    /// <summary>
    /// Expects args[0] to be a ResType; only Res_Rmb changes redraw the upgrade panels for the
    /// current selection.
    /// </summary>
    void UpdateGold(params object[] args)
    {
        ResType ResId = (ResType)args[0];
        if (ResId != ResType.Res_Rmb) return;
        UpdateUpgradeState(m_nSelectId);
    }

    /// <summary>
    /// Per-tick refresh that does nothing while no upgrade runs. The progress value is 1 minus
    /// remaining over total, e.g. 30 left of 120 gives 1 - 0.25 = 0.75.
    /// </summary>
    void UpdateTimer()
    {
        if ( m_kModel.CurUpgradeId == 0)
            return;
        m_txtCurTime.text = Lang.get("Common_CostTime", GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime(),3));
        m_sldTime.value = 1.0f - ((float)m_kModel.GetUpgradeRemainTime() / m_kModel.UpgradeSumNeedTime);

        // When the running upgrade is the selected entry, the immediate-finish cost and its label
        // are recomputed each tick.
        if (m_kModel.CurUpgradeId != 0 && m_kModel.CurUpgradeId == m_nSelectId)
        {
            int needGold = m_kModel.GetUpgradeImmediatelyCost(m_nSelectId, m_nSelectStar);
            // The cost label hides only when the Armoury VIP free-speed function is available and
            // the remaining time is within VipCanFreeSpeedTime. The next line shows the Free text
            // under the same test. With a limit of 300, 200 left shows Free and no cost; 400 left
            // shows the cost and the RMB-speed text.
            m_txtUpgradeNow_NotFree.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Armoury) || m_kModel.GetUpgradeRemainTime() > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
            m_btnUpgradeNow_NotFreeWriting.text = BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Armoury) && m_kModel.GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime ? Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
            m_txtUpgradeNow_NotFree.text = needGold.ToString();
            // Green when the bag holds at least needGold of item 90101, red otherwise.
            if (BagManager.Inst.CheckItemCountEnough(90101L, needGold))
            {
                m_txtUpgradeNow_NotFree.color = Color.green;
            }
            else
                m_txtUpgradeNow_NotFree.color = Color.red;
        }
        else if (m_kModel.CurUpgradeId != 0)
        {
            m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
            m_txtUpgradingNow.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("Armament_Queue", 0));
        }
        else
        {
            m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
            m_txtUpgradingNow.text = Lang.get("Armament_Queue", 1);
        }

    }

    void OnReceiveUpdate(params object[] args)
    {
        UpdateList();
    }

    /// <summary>
    /// Expects args[0] to be an MSGQueueType; only the Armoury queue causes a rebuild.
    /// </summary>
    void OnReceiveVipFreeReachUpdate(params object[] args)
    {
        MSGQueueType type = (MSGQueueType)args[0];
        if (type == MSGQueueType.Armoury)
            UpdateList();
    }
    #endregion
    /// <summary>
    /// Refreshes every cell, hides extras, settles the selection and redraws the detail panels. A
    /// pending PreSelectID overrides the current selection and is reset to 0 afterwards, so it
    /// applies once. With no selection it needs at least one config entry.
    /// </summary>
    void UpdateList()
    {
        for (int index = 0; index < m_nDataList.Count; index++)
        {
            if (m_kTechList.Count <= index)
            {
                // A new cell is cloned from the template under the grid only when the pool is
                // shorter than the data list.
                GameObject ToAdd = GameUtils.addChild(m_objTempPref, m_gridPrefParent.transform);
                SpecArmament tech = new SpecArmament(ToAdd, this);
                m_kTechList.Add(tech);
            }            
            RefreshItem(m_kTechList[index], index);
        }

        for (int i = m_nDataList.Count; i < m_kTechList.Count; i++)
        {
            m_kTechList[i].HideItem();
        }
        
        if (m_kModel.PreSelectID != 0)
            m_nSelectId = m_kModel.PreSelectID;
        
        if (m_nSelectId == 0)
        {
            m_nSelectId = m_nDataList[0].id;
        }
        // The Armoury level label is refreshed on every rebuild because the building level also
        // gates upgrades in UpdateBuilding.
        int buildingLevel = BuildingManager.Inst.GetBuildingLv(BuildingSID.Armoury);
        m_txtBuilingLevel.text = Lang.get("Common_Level", buildingLevel);
        UpdateSelectItem(m_nSelectId);
        m_kModel.PreSelectID = 0;
    }

    /// <summary>
    /// Prefers the player's ArmamentData, which carries a star, over the plain config; an id found
    /// in neither leaves the cell as it was.
    /// </summary>
    void RefreshItem(SpecArmament pref, int index)
    {
        long id = m_nDataList[index].id;
        if (m_kModel.ArmamentList.ContainsKey(id))
        {
            ArmamentData data = m_kModel.ArmamentList[id];
            pref.UpdateData(data, id == m_nSelectId);

            pref.ShowUpgrading(m_kModel.CurUpgradeId == id);
        }
        else if (m_kModel.BaseDataDic.ContainsKey(id))
        {
            ArmamentConfig data = m_kModel.BaseDataDic[id];
            pref.UpdateData(data, id == m_nSelectId);

            pref.ShowUpgrading(m_kModel.CurUpgradeId == id);
        }
    }

    /// <summary>
    /// Called from UpdateList and from cell clicks. Owned entries use their Sid and Star, others
    /// use the config with star 0. m_nSelectStar must be set before UpdateUpgradeState, which reads
    /// it for the cost and time queries.
    /// </summary>
    void UpdateSelectItem(long SelectId)
    {
        m_nSelectId = SelectId;
        for (int i = 0; i < m_kTechList.Count; i++)
        {
            // Cells are matched by their m_nSid, which HideItem sets to 0, so hidden cells never
            // show the mask for a nonzero selection.
            m_kTechList[i].SetSelectMask(m_kTechList[i].m_nSid == m_nSelectId);
        }
        if (m_kModel.ArmamentList.ContainsKey(m_nSelectId))
        {
            ArmamentData data = m_kModel.ArmamentList[m_nSelectId];
            m_kInfo.UpdateData(data);
            UpdateRes(data.Sid, data.Star);
            UpdateBuilding(data.BaseData, data.Star);
            m_nSelectStar = data.Star;
        }
        else
        {
            // GetConfig's result is used without a null check, so the selected id must exist in
            // the config data.
            ArmamentConfig data = m_kModel.GetConfig(m_nSelectId);

            m_kInfo.UpdateData(data);
            UpdateRes(data.id, 0);
            UpdateBuilding(data, 0);
            m_nSelectStar = 0;
        }
        
        UpdateUpgradeState(SelectId);
    }

    /// <summary>
    /// Chooses between the in-progress panel, shown only when the running upgrade is the selected
    /// entry, and the idle panel, shown in every other case.
    /// </summary>
    void UpdateUpgradeState(long SelectId)
    {
        if (m_kModel.CurUpgradeId != 0)
        {
            ArmamentConfig data = m_kModel.GetConfig(m_kModel.CurUpgradeId);
            m_nCurUpName = data.name;
        }
        else
        {
            m_nCurUpName = "";
        }
        if (m_kModel.CurUpgradeId != 0 && m_kModel.CurUpgradeId == m_nSelectId)
        {
            m_objFree.SetActive(false);
            m_objUpgrading.SetActive(true);

            // With a relative speed item in the bag, three buttons are laid out using the mHasItem
            // positions; otherwise the item-speed button hides and the other two use the mNoItem
            // positions.
            if (BagManager.Inst.HasRelativeSpeedItem(BuildingSpeedOnType.BuildingFunction, BuildingSID.Armoury))
            {
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(true);
                RectTransform rightBtnRt = m_btnUpgradeNow_NotFree.GetComponent<RectTransform>();
                RectTransform leftBtnRt = m_btnUpgradeNow_ItemSpeed.GetComponent<RectTransform>();
                RectTransform cancelRt = m_btnCancel.GetComponent<RectTransform>();

                rightBtnRt.anchoredPosition = new Vector2(mHasItemRmbSpeedPos, rightBtnRt.anchoredPosition.y);
                leftBtnRt.anchoredPosition = new Vector2(mHasItemItemSpeedPos, leftBtnRt.anchoredPosition.y);
                cancelRt.anchoredPosition = new Vector2(mHasItemCanclePos, cancelRt.anchoredPosition.y);
            }
            else
            {
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(false);
                RectTransform rightBtnRt = m_btnUpgradeNow_NotFree.GetComponent<RectTransform>();
                RectTransform cancelRt = m_btnCancel.GetComponent<RectTransform>();

                rightBtnRt.anchoredPosition = new Vector2(mNoItemRmbSpeedPos, rightBtnRt.anchoredPosition.y);
                cancelRt.anchoredPosition = new Vector2(mNoItemCanclePos, cancelRt.anchoredPosition.y);
            }

            // Same cost and VIP-free logic as UpdateTimer, so the panel is correct before the
            // first tick.
            int needGold = m_kModel.GetUpgradeImmediatelyCost(m_nSelectId, m_nSelectStar);
            m_txtUpgradeNow_NotFree.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Armoury) || m_kModel.GetUpgradeRemainTime() > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
            m_btnUpgradeNow_NotFreeWriting.text = BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Armoury) && m_kModel.GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime ? Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
            m_txtUpgradeNow_NotFree.text = needGold.ToString();
            if (BagManager.Inst.CheckItemCountEnough(90101L, needGold))
            {
				m_txtUpgradeNow_NotFree.color = Color.green;
            }
            else
				m_txtUpgradeNow_NotFree.color = Color.red;
            int needTime = m_kModel.GetUpgradeNeedTime(m_nSelectId, m_nSelectStar);
            // Progress fraction as in UpdateTimer, e.g. 60 left of 240 gives 0.75.
            m_sldTime.value = 1.0f - ((float)m_kModel.GetUpgradeRemainTime() / m_kModel.UpgradeSumNeedTime);
            m_txtCurTime.text = Lang.get("Common_CostTime", GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime(), 3));
        }
        else
        {
            m_objFree.SetActive(true);
            m_objUpgrading.SetActive(false);
            // Idle panel: shows the immediate-upgrade cost, coloured by whether the bag holds
            // enough of item 90101, and the normal upgrade duration.
            int needGold = m_kModel.GetUpgradeImmediatelyCost(m_nSelectId, m_nSelectStar);

            m_txtUpgradeNow_Free.text = needGold.ToString();
			if (BagManager.Inst.CheckItemCountEnough(90101L, needGold))
            {
				m_txtUpgradeNow_Free.color = Color.green;
            }
            else
                m_txtUpgradeNow_Free.color = Color.red;
            int needTime = m_kModel.GetUpgradeNeedTime(m_nSelectId, m_nSelectStar);
            m_txtUpgate_Time.text = Lang.get("Common_CostTime", GameUtils.GetTimeDesc(needTime,3));

            ArmamentConfig data = m_kModel.GetConfig(m_nSelectId);
            // Upgrade buttons show only while the star is below lvLimit.Length; with a length of
            // 5, star 4 shows them and star 5 hides them. Star 0 uses the _1 button texts and any
            // other star the _2 texts.
            if (data != null && data.lvLimit.Length > m_nSelectStar)
            {
                m_btnUpgradeNow_Free.gameObject.SetActive(true);
                m_btnUpgrade.gameObject.SetActive(true);
                if (m_nSelectStar == 0)
                {
                    m_txtBtnUpgrade.text = Lang.get("Armament_Btn_Upgrade_1");
                    m_txtBtnUpgradeNow_Free.text = Lang.get("Armament_Btn_UpgradeImmediate_1");
                }
                else
                {
                    m_txtBtnUpgrade.text = Lang.get("Armament_Btn_Upgrade_2");
                    m_txtBtnUpgradeNow_Free.text = Lang.get("Armament_Btn_UpgradeImmediate_2");
                }
            }
            else
            {
                m_btnUpgradeNow_Free.gameObject.SetActive(false);
                m_btnUpgrade.gameObject.SetActive(false); 
            }
                        
            // At max level the queue line and free-panel title hide and the max-level label shows
            // instead.
            bool reachMaxLevel = m_kModel.IsReachMaxLevel(m_nSelectId);
            m_txtUpgradingNow.gameObject.SetActive(!reachMaxLevel);
            // In this branch a nonzero CurUpgradeId means a different entry holds the queue, shown
            // as a cross with red text; otherwise a check mark with the free-queue text.
            if (m_kModel.CurUpgradeId != 0)
            {
                m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtUpgradingNow.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("Armament_Queue", 0));
            }
            else
            {
                m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtUpgradingNow.text = Lang.get("Armament_Queue", 1);
            }
            m_objMaxLevel.SetActive(reachMaxLevel);
            m_objFreeTitle.SetActive(!reachMaxLevel);
        }
    }

    /// <summary>
    /// Fills one cost row per entry returned by GetUpgradeCost, where each entry is a [resource
    /// type, amount] pair. A result like {{1,500},{2,300}} fills two rows and hides the rest, and a
    /// null result hides every row. The max-level check uses m_nSelectId, not the sid argument.
    /// </summary>
    void UpdateRes(long sid, int lv)
    {
        bool reachMaxLevel = m_kModel.IsReachMaxLevel(m_nSelectId);
        if (!reachMaxLevel)
        {
            int costType = 0;

            long[][] nCost = ArmamentModel.Instance.GetUpgradeCost(sid, lv);


            if (nCost != null)
                costType = nCost.Length;
            for (int i = 0; i < costType; i++)
            {
                if (m_kCostList.Count <= i)
                {
                    // New rows are cloned from the TempCost template as siblings under its parent.
                    GameObject ToAdd = GameUtils.addChild(m_objCost, m_objCost.transform.parent);
                    SpecCostItem tech = new SpecCostItem(ToAdd);
                    m_kCostList.Add(tech);
                }
                // The first element is cast through int to ResType; the second is the required
                // amount.
                m_kCostList[i].UpdateData((ResType)(int)nCost[i][0], nCost[i][1]);
            }

            for (int i = costType; i < m_kCostList.Count; i++)
            {
                m_kCostList[i].HideItem();
            }
        }
        else
        {
            for (int i = 0; i < m_kCostList.Count; i++)
            {
                m_kCostList[i].HideItem();
            }
        }
    }

    /// <summary>
    /// The building requirement line is visible only when the Armoury level is below the level the
    /// next upgrade needs. For example, level 8 against 10 shows it red with a cross, while level
    /// 10 hides it. The text and icon are still set when the line is hidden.
    /// </summary>
    void UpdateBuilding(ArmamentConfig data, int lv)
    {
        bool reachMaxLevel = m_kModel.IsReachMaxLevel(m_nSelectId);
        if (!reachMaxLevel)
        {
            int buildingLevel = BuildingManager.Inst.GetBuildingLv(BuildingSID.Armoury);
            int reqLevel = ArmamentModel.Instance.GetUpgradeNeedLv(data, lv);
            if (buildingLevel >= reqLevel)
            {
                m_txtBuilding.gameObject.SetActive(false);
                m_imgBuildingReq.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtBuilding.text = Lang.get("Armament_NeedLv", reqLevel);
            }
            else
            {
                m_txtBuilding.gameObject.SetActive(true);
                m_imgBuildingReq.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtBuilding.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("Armament_NeedLv", reqLevel));
            }
        }
        else
        {
            m_txtBuilding.gameObject.SetActive(false);
        }
    }

    #region Btn Callback
    /// <summary>
    /// Requests an immediate upgrade of the selected entry; the model's reply returns through the
    /// ArmamentView_Upgrade event, which triggers UpdateList.
    /// </summary>
    void OnBtnUpgradeImmeditalyClick()
    {
        m_kModel.SendUpgradeImmediately(m_nSelectId);
    }
    /// <summary>
    /// Requests a timed upgrade of the selected entry.
    /// </summary>
    void OnBtnUpgradeClick()
    {
        m_kModel.SendUpgrade(m_nSelectId);
    }

    /// <summary>
    /// Finishes the running upgrade; no id is passed, so it acts on the model's current upgrade,
    /// not the selection.
    /// </summary>
    void OnBtnUpgradeImmediatelyCurTechClick()
    {
        m_kModel.SendGoldUpgradeFinish(null);
    }

    /// <summary>
    /// Item speed-up is handed to the function guide for the Armoury building-function queue
    /// instead of going through the model.
    /// </summary>
    void OnBtnUpgradeItemSpeedCurTechClick()
    {
        FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.Armoury, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingFunction);
    }
    /// <summary>
    /// Cancels the model's current upgrade regardless of selection.
    /// </summary>
    void OnBtnCancelClick()
    {
        m_kModel.SendCancelUpgrade();
    }
    #endregion
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ArmamentView);
    }

    /// <summary>
    /// Wraps one grid cell. m_nSid is public so the controller can match cells to the selection,
    /// and it is 0 while the cell is hidden.
    /// </summary>
    class SpecArmament
    {

        GameObject m_objItem;
        ArmamentController m_parent;
        ItemPref m_kItem;
        AorImage m_imgRank;
        GameObject m_objUpgrading;
        Text m_txtUpgrading;
        public long m_nSid;
        int m_nStar;
        List<GameObject> m_objStarList = new List<GameObject>();

        public SpecArmament(GameObject obj, ArmamentController parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref", true);
            m_kItem.PrefType = ItemPref.ItemPrefType.armament;
            m_imgRank = GameUtils.GetChild<AorImage>(m_objItem, "Img_Rank", true);
            m_objUpgrading = GameUtils.GetChild(m_objItem, "Img_Upgrading", true);
            m_txtUpgrading = GameUtils.GetChild<Text>(m_objItem, "Img_Upgrading/Txt_State", true);
            // Exactly five star objects are looked up, named Star/Star/0 through Star/Star/4.
            for (int i = 0; i < 5; i++)
            {
                GameObject objStar = GameUtils.GetChild(m_objItem, string.Format("Star/Star/{0}", i), true);
                m_objStarList.Add(objStar);
            }
        }

        /// <summary>
        /// Owned entry: no gray mask, rank image set but kept hidden. The stored star is converted
        /// with GetCurStarBySumStar, and star objects with an index below that count are shown.
        /// </summary>
        public void UpdateData(ArmamentData data, bool bSelect)
        {
            m_objItem.SetActive(true);
            m_nSid = data.Sid;
            m_nStar = data.Star;
            m_kItem.SetData(data, true);
            // The item's GameObject is named after the id because OnItemClick parses the name back
            // into the selection.
            m_kItem.gameObject.name = data.Sid.ToString();
            m_kItem.SetSelect(bSelect);
            m_kItem.SetClick(OnItemClick);
            m_kItem.ShowGaryMask(false);
            m_imgRank.gameObject.SetActive(false);
            GameUtils.GetAramamentRankImageByRank(m_imgRank, data.Star);

            int curStar = GameUtils.GetCurStarBySumStar(m_nStar);
            for (int i = 0; i < m_objStarList.Count; i++)
            {
                m_objStarList[i].SetActive(i < curStar);
            }

        }
        /// <summary>
        /// Unowned entry: gray mask on, star count computed from 0, and the same name-as-id scheme.
        /// </summary>
        public void UpdateData(ArmamentConfig data, bool bSelect)
        {
            m_objItem.SetActive(true);
            m_nSid = data.id;
            m_nStar = 0;
            m_kItem.SetData(data, true);
            m_kItem.gameObject.name = data.id.ToString();
            m_kItem.SetSelect(bSelect);
            m_kItem.SetClick(OnItemClick);
            m_kItem.ShowGaryMask(true);
            m_kItem.ShowStar(true, GameUtils.GetCurStarBySumStar(0), maxStar:5);

            m_imgRank.gameObject.SetActive(false);
            int curStar = GameUtils.GetCurStarBySumStar(m_nStar);
            for (int i = 0; i < m_objStarList.Count; i++)
            {
                m_objStarList[i].SetActive(i < curStar);
            }
        }

        /// <summary>
        /// The state text is set only when the badge is visible: star 0 uses the _1 text and any
        /// other star the _2 text.
        /// </summary>
        public void ShowUpgrading(bool bUpgrading)
        {
            m_objUpgrading.SetActive(bUpgrading);
            if (bUpgrading)
                if(m_nStar == 0)
                    m_txtUpgrading.text = Lang.get("Armament_Upgradeing_1");
                else
                    m_txtUpgrading.text = Lang.get("Armament_Upgradeing_2");
        }

        public void SetSelectMask(bool bSelect)
        {
            m_kItem.SetSelect(bSelect);
        }

        /// <summary>
        /// Clears m_nSid so a hidden cell never matches a nonzero selection in UpdateSelectItem.
        /// </summary>
        public void HideItem()
        {
            m_objItem.SetActive(false);
            m_nSid = 0;
        }

        /// <summary>
        /// int.Parse on the GameObject name means the id must fit an int and UpdateData must have
        /// named the object first.
        /// </summary>
        void OnItemClick(GameObject o)
        {
            int techId = int.Parse(o.name);
            m_parent.UpdateSelectItem(techId);
        }

    }

    /// <summary>
    /// Wraps one resource cost row with an icon, a name-and-amount label and a check or cross state
    /// icon.
    /// </summary>
    class SpecCostItem
    {
        GameObject m_objItem;
        Text m_txtCost;
        AorImage m_imgIcon;
        AorImage m_imgState;

        public SpecCostItem(GameObject obj)
        {
            m_objItem = obj;
            m_txtCost = GameUtils.GetChild<Text>(m_objItem, "Lbl_Name", true);
            m_imgIcon = GameUtils.GetChild<AorImage>(m_objItem, "Image", true);
            m_imgState = GameUtils.GetChild<AorImage>(m_objItem, "State", true);
        }

        /// <summary>
        /// Compares the player's count from PlayerModel with the amount needed. For example,
        /// needing 500 with 300 held shows a cross and red amount, while holding 500 or more shows
        /// a check and plain text.
        /// </summary>
        public void UpdateData(ResType type, long num)
        {
            string _resName = GameUtils.GetResSpriteNameByType_2(type);
            m_imgIcon.LoadImage("Ui/Common_New/Common_New_RGB", _resName);
            string _resChineseName = GameUtils.GetResChineseNameByType(type);
            long _playerNum = PlayerModel.Inst.GetCoinCount(type);
            m_imgState.gameObject.SetActive(true);
            if (_playerNum < num)
            {
                m_imgState.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtCost.text = string.Format("{0}：<color=#fa4e4e>{1}</color>", _resChineseName, num);
            }
            else
            {
                m_imgState.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtCost.text = string.Format("{0}：{1}", _resChineseName, num);
            }
            m_objItem.SetActive(true);
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
        }

    }

    #region 底栏动画适配

    /// <summary>
    /// Anchored x positions for the in-progress panel's buttons used by UpdateUpgradeState: the
    /// mHasItem set lays out three buttons, the mNoItem set lays out two.
    /// </summary>
    private const float mHasItemCanclePos = -159.8f;
    private const float mHasItemItemSpeedPos = 19.5f;
    private const float mHasItemRmbSpeedPos = 173.7f;
    private const float mNoItemCanclePos = -119f;
    private const float mNoItemRmbSpeedPos = 126f;

    #endregion 底栏动画适配
}

/*
 * Drives the city defence panel: a list of defence entries, a detail panel with model, stars and
 * attributes, and an upgrade section with costs and buttons. UpdateList builds or reuses one list
 * item per config held by CityDefenceModel, chooses a selection and calls UpdateSelectItem.
 * UpdateSelectItem fills the detail panel, the cost rows and the wall-level requirement, stores
 * the selected star, then calls UpdateUpgradeState. That step shows either the idle panel with
 * upgrade buttons or the in-progress panel with a timer, and on the cross-battle server it hides
 * the upgrade buttons. OnUpdate refreshes the timer and costs between full refreshes, and the
 * button handlers send requests for the selected id to the model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the widget references for the whole panel plus the selected id and star, which every
/// refresh and button handler reads. The nested classes wrap pooled child objects and report clicks
/// back through UpdateSelectItem.
/// </summary>
public class CityDefence_Instrument
{
    /// <summary>
    /// Detail panel for the selected entry. It can be filled from owned data, with real stars, or
    /// from a bare config, which is treated as star 0. Both paths share UpdateAttrList and
    /// UpdateModel.
    /// </summary>
    public class Instrument_Info
    {
        private GameObject m_objWgt;
        private GameObject m_gridInfo;
        private Text m_txtName;
        private Text m_txtDesc;
        private GameObject m_objStarWgt;
        private List<GameObject> m_objStarList = new List<GameObject>();
        private List<SpecAttrItem> m_kAttrList = new List<SpecAttrItem>();

        private Text m_txtSkillName;
        private Text m_txtSkillDesc;

        private GameObject m_objModelRoot;

        public Instrument_Info(GameObject obj)
        {
            m_objWgt = obj;
            m_gridInfo = GameUtils.GetChild(m_objWgt, "Info/Grid");
            m_txtName = GameUtils.GetChild<Text>(m_objWgt, "Txt_Name");
            m_txtDesc = GameUtils.GetChild<Text>(m_objWgt, "Txt_Desc");
            m_objStarWgt = GameUtils.GetChild(m_objWgt, "Star");
            // Exactly five star objects, Star/Star/0 to Star/Star/4, are looked up once, so the
            // star loop in UpdateData can never light more than five.
            for (int idx = 0; idx < 5; ++idx)
            {
                GameObject star = GameUtils.GetChild(m_objStarWgt, string.Format("Star/{0}", idx));
                m_objStarList.Add(star);
            }

            // Attribute rows are named Attr_1 to Attr_5, one-based, while the list index is
            // zero-based. Attr_1 therefore lands at m_kAttrList[0].
            for (int idx = 0; idx < 5; ++idx)
            {
                GameObject o = GameUtils.GetChild(m_gridInfo.gameObject, string.Format("Attr_{0}", idx+1));
                SpecAttrItem atrr = new SpecAttrItem(o);
                m_kAttrList.Add(atrr);
            }

            m_txtSkillName = GameUtils.GetChild<Text>(m_gridInfo.gameObject, "Skill/Txt_Name");
            m_txtSkillDesc = GameUtils.GetChild<Text>(m_gridInfo.gameObject, "Txt_SkillDesc");

            m_objModelRoot = GameUtils.GetChild(m_objWgt, "ModelRoot");
        }

        public void UpdateData(CityDefenceData data)
        {
            // A star suffix is added only for a nonzero star. For example, Star 3 turns a name
            // "Gun" into "Gun+3", while Star 0 leaves it as "Gun".
            string starStr = data.Star == 0 ? "" :  "+" + data.Star.ToString();
            m_txtName.text = data.BaseData.name + starStr;
            m_txtDesc.text = data.BaseData.desc;
            m_objStarWgt.SetActive(false);
            for (int idx = 0; idx < m_objStarList.Count; ++idx)
                m_objStarList[idx].SetActive(idx < data.Star);

            UpdateAttrList(data.BaseData, data.Star);
            // The model key comes from the model with the current star, so the shown model can
            // change as the star rises.
            UpdateModel(data.Sid, CityDefenceModel.Instance.GetModel(data.Sid, data.Star));

            // The skill row is reset to the Common_Null text, and its description is hidden, in
            // both UpdateData overloads.
            m_txtSkillName.text = Lang.get("Common_Null");
            m_txtSkillDesc.gameObject.SetActive(false);
        }

        /// <summary>
        /// Overload for an entry the player does not own. Star is fixed at 0 for the attributes and
        /// the model, and the star row stays hidden.
        /// </summary>
        public void UpdateData(CityDefenceConfig data)
        {
            m_txtName.text = data.name;
            m_txtDesc.text = data.desc;
            m_objStarWgt.SetActive(false);

            UpdateAttrList(data, 0);
            UpdateModel(data.id, CityDefenceModel.Instance.GetModel(data.id, 0));

            m_txtSkillName.text = Lang.get("Common_Null");
            m_txtSkillDesc.gameObject.SetActive(false);
        }

        /// <summary>
        /// Empties ModelRoot first so an earlier model does not stay beside the new one. The
        /// RoleModel prefab is then loaded from a pool and set up in the callback, so it appears
        /// after this method returns.
        /// </summary>
        private void UpdateModel(long sid, string model)
        {
            GameUtils.ClearChildren(m_objModelRoot.transform);

            float scale = GetModelScaleBySid(sid);
            YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", (go) =>
            {
                if (this == null)
                {
                    GameObject.Destroy(go);
                    return;
                }

                // Parents the pooled object under ModelRoot and resets its local position and
                // scale. Any offset or scale left from earlier pool use is cleared, and the real
                // size comes from the scale value passed to OnInitView.
                if (m_objModelRoot != null)
                {
                    go.transform.SetParent(m_objModelRoot.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                }

                // The pooled prefab may lack CommonModelView, so the component is added when
                // missing. The fixed position and rotations below then always have a target.
                CommonModelView cmv = go.GetComponent<CommonModelView>();
                if (cmv == null)
                {
                    cmv = go.AddComponent<CommonModelView>();
                }

                cmv.UpdateRoleRootPos(new Vector3(0, -1.5f, 74.5f));
                cmv.UpdateRoleRootRotate(new Vector3(18, -135, 20));
                cmv.UpdateModelInitRotate(new Vector3(-90, 0, 0));
                cmv.OnInitView(model, "idle", new Vector3(330, 330, 0), scale);
            });
        }

        /// <summary>
        /// Model scale per sid. Sid 33002 gets 0.8, sid 33003 gets 0.7, and every other sid falls
        /// back to 0.5.
        /// </summary>
        private float GetModelScaleBySid(long sid)
        {
            if (sid == 33002)
                return 0.8f;
            else if (sid == 33003)
                return 0.7f;
            else
                return 0.5f;
        }

        /// <summary>
        /// Fills one row per attribute pair from GetAttrDesc, then hides the remaining rows. With
        /// three pairs, rows 0 to 2 are updated and rows 3 and 4 are hidden. GetAttrDesc must
        /// return no more than the five rows built in the constructor.
        /// </summary>
        private void UpdateAttrList(CityDefenceConfig config, int curStar)
        {
            List<KeyValuePair<string, string>> attr = CityDefenceModel.Instance.GetAttrDesc(config, curStar);
            for (int idx = 0; idx < attr.Count; ++idx)
            {
                m_kAttrList[idx].Update(attr[idx].Key, attr[idx].Value);
            }
            for (int idx = attr.Count; idx < m_kAttrList.Count; ++idx)
            {
                m_kAttrList[idx].Hide();
            }
        }

        /// <summary>
        /// One attribute row showing a current value, a new value and an arrow between them.
        /// </summary>
        private class SpecAttrItem
        {
            private GameObject m_objItem;
            private GameObject m_objArrow;
            private Text m_txtOrigin;
            private Text m_txtNew;

            public SpecAttrItem(GameObject obj)
            {
                m_objItem = obj;
                m_txtOrigin = GameUtils.GetChild<Text>(obj, "Origin");
                m_txtNew = GameUtils.GetChild<Text>(obj, "New");
                m_objArrow = GameUtils.GetChild(obj, "Arrow");
            }

            public void Update(string originAttr, string newAttr)
            {
                m_objItem.SetActive(true);
                m_txtOrigin.text = originAttr;
                m_txtNew.text = newAttr;
                // The arrow shows only when a new value exists, so a row with an empty newAttr
                // shows just the current value. newAttr must not be null, because Equals is called
                // on it.
                m_objArrow.SetActive(!newAttr.Equals(string.Empty));
            }

            public void Hide()
            {
                m_objItem.SetActive(false);
            }
        }
    }

    /// <summary>
    /// One pooled list entry. m_nSid is public because UpdateSelectItem compares it with the
    /// selection to set each entry's select mask.
    /// </summary>
    private class SpecCityDefence
    {
        private GameObject m_objItem;
        private CityDefence_Instrument m_parent;
        private ItemPref m_kItem;
        private AorImage m_imgRank;
        private GameObject m_objUpgrading;
        private Text m_txtUpgrading;

        public long m_nSid;
        private int m_nStar;
        private List<GameObject> m_objStarList = new List<GameObject>();
        public SpecCityDefence(GameObject obj, CityDefence_Instrument parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
            // The item view is fixed to the city defence type before any SetData call.
            m_kItem.PrefType = ItemPref.ItemPrefType.cityDefence;

            m_imgRank = GameUtils.GetChild<AorImage>(m_objItem, "Img_Rank");
            m_objUpgrading = GameUtils.GetChild(m_objItem, "Img_Upgrading");
            m_txtUpgrading = GameUtils.GetChild<Text>(m_objItem, "Img_Upgrading/Txt_State");

            for (int idx = 0; idx < 5; ++idx)
            {
                GameObject star = GameUtils.GetChild(m_objItem, string.Format("Star/Star/{0}", idx));
                m_objStarList.Add(star);
            }
        }

        public void UpdateData(CityDefenceData data, bool bSelect)
        {
            m_objItem.SetActive(true);
            m_nSid = data.Sid;
            m_nStar = data.Star;

            m_kItem.SetData(data);
            // The item object is renamed to the sid, because OnItemClick parses the object name
            // back into the id to select.
            m_kItem.gameObject.name = data.Sid.ToString();
            m_kItem.SetSelect(bSelect);
            m_kItem.SetClick(OnItemClick);
            // The grey mask is off for owned entries and on in the config overload, which marks
            // entries the player does not yet have.
            m_kItem.ShowGaryMask(false);

            m_imgRank.gameObject.SetActive(false);
            GameUtils.GetAramamentRankImageByRank(m_imgRank, data.Star);

            // The lit stars are the count GetCurStarBySumStar derives from the stored total star
            // value, not the raw star. For example, a return value of 3 lights indexes 0 to 2.
            int curStar = GameUtils.GetCurStarBySumStar(m_nStar);
            for (int idx = 0; idx < m_objStarList.Count; ++idx)
                m_objStarList[idx].SetActive(idx < curStar);
        }

        /// <summary>
        /// Overload for an unowned entry. The stored star is 0, so no stars are lit and
        /// ShowUpgrading picks its first text.
        /// </summary>
        public void UpdateData(CityDefenceConfig data, bool bSelect)
        {
            m_objItem.SetActive(true);
            m_nSid = data.id;
            m_nStar = 0;

            m_kItem.SetData(data);
            m_kItem.gameObject.name = data.id.ToString();
            m_kItem.SetSelect(bSelect);
            m_kItem.SetClick(OnItemClick);
            m_kItem.ShowGaryMask(true);

            m_imgRank.gameObject.SetActive(false);

            int curStar = GameUtils.GetCurStarBySumStar(m_nStar);
            for (int idx = 0; idx < m_objStarList.Count; ++idx)
                m_objStarList[idx].SetActive(idx < curStar);
        }

        public void ShowUpgrading(bool bUpgrading)
        {
            m_objUpgrading.SetActive(bUpgrading);
            if (bUpgrading)
            {
                // Star 0, which the config overload always stores, selects the _1 upgrading text.
                // Any higher star selects the _2 text.
                if (m_nStar == 0)
                {
                    m_txtUpgrading.text = Lang.get("CityDefence_Upgradeing_1");
                }
                else
                {
                    m_txtUpgrading.text = Lang.get("CityDefence_Upgradeing_2");
                }
            }
        }

        public void SetSelectMask(bool bSelect)
        {
            m_kItem.SetSelect(bSelect);
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
            // Clearing the sid stops a hidden pooled entry from matching the selection in
            // UpdateSelectItem.
            m_nSid = 0;
        }

        void OnItemClick(GameObject o)
        {
            // The name holds the sid set in UpdateData, so parsing it recovers the id to select.
            int idx = int.Parse(o.name);
            m_parent.UpdateSelectItem(idx);
        }
    }

    /// <summary>
    /// One cost row in the upgrade section, showing a resource icon, the amount and a tick or cross
    /// for whether the player holds enough.
    /// </summary>
    private class SpecCostItem
    {
        private GameObject m_objItem;
        private Text m_txtCost;
        private AorImage m_imgIcon;
        private AorImage m_imgState;

        public SpecCostItem(GameObject obj)
        {
            m_objItem = obj;
            m_txtCost = GameUtils.GetChild<Text>(m_objItem, "Lbl_Name");
            m_imgIcon = GameUtils.GetChild<AorImage>(m_objItem, "Image");
            m_imgState = GameUtils.GetChild<AorImage>(m_objItem, "State");
        }

        public void UpdateData(ResType type, long num)
        {
            string iconName = GameUtils.GetResSpriteNameByType_2(type);
            m_imgIcon.LoadImage("Ui/Common_New/Common_New_RGB", iconName);

            string name = GameUtils.GetResChineseNameByType(type);

            long nCropsCount = PlayerModel.Inst.GetCoinCount(type);
            m_imgState.gameObject.SetActive(true);
            // Red text and a cross appear when the player holds less than needed. For example,
            // holding 500 against a cost of 800 shows red, while holding 800 or more shows plain
            // text with a tick.
            if (nCropsCount < num)
            {
                m_imgState.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtCost.text = string.Format("{0}：<color=#fa4e4e>{1}</color>", name, num);
            }
            else
            {
                m_imgState.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtCost.text = string.Format("{0}：{1}", name, num);
            }

            m_objItem.SetActive(true);
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
        }
    }

    /// <summary>
    /// Root object of the panel. It is shown by UpdateList and hidden by Hide.
    /// </summary>
    private GameObject m_objWgt;
    private CityDefenceController m_parent;
    private GameObject m_objTempPref;
    private GridLayoutGroup m_gridPrefParent;
    /// <summary>
    /// Pool of list entries. It only grows, and entries past the data count are hidden rather than
    /// destroyed.
    /// </summary>
    private List<SpecCityDefence> m_kTechList = new List<SpecCityDefence>();
    private GameObject m_objInfo;
    private Instrument_Info m_kInfo;
    private GameObject m_objFree;//not up teching
    private AorButton m_btnUpgradeNow_Free;
    private Text m_txtBtnUpgradeNow_Free;
    private Text m_txtUpgradeNow_Free;
    private AorButton m_btnUpgrade;
    private Text m_txtBtnUpgrade;
    private Text m_txtUpgate_Time;
    private Text m_txtUpgradingNow;
    private AorImage m_imgUpgradingNow;
    private GameObject m_objCost;
    private AorImage m_imgBuildingReq;
    private Text m_txtBuilding;
    private GameObject m_objMaxLevel;
    private GameObject m_objFreeTitle;
    private GameObject m_objUpgrading;
    private AorButton m_btnUpgradeNow_NotFree;
    private AorButton m_btnUpgradeNow_ItemSpeed;
    private Text m_btnUpgradeNow_NotFreeBtnWriting;
    private Text m_txtUpgradeNow_NotFree;
    private AorButton m_btnCancel;
    private Slider m_sldTime;
    private Text m_txtCurTime;
    /// <summary>
    /// Selected entry id and its star. UpdateSelectItem must set both before UpdateUpgradeState
    /// reads them.
    /// </summary>
    private long m_nSelectId;
    private int m_nSelectStar;
    private List<SpecCostItem> m_kCostList = new List<SpecCostItem>();

    /// <summary>
    /// Name of the entry currently upgrading, or an empty string when the queue is free. It is
    /// recomputed on each local state refresh.
    /// </summary>
    private string m_nCurUpName;
    private CityDefenceModel m_kModel;
    /// <summary>
    /// Anchored x positions for the cancel, item-speed and gold-speed buttons, used when a speed
    /// item is available.
    /// </summary>
    private const float mHasItemCanclePos = -160f;
    private const float mHasItemItemSpeedPos = 20.1f;
    private const float mHasItemRmbSpeedPos = 173.4f;
    /// <summary>
    /// Anchored x positions for the two-button layout used when no speed item is available, so the
    /// cancel and gold buttons spread out.
    /// </summary>
    private const float mNoItemCanclePos = -110f;
    private const float mNoItemRmbSpeedPos = 118f;

    /// <summary>
    /// Filled once in the constructor from BaseDataDic values, in that collection's enumeration
    /// order. This list decides which entries UpdateList shows and in what order.
    /// </summary>
    private List<CityDefenceConfig> m_nDataList = new List<CityDefenceConfig>();

    public CityDefence_Instrument(GameObject obj, CityDefenceController parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_gridPrefParent = GameUtils.GetChild<GridLayoutGroup>(m_objWgt, "ListPanel/ScrollList/Panel");
        // Free is the panel for an entry that is not being upgraded. It holds the start and
        // instant-upgrade buttons, the cost rows and the queue and building requirement lines.
        m_objFree = GameUtils.GetChild(m_objWgt, "Free");
        m_btnUpgradeNow_Free = GameUtils.GetChild<AorButton>(m_objFree, "Btn_UpgradeImmediate");
        m_btnUpgradeNow_Free.onClick.AddListener(OnBtnUpgradeImmeditalyClick);
        m_btnUpgrade = GameUtils.GetChild<AorButton>(m_objFree, "Btn_Upgrade");
        m_btnUpgrade.onClick.AddListener(OnBtnUpgradeClick);
        m_txtUpgradeNow_Free = GameUtils.GetChild<Text>(m_objFree, "Btn_UpgradeImmediate/Cost");
        m_txtBtnUpgradeNow_Free = GameUtils.GetChild<Text>(m_objFree, "Btn_UpgradeImmediate/Text");
        m_txtUpgate_Time = GameUtils.GetChild<Text>(m_objFree, "Btn_Upgrade/Cost");
        m_txtBtnUpgrade = GameUtils.GetChild<Text>(m_objFree, "Btn_Upgrade/Text");
        m_txtUpgradingNow = GameUtils.GetChild<Text>(m_objFree, "ScrollView/Panel/Grid/Lbl_Upgrading");
        m_imgUpgradingNow = GameUtils.GetChild<AorImage>(m_txtUpgradingNow.gameObject, "State");
        m_objCost = GameUtils.GetChild(m_objFree, "ScrollView/Panel/Grid/TempCost");
        m_txtBuilding = GameUtils.GetChild<Text>(m_objFree, "ScrollView/Panel/Grid/Lbl_Building");
        m_imgBuildingReq = GameUtils.GetChild<AorImage>(m_txtBuilding.gameObject, "State");
        m_objMaxLevel = GameUtils.GetChild(m_objFree, "Lbl_MaxLevel");
        m_objFreeTitle = GameUtils.GetChild(m_objFree, "Bg");
        // Upgrading is the panel shown only while the selected entry is the one being upgraded. It
        // holds the instant-finish, item-speed and cancel buttons and the progress slider.
        m_objUpgrading = GameUtils.GetChild(m_objWgt, "Upgrading");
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
        m_objInfo = GameUtils.GetChild(m_objWgt, "ItemInfoPanel");
        m_kInfo = new Instrument_Info(m_objInfo);

        // The list template is hidden and only cloned. UpdateData activates each clone, so clones
        // show even though the template is inactive.
        m_objTempPref = GameUtils.GetChild(m_objWgt, "ListPanel/Item");
        m_objTempPref.SetActive(false);

        m_kModel = CityDefenceModel.Instance;
        m_nDataList = new List<CityDefenceConfig>(m_kModel.BaseDataDic.Values);
    }

    /// <summary>
    /// Refreshes the time-dependent parts without rebuilding the list. On the cross-battle server
    /// it only keeps the queue line in its free state.
    /// </summary>
    public void OnUpdate()
    {
        if (CrossBattleModel.Inst.IsInServer)
        {
            m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
            m_txtUpgradingNow.text = Lang.get("CityDefence_Queue", 1);
        }
        else
        {
            m_txtCurTime.text = Lang.get("Common_CostTime", GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime(), 3));
            // Progress is the finished share of the total time. For example, 30 seconds remaining
            // of 120 gives 1 - 0.25 = 0.75.
            m_sldTime.value = 1 - (float)m_kModel.GetUpgradeRemainTime() / (float)m_kModel.UpgradeSumNeedTime;

            if (m_kModel.CurUpgradeId !=0 && m_kModel.CurUpgradeId == m_nSelectId)
            {
                int needGold = m_kModel.GetUpgradeImmediatelyCost(m_nSelectId, m_nSelectStar);
                // The gold cost label hides only when VIP free speed-up applies to the wall and
                // the remaining time fits the free window. With a 300-second window and 200
                // seconds left, the button reads Free with no cost. With 400 seconds left, the
                // cost shows and the button reads RMB speed.
                m_txtUpgradeNow_NotFree.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.DefensiveWall) || m_kModel.GetUpgradeRemainTime() > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
                m_btnUpgradeNow_NotFreeBtnWriting.text = BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.DefensiveWall) && m_kModel.GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime ?
                    Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
                m_txtUpgradeNow_NotFree.text = needGold.ToString();
                // The cost colour follows the bag check for item 90101 against needGold: green
                // when enough, red otherwise.
                if (BagManager.Inst.CheckItemCountEnough(90101, (int)needGold, false))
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
                m_txtUpgradingNow.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("CityDefence_Queue", 0) );
            }
            else
            {
                m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtUpgradingNow.text = Lang.get("CityDefence_Queue", 1);
            }
        }
    }

    /// <summary>
    /// Grows the pool to the data count, refreshes each entry from its config index and hides any
    /// surplus. It then picks the selection: a pending PreSelectID wins, otherwise the current
    /// selection is kept, otherwise the first entry is used.
    /// </summary>
    public void UpdateList()
    {
        m_objWgt.SetActive(true);

        for (int idx = 0; idx < m_nDataList.Count; ++idx)
        {
            if (m_kTechList.Count <= idx)
            {
                GameObject o = GameUtils.addChild(m_objTempPref, m_gridPrefParent.transform);
                SpecCityDefence kPref = new SpecCityDefence(o, this);
                m_kTechList.Add(kPref);
            }

            RefreshItem( m_kTechList[idx], idx);
        }

        for (int idx = m_nDataList.Count; idx < m_kTechList.Count; ++idx)
        {
            m_kTechList[idx].HideItem();
        }

        if (m_kModel.PreSelectID != 0)
        {
            m_nSelectId = m_kModel.PreSelectID;
        }

             if (m_nSelectId == 0)
        {
            // With no earlier selection, the first config entry is used. m_nDataList must be
            // non-empty on this path.
            m_nSelectId = m_nDataList[0].id;
        }

        UpdateSelectItem(m_nSelectId);

        // PreSelectID is cleared after use, so it selects only once and later calls keep the
        // user's own choice.
        m_kModel.PreSelectID = 0;
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    //刷新刊表里记录的状态
    private void RefreshItem(SpecCityDefence pref, int index)
    {
        // Owned data takes priority over the config. An id found in neither dictionary leaves the
        // pooled entry showing whatever it showed before.
        long id = m_nDataList[index].id;
        if (m_kModel.CityDefenceList.ContainsKey(id))
        {
            CityDefenceData cityData = m_kModel.CityDefenceList[id];
            pref.UpdateData(cityData, id == m_nSelectId);
            pref.ShowUpgrading(m_kModel.CurUpgradeId == id);
        }
        else if (m_kModel.BaseDataDic.ContainsKey(id))
        {
            CityDefenceConfig cityData = m_kModel.BaseDataDic[id];
            pref.UpdateData(cityData, id == m_nSelectId);
            pref.ShowUpgrading(m_kModel.CurUpgradeId == id);
        }
    }

    void OnItemClick(GameObject o, PointerEventData P)
    {
        m_nSelectId = int.Parse(o.name);
        UpdateSelectItem(m_nSelectId);
    }

    private void UpdateSelectItem(long SelectId)
    {
        // Stores the id first, since the masks, UpdateRes, UpdateBuilding and UpdateUpgradeState
        // all read m_nSelectId.
        m_nSelectId = SelectId;
        for (int idx = 0; idx < m_kTechList.Count; ++idx )
        {
            m_kTechList[idx].SetSelectMask(m_kTechList[idx].m_nSid == m_nSelectId);
        }

        // Owned entries use their real star for costs and requirements. Unowned entries fall back
        // to the config at star 0, and GetConfig must return a config for that id.
        if (m_kModel.CityDefenceList.ContainsKey(m_nSelectId))
        {
            CityDefenceData cityData = m_kModel.CityDefenceList[m_nSelectId];
            m_kInfo.UpdateData(cityData);
            UpdateRes(cityData.Sid, cityData.Star);
            UpdateBuilding(cityData.BaseData, cityData.Star);
            // m_nSelectStar is set before UpdateUpgradeState runs below, which uses it for the
            // instant cost, the time and the lvLimit check.
            m_nSelectStar = cityData.Star;
        }
        else
        {
            CityDefenceConfig cityData = m_kModel.GetConfig(m_nSelectId);
            m_kInfo.UpdateData(cityData);
            UpdateRes(cityData.id, 0);
            UpdateBuilding(cityData, 0);
            m_nSelectStar = 0;
        }

        UpdateUpgradeState(SelectId);
    }

    /// <summary>
    /// Re-evaluates only the upgrade section for the current selection. The list and the detail
    /// panel keep their state.
    /// </summary>
    public void Refresh()
    {
        UpdateUpgradeState(m_nSelectId);
    }

    private void UpdateUpgradeState(long SelectId)
    {
        // The local server allows upgrades. The cross-battle server gets a read-only view with the
        // buttons hidden.
        if (!CrossBattleModel.Inst.IsInServer)
        {
            UpdateUpgradingStateInLocalServer(SelectId);
        }
        else
        {
            UpdateUpgradingStateInCrossBattleServer(SelectId);
        }
    }

    /// <summary>
    /// Shows the Upgrading panel when the selected entry is the one in the queue, and the Free
    /// panel otherwise. Both paths take their costs and times from the selected id and star.
    /// </summary>
    private void UpdateUpgradingStateInLocalServer(long SelectId)
    {
        if (m_kModel.CurUpgradeId != 0)
        {
            CityDefenceConfig upData = m_kModel.GetConfig(m_kModel.CurUpgradeId);
            m_nCurUpName = upData.name;
        }
        else
        {
            m_nCurUpName = "";
        }

        if (m_kModel.CurUpgradeId != 0 && m_kModel.CurUpgradeId == m_nSelectId)
        {
            m_objFree.SetActive(false);
            m_objUpgrading.SetActive(true);

            //处理按钮位置
            if (BagManager.Inst.HasRelativeSpeedItem(BuildingSpeedOnType.BuildingFunction, BuildingSID.DefensiveWall))
            {
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(true);
                RectTransform rtImmediately = m_btnUpgradeNow_NotFree.GetComponent<RectTransform>();
                rtImmediately.anchoredPosition = new Vector2(mHasItemRmbSpeedPos, rtImmediately.anchoredPosition.y);
                RectTransform rtItemSpeed = m_btnUpgradeNow_ItemSpeed.GetComponent<RectTransform>();
                rtItemSpeed.anchoredPosition = new Vector2(mHasItemItemSpeedPos, rtItemSpeed.anchoredPosition.y);
                RectTransform rtCancle = m_btnCancel.GetComponent<RectTransform>();
                rtCancle.anchoredPosition = new Vector2(mHasItemCanclePos, rtCancle.anchoredPosition.y);
            }
            else
            {
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(false);
                RectTransform rtImmediately = m_btnUpgradeNow_NotFree.GetComponent<RectTransform>();
                rtImmediately.anchoredPosition = new Vector2(mNoItemRmbSpeedPos, rtImmediately.anchoredPosition.y);
                RectTransform rtCancle = m_btnCancel.GetComponent<RectTransform>();
                rtCancle.anchoredPosition = new Vector2(mNoItemCanclePos, rtCancle.anchoredPosition.y);
            }

            int needGold = m_kModel.GetUpgradeImmediatelyCost(m_nSelectId, m_nSelectStar);
            m_txtUpgradeNow_NotFree.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.DefensiveWall) || m_kModel.GetUpgradeRemainTime() > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
            m_btnUpgradeNow_NotFreeBtnWriting.text = BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.DefensiveWall) && m_kModel.GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime ?
                Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
            m_txtUpgradeNow_NotFree.text = needGold.ToString();
            if (BagManager.Inst.CheckItemCountEnough(90101, (int)needGold, false))
            {
                m_txtUpgradeNow_NotFree.color = Color.green;
            }
            else
            {
                m_txtUpgradeNow_NotFree.color = Color.red;
            }

            int needTime = m_kModel.GetUpgradeNeedTime(m_nSelectId, m_nSelectStar);
            // Progress uses the same remaining-over-total ratio that OnUpdate keeps refreshing.
            m_sldTime.value = 1 - (float)m_kModel.GetUpgradeRemainTime() / (float)m_kModel.UpgradeSumNeedTime;
            m_txtCurTime.text = Lang.get("Common_CostTime", GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime(), 3));
        }
        else
        {
            m_objFree.SetActive(true);
            m_objUpgrading.SetActive(false);

            //显示当前升级需要的数据
            int needGold = m_kModel.GetUpgradeImmediatelyCost(m_nSelectId, m_nSelectStar);
            // The instant-upgrade cost is shown in green or red from the same bag check used in
            // the Upgrading panel.
            m_txtUpgradeNow_Free.text = needGold.ToString();
            if (BagManager.Inst.CheckItemCountEnough(90101, (int)needGold, false))
            {
                m_txtUpgradeNow_Free.color = Color.green;
            }
            else
            {
                m_txtUpgradeNow_Free.color = Color.red;
            }

            int needTime = m_kModel.GetUpgradeNeedTime(m_nSelectId, m_nSelectStar);
            // The normal upgrade button shows the full time needed for the next star, not a
            // remaining time.
            m_txtUpgate_Time.text = Lang.get("Common_CostTime", GameUtils.GetTimeDesc(needTime, 3));

            CityDefenceConfig data = m_kModel.GetConfig(m_nSelectId);
            // Upgrade buttons stay visible only while lvLimit has an entry for the current star.
            // With five entries, star 4 still shows the buttons and star 5 hides them. A null
            // config also hides them.
            if (data != null && data.lvLimit.Length > m_nSelectStar)
            {
                m_btnUpgradeNow_Free.gameObject.SetActive(true);
                m_btnUpgrade.gameObject.SetActive(true);

                // Star 0 selects the _1 button texts and any other star selects the _2 texts,
                // matching the two texts in ShowUpgrading.
                if (m_nSelectStar == 0)
                {
                    m_txtBtnUpgrade.text = Lang.get("CityDefence_Btn_Upgrade_1");
                    m_txtBtnUpgradeNow_Free.text = Lang.get("CityDefence_Btn_UpgradeImmediate_1");
                }
                else
                {
                    m_txtBtnUpgrade.text = Lang.get("CityDefence_Btn_Upgrade_2");
                    m_txtBtnUpgradeNow_Free.text = Lang.get("CityDefence_Btn_UpgradeImmediate_2");
                }
            }
            else
            {
                m_btnUpgradeNow_Free.gameObject.SetActive(false);
                m_btnUpgrade.gameObject.SetActive(false);
            }

            m_txtUpgradingNow.gameObject.SetActive(m_kModel.CurUpgradeId != 0);
            m_txtUpgradingNow.text = string.Format("{0}{1}{2}", m_nCurUpName
                , Lang.get("Common_UpgradingNow"),
                GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime(), 3));

            bool bReachMaxLevel = m_kModel.IsReachMaxLevel(m_nSelectId);
            m_txtUpgradingNow.gameObject.SetActive(!bReachMaxLevel);

            if (m_kModel.CurUpgradeId != 0)
            {
                m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtUpgradingNow.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("CityDefence_Queue", 0));
            }
            else
            {
                m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtUpgradingNow.text = Lang.get("CityDefence_Queue", 1);  
            }

            // At max level the max-level label replaces the section title, and the queue line is
            // hidden above.
            m_objMaxLevel.SetActive(bReachMaxLevel);
            m_objFreeTitle.SetActive(!bReachMaxLevel);
        }
    }

    /// <summary>
    /// Cross-battle view. The Free panel is shown with the upgrade and speed buttons hidden, and
    /// the queue line always reads free unless the entry is at max level.
    /// </summary>
    private void UpdateUpgradingStateInCrossBattleServer(long SelectId)
    {
        m_objFree.SetActive(true);
        m_objUpgrading.SetActive(false);

        CityDefenceConfig data = m_kModel.GetConfig(m_nSelectId);

        m_btnUpgradeNow_Free.gameObject.SetActive(false);
        m_btnUpgrade.gameObject.SetActive(false);

        m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(false);
        m_btnUpgradeNow_Free.gameObject.SetActive(false);

        bool bReachMaxLevel = m_kModel.IsReachMaxLevel(m_nSelectId);
        m_txtUpgradingNow.gameObject.SetActive(!bReachMaxLevel);
        m_imgUpgradingNow.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
        m_txtUpgradingNow.text = Lang.get("CityDefence_Queue", 1);
        m_objMaxLevel.SetActive(bReachMaxLevel);
        m_objFreeTitle.SetActive(!bReachMaxLevel);
    }

    /// <summary>
    /// Each cost row is a pair of resource type and amount. For example, {t, 1200} shows resource t
    /// needing 1200. Rows are pooled by cloning the TempCost template beside itself, and surplus
    /// rows are hidden.
    /// </summary>
    void UpdateRes(long sid, int lv)
    {
        bool bReachMaxLevel = m_kModel.IsReachMaxLevel(m_nSelectId);
        if (!bReachMaxLevel)//满级了还兴升级的话，会报资源错误
        {
            int nCount = 0;
            long[][] cost = m_kModel.GetUpgradeCost(sid, lv);
            // A null cost array counts as zero rows, so every pooled row gets hidden.
            if (cost != null)
            {
                nCount = cost.Length;
            }

            for (int idx = 0; idx < nCount; ++idx)
            {
                if (m_kCostList.Count <= idx)
                {
                    GameObject o = GameUtils.addChild(m_objCost, m_objCost.transform.parent);
                    SpecCostItem kPref = new SpecCostItem(o);
                    m_kCostList.Add(kPref);
                }

                m_kCostList[idx].UpdateData((ResType)(int)cost[idx][0], cost[idx][1]);
            }

            for (int idx = nCount; idx < m_kCostList.Count; ++idx)
            {
                m_kCostList[idx].HideItem();
            }
        }
        else
        {
            for (int idx = 0; idx < m_kCostList.Count; ++idx )
            {
                m_kCostList[idx].HideItem();
            }
        }
    }

    /// <summary>
    /// Compares the defensive wall level with the level required for the next star. For example,
    /// wall 12 against a need of 15 shows the red requirement with a cross, while a met requirement
    /// hides the line.
    /// </summary>
    void UpdateBuilding(CityDefenceConfig data, int lv)
    {
        bool bReachMaxLevel = m_kModel.IsReachMaxLevel(m_nSelectId);
        if (!bReachMaxLevel)
        {
            int curBuildingLevel = BuildingManager.Inst.GetBuildingLv(BuildingSID.DefensiveWall);
            int needBuildingLevel = m_kModel.GetUpgradeNeedLv(data, lv);
            if (curBuildingLevel >= needBuildingLevel)
            {
                m_imgBuildingReq.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw");
                m_txtBuilding.text = Lang.get("CityDefence_NeedLv", needBuildingLevel);
                m_txtBuilding.gameObject.SetActive(false);
            }
            else
            {
                m_txtBuilding.gameObject.SetActive(true);
                m_imgBuildingReq.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross");
                m_txtBuilding.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("CityDefence_NeedLv", needBuildingLevel));
            }
        }
        else
        {
            m_txtBuilding.gameObject.SetActive(false);
        }
    }

    void OnBtnUpgradeImmeditalyClick()
    {
        // Each of these handlers passes only the selected id, or nothing, to the model. This panel
        // redraws when Refresh or UpdateList is called again.
        m_kModel.SendUpgradeImmediately(m_nSelectId);
    }

    void OnBtnUpgradeClick()
    {
        m_kModel.SendUpgrade(m_nSelectId);
    }

    void OnBtnUpgradeImmediatelyCurTechClick()
    {
        // Finishes the upgrade in progress rather than one given by id. Only the Upgrading panel
        // shows this button, and that panel appears only when the selection is the entry being
        // upgraded.
        m_kModel.SendGoldUpgradeFinish(null);
    }

    void OnBtnUpgradeItemSpeedItem()
    {
        // Opens the shared speed-up guide for the wall's building-function queue using items, the
        // same queue that HasRelativeSpeedItem checks when laying out the buttons.
        FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.DefensiveWall, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingFunction);
    }

    void OnBtnCancelClick()
    {
       m_kModel.SendCancelUpgrade();
    }

    private void OnBtnBuildingReqClick()
    {
        FunctionGuide.Instance.GuideBuildingUpgrade(BuildingSID.DefensiveWall);
    }
}

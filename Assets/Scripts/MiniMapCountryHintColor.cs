using System.Collections.Generic;
using Youkia;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using System;
using BattleSystem;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using DG.Tweening;
using MapTownDetectStates;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CountryWarSpace;
using YoukiaUnity.GUI.AorUI.layout;


/// <summary>
/// Pairs a country id with a color and display text, and works out an image path prefix from the
/// country once, at construction.
/// </summary>
public class MiniMapCountryHintColor
{
    public int Country;
    public Color32 Color;
    public string ShowString;
    public string HintImageHeadPath; //路径的头，对应图片颜色
    public MiniMapCountryHintColor(int _Country, Color32 _Color, string _ShowString)
    {
        Country = _Country;
        Color = _Color;
        ShowString = _ShowString;
        // The prefix is computed from Country, so Country must be assigned first; changing Country
        // later does not update HintImageHeadPath.
        HintImageHeadPath = GetHintImagePathHead();
    }
    /// <summary>
    /// Maps the country id to a color-named prefix: Wei gives "Blue_", Shu "Green_" and Wu "Red_".
    /// Any other value falls through the switch and returns an empty string.
    /// </summary>
    private string GetHintImagePathHead()
    {
        string ret = "";
        switch (Country)
        {
            case (int) PlayerCountry.Wei:
                ret = "Blue_";
                break;
            case (int)PlayerCountry.Shu:
                ret = "Green_";
                break;
            case (int)PlayerCountry.Wu:
                ret = "Red_";
                break;
        }
        return ret;
    }  
}

/// <summary>
/// 包装科技数据和领地数据到一起
/// </summary>
public class MiniMapTownTechShowData
{
    /// <summary>
    /// Set to true by the town constructor and false by the tech constructor, so it tells which of
    /// mMapData or mTechConfig was filled.
    /// </summary>
    public bool IsCity;
    public bool IsCapital; //是否是王城
    public MiniMapTownData mMapData;
    public MapTownTechConfig mTechConfig;

    public bool IsShowLine;//是否显示到目标城池的线
    /// <summary>
    /// Town constructor: sets mMapData and leaves mTechConfig null.
    /// </summary>
    public MiniMapTownTechShowData(bool _IsShowLine,bool _IsCapital, MiniMapTownData _TownData)
    {
        IsCity = true;
        IsCapital = _IsCapital;
        mMapData = _TownData;
        IsShowLine = _IsShowLine;
    }
    /// <summary>
    /// Tech constructor: leaves mMapData null and IsCapital false.
    /// </summary>
    public MiniMapTownTechShowData(bool _IsShowLine,MapTownTechConfig _TownData)
    {
        IsCity = false;
        mTechConfig = _TownData;
        IsShowLine = _IsShowLine;
    }
}
/// <summary>
/// Wraps one record widget: two country flags and a text line showing the win count between them.
/// </summary>
internal class SpecRecord
{

    private GameObject m_objWgt;
    private AorImage m_imgSelf;
    private AorImage m_imgEnemy;
    private Text m_txtRecord;

    /// <summary>
    /// Looks up the child widgets named Self, Others and Txt_Record under obj once, then reuses
    /// them on every update.
    /// </summary>
    public SpecRecord(GameObject obj)
    {
        m_objWgt = obj;
        m_imgSelf = GameUtils.GetChild<AorImage>(m_objWgt, "Self", true);
        m_imgEnemy = GameUtils.GetChild<AorImage>(m_objWgt, "Others", true);
        m_txtRecord = GameUtils.GetChild<Text>(m_objWgt, "Txt_Record", true);
    }
   

    /// <summary>
    /// Puts the reference country's flag on the Self image and the other country's flag on the
    /// Others image, both from the same atlas, then writes the record text.
    /// </summary>
    public void UpdateData(PlayerCountry _ReferCountry, PlayerCountry country, int winTimes)
    {  
        m_imgSelf.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(_ReferCountry));
        m_imgEnemy.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(country));
        // A negative winTimes means there is no record, so 0 still counts as a record. For
        // example, -1 shows Country_NotRecord, while 3 shows Country_Record formatted with 3.
        if (winTimes < 0)
        {
            m_txtRecord.text = Lang.get("Country_NotRecord");
        }
        else
        {
            m_txtRecord.text = Lang.get("Country_Record", winTimes);
        }
    }
}
/// <summary>
/// Shows a country's occupied town count and total power in two text fields found under the given
/// parent.
/// </summary>
internal class SpecCountryInfo
{
    private Text mCountryTownCount;
    private Text mCountryPower;
    private Transform mParent;
    public SpecCountryInfo(Transform _Parent)
    {
        mParent = _Parent;
        mCountryTownCount = _Parent.Find("Town/Writing").GetComponent<Text>();
        mCountryPower = _Parent.Find("Power/Writing").GetComponent<Text>();
    }
    public void UpdateData(PlayerCountry country)
    {
        // The power is summed over this same sid list, so the count and the power always describe
        // the same set of towns.
        List<long> occupyTownSids = MapTownModel.Inst.GetOccupyTownSidsForCountry(country);
        int totalPower = MapTownModel.Inst.GetTownsTotalPower(occupyTownSids);
        int occpyTownCount = occupyTownSids.Count;
        // Zero towns shows the localized Country_Tip10 text instead of "0"; the power field has no
        // such case.
        mCountryTownCount.text = occpyTownCount == 0 ? Lang.get("Country_Tip10") : occupyTownSids.Count.ToString();
        mCountryPower.text = totalPower.ToString();
    }
}
/// <summary>
/// Icon selection window: lists owned icons first and unlockable ones after them, shows details of
/// the selected icon on the left, and sends change or unlock requests through UserIconModel.
/// </summary>
public class PlayerIconController : YoukiaUnity.GUI.GuiTreeController
{
    private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kWindow;
    private GameObject m_objTextRoot;
    private GameObject m_objTextTemp;
    private AorRawImage m_imgIcon;
    private GameObject m_objCost;
    private AorImage m_imgCost;
    private Text m_txtCost;
    private AorButton m_btnChange;
    private AorButton m_btnUnlock;
    private GameObject m_objChildRoot;
    private GameObject m_objChildTemp;
    /// <summary>
    /// A pool of item widgets reused across refreshes; CreateItem is the only place that adds to
    /// it.
    /// </summary>
    private List<SpecIcon> m_kIconList = new List<SpecIcon>();
    private UserIconModel m_kModel;
    /// <summary>
    /// Id of the icon shown on the left; 0 means nothing is selected yet, and UpdateView then picks
    /// a default.
    /// </summary>
    private long m_nCurSelectId;
    private CallBack back;

    protected override void Initialization()
    {
        base.Initialization();

        m_kWindow = base.GetComponent<AorWindowBase>();
        // StartArgs must have at least one element; the as-cast yields null when that element is
        // not a CallBack.
        back = m_kWindow.StartArgs[0] as CallBack;
        m_objCost = GameUtils.GetChild(this.gameObject, "Left/Cost", true);
        m_imgCost = GameUtils.GetChild<AorImage>(m_objCost, "Image", true);
        m_txtCost = GameUtils.GetChild<Text>(m_objCost, "Lbl_Name", true);

        m_imgIcon = GameUtils.GetChild<AorRawImage>(this.gameObject, "Left/Card/Icon", true);
        m_objTextRoot = GameUtils.GetChild(this.gameObject, "Left/Grid", true);
        m_objTextTemp = GameUtils.GetChild(this.gameObject, "Left/Grid/condition", true);

        AorButton closeBtn = GameUtils.GetChild<AorButton>(this.gameObject, "closeBtn", true);
        closeBtn.onClick.AddListener(CloseView);
        m_btnChange = GameUtils.GetChild<AorButton>(this.gameObject, "Left/Btn_Change", true);
        m_btnChange.onClick.AddListener(OnBtnChangeClick);
        m_btnUnlock = GameUtils.GetChild<AorButton>(this.gameObject, "Left/Btn_Unlock", true);
        m_btnUnlock.onClick.AddListener(OnBtnUnlockClick);

        m_objChildTemp = GameUtils.GetChild(this.gameObject, "Right/Sv/Item", true);
        m_objChildRoot = GameUtils.GetChild(this.gameObject, "Right/Sv/Grid", true);

        m_kModel = UserIconModel.Instance;

        UpdateView();
    }

    /// <summary>
    /// Fills the pool in two passes, so owned icons take the first slots in IconList order and
    /// unlockable ones follow. It then marks the icon in use and reapplies the selection.
    /// </summary>
    private void UpdateView()
    {
        //1.按存数据展示
        int n = 0;
        for (int i =0;i<m_kModel.IconList.Count;i++)
        {
            UserIconConfig config = m_kModel.GetConfig(m_kModel.IconList[i]);
            // A missing config ends the whole refresh here, so the remaining slots, the in-use
            // marks and the selection are not updated.
            if (config == null)
            {
                return;
            }

            // n rises together with i, so creating one widget when the pool is exactly that size
            // makes index i valid.
            if (m_kIconList.Count <= n)
            {
                CreateItem();
            }
            m_kIconList[i].UpdateData(config, false);
            ++n;
        }
        //2.可解锁
        List<UserIconConfig> list = new List<UserIconConfig>(m_kModel.BaseDataDic.Values);
        int n2 = 0;
        for (int i =0;i<list.Count;i++)
        {
            if (!m_kModel.IconList.Contains(list[i].id))
            {
                // Unlockable items follow the owned ones. For example, with 3 owned icons the
                // first unlockable one goes to slot 3 and the next to slot 4.
                int index = m_kModel.IconList.Count + n2;
                if (m_kIconList.Count <= index)
                {
                    CreateItem();
                }
                m_kIconList[index].UpdateData(list[i], true);
                ++n2;
            }
        }

        for (int i=0;i<m_kIconList.Count;i++)
        {
            // When the player has no icon, every item is marked as not in use.
            if (PlayerModel.Inst.Icon != null && m_kIconList[i].m_nId == PlayerModel.Inst.Icon.id)
            {
                m_kIconList[i].ShowUsing(true);
            }
            else
            {
                m_kIconList[i].ShowUsing(false);
            }
        }

        // On the first show this defaults to the player's icon, or else to the first list item;
        // later refreshes keep the earlier selection.
        if (m_nCurSelectId == 0)
        {
            if (PlayerModel.Inst.Icon != null)
            {
                m_nCurSelectId = PlayerModel.Inst.Icon.id;
            }else
            {
                m_nCurSelectId = m_kIconList[0].m_nId;
            }
        }

        OnItemClick(m_nCurSelectId);
    }

    /// <summary>
    /// Records the selection and fills the left panel: the icon image, the unlock cost and the
    /// action button that applies.
    /// </summary>
    private void UpdateLeftInfo(long id)
    {
        m_nCurSelectId = id;

        // The indexer throws if id is not a key of BaseDataDic.
        UserIconConfig config = m_kModel.BaseDataDic[id];
        m_imgIcon.LoadImage(config.icon);

        //需求消耗
        long[][] resCost = ResourceCostModel.Instance.GetResourceCost(config.cost, 0);
        if (resCost != null)
        {
            ResType type = (ResType)(int)resCost[0][0];
            int num = (int)resCost[0][1];
            m_objCost.SetActive(true);
            m_imgCost.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(type));
            m_txtCost.text = num.ToString();
        }else
        {
            m_objCost.SetActive(false);
        }

        #region 解锁&更换
        // Owned icons show the change button, grayed out when the icon is already in use; icons
        // not yet owned show the unlock button instead.
        if (m_kModel.IconList.Contains(m_nCurSelectId))
        {
            m_btnChange.gameObject.SetActive(true);
            m_btnUnlock.gameObject.SetActive(false);
            if (m_nCurSelectId == PlayerModel.Inst.IconId)
            {
                m_btnChange.SetGray(true);
            }else
            {
                m_btnChange.SetGray(false);
            }
        }else
        {
            m_btnChange.gameObject.SetActive(false);
            m_btnUnlock.gameObject.SetActive(true);
        }

        #endregion
    }

    private void CreateItem()
    {
        // Clones the template item under the grid root, wraps the clone and appends it to the
        // pool.
        GameObject obj = GameUtils.addChild(m_objChildTemp, m_objChildRoot.transform, true);
        SpecIcon icon = new SpecIcon(obj, this);
        m_kIconList.Add(icon);
    }

    /// <summary>
    /// Called both from item clicks and from UpdateView; it lights the select mask only on items
    /// whose id matches.
    /// </summary>
    private void OnItemClick(long id)
    {
        UpdateLeftInfo(id);

        for (int i=0;i<m_kIconList.Count;i++)
        {
            m_kIconList[i].ShowSelect(m_kIconList[i].m_nId == id);
        }
    }
  
    #region BtnClick

    private void OnBtnChangeClick()
    {
        // Choosing the icon already in use shows a short tip and sends no request.
        if (m_nCurSelectId == PlayerModel.Inst.IconId)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_PlayerIconIsSame"), 0.5f, 0);
            return;
        }

        // On success the callback shows a tip and rebuilds the list; m_nCurSelectId is kept, so
        // the same icon stays selected.
        m_kModel.SendChangeIcon(m_nCurSelectId, new CallBack(()=> { PopViewManager.Instance.ShowFloatView(Lang.get("PlayerInfo_Tip1"), 0.5f, 0); UpdateView(); }));
             
    }
    private void OnBtnUnlockClick()
    {
        // After unlocking, the rebuild moves the icon from the unlockable part of the list to the
        // owned part.
        m_kModel.SendUnlockIcon(m_nCurSelectId, new CallBack(() => { PopViewManager.Instance.ShowFloatView(Lang.get("PlayerInfo_Tip2"), 0.5f, 0); UpdateView(); }));
    }

    #endregion

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.PlayerIconView);
    }

    /// <summary>
    /// One list cell; it remembers its config id and passes clicks to the parent with that id.
    /// </summary>
    class SpecIcon
    {
        private GameObject m_objItem;
        private PlayerIconController m_parent;

        private AorButton m_btnItem;
        private AorRawImage m_imgIcon;
        private Text m_txtCondition;

        private GameObject m_objSelectMask;
        private GameObject m_objUsing;
        private GameObject m_objLock;
        public long m_nId;

        public SpecIcon(GameObject obj, PlayerIconController parent)
        {
            this.m_objItem = obj;
            this.m_parent = parent;
            m_objSelectMask = GameUtils.GetChild(this.m_objItem, "SelectMask", true);
            m_objUsing = GameUtils.GetChild(this.m_objItem, "Using", true);
            m_objLock = GameUtils.GetChild(this.m_objItem, "Lock", true);
            m_btnItem = this.m_objItem.GetComponent<AorButton>();
            m_btnItem.onClick.AddListener(OnItemClick);
            m_imgIcon = GameUtils.GetChild<AorRawImage>(this.m_objItem, "icon", true);
            m_txtCondition = GameUtils.GetChild<Text>(this.m_objItem, "Condition", true);
        }

        /// <summary>
        /// bLock marks an icon not yet owned: the cell shows the lock, a gray button and the first
        /// unlock condition. Owned icons clear the condition text.
        /// </summary>
        public void UpdateData(UserIconConfig config, bool bLock)
        {
            m_nId = config.id;

            m_objLock.SetActive(bLock);
            m_imgIcon.LoadImage(config.icon);
            if (bLock)
            {
                List<string> strCondition = m_parent.m_kModel.GetConditionList(this.m_nId);
                m_objLock.SetActive(true);
                // The condition text is set only when the list has at least one entry, and only
                // its first entry is used.
                if (strCondition.Count > 0)
                {
                    m_txtCondition.text = strCondition[0];
                }
                m_btnItem.SetGray(true);
            }
            else
            {
                m_objLock.SetActive(false);
                m_btnItem.SetGray(false);
                m_txtCondition.text = "";
            }
        }

        private void OnItemClick()
        {
            this.m_parent.OnItemClick(m_nId);
        }

        public void ShowUsing(bool bShow)
        {
            m_objUsing.SetActive(bShow);
        }

        public void ShowSelect(bool bShow)
        {
            m_objSelectMask.SetActive(bShow);
        }
    }
}
/// <summary>
/// Shows one strategy's item, its upgrade description and, when it is equipped, the team that uses
/// it.
/// </summary>
public class Skill36InfoPanel : MonoSwitch
{
    StrategyData data;
    Transform goodsInfo;
    ItemPref kItem;
    GameObject objTipEquiped;
    Text txtTip;
    public override void OnAwake()
    {
        base.OnAwake();

        goodsInfo = transform.Find("info/goodsInfo");

        kItem = GameUtils.GetChild<ItemPref>(gameObject, "itemPos/StrategyItem", true);
        objTipEquiped = GameUtils.GetChild(gameObject, "itemPos/StrategyItem/Tip", true);
        txtTip = GameUtils.GetChild<Text>(gameObject, "itemPos/StrategyItem/Tip/Text", true);
    }

    protected override void Initialization()
    {
        base.Initialization();

        // The tip sprite is loaded from the formation atlas with its own material path; this step
        // is skipped when the tip has no AorImage.
        AorImage img = objTipEquiped.GetComponent<AorImage>();
        if (img != null)
        {
            img.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "Tip_Equip_2", null, "Ui/FormationAtlas/FormationAtlasMat");
        }
    }

    /// <summary>
    /// Null data hides the panel and returns before any widget is touched; otherwise the panel
    /// fills the description and then the item.
    /// </summary>
    public void RefreshPanel(StrategyData _data)
    {
        data = _data;
        this.gameObject.SetActive(data != null);
        if (data == null) return;
        RefreshLeftPanelInfo(_data);

        SetItem(kItem);
    }

    void SetItem(ItemPref itemPref)
    {
        itemPref.SetData(data, false, false);
        // A strategy at level 0 shows a gray icon.
        itemPref.GetIcon().SetGray(data.Lv == 0);
    }

    void RefreshLeftPanelInfo(StrategyData _data)
    {
        goodsInfo.gameObject.SetActive(true);
        goodsInfo.GetComponent<Text>().text = StrategyModel.Instance.GetUpgradeDesc(_data.BaseData, _data.Lv);

        // The equipped tip shows only for a strategy in use; its text joins a localized prefix
        // with the team index written by GetChineseNumDesc.
        bool beUsed = StrategyModel.Instance.HasBeenUsed(_data.Sid);
        if (beUsed == false)
        {
            objTipEquiped.gameObject.SetActive(false);
        }
        else
        {
            objTipEquiped.gameObject.SetActive(true);
            // The team index comes back as a long and is narrowed to int for the numeral helper.
            long index = StrategyModel.Instance.GetBeUsedTeamIndex(_data.Sid);
            txtTip.text = string.Format("{0}{1}", Lang.get("MSGQueue_Formation"), GameUtils.GetChineseNumDesc((int)index));
        }
    }
}

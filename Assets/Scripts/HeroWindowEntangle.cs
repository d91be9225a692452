/*
 * Shows a hero's fetter panel. OnShowRole fills the hero's own item, builds one SpecEntangle tab
 * per entry in the hero's FetterConfig and selects the first. UpdateView renders the selected
 * fetter's partner heroes, highlighting owned ones and graying the rest, and ShowLine picks
 * connector graphics and grid spacing from the partner count. A tab click runs
 * SpecEntangle.OnBtnItemClick, then OnEntangeClick, which changes m_nCurSelectId, rerenders and
 * moves the highlight. The panel can be hosted by a HeroWindowController or a
 * FormationFetterWindow, and only the first hides and restores its card around the hero info
 * window.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;

public class HeroWindowEntangle : HeroChildPanel
{
    private GameObject m_objWgt;
    //HeroWindowController主窗口对象
    private HeroWindowController m_parent;
    //梅林缘分神殿主窗口对象
    private FormationFetterWindow mFormationFetterWindowParent;
    private ItemPref m_kSelf;
    private GameObject m_kPartnersParent;
    private GameObject m_objTempPartner;

    private  List<ItemPref > m_kPartners;

    private Text m_condition;
    private Text m_txtEffect;
    private GameObject m_objEntangleParent;
    private GameObject m_objTempEntangle;
    private List<SpecEntangle > m_EntangleList;

    /// <summary>
    /// Index into m_EntangleList of the selected fetter. It is reset to 0 on every OnShowRole that
    /// finds a FetterConfig.
    /// </summary>
    private int m_nCurSelectId = 0;

    private RoleData m_RoleData;
    private Transform m_ArrowTip;//箭头提醒左右滚动
    /// <summary>
    /// 从卡牌详情窗口，缘分界面打开的该窗口
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="parent"></param>
    public HeroWindowEntangle(GameObject obj, HeroWindowController parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_kPartners = new List<ItemPref>();
        m_EntangleList = new List<SpecEntangle>();

        m_kSelf = m_objWgt.GetChild<ItemPref>("Self");
        m_kPartnersParent = m_objWgt.transform.Find("GridItem").gameObject;
        m_objTempPartner = m_objWgt.transform.Find("Item").gameObject;

        m_condition = m_objWgt.transform.Find("Condition/Text").GetComponent<Text>();
        m_txtEffect = m_objWgt.GetChild<Text>("Effect/Text");
        m_objEntangleParent = m_objWgt.transform.Find("EntangleItem/VisibleView/Grid").gameObject;
        m_objTempEntangle = m_objWgt.transform.Find("EntangleItem/VisibleView/Item").gameObject;
    }

    /// <summary>
    /// 从缘分神殿窗口打开的该窗口
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="parent"></param>
    public HeroWindowEntangle(GameObject obj, FormationFetterWindow parent)
    {
        m_objWgt = obj;
        // m_parent stays null for this host, so UpdateView's partner clicks open hero info without
        // hiding any card.
        mFormationFetterWindowParent = parent;

        m_kPartners = new List<ItemPref>();
        m_EntangleList = new List<SpecEntangle>();

        m_kSelf = m_objWgt.GetChild<ItemPref>("Self");
        m_kPartnersParent = m_objWgt.transform.Find("GridItem").gameObject;
        m_objTempPartner = m_objWgt.transform.Find("Item").gameObject;

        m_condition = m_objWgt.transform.Find("Condition/Text").GetComponent<Text>();
        m_txtEffect = m_objWgt.GetChild<Text>("Effect/Text");
        m_objEntangleParent = m_objWgt.transform.Find("EntangleItem/VisibleView/Grid").gameObject;
        m_objTempEntangle = m_objWgt.transform.Find("EntangleItem/VisibleView/Item").gameObject;

    }
    /// <summary>
    /// Renders the fetter at m_nCurSelectId, not the index argument. It shows that fetter's
    /// condition and effect, rebuilds the partner grid, and records for each partner whether its
    /// sid is in the card bag.
    /// </summary>
    private void UpdateView( int index )
    {
        List<bool> fettterActivedList = new List<bool>();
        //英雄列表
        GameUtils.ClearChildren(m_kPartnersParent.transform);

        FetterItemConfig _config = m_EntangleList[m_nCurSelectId].m_FetterItemConfig;
        ShowFetterEffect(_config);
        int count = 0;
        count = _config.fetterHeroArray.Length;

        for (int i = 0; i < count; i++)
        {
            // Per-iteration copy, so each asynchronous load callback reads its own array slot.
            int _index = i;
            // A partner counts as active when the card bag holds an item with that sid. This flag
            // drives the highlight, the gray state and the activated line.
            bool _isFetterActived = BagManager.Inst.GetBag(ItemBagType.card).GetItemDataBySid(_config.fetterHeroArray[_index]) != null;
            fettterActivedList.Add(_isFetterActived);
            // Items load asynchronously, so the grid fills after this method returns. ShowLine
            // below relies only on the flags gathered synchronously here.
            ItemPref.LoadPref(
                    delegate(GameObject go)
                    {
                        //英雄已不存在
                        if (this == null)
                        {
                            return;
                        }

                        RoleConfig _roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(_config.fetterHeroArray[_index]);
                        ItemPref _role = go.GetComponent<ItemPref>();
                        _role.SetData(_roleConfig, false);
                        _role.ShowLevel(false);
                        _role.ShowTroops(false);
                        _role.ShowStar(false);
                        _role.ShowSoldierType(false);
                        _role.ShowFavor(false);
                        _role.SetSelect(_isFetterActived, false);
                        _role.SetItemGray(!_isFetterActived);
                        // Under a HeroWindowController, the card is hidden while the hero info
                        // window is open and shown again when it closes.
                        if (m_parent != null)
                        {
                            _role.SetClick(delegate(GameObject obj)
                            {
                                CommonModel.Inst.OpenHeroInfoWindow(_roleConfig, delegate()
                                {
                                    m_parent.HideCard();
                                }, delegate()
                                {
                                    m_parent.ShowCard();
                                });
                            }, true);
                        }
                        else
                        {
                            _role.SetClick(delegate(GameObject obj)
                            {
                                CommonModel.Inst.OpenHeroInfoWindow(_roleConfig);
                            }, true);
                        }
                    }
                    ,
                    m_kPartnersParent.transform,
                    ItemPref.ItemPrefType.role1);

         }

       // Both arguments come from this loop, so the list length equals count.
       ShowLine( count, fettterActivedList );
    }


    //外部进入缘分窗口，显示缘分界面
    public  void OnShowRole(long sid, string uid)
    {
        RoleData data = BagManager.Inst.GetRoleDataByUid(uid);
        m_RoleData = data;

        //英雄
        m_kSelf.SetData(data, false);
        m_kSelf.ShowLevel(false);
        m_kSelf.ShowTroops(false);
        m_kSelf.ShowName(true);
        m_kSelf.ShowNameColor(GameUtils.GetColorByQuality(data.baseConfig.quality));
        m_txtEffect.text = "";

        // Keyed by the role's config id. When there is no entry, the method returns before the tab
        // list and tab children are cleared.
        FetterConfig _allFetterConfig = ConfigManager.Instance.GetConfigFromDic<FetterConfig>(m_RoleData.baseConfig.id);
        //如果配置表中缘分不存在该英雄的缘分，直接返回
        if (_allFetterConfig == null)
        {
            return;
        }
        m_EntangleList.Clear();
        GameUtils.ClearChildren(m_objEntangleParent.transform);
        for (int i = 0; i < _allFetterConfig.fetterItemArray.Length; i++)
        {
            FetterItemConfig config1 = ConfigManager.Instance.GetConfigFromDic<FetterItemConfig>(_allFetterConfig.fetterItemArray[i]);
            // This runs for every fetter, but UpdateView at the end runs it again for the selected
            // one. The text finally shown is therefore the first fetter's.
            ShowFetterEffect(config1);
            GameObject _go1 = GameUtils.addChild(m_objTempEntangle, m_objEntangleParent.transform);

            bool isFetterActived =FetterModel.Instance.IsFetterActived(config1, m_RoleData);

            SpecEntangle _spec = new SpecEntangle(_go1, this, isFetterActived);
            m_EntangleList.Add(_spec);

            // Index i becomes the tab's id, which OnEntangeClick later uses as the list index.
            // Only the first tab starts selected.
            m_EntangleList[i].UpdateData(i, config1.name, isFetterActived, (i == 0) ? true : false, config1);
        }

        //右箭头
        m_ArrowTip = m_objWgt.transform.Find("ArrowTip");
        if (m_ArrowTip != null)
        {
            // The scroll hint arrow appears only when there are more than two fetter tabs.
            m_ArrowTip.gameObject.SetActive(m_EntangleList.Count > 2);
        }
        m_nCurSelectId = 0;
        UpdateView(m_nCurSelectId);
    }

    void ShowFetterEffect(FetterItemConfig config)
    {
        m_condition.supportRichText = true;
        m_condition.text = config.ActiveCondition;
        m_txtEffect.text = config.desc;
    }

    public override void ShowWgt()
    {
        m_objWgt.SetActive(true);
        // Fixed local position, reapplied on every show.
        m_objWgt.transform.localPosition = new Vector3(77, 31, 0);
    }

    public override void HideWgt()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// Hides the first four children of Line and ActivedLine, then shows the ones named by the
    /// counts. For example, flags [true,false,true] activate Line/3 and ActivedLine/3, with
    /// children 0 and 2 on and 1 off.
    /// </summary>
    void ShowLine( int length , List<bool> list)
    {
        GridLayoutGroup layout = m_kPartnersParent.GetComponent<GridLayoutGroup>();
        Transform obj = m_objWgt.transform.Find("Line");
        Transform actived = m_objWgt.transform.Find("ActivedLine");
        
        for (int i = 0; i < 4; i++)
        {
            obj.GetChild(i).gameObject.SetActive(false);
            actived.GetChild(i).gameObject.SetActive(false);
        }
        // Grid spacing depends on partner count: 1 gives 0, 2 or 3 give 55.6, and 4 gives 34.3.
        // Any other count keeps the previous spacing.
        obj.Find(length.ToString()).gameObject.SetActive(true);
        if (length.Equals(1))
        {
            layout.spacing = new Vector2(0, 0);
        }
        else if (length.Equals(2))
        {
            layout.spacing = new Vector2(55.6f, 0);
        }
        else if (length.Equals(3))
        {
            layout.spacing = new Vector2(55.6f, 0);
        }
        else if (length.Equals(4))
        {
            layout.spacing = new Vector2(34.3f, 0);
        }
        int count = list.Count;
        // With no partners, the activated overlay stays fully hidden.
        if (count.Equals(0))
        {
            return;
        }
        Transform activedBtn = actived.Find(count.ToString());
        activedBtn.gameObject.SetActive(true);
        for (int i = 0; i < list.Count; i++)
        {
            activedBtn.Find(i.ToString()).gameObject.SetActive(list[i]);
        }
    }

    internal void OnEntangeClick( int id )
    {
        // Reselecting the current tab does nothing.
        if( m_nCurSelectId == id )
        {
            return;
        }
        m_nCurSelectId = id;
        UpdateView(m_nCurSelectId);
		//选定按钮状态
		for (int i=0; i<m_EntangleList.Count; i++)
		{
			// Only the tab whose id matches keeps the selected visuals.
			m_EntangleList[i].UpdateSelectState(m_EntangleList[i].m_nId == id);
		}
    }
}

/// <summary>
/// One fetter tab. It wires its button to OnBtnItemClick and keeps the selected/unselected visuals
/// and m_bSelect in step through UpdateSelectState. It also holds the FetterItemConfig that
/// HeroWindowEntangle.UpdateView reads.
/// </summary>
public class SpecEntangle
{
    public FetterItemConfig m_FetterItemConfig;
    private GameObject m_objItem;

    private HeroWindowEntangle m_parent;

    private CallBack<int > mClickCallBack;

    private GameObject m_selected;
    private GameObject m_unselected;
    private GameObject m_state;
    private Text m_name;

    private bool m_bSelect = false;

    public int m_nId;
    private string m_strName;
    /// <summary>
    /// 该缘分是否已激活
    /// </summary>
    private bool m_bActive = false;

    public SpecEntangle(GameObject obj, HeroWindowEntangle parent, bool actived)
    {
        m_objItem = obj;
        m_parent = parent;

        AorButton _btn1 = m_objItem.GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(_btn1, OnBtnItemClick);

        m_selected = obj.transform.Find("selected").gameObject;
        m_unselected = obj.transform.Find("unselected").gameObject;
        m_state = obj.transform.Find("state").gameObject;
        // The activation badge is set once, from the constructor argument.
        m_state.SetActive(actived);
        m_name = m_objItem.GetChild<Text>("Text");
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="id">更新下表</param>
    /// <param name="name">更新名称</param>
    /// <param name="bActive">更新激活状态</param>
    /// <param name="state">更新下前的选中状态</param>
    public void UpdateData(int id, string name, bool bActive, bool state, FetterItemConfig _config )
    {
        m_FetterItemConfig = _config;
        m_nId = id;
        m_strName = name;
        m_name.text = m_strName;
        m_bActive = bActive;
        // Also sets m_bSelect, so the next click toggles relative to this state.
        UpdateSelectState(state);

        m_objItem.SetActive(true);
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    private void HideItem()
    {
        m_objItem.SetActive(false);
    }

    private void OnBtnItemClick()
    {
        // Reports only on a change to selected. A click on the already selected tab flips
        // m_bSelect to false without changing visuals or notifying anyone. The next click sets it
        // true and notifies, and OnEntangeClick then ignores it because the id is unchanged.
        m_bSelect = !m_bSelect;
        if( m_bSelect == true )
        {
            if ( mClickCallBack != null )
            {
                mClickCallBack( m_nId );
            }
            if( m_parent != null)
                m_parent.OnEntangeClick( m_nId );
        }
    }

    public void UpdateSelectState(bool bState)
    {
        m_selected.SetActive(bState);
        m_unselected.SetActive(!bState);
        // Keeping the flag equal to the visuals is what lets OnBtnItemClick's toggle treat an
        // unselected tab's click as a selection.
        m_bSelect = bState;
    }
}

/*
 * Shows the player's heroes that can fill one slot of a formation and puts the chosen hero into
 * that slot through a server request. Initialization reads the window's start arguments, builds
 * the sort labels and calls RefreshView, which reads the saved sort settings and lets ShowRole
 * fill a scroll list whose items are bound by RefreshItem. Choosing an item sends a change
 * request; the reply callback returns equipment keys to the weapon model, updates
 * FormationManager, dispatches events carrying the power change and the fetter result, and closes
 * the window. CloseView hands the formation index back to the caller. FetterRelationshipTip
 * compares the fetters active in two role sets.
 */
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.GUI;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using YoukiaUnity.GUI.AorUI.layout;

public class FormationSelectRoleView : GuiTreeController
{
    private AorButton m_btnClose;
    private AorWindowBase m_kAorWindow;
    private GameObject m_ListPanelForHero;
    /// <summary>
    /// Formation being edited, from StartArgs[0]; it is also the value passed to the caller's
    /// callback on close.
    /// </summary>
    private int m_formationIndex;
    /// <summary>
    /// Zero-based slot in the formation, from StartArgs[1]; server requests receive it plus one,
    /// and values below 3 select near-range heroes.
    /// </summary>
    private int m_positionIndex;
    private PositionData m_PositionData;
    private CallBack<int> m_callBack;
    /// <summary>
    /// Filtered and sorted heroes shown in the list; RefreshItem indexes it by the row index, so it
    /// must be the same list whose Count was given to the scroll list.
    /// </summary>
    private List<RoleData> nowDataList;

    RoleSortOrder m_curretnSortOrder;
    private AttackDistance m_roleType;
    private List<ItemPref> m_list = new List<ItemPref>();

    /// <summary>
    /// Shared by every instance: when true, ShowRole passes 3 to HeroSortOrder, otherwise 0.
    /// </summary>
    public static bool IsShowTroopPosOpen = false;//是否显示兵种攻击位置
    private AorButton m_btnSort;
    private Text m_txtSortDesc;
    private UISortData m_nSortData;
    /// <summary>
    /// Labels for the sort view, handed to OpenSortView in the order they are added in
    /// Initialization.
    /// </summary>
    List<string> sortDesc = new List<string>();
    List<string> selectDesc = new List<string>();
    string selectAllDesc;

    /// <summary>
    /// Holds the latest FetterRelationshipTip result, which is the payload of the
    /// FormationNewFetterCount event.
    /// </summary>
    List<long> m_newFetterHeroSidList = new List<long>();

    protected override void Initialization()
    {
        base.Initialization();

        m_ListPanelForHero = transform.Find("ListPanelForHero").gameObject;

        // The labels are built before WidgetInit so that they exist before the sort button can be
        // clicked.
        sortDesc.Add(Lang.get("RoleSortOrder_Lv"));   //等级
        sortDesc.Add(Lang.get("RoleSortOrder_Quality"));   //特性
        sortDesc.Add(Lang.get("RoleSortOrder_SoldierType"));   //阵营

        selectAllDesc = Lang.get("RoleExcludeOrder_All");   //全部
        selectDesc.Add(Lang.get("RoleExcludeOrder_InFormation"));   //已在阵容中
        selectDesc.Add(Lang.get("RoleExcludeOrder_Assgined"));   //已分配
        selectDesc.Add(Lang.get("RoleExcludeOrder_Dispatch"));   //出征中       

        // WidgetInit must run before RefreshView because ShowRole filters by m_roleType, which
        // WidgetInit sets.
        WidgetInit();
        RefreshView();
    }

    private void WidgetInit()
    {
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
        m_btnClose.onClick.AddListener(CloseView);
        m_kAorWindow = GetComponent<AorWindowBase>();
        // StartArgs is expected to hold formation index, slot index, PositionData and
        // CallBack<int> in that order; the int casts throw if the first two are not boxed ints,
        // while the as casts give null, which CloseView checks for the callback.
        m_formationIndex = (int)m_kAorWindow.StartArgs[0];
        m_positionIndex = (int)m_kAorWindow.StartArgs[1];
        m_PositionData = m_kAorWindow.StartArgs[2] as PositionData;
        m_callBack = m_kAorWindow.StartArgs[3] as CallBack<int>;
        m_btnSort = transform.Find("Btn_Sort").GetComponent<AorButton>();
        m_btnSort.onClick.AddListener(OnBtnSortClick);
        m_txtSortDesc = m_btnSort.transform.Find("Text").GetComponent<Text>();

        // Slots 0 to 2 take near-range heroes and later slots take far-range ones; for example
        // slot 4 gives AttackDistance.Far.
        if (m_positionIndex < 3)
        {
            m_roleType = AttackDistance.Near;
        }
        else
        {
            m_roleType = AttackDistance.Far;
        }
        UpdateSortDesc();
    }

    private void UpdateSortDesc()
    {
        // The saved sort index is cast straight to RoleSortOrder, and the enum name is used to
        // build the label key, so RoleSortOrder.Level would look up "RoleSortOrder_Level".
        m_nSortData = UISortModel.Instance.GetUISortData(UISortType.FormationSelect);
        m_curretnSortOrder = (RoleSortOrder)m_nSortData.m_nSortIndex;

        string key = string.Format("RoleSortOrder_{0}", m_curretnSortOrder.ToString());

        m_txtSortDesc.text = Lang.get(key);
    }

    private void OnBtnSortClick()
    {
        // The callback ignores its argument and re-reads the saved sort data in both
        // UpdateSortDesc and RefreshView before rebuilding the list.
        UISortModel.Instance.OpenSortView(UISortType.FormationSelect, sortDesc, selectAllDesc, selectDesc, (data) =>
        {
            UpdateSortDesc();

            RefreshView();
        });
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    void CloseView()
    {
        // The window is closed first and the caller's callback is then given the formation index;
        // the callback is skipped when StartArgs[3] was not a CallBack<int>.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationSelectRoleView);
        if (m_callBack != null)
        {
            m_callBack(m_formationIndex);
        }
    }

    public void RefreshView()
    {
        // Sort order, the show-all flag and the exclusion indices all come from the shared
        // UISortModel entry for FormationSelect, so choices made in the sort view persist here.
        m_nSortData = UISortModel.Instance.GetUISortData(UISortType.FormationSelect);
        m_curretnSortOrder = (RoleSortOrder)m_nSortData.m_nSortIndex;
        bool bShowAll = m_nSortData.m_bSelctAll;
        List<int> excludedOrder = m_nSortData.m_nSelectIndex;

        List<RoleExcludeOrder> nList = new List<RoleExcludeOrder>();
        // Stored exclusion indices are plain ints and are cast one by one to RoleExcludeOrder; an
        // empty list yields no exclusions.
        for (int i = 0; i < excludedOrder.Count; i++)
        {
            nList.Add((RoleExcludeOrder)excludedOrder[i]);
        }

        ShowRole(m_curretnSortOrder, bShowAll, nList);
    }


    /// <summary>
    /// 显示武将
    /// </summary>
    void ShowRole(RoleSortOrder order, bool bShowAll, List<RoleExcludeOrder> excluedOrder)
    {
        // Starts from GetRoleDataByCountry with PlayerCountry.None, then keeps only heroes of this
        // slot's attack distance before sorting.
        nowDataList = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None);
        nowDataList = BagManager.Inst.GetRoleDataByAttackDistance(nowDataList, m_roleType);
        int bCada =IsShowTroopPosOpen? 3 : 0;
        nowDataList = GameUtils.HeroSortOrder(nowDataList, order, false, bCada,bShowAll, excluedOrder);
        MyScrollList list = m_ListPanelForHero.transform.Find("ScrollList").GetComponent<MyScrollList>();
        // Rows are created from the given prefab path, and RefreshItem is invoked with each row's
        // transform and its index into nowDataList.
        list.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/Common/HeroViewItem");

    }


    void RefreshItem(Transform t, int index)
    {
        // Rows may be reused, so the HeroViewItem is added only when the row does not have one
        // yet.
        HeroViewItem item = t.GetComponent<HeroViewItem>();

        if (null == item)
        {
            item = t.gameObject.AddComponent<HeroViewItem>();
        }

        item.InitHeroFormationView(nowDataList[index],new CallBack(() =>
        {
            RoleData data = nowDataList[index];

            // A negative FormationFighting causes the hero's properties to be recalculated with
            // PropModelType.All before the hero is placed.
            if (data.FormationFighting < 0)
            {
                data.OnUpdateProp(RoleData.PropModelType.All, true); //这里应该改成RoleData.PropModelType.All 因为计算出的战斗力只是上阵怎样的战斗力为了给界面上其它数据显示用，但用武将自己上阵那么战斗力又是另外一种情况所以之前的统一战斗力包含所有属性相当计算，如果单单区分上阵与播阵就会导致有些战斗力遗漏计算 (上阵计算：只包含基础属性主将光环，宠物光环，以及穿戴装备（不含宠物装备）不含属性上的附加效果) (播阵计算：包含基础属性，所有光环，穿戴并装备（含宠物）并包含属性上附加的效果) 
            }
                       
            // Three cases follow: the hero is already in this formation, is in another formation,
            // or is in none.
            bool isInFormation = FormationManager.Instance.IsRoleInFormationWithSid(data.sid);

            if (isInFormation)
            {
                RoleData _data = FormationManager.Instance.GetRoleData(data.sid);
                RoleData _oldRole = FormationManager.Instance.FormationDic[m_formationIndex].GetRole(m_positionIndex);
                // Case one: the hero's current formation is the one being edited, so this is a
                // move inside the formation.
                if (m_formationIndex.Equals(FormationManager.Instance.GetFormationIndexByRoleSid(data.sid)))
                {
                    // The move goes ahead only if the manager's role for this sid has the same uid
                    // as the chosen hero; otherwise a floating tip is shown and nothing is sent.
                    if(_data.uid.Equals(data.uid))
                    {
                        // The chosen hero already sits in this slot, so the window just closes
                        // without a request.
                        if (_oldRole != null && _oldRole.uid == _data.uid)
                        {
                            CloseView();
                            return;
                        }
                        // Power is read before the request so that the event can report the
                        // difference once the reply arrives.
                        int oldFight = FormationManager.Instance.GetTheFightingOfForamtion(m_formationIndex);
                        // The server slot number is one-based; slot index 2 is sent as 3.
                        GameNetBase.getNet<FormationNet>().ChangeCardInSameFormation(nowDataList[index].uid, m_formationIndex, m_positionIndex + 1, delegate()
                        {
                            // The equipment keys of the moved hero and of any hero in the target
                            // slot are returned to the weapon model before the slots change.
                            WeaponModel.Inst.AddKeyWeapons(_data.CurrentEquipInfo.equip_sid, _data.CurrentEquipInfo.equip_count);
                            if (_oldRole != null)
                            {
                                WeaponModel.Inst.AddKeyWeapons(_oldRole.CurrentEquipInfo.equip_sid, _oldRole.CurrentEquipInfo.equip_count);
                            }

                            // Read before the slot is cleared; null means the slot was empty,
                            // which selects event code 1 rather than 0.
                            RoleData isOnHaveRole = FormationManager.Instance.FormationDic[m_formationIndex].GetRole(m_positionIndex);

                            // The target slot is cleared first, then the hero's old slot, using
                            // the formation and position indices stored on _data, and only then is
                            // the hero placed.
                            FormationManager.Instance.SetRoleOutFormation(m_formationIndex, m_positionIndex, false);
                            FormationManager.Instance.SetRoleOutFormation((int)_data.CurrentFormationIndex, (int)_data.CurrentPositionIndex, false);

                            FormationManager.Instance.SetRoleInFormation(m_formationIndex, m_positionIndex, _data);

                            CloseView();

                            int currentFight = FormationManager.Instance.GetTheFightingOfForamtion(m_formationIndex);

                            if (isOnHaveRole == null)
                            {
                                // Event arguments are the code (1 filled an empty slot, 0 replaced
                                // a hero), the hero and the power change; 1000 before and 1250
                                // after gives 250.
                                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 1, nowDataList[index], currentFight - oldFight);
                            }
                            else
                            {
                                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 0, nowDataList[index], currentFight - oldFight);
                            }
                        });
                    }
                    else
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("FormationSelectRoleView_3"), 0.5f, 0, false); //您无法调整武将的位置                         
                    }
                  
                    return;
                }
                else
                {
                    // Case two: the hero belongs to another formation and moves from there into
                    // this slot.
                    if (_data.uid.Equals(data.uid))
                    {
                        // Same uid check as in case one; on a mismatch a different tip is shown.
                        int oldFight = FormationManager.Instance.GetTheFightingOfForamtion(m_formationIndex);
                        // Sends the hero's current formation as the source and this formation and
                        // one-based slot as the target.
                        GameNetBase.getNet<FormationNet>().ChangeCardInDifferentFormation(nowDataList[index].uid, (int)_data.CurrentFormationIndex, m_formationIndex, m_positionIndex + 1, delegate()
                        {
                            WeaponModel.Inst.AddKeyWeapons(_data.CurrentEquipInfo.equip_sid, _data.CurrentEquipInfo.equip_count);
                            if (_oldRole != null)
                            {
                                WeaponModel.Inst.AddKeyWeapons(_oldRole.CurrentEquipInfo.equip_sid, _oldRole.CurrentEquipInfo.equip_count);
                            }

                            RoleData isOnHaveRole = FormationManager.Instance.FormationDic[m_formationIndex].GetRole(m_positionIndex);

                            FormationManager.Instance.SetRoleOutFormation(m_formationIndex, m_positionIndex, false);
                            //更换更前记录未更换时的
                            List<RoleData> beforeData = FormationManager.Instance.FormationDic[(int)_data.CurrentFormationIndex].GetRoleList();
                            beforeData.Remove(_data);

                            FormationManager.Instance.SetRoleOutFormation((int)_data.CurrentFormationIndex, (int)_data.CurrentPositionIndex, true);

                            FormationManager.Instance.SetRoleInFormation(m_formationIndex, m_positionIndex, _data);
                            List<RoleData> afterData = FormationManager.Instance.FormationDic[m_formationIndex].GetRoleList();

                            //升阶羁绊显示
                            m_newFetterHeroSidList = FetterRelationshipTip(_data, afterData, 1);

                            // One timer unit later, the type 0 check on the source formation
                            // replaces the field, and only that result is dispatched with
                            // FormationNewFetterCount in this case.
                            TimerManager.AddTimer(1, () =>
                            {
                                //降阶羁绊显示
                                m_newFetterHeroSidList = FetterRelationshipTip(_data, beforeData, 0);
                                Main.Inst.GlobalEvent.DispatchEvent(eName.FormationNewFetterCount, new object[] { m_newFetterHeroSidList });
                            });

                            int currentFight = FormationManager.Instance.GetTheFightingOfForamtion(m_formationIndex);
                            if (isOnHaveRole == null)
                            {
                                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 1, nowDataList[index], currentFight - oldFight);
                            }
                            else
                            {
                                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 0, nowDataList[index], currentFight - oldFight);
                            }
                            CloseView();
                        });
                    }
                    else
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("FormationSelectRoleView_4"), 0.5f, 0, false); //您无法调整武将的位置                         
                    }

                    return;
                }
            }

            // Case three: the hero is in no formation and goes straight into the slot, replacing
            // whoever is there.
            int _oldFight = FormationManager.Instance.GetTheFightingOfForamtion(m_formationIndex);

            GameNetBase.getNet<FormationNet>().ChangeCardInSameFormation(nowDataList[index].uid, m_formationIndex, m_positionIndex + 1, delegate()
            {
                // The equipment keys of a hero displaced from the slot are returned to the weapon
                // model.
                RoleData f = FormationManager.Instance.FormationDic[m_formationIndex].GetRole(m_positionIndex);
                if (f != null)
                {
                    WeaponModel.Inst.AddKeyWeapons(f.CurrentEquipInfo.equip_sid, f.CurrentEquipInfo.equip_count);
                }
                
                List<RoleData> beforeData = FormationManager.Instance.FormationDic[m_formationIndex].GetRoleList();
                RoleData isOnHaveRole = FormationManager.Instance.FormationDic[m_formationIndex].GetRole(m_positionIndex);
                FormationManager.Instance.SetRoleOutFormation(m_formationIndex, m_positionIndex, false);
                FormationManager.Instance.SetRoleInFormation(m_formationIndex, m_positionIndex, nowDataList[index]);                          

                //升商羁绊显示 
                List<RoleData> afterData = FormationManager.Instance.FormationDic[m_formationIndex].GetRoleList();
                // The type 1 check is run for the newly placed hero against the updated formation
                // and dispatched at once.
                m_newFetterHeroSidList = FetterRelationshipTip(nowDataList[index], afterData, 1);
                Main.Inst.GlobalEvent.DispatchEvent(eName.FormationNewFetterCount, new object[] { m_newFetterHeroSidList }); 
                
                int currentFight = FormationManager.Instance.GetTheFightingOfForamtion(m_formationIndex);
                if (isOnHaveRole == null)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 1, nowDataList[index], currentFight - _oldFight);
                }
                else
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 0, nowDataList[index], currentFight - _oldFight);
                }
                CloseView();
            });
           

        }), new CallBack(() =>
            {
                //显示武将信息界面
                HeroInfoModel.Instance.OpenPanel(nowDataList,nowDataList[index], RoleSortOrder.Level,true);
               
            }), m_formationIndex);       
    }



    /// <summary>
    /// 判断升降阶是否激活羁绊，返回新激活羁绊的武将id列表
    /// </summary>
    public static List<long> FetterRelationshipTip(RoleData role , List<RoleData> list , int type)
    {
        // Result holds baseConfig ids of heroes in list that take part in a fetter active in list
        // but not among the comparison roles; an empty list gives an empty result.
        List<long> result = new List<long>();
        List<RoleData> nList = new List<RoleData>();
        List<FetterItemConfig> allList = new List<FetterItemConfig>();
        List<FetterItemConfig> showList = new List<FetterItemConfig>();

        // Type 1 compares against list without the role; every entry with the role's baseConfig id
        // is dropped, not only the role itself.
        if (1 == type)
        {
            for (int i = 0; i < list.Count; i++)
            {
                long num = list[i].baseConfig.id;
                if (!num.Equals(role.baseConfig.id))
                {
                    nList.Add(list[i]);
                }
            }        
        }
        else
        {
            // Any other type compares against list with the role appended.
            for (int i = 0; i < list.Count; i++)
            {
                nList.Add(list[i]);
            }
            nList.Add(role);
        }

        // Every ordered pair of distinct entries (by reference) is checked, and each fetter config
        // that is active for the comparison roles is collected once in allList.
        for (int i = 0; i < nList.Count; i++)
        {
            for (int j = 0; j < nList.Count; j++)
            {
                if (nList[i] != nList[j])
                {
                    List<FetterItemConfig> _fitterItemConfig = FetterModel.Instance.GetFetterItemConfigWithTarget(nList[i], nList[j]);

                    if (_fitterItemConfig.Count > 0)
                    {                   
                        for (int k = 0; k < _fitterItemConfig.Count; k++)
                        {                               
                            // A config found inactive for one pair is not stored, so it is checked
                            // again for later pairs where nList[i] differs.
                            if (!allList.Contains(_fitterItemConfig[k]))
                            {                               
                                bool isActive = FetterModel.Instance.CanFetterActiveIfInTheSameFormation(nList[i], nList, _fitterItemConfig[k]);
                                if (isActive)
                                {  
                                    allList.Add(_fitterItemConfig[k]);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        // Same pairwise pass over list itself; showList only keeps a config from being checked
        // twice once it has been found active.
        for (int i = 0; i < list.Count; i++)
        {
            for (int j = 0; j < list.Count; j++)
            {
                if (list[i] != list[j])
                {
                    List<FetterItemConfig> _fitterItemConfig = FetterModel.Instance.GetFetterItemConfigWithTarget(list[i], list[j]);
                    if (_fitterItemConfig.Count > 0)
                    {
                        for (int k = 0; k < _fitterItemConfig.Count; k++)
                        {
                            if (!showList.Contains(_fitterItemConfig[k]))
                            {
                               
                                bool isActive = FetterModel.Instance.CanFetterActiveIfInTheSameFormation(list[i], list, _fitterItemConfig[k]);
                                if (isActive)
                                {                                    
                                    showList.Add(_fitterItemConfig[k]);
                                    // A hero's id is added once, and only for a fetter missing
                                    // from allList. Example with type 1: list is A, B, C with role
                                    // C and an A–C fetter; nList is A and B, the fetter is absent
                                    // from allList, so A's id and C's id are added.
                                    if (!result.Contains(list[i].baseConfig.id))
                                    {
                                        if (!allList.Contains(_fitterItemConfig[k]))
                                        {
                                            result.Add(list[i].baseConfig.id);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }             
        return result;
    }
}

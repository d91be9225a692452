/*
 * Lets the player set how many soldiers each role in one formation carries, drawing on a shared
 * pool of idle barracks soldiers. When the window opens, two per-role dictionaries keyed by sid
 * are filled: a frozen snapshot and a working copy that the sliders edit. The difference between
 * their totals is the number of idle soldiers consumed. Sliders and input fields change the
 * working copy and the local idle count. The OK button sends changed counts to the server, while
 * one-key allocation lets the formation fill itself and sends its own request. Barracks idle-count
 * events re-check the local pool while the window is open.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;

/// <summary>
/// Soldier count for one role, keyed by its sid. Slider handlers hold these objects by reference,
/// so changing count here is what the window later saves.
/// </summary>
public class RoleSoldierInfo
{
    public long sid;
    public int count;
    public int maxCount;

    public RoleSoldierInfo(long sid, int count, int maxCount)
    {
        this.sid = sid;
        this.count = count;
        this.maxCount = maxCount;
    }
    /// <summary>
    /// True once count reaches or passes maxCount; one-key allocation uses it to tell whether every
    /// role is already full.
    /// </summary>
    public bool IsFullSoldier
    {
        get { return count >= maxCount; }
    }
}

public class AllocateSoldierCountWindow : GuiTreeController
{
    /// <summary>
    /// Formation number read from start argument 0; used as the key into FormationManager's
    /// formation dictionary.
    /// </summary>
    int m_formationIndex = 1;
    private AorButton m_btnClose;
    YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kAorWindow;

    Text m_hurtSoldierCount;
    Text m_soldierCount;
    Text m_loadCount;

    /// <summary>
    /// Caller's callback from start argument 1; it is invoked on every path that closes the window.
    /// </summary>
    CallBack m_callBack;
    /// <summary>
    /// Set only by the close button, so that CloseView discards edits instead of saving them.
    /// </summary>
    bool m_fromCloseBtn;

    /// <summary>
    /// Counts as they were when the window opened. They are never edited, only compared with the
    /// working copy to find changed roles and consumed idle soldiers.
    /// </summary>
    Dictionary<long, RoleSoldierInfo> m_oldRoleSoldierStateDic = new Dictionary<long, RoleSoldierInfo>();
    // 注意：保持剩余士兵数量 为 空闲人数   加上武将身上人数
    Dictionary<long, RoleSoldierInfo> m_roleSoldierStateDic = new Dictionary<long, RoleSoldierInfo>();

    /// <summary>
    /// Idle soldiers still free inside this window. Raising a slider subtracts from it, lowering
    /// one adds back, and barracks events recompute it.
    /// </summary>
    int m_IdleSoldierCount;
    /// <summary>
    /// Sum of working counts minus sum of snapshot counts. For example, snapshot 30+20 and working
    /// 40+25 give 15 idle soldiers taken; the result is negative when soldiers were moved back.
    /// Entries are paired by position, so both dictionaries must hold the same sids added in the
    /// same order, as WidgetInit does.
    /// </summary>
    int m_useIdleSoldierCount
    {
        get
        {
            int dValue = 0;
            int now = 0;
            int old = 0;
            int total = m_roleSoldierStateDic.Values.Count;
            RoleSoldierInfo[] all = new RoleSoldierInfo[total];
            m_roleSoldierStateDic.Values.CopyTo(all, 0);

            RoleSoldierInfo[] old_all = new RoleSoldierInfo[total];
            m_oldRoleSoldierStateDic.Values.CopyTo(old_all, 0);

            for (int i = 0; i < total ; i++)
            {
                now += all[i].count;
                old += old_all[i].count;
            }

            dValue = now - old;
            return dValue;// 减去原士兵总数，剩下的就是使用的空闲兵数
        }
    }
    
    public override void OnAwake()
    {
        base.OnAwake();
        // Re-centres the Window# pivot when the common model reports that the screen needs
        // adapting.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }
    /// <summary>
    /// Reads the wounded count and the barracks idle pool before building widgets. It then listens
    /// for idle-count changes until OnDestroy removes the listener.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        m_hurtSoldierCount = transform.Find("Window#/hurtSoldierCount/Text").GetComponent<Text>();
        m_soldierCount = transform.Find("Window#/soldierCount/Text").GetComponent<Text>();
        m_loadCount = transform.Find("Window#/bearCount/Text").GetComponent<Text>();

        m_hurtSoldierCount.text = InvalidesModel.Inst.Data.NowWoundedCount.ToString();
        m_IdleSoldierCount = BarracksModel.Inst.Data.IdleSoldierCount;
        WidgetInit();
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnBarracksIdleNumChange, OnBarracksIdleNumChange);
    }

    /// <summary>
    /// Recomputes the local pool as barracks idle minus what this window already took, floored at
    /// 0. Example: barracks reports 12 and the window took 15, so the pool becomes 0. Since 0 &lt;
    /// 15, the formation's automatic allocation is rerun on the working copy before the view is
    /// redrawn.
    /// </summary>
    private void OnBarracksIdleNumChange(params object[] args)
    {
        m_IdleSoldierCount = BarracksModel.Inst.Data.IdleSoldierCount;
        int count = m_useIdleSoldierCount;
        m_IdleSoldierCount -= count;
        m_IdleSoldierCount = Mathf.Clamp(m_IdleSoldierCount, 0, int.MaxValue);
        if (m_IdleSoldierCount < count)
        {
            int total = m_roleSoldierStateDic.Values.Count;
            RoleSoldierInfo[] all = new RoleSoldierInfo[total];
            m_roleSoldierStateDic.Values.CopyTo(all, 0);


            FormationData formationData = FormationManager.Instance.FormationDic[m_formationIndex];

            Dictionary<long, RoleSoldierInfo> _roleSoldierStateDic = formationData.AutoAllocateSoldier(m_roleSoldierStateDic);

            total = _roleSoldierStateDic.Values.Count;
            RoleSoldierInfo[] tmep = new RoleSoldierInfo[total];
            _roleSoldierStateDic.Values.CopyTo(tmep, 0);
            // Counts are copied into the existing objects in all, matched on sid. Slider handlers
            // already hold those objects, so the dictionary is not replaced.
            for (int i = 0; i < total; i++)
            {
                for (int j = 0; j < total; j++)
                {
                    if (all[i].sid == tmep[j].sid)
                    {
                        all[i].count = tmep[j].count;
                    }
                }
            }
        }
        ShowInfo(m_formationIndex);
    }

    /// <summary>
    /// Start argument 0 is the formation index and argument 1 the caller's callback. Both
    /// dictionaries get one entry per role, built from the same role list in the same order, which
    /// m_useIdleSoldierCount relies on.
    /// </summary>
    void WidgetInit()
    {
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
        m_btnClose.onClick.AddListener(()=> {
            m_fromCloseBtn = true;
            CloseView();
        });

        m_kAorWindow = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        m_formationIndex = (int)m_kAorWindow.StartArgs[0];

        m_callBack = m_kAorWindow.StartArgs[1] as CallBack;

        ShowInfo(m_formationIndex);

        FormationData tmpData = FormationManager.Instance.FormationDic[m_formationIndex];
        List<RoleData> list = tmpData.GetRoleList();
        for (int i = 0; i < list.Count; i++)
        {
            m_oldRoleSoldierStateDic.Add(list[i].sid, new RoleSoldierInfo(list[i].sid, list[i].CurrentSoldierCount, list[i].MaxSoldierCount));
            m_roleSoldierStateDic.Add(list[i].sid, new RoleSoldierInfo(list[i].sid, list[i].CurrentSoldierCount, list[i].MaxSoldierCount));
        }
    }

    /// <summary>
    /// The close-button path calls back, closes and throws the edits away. The OK path saves only
    /// when at least one role's count differs from the snapshot; otherwise it just calls back and
    /// closes.
    /// </summary>
    void CloseView()
    {
        FormationData _Data = FormationManager.Instance.FormationDic[m_formationIndex];
        List<RoleData> _roleDataList = _Data.GetRoleList();

        if (m_fromCloseBtn == true)
        {
            // 玩家点击了关闭按钮
            if (m_callBack != null)
            {
                m_callBack();
            }
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AllocateSoldierCountWindow);
            m_oldRoleSoldierStateDic.Clear();
            m_roleSoldierStateDic.Clear();
            return;
        }

        bool needSave = false;
        for (int i = 0; i < _roleDataList.Count; i++)
        {
            if (!m_roleSoldierStateDic[_roleDataList[i].sid].count.Equals(m_oldRoleSoldierStateDic[_roleDataList[i].sid].count))
            {
                needSave = true;
                break;
            }
        }
        if (_roleDataList.Count > 0 & needSave)
        {
            int _lastFighting = _Data.GetFighting();

            // The request string holds uid, soldiers, equipSid and equipCount per role, comma
            // separated, so two roles give eight fields. The trailing comma is removed after the
            // loop.
            StringBuilder parameter = new StringBuilder();
            List<int> temp_count = new List<int>();
            for (int i = 0; i < _roleDataList.Count; i++)
            {
                parameter.Append(_roleDataList[i].uid);
                parameter.Append(",");
                parameter.Append(m_roleSoldierStateDic[_roleDataList[i].sid].count.ToString());
                parameter.Append(",");
                RoleWeaponInfo tmpInfo = _roleDataList[i].CurrentEquipInfo;
                parameter.Append(tmpInfo.equip_sid.ToString());
                parameter.Append(",");
                int equipCount = tmpInfo.equip_count;

                // Carried equipment cannot exceed soldiers: equip_count 50 with 30 soldiers sends
                // 30. temp_count keeps the capped value per role, in role-list order, for the tip.
                if (equipCount >= m_roleSoldierStateDic[_roleDataList[i].sid].count)
                {
                    equipCount = m_roleSoldierStateDic[_roleDataList[i].sid].count;
                }
                temp_count.Add(equipCount);
                parameter.Append(equipCount.ToString());
                parameter.Append(",");
            }
            parameter.Remove(parameter.Length - 1, 1);
            // Everything after the server reply runs in this callback. Fighting power is read
            // before the request and again after UpdateStateBySoldier, and the difference is shown
            // in FightingTipWindow.
            GameNetBase.getNet<FormationNet>().SetSoldier(m_formationIndex, parameter.ToString(), () =>
            {
                AllocateSoldierCountTip(0, temp_count);


                // Role data and the barracks are updated before the dictionaries are cleared,
                // because m_useIdleSoldierCount and the tip both read the dictionaries.
                GameUtils.SetRoleCurrentSoldierCount(_roleDataList, m_roleSoldierStateDic);
                BarracksModel.Inst.Data.UseIdleSoldierForFormation(m_useIdleSoldierCount);

                ShowWindowManager.Instance.CloseUI(Def.eWindowType.AllocateSoldierCountWindow);
                m_oldRoleSoldierStateDic.Clear();
                m_roleSoldierStateDic.Clear();
                _Data.UpdateStateBySoldier();

                int _fighting = _Data.GetFighting();
                int _dValue = _fighting - _lastFighting;

                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, _dValue);


                if (m_callBack != null)
                {
                    m_callBack();
                }
            });
        }
        else
        {
            if (m_callBack != null)
            {
                m_callBack();
            }
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AllocateSoldierCountWindow);
            m_roleSoldierStateDic.Clear();
        }
    }
    void UpdateSoldierCount()
    {
        m_soldierCount.text = m_IdleSoldierCount.ToString();
    }

    /// <summary>
    /// Rebuilds the whole list: clears the grid, rebinds the two buttons and loads one item prefab
    /// per role from the pool. Items arrive through callbacks, so each one checks whether the
    /// window is already destroyed and discards the item if so.
    /// </summary>
    void ShowInfo(int formationIndex)
    {
        UpdateSoldierCount();

        FormationData _FormationData = FormationManager.Instance.FormationDic[formationIndex];

        AorButton _BtnOneKeyAllocate = transform.Find("Window#/BtnOneKeyAllocate").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(_BtnOneKeyAllocate, OneKeyAllocateBtn);

        AorButton _BtnOK = transform.Find("Window#/BtnOK").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(_BtnOK, CloseView);

        Transform panel = transform.Find("Window#/Panel");
        Transform _grid = panel.Find("grid");
        GameUtils.ClearChildren(_grid);
        List<RoleData> _list = _FormationData.GetRoleList();

        for (int index = 0; index < _list.Count; ++index)
        {
            // Copy of the loop index so that each load callback uses its own role.
            int _index = index;
            YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/FormationView/AllocateSoldierItem", (_item) => 
            {
                if (this == null || gameObject == null)
                {
                    Destroy(_item);
                    return;
                }

                _item.transform.SetParent(_grid, false);
                SetItem(_item.transform, _list[_index], _FormationData);
            });
        }

        m_loadCount.text = _FormationData.GetBearLoad().ToString();
    }

    /// <summary>
    /// Binds one row to its role's RoleSoldierInfo. The slider is the only place counts change; the
    /// input field just feeds a clamped value into it.
    /// </summary>
    void SetItem(Transform _trans, RoleData _RoleData, FormationData _FormationData)
    {
        
        
        ItemPref _RoleCellData = _trans.Find("RoleItemNew").GetComponent<ItemPref>();
        _RoleCellData.SetData(_RoleData, false);
        _RoleCellData.ShowTroops(false);
        _RoleCellData.ShowSoldierType(false);
        int star = _RoleData.Star;
        _RoleCellData.ShowStar(true, star, false, 5);
        RoleSoldierInfo _info = m_roleSoldierStateDic[_RoleData.sid];

        AorImage _typeImg = _trans.Find("soldierType/Image").GetComponent<AorImage>();
        Text _typeText = _trans.Find("soldierType/Text").GetComponent<Text>();
        _typeImg.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType(_RoleData.baseConfig.commanderType));
        _typeText.text = GameUtils.SoldierTypeToName(_RoleData.baseConfig.commanderType);

        Text _limitText = _trans.Find("limit").GetComponent<Text>();
        _limitText.text = "/" + _RoleData.MaxSoldierCount;

        Text _nameText = _trans.Find("nameBG/Text").GetComponent<Text>();
        _nameText.text = GameUtils.CommonRoleNameFormat(_RoleData, true);

        AorInputField inp = _trans.Find("soldierCount").GetComponent<AorInputField>();
        inp.text = _info.count.ToString();
        Slider _slider = _trans.Find("Slider").GetComponent<Slider>();
        _slider.maxValue = _RoleData.MaxSoldierCount;
        _slider.value = _info.count;
        // Limits typing to as many digits as the maximum has; for example, a maximum of 500 allows
        // 3 characters.
        inp.characterLimit = _RoleData.MaxSoldierCount.ToString().Length;
        inp.onEndEdit.AddListener((n) =>
        {
            // Empty input counts as 0. The value is clamped to 0..max and written to the slider,
            // whose handler applies the idle-pool limit and writes the final count back to the
            // field.
            int v = string.IsNullOrEmpty(n)? 0 : GameUtils.Str2Int(n);
            int c = (int)Mathf.Clamp(v, 0, _slider.maxValue);
            if (v != c)
            {
                inp.text = c.ToString();
            }

            if (_slider.value != c)
            {
                _slider.value = c;
            }

        });

        // The gap between the requested and current count decides the change. Raising from 30 to
        // 50 with 10 idle: 20 > 10, so count becomes 40 and the slider is set to 40, which
        // re-enters this handler with a gap of 0. The outer call then takes 10 from the pool.
        // Lowering from 30 to 20 gives -10, returning 10 soldiers to the pool.
        _slider.onValueChanged.AddListener((value) =>
        {
            int dValue = (int)value - _info.count;

            if (dValue > 0)
            {
                if (m_IdleSoldierCount >= dValue)
                {
                    _info.count = (int)value;
                }
                else
                {
                    dValue = m_IdleSoldierCount;
                    _info.count += m_IdleSoldierCount;
                    _slider.value = _info.count;
                }
            }
            else
            {
                _info.count += dValue; 
            }

            m_IdleSoldierCount -= dValue;
            
            inp.text = _info.count.ToString();
            UpdateSoldierCount();
            m_loadCount.text = _FormationData.GetBearLoad().ToString();
        });
    }

    /// <summary>
    /// Acts only when the formation can be edited. It stops with a tip if there are no roles or
    /// every role is already full; with an empty idle pool it shows a tip but still runs the
    /// allocation. The result replaces the working dictionary and is written to role data before
    /// the request is sent.
    /// </summary>
    void OneKeyAllocateBtn()
    {
        FormationData _data = FormationManager.Instance.FormationDic[m_formationIndex];
        int _lastFighting = _data.GetFighting();
        CallBack _callBack = () =>
        {
            ShowInfo(m_formationIndex);
            AllocateSoldierCountTip(1);
            // The allocation did not touch the snapshot, so this still measures idle soldiers
            // taken against the counts at window opening.
            BarracksModel.Inst.Data.UseIdleSoldierForFormation(m_useIdleSoldierCount);
            if (!_data.CanGoOutToBattle())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip13"), 0.5f);
            }
            if (m_callBack != null)
            {
                m_callBack();
            }
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AllocateSoldierCountWindow);
            m_roleSoldierStateDic.Clear();

            int _fighting = _data.GetFighting();
            int _dValue = _fighting - _lastFighting;

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, _dValue);
        };
        bool isFull = true;
        int total = m_roleSoldierStateDic.Values.Count;
        RoleSoldierInfo[] all = new RoleSoldierInfo[total];
        m_roleSoldierStateDic.Values.CopyTo(all, 0);
        for (int i = 0; i < total; i++)
        {
            if (!all[i].IsFullSoldier)
            {
                isFull = false;
                break;
            }
        }

        if (_data.CanEdite())
        {
            if (_data.GetRoleList().Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("AllocateSoldierCountWindow_1"), 0.5f);
                return;
            }
            else if (isFull)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("AllocateSoldierCountWindow_3"), 0.5f);
                return;
            }
            else if (m_IdleSoldierCount.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("AllocateSoldierCountWindow_2"), 0.5f);

            }
            m_roleSoldierStateDic = _data.AutoAllocateSoldier(m_roleSoldierStateDic);
            GameUtils.SetRoleCurrentSoldierCount(_data.GetRoleList(), m_roleSoldierStateDic);
            GameNetBase.getNet<FormationNet>().SetSoldiersOneKey(m_formationIndex, 1, 0, _callBack);
        }
    }

    /// <summary>
    /// Builds a multi-line float message with a heading chosen by type: 0 after a manual save, 1
    /// after one-key allocation. It then adds one line per role whose count differs from the
    /// snapshot, with gains in the up colour and losses in the down colour.
    /// </summary>
    void AllocateSoldierCountTip(int type, List<int> _temp = null)
    {
        StringBuilder _sbStr = new StringBuilder();
        if (type == 0)
        {
            _sbStr.AppendLine(Lang.get("AllocateSoldierCountWindow_4"));
        }
        else if (1 == type)
        {
            _sbStr.AppendLine(Lang.get("AllocateSoldierCountWindow_5"));
        }

        FormationData _Data = FormationManager.Instance.FormationDic[m_formationIndex];
        List<RoleData> _RoleDataList = _Data.GetRoleList();
        int _num = 0;
        for (int i = 0; i < _RoleDataList.Count; i++)
        {
            if (m_roleSoldierStateDic.ContainsKey(_RoleDataList[i].sid))
            {
                if (!m_roleSoldierStateDic[_RoleDataList[i].sid].count.Equals(m_oldRoleSoldierStateDic[_RoleDataList[i].sid].count))
                {
                    string _temp1 = string.Empty;
                    int _dValue = m_roleSoldierStateDic[_RoleDataList[i].sid].count - m_oldRoleSoldierStateDic[_RoleDataList[i].sid].count;
                    if (_dValue > 0)
                    {
                        _temp1 = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_RoleDataList[i].baseConfig.quality), _RoleDataList[i].name) + " " + Lang.get("AllocateSoldierCountWindow_6") + ColorTools.HandlerTextAddColor(Def.PropertyUpColor, " +" + _dValue + Lang.get("AllocateSoldierCountWindow_7") + " " + +m_roleSoldierStateDic[_RoleDataList[i].sid].count);
                    }
                    else if (_dValue < 0)
                    {
                        _temp1 = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_RoleDataList[i].baseConfig.quality), _RoleDataList[i].name) + " " + Lang.get("AllocateSoldierCountWindow_6") + " " + ColorTools.HandlerTextAddColor(Def.PropertyDownColor, " " + _dValue.ToString()) + Lang.get("AllocateSoldierCountWindow_7") + " " + +m_roleSoldierStateDic[_RoleDataList[i].sid].count;
                    }
                    _sbStr.AppendLine(_temp1);
                    _num++;

                    // Only the manual save passes _temp, indexed by role-list position like the
                    // request. Where equipment was capped, a line shows the drop; for example, 50
                    // carried and 30 kept shows -20. WeaponModel gets the difference back, and the
                    // role's equip_count is set to the capped value.
                    if (_temp != null)
                    {
                        RoleWeaponInfo tmpInfo = _RoleDataList[i].CurrentEquipInfo;
                        if (_temp[i] != tmpInfo.equip_count)
                        {
                            string role = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_RoleDataList[i].baseConfig.quality), _RoleDataList[i].name);
                                
                            _sbStr.Append(role);
                            _sbStr.Append(Lang.get("WeaponFactory_Tip14"));
                            int _count = _temp[i] - tmpInfo.equip_count;
                            _sbStr.Append(ColorTools.HandlerTextAddColor(Def.PropertyDownColor, " " + _count.ToString()));
                            _sbStr.AppendLine(Lang.get("WeaponFactory_Tip15", _temp[i]));
                        }
                        WeaponModel.Inst.AddKeyWeapons(tmpInfo.equip_sid, (tmpInfo.equip_count - _temp[i]));
                        tmpInfo.equip_count = _temp[i];
                    }
                }
            }
        }

        // Drops the final character of the trailing line break. Every call passes type 0 or 1,
        // each of which adds a heading, so the string is not empty here.
        string str = _sbStr.ToString();
        str = str.Substring(0, str.Length - 1);
        PopViewManager.Instance.ShowFloatView_Alone(str, false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnBarracksIdleNumChange, OnBarracksIdleNumChange);
    }
}

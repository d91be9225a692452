/*
 * Runs a formation's weapon-equipping window: each role gets a row with a weapon icon and a slider
 * setting how many of its soldiers carry that weapon, plus one-key allocate, equip-best, take-off
 * and confirm buttons. Initialization reads the formation index and a close callback from the
 * window's start arguments. It then calls ShowInfo, which snapshots every role's equipment into
 * _defaultInfo, fills the MyEquips pool from the inventory and loads rows that ShowItem binds to
 * _roleSaveInfo by index. Sliders and the change window edit _roleSaveInfo and MyEquips locally,
 * while the bulk buttons and confirm send a comma-joined payload through FormationNet. After a
 * successful send, Success writes _roleSaveInfo back into the roles and the inventory and closes
 * the window, and OnDestroy settles tempChange and fires the callback.
 */
using UnityEngine;
using BattleSystem;
using YoukiaUnity;
using YoukiaUnity.GUI.AorUI.Core;
using Demo.UIView.FormationView;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Text;
public class ArmoryEquipWindow : YoukiaUnity.GUI.GuiTreeController
{
    private Transform _window_trans;
    //列表可存储的武装项目
    private int m_formationIndex = 1;
    /// <summary>
    /// Working pool of unassigned weapon counts keyed by weapon id. Sliders take counts from it and
    /// give them back, and the change window receives this same instance on every open.
    /// </summary>
    private Dictionary<int,int> MyEquips = new Dictionary<int, int>();
    /// <summary>
    /// Handed to the change window on every open and read in OnDestroy, where each entry's count is
    /// passed to RemoveKeyWeapons for its weapon id unless the one-key allocation ran.
    /// </summary>
    private Dictionary<int, int> tempChange = new Dictionary<int, int>();
    /// <summary>
    /// When true, ShowInfo takes _roleSaveInfo from WeaponModel's recommendation, and ShowItem
    /// deducts each recommended count from MyEquips instead of seeding the row from the role.
    /// </summary>
    private bool is_recom;

    private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kAorWindow;
    //显示的士兵武装列表
    private List<RoleData> _roleList = new List<RoleData>();

    //_roleList 里每个角色原本的装备信息
    private List<RoleWeaponInfo> _defaultInfo = new List<RoleWeaponInfo>();
    //_roleList 里每个角色 当前的装备情况 （但未传给服务器）
    //  viewloading:   装备这里面的数据进行显示
    //   confirmbutton 点击： 这里面的数据 传给服务器. ,装备 _defaultInfo，_roleList,mayEquip
    
    private List<RoleWeaponInfo> _roleSaveInfo = new List<RoleWeaponInfo>();

    /// <summary>
    /// Invoked from OnDestroy, so it runs whenever this window is destroyed.
    /// </summary>
    private YoukiaCore.CallBack m_callBack;
    private AorButton m_btnClose;

    protected override void Initialization()
    {
        base.Initialization();
        WeaponModel.Inst.GetIschange = false;

        // Stays false unless the server allocation callback runs, so by default OnDestroy settles
        // tempChange.
        isOneKey = false;

        _window_trans = transform.Find("Window#");
        m_btnClose = _window_trans.Find("closeBtn").GetComponent<AorButton>();
        m_btnClose.onClick.AddListener(delegate
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ArmoryEquipWindow);
        });
        //一键分配武器
        AorButton Btnallot = _window_trans.Find("BtnOneKeyAllocate").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(Btnallot, OneKeyAllocateBtn);
        //一键装备武器
        AorButton Btnequipment = _window_trans.Find("BtnOneKeyEquipment").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(Btnequipment, OneKeyAllEquipment);
        //一键卸下武器
        AorButton BtnTakeoff = _window_trans.Find("BtnOneKeyTakeOff").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(BtnTakeoff, OneKeyAllTakeOff);

        //装备武器确认按钮监听
        AorButton BtnOk = _window_trans.Find("BtnOK").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(BtnOk, OneKeySureBtn);

        m_kAorWindow = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        // StartArgs[0] is unboxed straight to int, so it must be a boxed int. StartArgs[1] is cast
        // with as, which leaves m_callBack null for any other type.
        m_formationIndex = (int)(m_kAorWindow.StartArgs[0]);
        m_callBack = m_kAorWindow.StartArgs[1] as YoukiaCore.CallBack;
        
        ShowInfo(m_formationIndex);
    }


    /// <summary>
    /// Fills one role row and binds its slider and icon to slot _index of _roleSaveInfo, which must
    /// already exist. The slider's maximum is the role's soldier count, so a row can arm at most
    /// one weapon per soldier.
    /// </summary>
    private void ShowItem(Transform _trans, RoleData _roledata, int _index)
    {
        ItemPref _iconPref = _trans.Find("RoleItemNew").GetComponent<ItemPref>();
        _iconPref.SetData(_roledata);
        _iconPref.ShowTroops(false);
        _iconPref.ShowSoldierType(false);
        int _star = _roledata.Star;
        _iconPref.ShowStar(true, _star);

        int _type = _roledata.baseConfig.commanderType;
       
        Text _txSoldier = _trans.Find("icon1/count").GetComponent<Text>();
        _txSoldier.text = _roledata.CurrentSoldierCount.ToString();
      
        //姓名
        Text _txName = _trans.Find("nameBG/Text").GetComponent<Text>();
        _txName.text = GameUtils.CommonRoleNameFormat(_roledata, true);
       
        //武装数量
        AorText _txCount = _trans.Find("count").GetComponent<AorText>();

        //武装描述
        Text _txType = _trans.Find("soldierType/Text").GetComponent<Text>();
        RoleWeaponInfo _weaponInfo = _roledata.CurrentEquipInfo;
        Slider _slider = _trans.Find("Slider").GetComponent<Slider>();
        _slider.maxValue = _roledata.CurrentSoldierCount;
       
        //只遍历为null的roleitem, 以服务器传过来的武器ID为准（但是不一定能装备的起！）
        int sid = _weaponInfo.equip_sid;
        // Without a recommendation, the slot is seeded from the role's current equipment.
        if (!is_recom)
        {
            _roleSaveInfo[_index].equip_sid = sid;
            // The level is the weapon id modulo 1000; for example, id 3005 gives level 5.
            // ChangeEquipView relies on the same id layout of type * 1000 + level.
            _roleSaveInfo[_index].equip_lv = sid % 1000;
            _roleSaveInfo[_index].equip_count = _weaponInfo.equip_count;

            // Guarantees that the slider handler's MyEquips[cur_sid] lookup finds a key even when
            // no stock of this weapon is left, including id 0 for an empty slot.
            if (!MyEquips.ContainsKey(_roleSaveInfo[_index].equip_sid))
            {
                MyEquips.Add(_roleSaveInfo[_index].equip_sid, 0);
            }
        }
        else
        {
            //重新计算该武器剩余数量
            MyEquips[_roleSaveInfo[_index].equip_sid]-= _roleSaveInfo[_index].equip_count;
        }

        // last_count and last_sid are captured by the slider handler below. They persist between
        // its calls as the row's last accepted count and weapon id.
        int last_count = 0;
        int last_sid = _roleSaveInfo[_index].equip_sid;
        // An id of zero or below means no weapon: the slider is locked at 0 and the add marker is
        // shown.
        if (sid <= 0)
        {
            _slider.interactable = false;
           
            ItemPref _soldierIcon = _trans.Find("soldierType/item").GetComponent<ItemPref>();
            _soldierIcon.itembase.SetData(0);
            _soldierIcon.SetClick(null, false);
            //士兵类型
            _slider.value = 0;
            _txType.text = Lang.Get("WeaponFactory_Tip26");
            _txCount.text = "";

            _soldierIcon.transform.Find("iconadd").gameObject.SetActive(true);
          

        }
        else
        {
            _slider.interactable = true;
            //士兵类型
            WeaponConfig _weaponConfig = WeaponModel.Inst.GetWeaponConfig((SoldierType)_type,_roleSaveInfo[_index].equip_lv);
            ItemPref _soldierIcon = _trans.Find("soldierType/item").GetComponent<ItemPref>();

            _soldierIcon.SetData(_weaponConfig, true, false);
            _soldierIcon.SetClick(null, false);
            // This value is set before the listener is attached, so the initial assignment does
            // not run the handler or touch MyEquips.
            _slider.value = _roleSaveInfo[_index].equip_count;

            _txType.text = _weaponConfig.name;
            _txCount.text = _slider.value.ToString();
            last_count = _roleSaveInfo[_index].equip_count;
            _soldierIcon.transform.Find("iconadd").gameObject.SetActive(false);
        }
      

        // Moves the difference between the new slider value and the last accepted count between
        // MyEquips and this row, capping any increase at what the pool holds.
        _slider.onValueChanged.AddListener(delegate (float value)
        {
            int cur_sid = _roleSaveInfo[_index].equip_sid;
            // A different saved id means the change window swapped the weapon, so the baseline
            // resets to the count now saved in the slot.
            if (cur_sid != last_sid)
            {
                last_sid = cur_sid;
                last_count = _roleSaveInfo[_index].equip_count;
            }
           
            int temp_count = (int)value - last_count;
            

            if (temp_count > 0)
            {
                // If the pool can't cover the whole increase, only what is left is taken and the
                // slider snaps back. For example, with last 10, pool 5 and a drag to 20, temp is
                // 10, so the row settles at 15 and the pool at 0. Assigning _slider.value
                // re-enters this handler with a zero difference.
                if (MyEquips[cur_sid] > temp_count)
                {
                    last_count = (int)value;
                }
                else
                {
                    temp_count = MyEquips[cur_sid];

                    last_count += MyEquips[cur_sid];
                    _slider.value = last_count;
                   
                }
            }
            else
            {
                // A decrease adds a negative amount here, and the subtraction below returns it to
                // the pool; for example, going from 15 to 12 gives back 3.
                last_count += temp_count;
            }

         
            if (MyEquips.ContainsKey(cur_sid))
            {
                MyEquips[cur_sid] -= temp_count;
            }

            _txCount.text = last_count.ToString();
            _roleSaveInfo[_index].equip_count = last_count;

        });

        //武装图标选择按钮
        ItemPref _addIcon = _trans.Find("soldierType/item").GetComponent<ItemPref>();
        // Clicking the weapon icon opens the change window for this row.
        _addIcon.SetClick(delegate (GameObject obj)
        {
            ChangeEquipView(_trans, _roledata,_index);
        }, true);

    }

    /// <summary>
    /// Snapshots each role's equipment before any row is built, so _defaultInfo holds the state
    /// that Success later compares against.
    /// </summary>
    void ShowInfo(int index)
    {
		m_FormationData = FormationManager.Instance.FormationDic[index];
		m_lastFighting = m_FormationData.GetFighting();

        Transform _panelTrans = transform.Find("Window#/Panel");
        Transform _grid = _panelTrans.Find("grid");

        GameUtils.ClearChildren(_grid);

        //先把 roleldata 的默认武器信息 存好
        _roleSaveInfo.Clear();
        _roleList = m_FormationData.GetRoleList();
        for (int i = 0; i < _roleList.Count; i++)
        {
            RoleWeaponInfo _weaponInfo = _roleList[i].CurrentEquipInfo;
            RoleWeaponInfo roleFilter = new RoleWeaponInfo(_weaponInfo.equip_sid, _weaponInfo.equip_lv, _weaponInfo.equip_count);
            _defaultInfo.Add(roleFilter);
        };


        if (is_recom)
        {
            //推荐武器
            _roleSaveInfo = WeaponModel.Inst.RecommendWeapon(_roleList,true);
        }
      
        //遍历可用武器
        CopyAllWeapos();

        //遍历显示列表
        for (int i = 0; i < _roleList.Count; i++)
        {
            // Copies i for the callback, since the prefab load completes later.
            int _index = i;

            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/FormationView/ArmoryEquipItem", delegate (GameObject _item)
            {
                // The load can finish after the window has been destroyed, in which case the
                // loaded item is discarded.
                if (this == null || this.gameObject == null)
                {
                    Destroy(_item);
                    return;
                }

                _item.transform.SetParent(_grid, false);
                if (!is_recom)
                {
                    // Without a recommendation, each row appends its own slot, which ShowItem then
                    // reads and writes by _index.
                    _roleSaveInfo.Add(new RoleWeaponInfo(0, 0, 0));
                }
                ShowItem(_item.transform, _roleList[_index], _index);
               
            });
        }
    }

    //显示武器更换界面
    void ChangeEquipView(Transform _trans, RoleData _data, int _index)
    {
        Dictionary<int, int> allWeapons = WeaponModel.Inst.GetAllWeapons;

        int type = _data.baseConfig.commanderType;
        // Ids of one commander type lie between type * 1000 + 1 and type * 1000 + 999. For
        // example, type 3 scans 3001 to 3999, and the window opens only if the inventory holds at
        // least one of them.
        int begin_id = type * 1000 + 1;
        int end_id = (type + 1) * 1000;
        bool isShow = true;

        for (int i = begin_id; i < end_id; i++)
        {
            if (allWeapons.ContainsKey(i))
            {
                isShow = false;
                break;
            }
        }
        
        if (isShow)
        {
            PopViewManager.Instance.ShowFloatView(Lang.Get("Tips_NotAvailabeWeapon"), 0.5f);
            return;
        }

        // 装备
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/FormationView/ArmoryEquipChangeWindow", delegate (GameObject _item)
        {
            if (this == null || this.gameObject == null)
            {
                Destroy(_item);
                return;
            }

            _item.transform.SetParent(this.transform,false);
            // The change window gets this row's live _roleSaveInfo entry plus the shared
            // tempChange and MyEquips. When it calls back, the row is redrawn from that entry.
            _item.GetComponent<ArmoryEquipChangeWindow>().ShowItem(_data, _roleSaveInfo[_index], tempChange, MyEquips, delegate ()
            {
                //设置武器信息
                RoleWeaponInfo _weaponInfo = _roleSaveInfo[_index];
               
                if (_weaponInfo.equip_sid <= 0)
                {
                    _trans.Find("Slider").GetComponent<Slider>().interactable = false; ;
                    _trans.Find("Slider").GetComponent<Slider>().value = 0;
                    _trans.Find("count").GetComponent<AorText>().text = "";
                    //装备描述
                    _trans.Find("soldierType/Text").GetComponent<Text>().text = Lang.Get("WeaponFactory_Tip26");
                 
                    //装备
                    ItemPref _soldierIcon = _trans.Find("soldierType/item").GetComponent<ItemPref>();
                    //重置该装备信息
                    _soldierIcon.itembase.SetData(0);

                    _soldierIcon.SetClick(delegate (GameObject obj)
                    {
                        ChangeEquipView(_trans,_roleList[_index],_index);
                    }, true);
                    _soldierIcon.transform.Find("iconadd").gameObject.SetActive(true);
                  
                }
                else
                {
                    _trans.Find("Slider").GetComponent<Slider>().interactable = true;
                    _trans.Find("Slider").GetComponent<Slider>().value = _weaponInfo.equip_count;
                    _trans.Find("count").GetComponent<AorText>().text = _weaponInfo.equip_count.ToString();

                    //装备描述
                    WeaponConfig weaponsInfo = WeaponModel.Inst.GetWeaponConfig((SoldierType)(_weaponInfo.equip_sid/1000), _weaponInfo.equip_lv);
                    string _str = ColorTools.HandlerTextAddColorForquality(_weaponInfo.equip_lv,weaponsInfo.name); 
                    _trans.Find("soldierType/Text").GetComponent<Text>().text = _str.ToString();

                    //装备
                    ItemPref _soldierIcon = _trans.Find("soldierType/item").GetComponent<ItemPref>();
                    _soldierIcon.SetData(weaponsInfo, true, false);
                    _soldierIcon.SetClick(delegate (GameObject obj)
                    {
                        ChangeEquipView(_trans, _roleList[_index], _index);
                    }, true);
                    _soldierIcon.transform.Find("iconadd").gameObject.SetActive(false);



                }
                _trans.Find("BtnChange/Text").GetComponent<AorText>().text = _weaponInfo.equip_sid <= 0 ? Lang.Get("TreasureWindow_7") : Lang.Get("TreasureWindow_6");
            });


        });
    }
    //一键分配武器
    void OneKeyAllocateBtn()
    {
        // The roles' current equipment is copied first so the server's reply can be compared
        // against it.
        List<RoleWeaponInfo> oldWeapon = new List<RoleWeaponInfo>();
        for (int i = 0; i < _roleList.Count; i++)
        {
            RoleWeaponInfo _weaponInfo = new RoleWeaponInfo(_roleList[i].CurrentEquipInfo.equip_sid, _roleList[i].CurrentEquipInfo.equip_lv, _roleList[i].CurrentEquipInfo.equip_count);
            oldWeapon.Add(_weaponInfo);
        }
        // The server performs the allocation, and the callback reads the results from each role's
        // CurrentEquipInfo, not from _roleSaveInfo.
        GameNetBase.getNet<FormationNet>().SetSoldiersOneKey(m_formationIndex, 0, 1, delegate ()
        {
            bool isEmpty = false;
            StringBuilder _sb = new StringBuilder();
            bool _noSend = false;
            for (int i = 0; i < _roleList.Count; i++)
            {
                RoleWeaponInfo _equipInfo = _roleList[i].CurrentEquipInfo;
                if (oldWeapon[i].equip_sid != _equipInfo.equip_sid || oldWeapon[i].equip_count != _equipInfo.equip_count)
                {
                    string roleName = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleList[i].baseConfig.quality), _roleList[i].name);
                    int _count = 0;
                    // A new weapon reports its full new count, a removed one the negative old
                    // count, and the same weapon the difference. For example, 30 of 3005 becoming
                    // 50 of 3007 reports +50, becoming none reports -30, and 30 to 45 of 3005
                    // reports +15.
                    if (oldWeapon[i].equip_sid != _equipInfo.equip_sid)
                    {
                        if (_equipInfo.equip_sid == 0)
                            _count = -oldWeapon[i].equip_count;
                        else
                            _count = _equipInfo.equip_count;
                    }
                    else
                        _count = _equipInfo.equip_count - oldWeapon[i].equip_count;
                    if (!isEmpty)
                    {
                        _sb.AppendLine(Lang.Get("WeaponFactory_Tip13"));
                        isEmpty = true;
                    }
                    _sb.Append(roleName);
                    _sb.Append(Lang.Get("WeaponFactory_Tip14"));
                    if (_count > 0)
                        _sb.Append(ColorTools.HandlerTextAddColor(Def.PropertyUpColor, " +" + _count));
                    else
                        _sb.Append(ColorTools.HandlerTextAddColor(Def.PropertyDownColor, " " + _count.ToString()));
                    _sb.AppendLine(Lang.Get("WeaponFactory_Tip15", _equipInfo.equip_count));
                }
                // _noSend is set when any role was already fully armed before or had its count
                // changed. It decides between showing the summary at once and the delayed path
                // below.
                if (oldWeapon[i].equip_count >= _roleList[i].CurrentSoldierCount || oldWeapon[i].equip_count != _equipInfo.equip_count)
                    _noSend = true;
            }
            // Tells OnDestroy to skip its tempChange settlement, because the server has already
            // done the allocation.
            isOneKey = true;
            //关闭界面时要刷一下战力值
            for (int i = 0; i < _roleList.Count; ++i)
            {
                _roleList[i].OnUpdateProp(RoleData.PropModelType.Weapon, true);
            }
            YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ArmoryEquipWindow);
            // On this path, if some armed role has fewer weapons than soldiers, a tip shows first
            // and the summary follows half a second later.
            if (!_noSend)
            {
                bool noto = false;
                for (int i = 0; i < _roleList.Count; i++)
                {
                    RoleWeaponInfo _equipInfo = _roleList[i].CurrentEquipInfo;
                    if (_equipInfo.equip_sid > 0 && _equipInfo.equip_count < _roleList[i].CurrentSoldierCount)
                    {
                        noto = true;
                        break;
                    }
                }
                if (noto)
                    PopViewManager.Instance.ShowFloatView(Lang.Get("WeaponFactory_Tip27"), 0.5f);
                YoukiaCore.TimerManager.AddTimer(0.5f, delegate ()
                {
                    if (_sb.Length > 0)
                        PopViewManager.Instance.ShowFloatView(_sb.ToString(), 0.5f);
                });
            }
            else
            {
                if (_sb.Length > 0)
                    PopViewManager.Instance.ShowFloatView(_sb.ToString(), 0.5f);
            }
        });
    }
    //一键装备武装
    void OneKeyAllEquipment()
    {
        // Chooses locally, for each role, the highest-level owned weapon of its type that still
        // has stock after earlier roles in this pass, and sends only the roles that get a new
        // assignment.
        StringBuilder _sb = new StringBuilder();
        int count = 0;
        bool _noSend = true;
        bool isFirst = true;
        Dictionary<int, int> hasUseWeapons = new Dictionary<int, int>();              //已装备过的武器
        for (int i = 0; i < _roleList.Count; i++)
        {
            int _type = _roleList[i].baseConfig.commanderType;
            Dictionary<int, int> hasWeapons = WeaponModel.Inst.GetAllWeapons;   //玩家所拥有的武器
            List<int> hasTypeWeapons = new List<int>();
            // With an empty inventory the tip appears once and _noSend turns false, so nothing is
            // sent.
            if (hasWeapons.Count == 0)
            {
                if (isFirst)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.Get("Tips_NotAvailabeWeapon"), 0.5f);
                    isFirst = false;
                }
                _noSend = false;
                continue;
            }
            foreach (KeyValuePair<int, int> kvp in hasWeapons)
            {
                int ex_count = 0;
                if (hasUseWeapons.ContainsKey(kvp.Key))
                    ex_count = hasUseWeapons[kvp.Key];
                // The bounds are exclusive, so for type 3 only ids 3001 to 3999 qualify. Ids whose
                // stock earlier roles in this pass have used up are dropped.
                if (kvp.Key > _type * 1000 && kvp.Key < (_type + 1) * 1000)
                {
                    if ((kvp.Value - ex_count) > 0)
                        hasTypeWeapons.Add(kvp.Key);
                }
            }
            // A descending sort puts the highest id, and therefore the highest level within one
            // type, first.
            hasTypeWeapons.Sort((int a, int b) => -a.CompareTo(b));
            if (hasTypeWeapons.Count > 0)
            {
                // A role already at or above that level with every soldier armed is skipped. When
                // every role is skipped, the all-equipped tip shows and nothing is sent.
                if (_roleList[i].CurrentEquipInfo.equip_sid % 1000 >= hasTypeWeapons[0] % 1000 && _roleList[i].CurrentSoldierCount <= _roleList[i].CurrentEquipInfo.equip_count)
                {
                    count++;
                    if (count >= _roleList.Count)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.Get("Tips_AllWeaponOn"), 0.5f);
                        _noSend = false;
                    }
                    continue;
                }
                int _sid = hasTypeWeapons[0];
                int _lv = _sid % 1000;
                // The available count is the stock at that level, minus what earlier roles took in
                // this pass, plus what this role already holds of the same weapon. For example,
                // stock 120 with 40 taken and 30 held gives 110, and a role with 100 soldiers gets
                // min(100, 110) = 100.
                int hasWeapon = WeaponModel.Inst.GetCount((SoldierType)_type, _lv);
                if (hasUseWeapons.ContainsKey(_sid))
                    hasWeapon -= hasUseWeapons[_sid];
                if (_roleList[i].CurrentEquipInfo.equip_sid == _sid)
                {
                    hasWeapon += _roleList[i].CurrentEquipInfo.equip_count;
                }
                int _count = _roleList[i].CurrentSoldierCount < hasWeapon ? _roleList[i].CurrentSoldierCount : hasWeapon;
                _roleSaveInfo[i].equip_sid = _sid;
                _roleSaveInfo[i].equip_lv = _lv;
                _roleSaveInfo[i].equip_count = _count;

                //共用武装数量
                _sb.Append(_roleList[i].uid);
                _sb.Append(",");
                _sb.Append(_roleList[i].CurrentSoldierCount);
                _sb.Append(",");
                _sb.Append(_roleSaveInfo[i].equip_sid);
                _sb.Append(",");
                _sb.Append(_roleSaveInfo[i].equip_count);
                _sb.Append(",");
                if (hasUseWeapons.ContainsKey(_sid))
                    hasUseWeapons[_sid] += _count;
                else
                    hasUseWeapons.Add(_sid, _count);
            }
        }
        if (_noSend)
        {
            if (_sb.Length > 0)
            {
                _sb.Remove(_sb.Length - 1, 1);
                GameNetBase.getNet<FormationNet>().SetSoldier(m_formationIndex, _sb.ToString(), delegate ()
                {
                    Success();
                    YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
                });
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.Get("Tips_AllWeaponOn"), 0.5f);
            }
        }
    }

    //一键卸下武装
    void OneKeyAllTakeOff()
    {
        //1.卸下武器
        List<RoleWeaponInfo> oldWeapon = new List<RoleWeaponInfo>();
        // Refuses with a tip when no role has a weapon. Otherwise it zeroes every saved slot and
        // sends every role with id 0 and count 0, leaving Success to return the old weapons to the
        // inventory.
        bool isEmpty = true;            //所有武器都为零
        bool _noSend = false;
        //遍历确认
        for (int i = 0; i < _roleList.Count; i++)
        {
            if (_roleList[i].CurrentEquipInfo.equip_sid != 0)
                isEmpty = false;
        }
        if (isEmpty == true)
        {
            PopViewManager.Instance.ShowFloatView(Lang.Get("Formation_Tip15"), 0.5f);
            return;
        }
        for (int i = 0; i < _roleList.Count; i++)
        {
            RoleWeaponInfo _weaponInfo = new RoleWeaponInfo(_roleList[i].CurrentEquipInfo.equip_sid, _roleList[i].CurrentEquipInfo.equip_lv, _roleList[i].CurrentEquipInfo.equip_count);
            oldWeapon.Add(_weaponInfo);
            _roleSaveInfo[i].equip_sid = 0;
            _roleSaveInfo[i].equip_lv = 0;
            _roleSaveInfo[i].equip_count = 0;
        }
        StringBuilder _sb = new StringBuilder();
        for (int i = 0; i < _roleList.Count; i++)
        {
            _sb.Append(_roleList[i].uid);
            _sb.Append(",");
            _sb.Append(_roleList[i].CurrentSoldierCount);
            _sb.Append(",");
            _sb.Append(0);
            _sb.Append(",");
            _sb.Append(0);
            _sb.Append(",");
        }
        // There is always at least one role here, because a role with a weapon was found above, so
        // a trailing comma exists to strip.
        _sb.Remove(_sb.Length - 1, 1);
        GameNetBase.getNet<FormationNet>().SetSoldier(m_formationIndex, _sb.ToString(),delegate() {
            Success();
            YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
        });
       
    }

    //// 按下武装装备确定的时候
    void OneKeySureBtn()
    {
        // Sends only if some role's saved weapon or count differs from its current equipment; the
        // payload then covers all roles, unchanged ones included.
        bool _noSend = false;
        //比较_roleSaveInfo 和_roleList中的RoleWeaponInfo是否一致
        //一致不执行
        //不一致发协议
        for (int i = 0; i < _roleList.Count; i++)
        {
            RoleWeaponInfo _weaponInfo = _roleList[i].CurrentEquipInfo;
            if (_weaponInfo.equip_sid != _roleSaveInfo[i].equip_sid || _weaponInfo.equip_count != _roleSaveInfo[i].equip_count)
            {
                _noSend = true;
            }
        }
        if (_noSend)
        {
            
        
            StringBuilder _sb = new StringBuilder();
		    for (int i = 0; i < _roleList.Count; i++)
		    {
                _sb.Append(_roleList[i].uid);
				_sb.Append(",");
				_sb.Append(_roleList[i].CurrentSoldierCount);
				_sb.Append(",");
				RoleWeaponInfo _weaponInfo =  _roleSaveInfo[i];
                _sb.Append(_weaponInfo.equip_sid.ToString());
				_sb.Append(",");
				_sb.Append(_weaponInfo.equip_count.ToString());
				_sb.Append(",");
			}
			_sb.Remove(_sb.Length - 1,1);
	        GameNetBase.getNet<FormationNet>().SetSoldier(m_formationIndex, _sb.ToString(), delegate() {
				Success();

				#region  战力刷新
				//更新战力




   
                int _after_fighting = m_FormationData.GetFighting(); 
			    // The fighting gain since ShowInfo ran; for example, 12000 before and 12500 after
			    // opens the tip with 500.
			    int _cutFighting = _after_fighting - m_lastFighting;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow,_cutFighting);
				#endregion
	        });
		  }
		  else
		  {
			  ShowWindowManager.Instance.CloseUI(Def.eWindowType.ArmoryEquipWindow);
		  }
    }
    /// <summary>
    /// The formation's fighting value read in ShowInfo, used as the baseline for the gain shown
    /// after confirming.
    /// </summary>
    private int m_lastFighting;
    private FormationData m_FormationData;
    /// <summary>
    /// Set only by the allocate callback and read by OnDestroy.
    /// </summary>
    private bool isOneKey;
    //协议成功后的方法
    void Success()
    {
        //先更新UI,刷要之前要刷显示列表，在执行本来的操作
        StringBuilder _sb = new StringBuilder();
        // Runs after a successful send. It writes each saved slot into its role, settles the
        // inventory against _defaultInfo, refreshes the role's weapon properties and builds a
        // change summary before closing.
        bool isdiff = false;
        for (int i = 0; i < _roleList.Count; i++)
        {
            //需要将roleData中 数据和 _weaponInfo中数据做对比
            _roleList[i].SetEquipInfo(_roleSaveInfo[i].equip_sid, _roleSaveInfo[i].equip_lv, _roleSaveInfo[i].equip_count);
            int _count;
            // When the weapon changed, the whole old count goes back through AddKeyWeapons and the
            // full new count is removed; for the same weapon only the difference is removed. For
            // example, 30 of 3005 to 50 of 3007 adds back 30 of 3005 and removes 50 of 3007, while
            // 30 to 45 of 3005 removes 15.
            if (_defaultInfo[i].equip_sid != _roleSaveInfo[i].equip_sid)
            {
                WeaponModel.Inst.AddKeyWeapons(_defaultInfo[i].equip_sid, _defaultInfo[i].equip_count);
                _count = 0;
            }
            else
                _count = _defaultInfo[i].equip_count;
            // For an empty saved slot the baseline stays at the old count, so the difference
            // becomes the negative old count.
            if (_roleSaveInfo[i].equip_sid <= 0)
                _count = _defaultInfo[i].equip_count;
            int _diffCount = _roleSaveInfo[i].equip_count - _count;
            WeaponModel.Inst.RemoveKeyWeapons(_roleSaveInfo[i].equip_sid, _diffCount);
            _roleList[i].OnUpdateProp(RoleData.PropModelType.Weapon, true);
            // Only roles that differ from _defaultInfo appear in the summary, under a single
            // header line.
            if (_defaultInfo[i].equip_sid != _roleSaveInfo[i].equip_sid || _defaultInfo[i].equip_count != _roleSaveInfo[i].equip_count)
            {
                string roleName = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleList[i].baseConfig.quality), _roleList[i].name);
                if (!isdiff)
                {
                    _sb.AppendLine(Lang.Get("WeaponFactory_Tip13"));
                    isdiff = !isdiff;
                }
                _sb.Append(roleName);
                _sb.Append(Lang.Get("WeaponFactory_Tip14"));
                if (_diffCount > 0)
                    _sb.Append(ColorTools.HandlerTextAddColor(Def.PropertyUpColor, " +" + _diffCount));
                else
                    _sb.Append(ColorTools.HandlerTextAddColor(Def.PropertyDownColor, " " + _diffCount.ToString()));
                _sb.AppendLine(Lang.Get("WeaponFactory_Tip15", _roleSaveInfo[i].equip_count));
            }
        }
        if (_sb.Length > 0)
        {
            PopViewManager.Instance.ShowFloatView(_sb.ToString(), 0.5f);
        }
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ArmoryEquipWindow);
    }



    protected override void OnDestroy()
    {
        // Unless the server allocation ran, each tempChange entry is passed to RemoveKeyWeapons.
        // The callback from the start arguments then runs if one was given.
        if (!isOneKey)
        {
            foreach (KeyValuePair<int, int> kvp in tempChange)
            {
                WeaponModel.Inst.RemoveKeyWeapons(kvp.Key, kvp.Value);
            }
        }
        if(m_callBack!=null)
        {
            m_callBack();
        }
       
		base.OnDestroy();
       
    }

    /// <summary>
    /// Seeds MyEquips from the inventory using Dictionary.Add, which throws on a duplicate key, so
    /// it must run while MyEquips is empty. ShowInfo calls it before any row adds its own keys.
    /// </summary>
    private void CopyAllWeapos()
    {
        Dictionary<int, int> allWeapons = WeaponModel.Inst.GetAllWeapons;
        foreach (KeyValuePair<int, int> kvp in allWeapons)
        {
            MyEquips.Add(kvp.Key, kvp.Value);
        }
    }
}

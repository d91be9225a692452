/*
 * Popup that shows every weapon of the role's commander type and lets the player equip one on a
 * role slot or unequip it. ShowItem builds one pooled item per weapon, and clicking an item calls
 * InfoView, which fills the info panel and binds the change button. Change then moves counts
 * between the old and new weapon in WeaponModel and in the two dictionaries handed in by the
 * caller. Those dictionaries are the caller's own objects, so the caller sees every change. It
 * runs the caller's callback and destroys the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaGame;
using Youkia;
using Demo.Stage;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;

namespace Demo.UIView.FormationView
{
    class ArmoryEquipChangeWindow : MonoSwitch
    {
        /// <summary>
        /// Net change per weapon key made through this window: positive when weapons are returned,
        /// negative when they are taken.
        /// </summary>
        private Dictionary<int, int> _changed = new Dictionary<int, int>();
        /// <summary>
        /// Per-key counts supplied by the caller; where a key is present, it overrides the global
        /// count shown and used by InfoView.
        /// </summary>
        private Dictionary<int, int> _mEquip = new Dictionary<int, int>();
        private AorButton _closeBtn;
        private ScrollView _scroll;
        private Transform _panel;
        private RoleData _myData;
        private RoleWeaponInfo _myChangeInfo;

        private Transform _infoPanel;
        private AorText _name;
        private AorText _count;
        private AorText _change_info;
        private AorButton _change;

        public override void OnAwake()
        {
            base.OnAwake();
            _closeBtn = transform.Find("BtnClose").GetComponent<AorButton>();
            _closeBtn.onClick.AddListener(Quit);
            _scroll = transform.Find("Window#/Panel").GetComponent<ScrollView>();
            _panel = transform.Find("Window#/Panel/grid");
            _infoPanel = transform.Find("Window#/InfoPanel");
            _name = _infoPanel.Find("nameBG/Text").GetComponent<AorText>();
            _count = _infoPanel.Find("count").GetComponent<AorText>();
            _change_info = _infoPanel.Find("BtnChange/Text").GetComponent<AorText>();
            _change = _infoPanel.Find("BtnChange").GetComponent<AorButton>();
        }

        /// <summary>
        /// Weapon keys encode type and level as type * 1000 + level. Keys strictly between
        /// type*1000 and (type+1)*1000 belong to this commander type; for type 3, that is 3001 to
        /// 3999.
        /// </summary>
        public void ShowItem(RoleData _data, RoleWeaponInfo _changeInfo, Dictionary<int, int> _tempChange, Dictionary<int, int> myEquip, CallBack _callback)
        {
            _myData = _data;
            _myChangeInfo = _changeInfo;
            _changed = _tempChange;
            _mEquip = myEquip;
            int type = _myData.baseConfig.commanderType;
            var all = WeaponModel.Inst.GetAllWeapons;
            int _count = 0;
            List<int> _weaponKey = new List<int>();
            foreach (KeyValuePair<int, int> i in all)
            {
                if (i.Key > type * 1000 && i.Key < (type + 1) * 1000)
                {
                    _weaponKey.Add(i.Key);
                }
            }
            List<GameObject> items = new List<GameObject>();
            // Sorted in descending key order, so the highest level comes first.
            _weaponKey.Sort(delegate (int a, int b) { return -a.CompareTo(b); });

            for (int i = 0; i < _weaponKey.Count; i++)
            {
                _count++;
                int _index = _weaponKey[i];
                // Items load asynchronously and may arrive in any order. items is shared by all
                // click handlers so a click can clear every selection mark.
                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/FormationView/ArmoryEquipChangeItem", delegate (GameObject _item)
                {
                    _item.transform.Find("selected").gameObject.SetActive(false);
                    _item.transform.Find("current").gameObject.SetActive(false);
                    items.Add(_item);
                    if (this == null || this.gameObject == null)
                    {
                        GameObject.Destroy(_item);
                        return;
                    }
                    _item.transform.SetParent(_panel, false);
                    int lv = _index % 1000;
                    ItemPref _itemPref = _item.transform.Find("item").GetComponent<ItemPref>();
                    WeaponConfig cr = WeaponModel.Inst.GetWeaponConfig((SoldierType)(_index / 1000), lv);
                    _itemPref.SetData(cr, true, false);
                    // When nothing is equipped, each item that loads shows the info for the first
                    // key in sorted order, the highest level.
                    if (_changeInfo.equip_sid <= 0)
                    {
                        InfoView(_item.transform, _weaponKey[0], _callback);
                    }
                    // The currently equipped weapon is shown and marked as selected.
                    if (_index == _myChangeInfo.equip_sid)
                    {
                        InfoView(_item.transform, _index, _callback);
                        _item.transform.Find("selected").gameObject.SetActive(true);
                    }
                    _item.transform.Find("item").GetComponent<ItemPref>().SetClick(delegate (GameObject obj)
                    {
                        for (int j = 0; j < items.Count; j++)
                        {
                            items[j].transform.Find("selected").gameObject.SetActive(false);
                        }
                        InfoView(obj.transform, _index, _callback);
                        _item.transform.Find("selected").gameObject.SetActive(true);
                    }, true);
                });
            }
        }

        private void InfoView(Transform _trans, int _index, CallBack _call)
        {
            // Set to 0 when the chosen weapon is already equipped, so pressing the button passes 0
            // to Change and unequips.
            int callIndex = _index;
            int lv = _index % 1000;
            WeaponConfig cr = WeaponModel.Inst.GetWeaponConfig((SoldierType)(_index / 1000), lv);
            _name.text = ColorTools.HandlerTextAddColorForquality(lv, cr.name);
            if (_myChangeInfo.equip_sid > 0)
            {
                if (callIndex == _myChangeInfo.equip_sid)
                {
                    _change_info.text = Lang.@get("WeaponFactory_Tip25");
                    callIndex = 0;
                }
                else
                {
                    _change_info.text = Lang.@get("Common_Change");
                }
            }
            else
            {
                _change_info.text = Lang.@get("TreasureWindow_7");
            }

            // Rows 0 to 2 hold the fight, defence and blood values at index 1, and row 3 holds the
            // brief text at index 0. A stat whose value parses to 0 is hidden.
            string[][] arr = cr.Attribute;
            transform.Find("Window#/InfoPanel/brief").GetComponent<AorText>().text = arr[3][0];
            if (GameUtils.Str2Int(arr[0][1]) == 0)
            {
                (transform.Find("Window#/InfoPanel/Panel/grid/fight")).gameObject.SetActive(false);
            }
            else
            {
                (transform.Find("Window#/InfoPanel/Panel/grid/fight")).gameObject.SetActive(true);
                transform.Find("Window#/InfoPanel/Panel/grid/fight").GetComponent<AorText>().text = ColorTools.HandlerTextAddColorForquality(lv, "+" + arr[0][1]);
            }

            if (GameUtils.Str2Int(arr[1][1]) == 0)
            {
                transform.Find("Window#/InfoPanel/Panel/grid/defence").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("Window#/InfoPanel/Panel/grid/defence").gameObject.SetActive(true);
                transform.Find("Window#/InfoPanel/Panel/grid/defence").GetComponent<AorText>().text = ColorTools.HandlerTextAddColorForquality(lv, "+" + arr[1][1]);
            }
            if (GameUtils.Str2Int(arr[2][1]) == 0)
            {
                transform.Find("Window#/InfoPanel/Panel/grid/blood").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("Window#/InfoPanel/Panel/grid/blood").gameObject.SetActive(true);
                transform.Find("Window#/InfoPanel/Panel/grid/blood").GetComponent<AorText>().text = ColorTools.HandlerTextAddColorForquality(lv, "+" + arr[2][1]);
            }

            // The global count is used unless the caller's dictionary holds an entry for this key.
            int result = WeaponModel.Inst.GetAllWeapons[_index];
            int equipCount = 0;
            if (_mEquip.TryGetValue(_index, out equipCount))
            {
                result = equipCount;
            }

            _count.text = result.ToString();

            GameUtils.JustAddOneButtonEvent(_change, () =>
            {
                Change(callIndex, _call, result, _change_info.text);
            });
        }

        /// <summary>
        /// Example: slot holds 3005 with count 20, 3008 has 50 available and the role has 30
        /// soldiers. 3005 gets +20 in _changed and in WeaponModel, result is capped to 30,
        /// _changed[3008] becomes -30, 30 are removed from WeaponModel, and _mEquip[3008] becomes
        /// 20 if present.
        /// </summary>
        private void Change(int _index, CallBack _call, int result, string tip)
        {
            int lastIndex = _myChangeInfo.equip_sid;
            int lastCount = _myChangeInfo.equip_count;

            // The old weapon's count is returned to the caller's dictionary only if it already has
            // that key.
            if (_mEquip.ContainsKey(lastIndex))
                _mEquip[lastIndex] += lastCount;

            if (!_changed.ContainsKey(lastIndex))
            {
                _changed.Add(lastIndex, lastCount);
            }
            else
            {
                _changed[lastIndex] += lastCount;
            }

            WeaponModel.Inst.AddKeyWeapons(lastIndex, lastCount);

            int myWeaponCount = 0;
            if (_mEquip.ContainsKey(_index))
                myWeaponCount = _mEquip[_index];

            // No more weapons are equipped than the role's current soldier count.
            if (result >= _myData.CurrentSoldierCount)
            {
                result = _myData.CurrentSoldierCount;
            }

            // Index 0 means unequip, so nothing is taken.
            if (_index <= 0)
            {
                result = 0;
            }
            _myChangeInfo.equip_sid = _index;
            _myChangeInfo.equip_lv = _index % 1000;
            _myChangeInfo.equip_count = result;
            string show = Lang.@get("MailData_2");
            PopViewManager.Instance.ShowFloatView(tip + show, 0.5f);
            if (!_changed.ContainsKey(_index))
            {
                _changed.Add(_index, -result);
            }
            else
            {
                _changed[_index] -= result;
            }

            WeaponModel.Inst.RemoveKeyWeapons(_index, result);
            // The callback runs before _mEquip is reduced for the new weapon just below.
            _call();

            if (_mEquip.ContainsKey(_index))
                _mEquip[_index] = myWeaponCount - result;

            Quit();
        }
        private void Quit()
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}

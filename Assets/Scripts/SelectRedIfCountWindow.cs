/*
 * A popup that lets the player choose how many idle soldiers, and for each commander in a
 * formation how many weapons, to commit, then hands the choices to a callback. The window reads a
 * formation id and a callback from its start arguments and sets up a troop slider capped by idle
 * soldiers. It clones one SelectRedIfItem row per role, and each row links its slider and input
 * field both ways. OK passes the troop slider value and the row list to the callback and then
 * closes, while Cancel and Close only close.
 */
using System;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.layout;

public class SelectRedIfItem
{
    private Text _cheifName;

    private Text _weaponName;

    private Slider _slider;

    private AorInputField _count;

    private RoleData _data;


    public int WeaponCount
    {
        // Truncates the slider's float value; a row whose role has no weapon always reports 0.
        get { return (int)_slider.value; }
    }

    public RoleData Data
    {
        get { return _data; }
    }

    /// <summary>
    /// perfab must contain the children Title/Text, WeaponName, Slider and Count, or a lookup in
    /// SetData fails with a null reference.
    /// </summary>
    public SelectRedIfItem(RoleData data, GameObject perfab)
    {
        _data = data;
        SetData(perfab);
    }


    private void SetData(GameObject perfab)
    {
        _cheifName = perfab.transform.Find("Title/Text").GetComponent<Text>();
        _weaponName = perfab.transform.Find("WeaponName").GetComponent<Text>();
        _slider = perfab.transform.Find("Slider").GetComponent<Slider>();
        _count = perfab.transform.Find("Count").GetComponent<AorInputField>();

        _cheifName.text = GameUtils.CommonRoleNameFormat(_data, true);

        // An equip_sid of 0 is treated as no weapon: the slider is locked at 0, the count box is
        // hidden and no listeners are attached.
        if (_data.CurrentEquipInfo.equip_sid == 0)
        {
            _weaponName.text = Lang.get("WeaponFactory_Tip26");
            _slider.maxValue = 0;
            _slider.value = 0;
            _slider.enabled = false;
            _count.gameObject.SetActive(false);
        }
        else
        {
            WeaponConfig weaponConfig = WeaponModel.Inst.GetWeaponConfig((SoldierType)_data.baseConfig.commanderType, _data.CurrentEquipInfo.equip_lv);
            _weaponName.text = ColorTools.HandlerTextAddColorForquality(_data.CurrentEquipInfo.equip_lv, weaponConfig.name);
            int currentCount = WeaponModel.Inst.GetCount(_data.CurrentEquipInfo.equip_sid);
            // Example: MaxSoldierCount 100 and IdleWeaponValue 0.5 give a cap of 50; with 30 owned
            // the slider max and value are both 30, with 80 owned the max is 50 and the value
            // starts at equip_count, which the Slider clamps to 50.
            int maxCount = (int)(_data.MaxSoldierCount * MapRoleStationModel.Instance.MapRoleStationConfig.IdleWeaponValue);

            if (currentCount < maxCount)
            {
                maxCount = currentCount;
                _slider.maxValue = maxCount;
                _slider.value = maxCount;
                _count.text = maxCount.ToString();
            }
            else
            {
                _slider.maxValue = maxCount;
                _slider.value = _data.CurrentEquipInfo.equip_count;
                _count.text = ((int)_slider.value).ToString();
            }

            _slider.onValueChanged.AddListener((float value) =>
            {
                _count.text = ((int)value).ToString();
            });

            // Typed numbers are clamped to 0..maxValue and written back to both controls; text
            // that does not parse leaves the slider unchanged.
            _count.onEndEdit.AddListener((string str) =>
            {
                int num;
                if (int.TryParse(str, out num))
                {
                    num = (int)Mathf.Clamp(num, 0, _slider.maxValue);
                    _slider.value = num;
                    _count.text = num.ToString();
                }
            });
        }
    }
}

public class SelectRedIfCountWindow : GuiTreeController
{
    private Slider _troopSlider;

    private AorInputField _troopCount;

    private GameObject _cheifItem;

    private Transform _weaponPanel;

    private AorButton _btnSure;

    private AorButton _btnClose;

    private AorButton _btnCancel;

    private List<SelectRedIfItem> _weaponNum;

    protected override void Initialization()
    {
        base.Initialization();
        _troopSlider = this.transform.Find("Window#/SoldierSelectPanel/Slider").GetComponent<Slider>();
        _troopCount = transform.Find("Window#/SoldierSelectPanel/Count").GetComponent<AorInputField>();
        _btnClose = this.transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        _btnSure = this.transform.Find("Window#/BtnOK").GetComponent<AorButton>();
        _btnCancel = this.transform.Find("Window#/BtnCancel").GetComponent<AorButton>();
        _cheifItem = this.transform.Find("Window#/itemPanel").gameObject;
        _weaponPanel = this.transform.Find("Window#/WeaponPanel");

        AorWindowBase Window = GetComponent<AorWindowBase>();
        // StartArgs[0] must be the formation id and StartArgs[1] the confirm callback, or these
        // casts throw.
        int formationId = (int)Window.StartArgs[0];
        CallBack<int, List<SelectRedIfItem>> sureAction = (CallBack<int, List<SelectRedIfItem>>)Window.StartArgs[1];

        FormationData _data = FormationManager.Instance.FormationDic[formationId];
        // Same cap rule as the weapon rows: the formation's maximum soldier count scaled by
        // IdleSoldierValue, lowered to the idle soldier count when fewer are idle.
        int maxCount = (int)(_data.GetMaxSoilderCount() * MapRoleStationModel.Instance.MapRoleStationConfig.IdleSoldierValue);

        if (BarracksModel.Inst.Data.IdleSoldierCount < maxCount)
        {
            maxCount = BarracksModel.Inst.Data.IdleSoldierCount;
            _troopSlider.maxValue = maxCount;
            _troopSlider.value = maxCount;
            _troopCount.text = maxCount.ToString();
        }
        else
        {
            _troopSlider.maxValue = maxCount;
            // Starts at the formation's full maximum, so the Slider clamps it whenever that
            // exceeds maxValue.
            _troopSlider.value = _data.GetMaxSoilderCount();
            _troopCount.text = ((int)_troopSlider.value).ToString();
        }

        _troopSlider.onValueChanged.AddListener((float value) =>
                {
                    _troopCount.text = ((int)value).ToString();
                });

        _troopCount.onEndEdit.AddListener((string str) =>
        {
            int num;
            if (Int32.TryParse(str, out num))
            {
                num = (int)Mathf.Clamp(num, 0, _troopSlider.maxValue);
                _troopSlider.value = num;
                _troopCount.text = num.ToString();
            }
        });

        // WeaponPanel is emptied before the rows are cloned from the itemPanel template, so the
        // rows match the formation's roles one to one.
        GameUtils.ClearChildren(_weaponPanel);
        _weaponNum = new List<SelectRedIfItem>();
        for (int i = 0; i < _data.GetRoleList().Count; i++)
        {
            GameObject perfabGameObject = GameUtils.addChild(_cheifItem, _weaponPanel, true);
            perfabGameObject.transform.SetParent(_weaponPanel);

            SelectRedIfItem item = new SelectRedIfItem(_data.GetRoleList()[i], perfabGameObject);
            _weaponNum.Add(item);
        }

        _btnCancel.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SelectRedIfCountWindow);
        });

        _btnClose.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SelectRedIfCountWindow);
        });

        _btnSure.onClick.AddListener(() =>
        {
            // The callback receives the live row list itself; it reads each row's WeaponCount and
            // Data to learn the chosen weapon counts.
            sureAction((int)_troopSlider.value, _weaponNum);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SelectRedIfCountWindow);
        });

    }
}

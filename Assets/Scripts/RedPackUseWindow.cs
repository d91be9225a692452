/*
 * Confirms sending a red-pack item by choosing a share count between the configured minimum and
 * the activity's maximum. Initialization finds the UI parts and wires the handlers, then Init
 * reads the item from StartArgs[0] and loads its RedPackConfig, the spring red-packet activity and
 * that activity's base data for the item. _sendNum mirrors the slider, and the slider, the add
 * button and the sub button keep the two in step. On confirm, ActivityNet sends the request. Its
 * success callback removes the item from the bag and from ActivityModel's tracking, then closes
 * the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

public class RedPackUseWindow : YoukiaUnity.GUI.GuiTreeController {
    Transform _confirm;
    AorButton _closeBtn;
    AorButton _sureBtn;
    AorButton _addBtn;
    AorButton _subBtn;
    AorText _num;
    AorText _title;
    AorText _desc1;
    AorText _desc2;
    ItemPref _item;
    YoukiaUnity.GUI.AorUI.layout.AorWindowBase _window;
    ItemData _currentData;
    Slider _slider;

    RedPackConfig _myConfig;
    int _sendNum;
    RedPackActivityData _activityData;
    RedPackBaseData _baseData;

    protected override void Initialization() {
        base.Initialization();

        _confirm = transform.Find("Confirm");
        _closeBtn = _confirm.Find("btn_close").GetComponent<AorButton>();
        _closeBtn.onClick.AddListener(CloseView);

        _sureBtn = _confirm.Find("Btn_Sure").GetComponent<AorButton>();
        _sureBtn.onClick.AddListener(OnBtnUseClick);

        _addBtn = _confirm.Find("Buy_Sld/Btn_Add").GetComponent<AorButton>();
        _addBtn.onClick.AddListener(OnBtnAddClick);
        _subBtn = _confirm.Find("Buy_Sld/Btn_Sub").GetComponent<AorButton>();
        _subBtn.onClick.AddListener(OnBtnSubClick);

        _num = _confirm.Find("Buy_Sld/Num/Text").GetComponent<AorText>();
        _title = _confirm.Find("Lbl_Title").GetComponent<AorText>();
        _desc1 = _confirm.Find("Grid/Item/Txt_Desc").GetComponent<AorText>();
        _desc2 = _confirm.Find("Lbl_Tip").GetComponent<AorText>();
        _item = _confirm.Find("Grid/Item/ItemPref").GetComponent<ItemPref>();

        _window = transform.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();

        _slider = _confirm.Find("Buy_Sld/Slider").GetComponent<Slider>();
        // Clearing the listeners first leaves OnSliderValueChange as the only listener on the
        // slider.
        _slider.onValueChanged.RemoveAllListeners();
        _slider.onValueChanged.AddListener(OnSliderValueChange);

        // Init must run last because it uses _window, _slider and the text fields found above.
        Init();
    }

    void Init() {
        _currentData = _window.StartArgs[0] as ItemData;
        _item.SetData(_currentData);
        _item.ShowName(true, true);
        _title.text = Lang.get("RedPack_Title");

        // 先获得活动数据
        _myConfig = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>(_currentData.redpackActivityUid);
        // Each failed lookup logs an error and returns, leaving the slider and the texts in their
        // prefab state.
        if (_myConfig == null) {
            Log.Error("当前物品没有配置红包\t" + _currentData.sid);
            return;
        }
        _activityData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
        if (_activityData == null) {
            Log.Error("没有红包活动数据");
            return;
        }
        _baseData = _activityData.GetBaseDataForUid(_currentData.redpackActivityUid);
        if (_baseData == null) {
            Log.Error("取不到当前红包数据:" + _currentData.redpackActivityUid);
            return;
        }
        // 设置滑动条
        _slider.minValue = _myConfig.min;
        _slider.maxValue = _baseData.maxCount;
        _slider.value = _slider.minValue;
        _sendNum = _myConfig.min;
        _num.text = _sendNum.ToString();
        // 设置描述
        _desc1.text = Lang.get("RedPack_Desc_1", _baseData.maxCount, _myConfig.min);
        _desc2.text = Lang.get("RedPack_Desc_2", _baseData.count , _myConfig.min);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    //发放点击
    void OnBtnUseClick() {

        string mySociatyUid = SociatySystemModel.Inst.GetMySociatyUid();
        // A guild uid equal to "0" stops the send and shows only a float message.
        if (mySociatyUid == "0") {
            PopViewManager.Instance.ShowFloatView(Lang.get("RedPack_Not_Sociaty"));
            return;
        }

        ActivityNet net = GameNetBase.getNet<ActivityNet>();
        // The share count sent is the slider value truncated to an int.
        net.SendRedPack(_activityData.sid, _currentData.redpackUid, (int)_slider.value, new CallBack(() => {
            // 移除道具
            ItemData data = null;
            // The loop scans the whole list and keeps the last entry whose redpackUid matches the
            // current item.
            for (int i = 0; i < BagManager.Inst.RedPackList.Count; i++) {
                if (BagManager.Inst.RedPackList[i].redpackUid == _currentData.redpackUid) {
                    data = BagManager.Inst.RedPackList[i];
                }
            }

            BagManager.Inst.RemoveItemData(data, 1);
            BagManager.Inst.RemoveRedPackItem(data);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.RedPackUseWindow);
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_RedPackSucceed"));

            ActivityModel.Inst.myRedPackItems.Remove(_currentData.redpackUid);
            // The tips flag is cleared only once no tracked red-pack uid remains.
            if (ActivityModel.Inst.myRedPackItems.Count <= 0) {
                ActivityModel.Inst.isShowRedPackTips = false;
            }
        }));
    }

    // 当前的slider数值
    void OnSliderValueChange(float value) {
        _sendNum = (int)value;
        // Writing the value back raises the event again. For example, 7.6 becomes 7, the second
        // call sets 7 again, and no further event is raised because the value no longer changes.
        _slider.value = _sendNum; // 需要再设置，slider可能不会返回整数
        _num.text = _sendNum.ToString();

        // Init fills this text with the minimum, while later updates use the chosen count.
        _desc2.text = Lang.get("RedPack_Desc_2", _baseData.count, _num.text);
    }

    // 增加一份
    void OnBtnAddClick() {
        // For example, 19 becomes 20 when maxCount is 20. The slider change then reruns
        // OnSliderValueChange, which sets _sendNum from the slider again.
        if (_sendNum < _baseData.maxCount) {
            _sendNum++;
            _num.text = _sendNum.ToString();
            _slider.value += 1;
        }
    }

    // 减少一份
    void OnBtnSubClick() {
        // The minimum from the config is the lower bound here, matching the slider's minValue.
        if (_sendNum > _myConfig.min) {
            _sendNum--;
            _num.text = _sendNum.ToString();
            _slider.value -= 1;
        }
    }

    void CloseView() {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.RedPackUseWindow);
    }
}

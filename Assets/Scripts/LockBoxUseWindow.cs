/*
 * Shows a lock box item with its description, owned count and possible contents, plus the item and
 * count needed to use it. The box item and a close callback come from the start arguments. The
 * view redraws on every bag add or delete event until the window is destroyed. Once no boxes
 * remain, the window closes itself and runs the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;
/// <summary>
/// 宝箱界面
/// </summary>
public class LockBoxUseWindow : MonoSwitch
{
    ItemData showData;
    ItemPref showItem;
    Text itemDescText;
    Text itemNumText;
    MyScrollList scrollList;
    AorRawImage costIcon;
    Text costText;
    AorButton gotoBtn;
    AorButton useBtn;
    List<ItemData> canGetItemList;
    Action closeCallBack;

    /// <summary>
    /// 初始化
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        Transform _recharge = this.transform.Find("Confirm");
        showItem = _recharge.Find("BagItem").GetComponent<ItemPref>();
        _recharge.Find("btn_close").GetComponent<AorButton>().onClick.AddListener(Close);
        itemDescText = _recharge.Find("Info").GetComponent<Text>();
        itemNumText = _recharge.Find("Num").GetComponent<Text>();
        scrollList = _recharge.Find("ItemsList").GetComponent<MyScrollList>();
        costIcon = _recharge.Find("Tip2/Icon").GetComponent<AorRawImage>();
        costText = _recharge.Find("Tip2/JumpBtn/Cost").GetComponent<Text>();
        gotoBtn = _recharge.Find("Tip2/JumpBtn").GetComponent<AorButton>();
        useBtn = _recharge.Find("UseBtn").GetComponent<AorButton>();
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LockBoxUseWindow);
        if (closeCallBack != null)
        {
            closeCallBack();
        }
    }

    /// <summary>
    /// 初始化界面参数
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        // Start arguments are expected as [0] the box ItemData and [1] an Action to run on close,
        // which may be null.
        object[] _objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.LockBoxUseWindow);
        showData = _objs[0] as ItemData;
        closeCallBack = _objs[1] as Action;
        RefreshView();
        // Both handlers are removed in OnDestroy; without that, bag events would keep calling into
        // a destroyed window.
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDel, RefreshView);
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAdd, RefreshView);
    }

    void RefreshView(params object[] args)
    {
        int hasNum = BagManager.Inst.GetItemDataCountBySid(showData.sid);
        // Reaching zero, for example after using the last box, closes the window before any view
        // is touched.
        if (hasNum <= 0)
        {
            Close();
            return;
        }
        showItem.SetData(showData, false, false);
        itemDescText.text = showData.baseData.desc;
        itemNumText.text = Lang.get("Bag_HasCount", hasNum);
        canGetItemList = BagManager.Inst.GetItemListForConfig(showData.baseData.useResult, 1);
        scrollList.StartUpdataDragInfo(canGetItemList.Count, (Transform _trans, int _index) => {
            _trans.GetComponent<ItemPref>().SetData(canGetItemList[_index], true, false);
        });
        // The requirement holds the needed item's sid at [0] and its count at [1].
        long[] useReq = showData.baseData.useRequirement;
        ItemData _needItem = ItemData.GetNewItemData(useReq[0],count: (int)useReq[1]);
        costIcon.LoadImage(_needItem.baseData.icon);
        int hasCount = BagManager.Inst.GetItemDataCountBySid(useReq[0]);
        bool _enoughNum = hasCount >= useReq[1];
        // The owned count turns red when short: owning 2 against a need of 5 shows 2/5 with the 2
        // in red.
        string _countStr = _enoughNum ? hasCount.ToString() : ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, hasCount.ToString());
        costText.text = _countStr + "/" + (int)useReq[1];
        useBtn.SetGray(!_enoughNum);
        // Each refresh replaces the event instead of adding to it, so repeated refreshes leave a
        // single listener per button.
        useBtn.onClick = new Button.ButtonClickedEvent();
        useBtn.onClick.AddListener(() => {
            // The enough-count flag is captured at this refresh, and the next bag event recomputes
            // it.
            if (!_enoughNum)
                return;
            GameNetBase.getNet<BagNet>().UseBagPropInfo(showData.sid, 1, (obj) => { 
                // On success the needed items are taken out of the local bag data.
                BagManager.Inst.RemoveItemData(_needItem, _needItem.count);
            });
        });
        gotoBtn.onClick = new Button.ButtonClickedEvent();
        gotoBtn.onClick.AddListener(() => {
            DropSourceModel.Instance.ShowDropSourceInfo(_needItem);
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDel, RefreshView);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAdd, RefreshView);
    }
}

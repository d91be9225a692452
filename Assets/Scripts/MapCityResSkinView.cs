/*
 * Lists the map city skins in a recycled scroll list and drives one action button. The button
 * applies the selected unlocked skin or asks the model to unlock a locked one. Selection and
 * button handling follow the chat skin view, but this view compares against the model's city skin
 * sid and fills MapCitySkinItem rows. When the screen needs adapting, five child rects are given a
 * centered pivot before the widgets are looked up. Change and unlock callbacks from the model
 * redraw the visible rows and rebuild the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// 世界皮肤界面
/// </summary>
public class MapCityResSkinView : YoukiaUnity.GUI.GuiTreeController
{
    MyScrollList scrollList;
    AorButton btn;
    Text btnText;
    List<ResSkinData> dataList;
    MapCityResSkinItem currItem;
    int currItemIndex;
    private const string ItemPath = "TSUprefabs/ResSkinWindow/MapCitySkinItem";

    public override void OnAwake()
    {
        base.OnAwake();
        // Only adapted screens re-pivot these five children, which must exist under this
        // transform.
        if(CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Bg").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Scrolllist").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Button").GetComponent<RectTransform>());
        }

        Transform trans = this.transform;
        AorButton closeBtn = trans.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(this.Close);

        scrollList = trans.Find("Scrolllist").GetComponent<MyScrollList>();
        btn = trans.Find("Button").GetComponent<AorButton>();
        btnText = btn.transform.Find("Text").GetComponent<Text>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        this.RefreshView();
    }

    /// <summary>
    /// 刷新视图
    /// </summary>
    public void RefreshView()
    {
        // Every full refresh reselects the first skin. currItem and the button follow when row 0
        // is filled.
        currItemIndex = 0;
        dataList = ResSkinModel.Inst.GetSkinDataListByType(ResSkinType.MapCity);
        // Each filled row gets its select mark set explicitly from currItemIndex. Its click
        // handler captures both _index and this row component.
        scrollList.StartUpdataDragInfo(dataList.Count, (Transform _trans, int _index) =>
        {
            ResSkinData _data = dataList[_index];
            MapCityResSkinItem _item = _trans.GetComponent<MapCityResSkinItem>();
            _item.SetSelect(_index == currItemIndex);
            _item.InitItem(_data, () => {
                // Repeated clicks on the selected row return early without touching the button.
                if (currItemIndex == _index)
                {
                    return;
                }
                if (currItem != null)
                {
                    currItem.SetSelect(false);
                }
                currItemIndex = _index;
                currItem = _item;
                currItem.SetSelect(true);
                RefreshBtn();
            });
            // A row filled at the selected index becomes currItem, so RefreshBtn reads data from a
            // row that is actually shown.
            if (_index == currItemIndex)
            {
                currItem = _item;
                RefreshBtn();
            }
        }, ItemPath);
    }

    /// <summary>
    /// 刷新当前视图
    /// </summary>
    public void RefreshCurrentView(params object[] args)
    {
        scrollList.RefreshAllShowItem();
    }

    public void RefreshBtn()
    {
        // Old listeners are discarded first. A null selection or null data leaves the button with
        // no handler and its previous label.
        btn.onClick = new Button.ButtonClickedEvent();
        if (currItem == null || currItem.showData == null)
        {
            return;
        }
        //已经解锁
        if (currItem.showData.IsUnClock())
        {
            btnText.text = Lang.get("ResSkin_Btn_Name1");
            btn.onClick.AddListener(OnChangeBtn);
            // Grayed when this unlocked skin is already the player's city skin.
            btn.SetGray(currItem.showData.Sid == ResSkinModel.Inst.mineCitySkinSid);
        }
        else
        {
            btnText.text = Lang.get("ResSkin_Btn_Name2");
            btn.onClick.AddListener(OnUnclockBtn);
            btn.SetGray(false);
        }
    }

    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapCitySkinView, null);
    }

    private void OnChangeBtn()
    {
        // After the model confirms the change, visible rows redraw their in-use tags and the
        // button is grayed again for the new skin.
        ResSkinModel.Inst.ChangeSkin(currItem.showData, () => {
            RefreshCurrentView();
            RefreshBtn();
        });
    }

    private void OnUnclockBtn()
    {
        ResSkinModel.Inst.UnclockSkin(currItem.showData, (bool _b) => {
            if (!_b)
            {
                return;
            }
            // The data is marked unlocked locally before the redraw, so the row loses its gray and
            // the button switches to the change action.
            currItem.showData.SetClockTagForServer(true);
            currItem.RefreshItem();
            RefreshBtn();
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}

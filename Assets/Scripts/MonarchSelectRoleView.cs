/*
 * Lists the members of the player's own sociaty, each with an action button. The start arguments
 * give the button label (also used as the window title), a list of blocked uids, a click callback
 * and an optional failure callback. A member whose uid is in the blocked list gets a gray button
 * with a tip label, and clicking it calls the failure callback. Any other member's button calls
 * the click callback with that member's uid.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class MonarchSelectRoleView : GuiTreeController
{
    AorButton closeBtn;
    Text titleText;
    MyScrollList scrollList;
    string itemBtnName;
    YoukiaCore.CallBack<string> itemBtnClick;
    YoukiaCore.CallBack<string> failCallBack;
    /// <summary>
    /// A member is selectable only when its uid is absent from this list.
    /// </summary>
    List<string> canSeletUids;
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("ScrollList").GetComponent<RectTransform>());
        }
        Transform m_transRoot = transform;
        closeBtn = m_transRoot.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);
        titleText = m_transRoot.Find("Background/Top/Txt_Title").GetComponent<Text>();
        scrollList = m_transRoot.Find("ScrollList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Argument order: [0] label, [1] blocked uid list, [2] click callback and, when present,
        // [3] failure callback.
        object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MonarchSelectRoleView);
        itemBtnName = objs[0] as string;
        canSeletUids = objs[1] as List<string> ;
        itemBtnClick = objs[2] as YoukiaCore.CallBack<string>;
        if (objs.Length > 3)
        {
            failCallBack = objs[3] as YoukiaCore.CallBack<string>;
        }
        titleText.text = itemBtnName;
        UpdateView();
    }



    void UpdateView()
    {
        List<SociatyMemberData> _list = SociatySystemModel.Inst.MySociatyData.MemberList;
        string emperorUid = ImperialEdictModel.Inst.GetEmperorUid();
        // The scroll list is given the member count and a callback that fills the item transform
        // for a given index.
        scrollList.StartUpdataDragInfo(_list.Count, (Transform _trans, int _index) =>
        {
            SociatyMemberData _data = _list[_index];
            Transform root = _trans.Find("root");
            root.Find("Txt_1").GetComponent<Text>().text = SociatySystemModel.GetPositionName(_data.Position);
            root.Find("Txt_2").GetComponent<Text>().text = _data.name ;
            // The selectable state is computed once per fill and captured by the click delegate
            // below.
            bool CanSelect = canSeletUids.IndexOf(_data.Uid) == -1;
            AorButton btn = root.Find("Btn").GetComponent<AorButton>();
            btn.SetGray(!CanSelect);
            // A fresh event drops listeners from an earlier fill of this transform, so a click
            // fires only the current member's handler.
            btn.onClick = new Button.ButtonClickedEvent();
            btn.onClick.AddListener(delegate ()
            {
                if (!CanSelect)
                {
                    if (failCallBack != null)
                    {
                        failCallBack(_data.Uid);
                    }
                    return;

                }
                if (itemBtnClick != null)
                {
                    itemBtnClick(_data.Uid);
                }
            });
            // Blocked members show the tip text instead of the action label.
            root.Find("Btn/Text").GetComponent<Text>().text = CanSelect ? itemBtnName:Lang.get("Office_Tip1");
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }


    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchSelectRoleView);
    }
}

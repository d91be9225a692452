/*
 * Shows the rewards tied to the player's guild position and lets the player claim them.
 * Initialization turns the position config's award pairs into ItemData entries, and InitView fills
 * the scroll list and the position name. A successful claim increments the guild's claim count,
 * shows the awards, refreshes the view and dispatches SociatyGetPositionAward.
 */
using Skirmish;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Youkia;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.ResLoad;
using Core;

public class SociatyPositionAwardWindow : GuiTreeController
{
    AorButton m_close;
    AorButton m_btnGetAward;

    MyScrollList scrollList;

    List<ItemData> m_itemDataList = new List<ItemData>();

    Text m_positionText;

    Transform window;

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window").GetComponent<RectTransform>());
        }
        window = transform.Find("Window");
        m_close = window.Find("closeBtn").GetComponent<AorButton>();
        m_btnGetAward = window.Find("BtnGetAward").GetComponent<AorButton>();
        scrollList = window.Find("scrollView").GetComponent<MyScrollList>();
        m_positionText = window.Find("UpRoot/Title/position").GetComponent<Text>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        GameUtils.JustAddOneButtonEvent(m_close, Close);
        GameUtils.JustAddOneButtonEvent(m_btnGetAward, BtnGetAward);

        // The position config is looked up by the Position enum's integer value. Each AwardArray
        // entry holds an item id followed by a count.
        SociatySystemPositionConfig config = ConfigManager.Instance.GetConfigFromDic<SociatySystemPositionConfig>((long)SociatySystemModel.Inst.MySelf.Position.GetHashCode());

        // Cleared first, so running Initialization again does not append the awards twice.
        m_itemDataList.Clear();
        for (int i = 0; i < config.AwardArray.Length; i++)
        {
            m_itemDataList.Add(ItemData.GetNewItemData(config.AwardArray[i][0], "", (int)config.AwardArray[i][1]));
        }

        InitView();
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyPositionAwardWindow);
    }

    void BtnGetAward()
    {
        GameNetBase.getNet<SociatySystemNet>().GetPositionAward((ErlArray array) => {
            SociatySystemModel.Inst.MySociatyData.GetPositionAwardCount++;
            GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(array));
            InitView();
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyGetPositionAward);
        });
    }

    void InitView()
    {
        m_positionText.text = SociatySystemModel.Inst.MySelf.GetPositionName();

        scrollList.StartUpdataDragInfo(m_itemDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem");

        // A nonzero claim count means the award was already taken. The button is then set gray
        // through SetGrayWithInteractable and its listener is removed.
        if(SociatySystemModel.Inst.MySociatyData.GetPositionAwardCount != 0)
        {
            m_btnGetAward.SetGrayWithInteractable(true);
            m_btnGetAward.onClick.RemoveAllListeners();
        }
    }

    void RefreshItem(Transform Trns, int index)
    {
        ItemPref _ItemPref = Trns.GetComponent<ItemPref>();
        _ItemPref.SetData(m_itemDataList[index]);
    }
}

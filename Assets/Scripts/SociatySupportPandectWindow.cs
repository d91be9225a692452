/*
 * Lists the support items from SociatySupportModel in one scroll list and switches between the
 * player's own items and other players' items with two toggles. Initialization wires the controls,
 * fills the list once and subscribes to SociatySupportDataChanged, so each data change rebuilds
 * the list from the model. OnDestroy removes that subscription. The one-key speed button only
 * forwards to the model.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI;

public class SociatySupportPandectWindow : GuiTreeController
{
    /// <summary>
    /// A value of 1 selects MySelfSupportDatas and any other value selects OtherSupportDatas;
    /// starting at 2 means other players' items show first.
    /// </summary>
    int mCurrentSelectType = 2;
    AorButton mCloseBtn;
    Toggle mMyAskToggle;
    Toggle mOtherAskToggle;
    AorButton mAllSpeedBtn;
    MyScrollList mInfoScrollList;
    List<SociatySupportItemData> mCurrentShowItemData = new List<SociatySupportItemData>();
    public override void OnAwake()
    {
        base.OnAwake();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        mAllSpeedBtn = transform.Find("AllSpeedBtn").GetComponent<AorButton>();
        mMyAskToggle = transform.Find("UpBtns/MyAskBtn").GetComponent<Toggle>();
        mOtherAskToggle = transform.Find("UpBtns/OtherAskBtn").GetComponent<Toggle>();
        mInfoScrollList = transform.Find("AskInfoPanel/ScrollRect").GetComponent<MyScrollList>();
    }
    /// <summary>
    /// This becomes true only after a refresh that found at least one item. Until then, each
    /// refresh restarts the list with StartUpdataDragInfo instead of calling RefreshAllShowItem.
    /// </summary>
    bool mIsInit = false;
    protected override void Initialization()
    {
        base.Initialization();

        mCloseBtn.onClick.AddListener(OnCloseBtn);
        mMyAskToggle.onValueChanged.AddListener(OnMyAskToggle);
        mOtherAskToggle.onValueChanged.AddListener(OnOtherAskToggle);
        mAllSpeedBtn.onClick.AddListener(OnAllSpeedBtn);
        RefreshView();
        Main.Inst.GlobalEvent.AddEvent(eNameUI.SociatySupportDataChanged, RefreshViewEvent);
        
    }

    private void RefreshViewEvent(params object[] _Args)
    {
        RefreshView();
    }

    void RefreshView()
    {
        // The dictionary values are copied into a new list, so the item callback indexes a fixed
        // snapshot whose order follows dictionary enumeration.
        mCurrentShowItemData = mCurrentSelectType == 1 ? new List<SociatySupportItemData>(SociatySupportModel.Inst.MySelfSupportDatas.Values) : new List<SociatySupportItemData>(SociatySupportModel.Inst.OtherSupportDatas.Values);
        if (mIsInit)
        {
            // Once set up, only the count is reset. The callback reads the field, not a captured
            // list, so it sees the new snapshot.
            mInfoScrollList.RefreshAllShowItem(mCurrentShowItemData.Count);
            return;
        }
        if(mCurrentShowItemData.Count>0)
        {
            mIsInit = true;
        }
        mInfoScrollList.ItemLoadType = ScrollItemLoadType.All;
        mInfoScrollList.StartUpdataDragInfo(mCurrentShowItemData.Count, (Transform _Transform, int _Index) =>
        {
            SociatySupportItem item = _Transform.GetComponent<SociatySupportItem>();
            item.Init(mCurrentShowItemData[_Index]);

        });
    }

    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySupportWindow);
    }
    void OnMyAskToggle(bool _IsSelected)
    {
        // onValueChanged also fires with false on the toggle being turned off, so only the newly
        // selected toggle triggers a refresh and one switch refreshes once.
        if (_IsSelected)
        {
            mCurrentSelectType = 1;
            RefreshView();
        }
    }
    void OnOtherAskToggle(bool _IsSelected)
    {
        if (_IsSelected)
        {
            mCurrentSelectType = 2;
            RefreshView();
        }
    }
    //一键加速
    void OnAllSpeedBtn()
    {
        SociatySupportModel.Inst.OnOneKeySpeed();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // This unregisters the global handler so later data changes stop calling RefreshView on a
        // destroyed window.
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SociatySupportDataChanged, RefreshViewEvent);
    }
}

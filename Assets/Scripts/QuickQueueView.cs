/*
 * Builds the scrolling quick-queue panel. Initialization fills mAllShowQuicks with building or
 * spy, formation and military entries, then passes the count and RefreshItem to MyScrollList.
 * RefreshItem fills each row with icon, name, click handler and a "current/max" description, plus
 * a red point for military and spy rows. Global events and OnEnable re-run RefreshAllShowItem so
 * the counts stay current, and OnDestroy unsubscribes the same handlers. The scroll rect's
 * reach-top and reach-bottom events toggle the up and down hint objects.
 */
using Games.GlobeDefine;
using SimpleFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI.Window;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.events;

/// <summary>
/// 快速队列展示界面
/// </summary>
public class QuickQueueView : MonoSwitch
{
    private GameObject mUpHint;
    private GameObject mDownHint;
    /// <summary>
    /// Rows in display order. RefreshItem indexes this list by the scroll list's row index, so its
    /// count must match the count passed to StartUpdataDragInfo.
    /// </summary>
    private List<QuickQueuGroup> mAllShowQuicks = new List<QuickQueuGroup>();
    private MyScrollList mMyScrollList;
    private SimpleScrollRect mSimpleScrollRect;
    /// <summary>
    /// Set at the end of Initialization; OnEnable refreshes the rows only once the list has been
    /// built.
    /// </summary>
    private bool mIsinit;
    public override void OnAwake()
    {
        base.OnAwake();
        mUpHint = transform.Find("QuickQueueUpBtn").gameObject;
        mDownHint = transform.Find("QuickQueueDownBtn").gameObject;
        mMyScrollList = transform.Find("QuikQueuePanel").GetComponent<MyScrollList>();
        mSimpleScrollRect = transform.Find("QuikQueuePanel").GetComponent<SimpleScrollRect>();
        // The scroll rect's edge events drive the visibility of the two hint objects.
        mSimpleScrollRect.RechTopEvent.AddListener(RefreshUpHint);
        mSimpleScrollRect.RechDownEvent.AddListener(RefreshDownHint);
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Inside the cross-battle server the building row is left out and the spy row added, so
        // the list has three entries either way.
        bool isMapServer = CrossBattleModel.Inst.IsInServer;
        if (!isMapServer)
        {
            mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Building, OnClickQuickQueueBuildingBtn, "UnCity", Lang.get("QuickQueueBuildingName")));
        }
        mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Formation, OnClickQuickQueueFormationBtn, "UnResourcePoint", Lang.get("QuickQueueFormationName")));
        mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Military, OnClickQuickQueueMilitaryBtn, "UnGarrison", Lang.get("QuickQueueMilitaryame")));
        if (isMapServer)
        {
            mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Spy, OnClickQuickQueueSpyBtn, "UnSpy", Lang.get("QuickQueueSpyName")));
        }

        // Init must follow every Add, since the scroll list is given the count only once.
        Init();

        // Each of these events leads to a refresh of the shown rows; resource updates go through a
        // filter first.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.WeaponQueueFinish, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.AddEvent(TaskChangeEvent.RefreshTaskModel, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshQuickQueueForResEvent);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.Barracks_Update, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.Invalides_Update, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMapResCheckWindow, RefreshQuickQueueBtnDescEvent);
        mIsinit = true;
    }
    // 快捷城建
    private void OnClickQuickQueueBuildingBtn(GameObject _ClickObject, PointerEventData _PointData)
    {
        // Sets this BuildingManager flag before opening the city quick-queue window.
        BuildingManager.Inst.MainHasCheckTempQueue = true;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CityQuickQueue);
    }
    // 快捷编队
    private void OnClickQuickQueueFormationBtn(GameObject _ClickObject, PointerEventData _PointData)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationQuickQueue);
    }
    // 快捷军事
    private void OnClickQuickQueueMilitaryBtn(GameObject _ClickObject, PointerEventData _PointData)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MilitaryQuickQueue);
    }
    // 快捷地图资源点
    private void OnClickQuickQueueMapResBtn(GameObject _ClickObject, PointerEventData _PointData)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapResCheckWindow);
    }
    // 快捷间谍
    private void OnClickQuickQueueSpyBtn(GameObject _ClickObject, PointerEventData _PointData)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapCrossServerSpyWindow);
    }

    // 刷新快捷队列Btn的描述
    private void RefreshQuickQueueForResEvent(params object[] _Arsg)
    {
        // The first argument is cast to the resource type. Only VIP experience changes trigger a
        // refresh; other resources are ignored.
        ResType tempResType = (ResType)_Arsg[0];
        if (tempResType == ResType.Res_VipExp)
        {
            RefreshQuickQueueBtnDescEvent();
        }
    }

    // 刷新快捷队列Btn的描述
    private void RefreshQuickQueueBtnDescEvent(params object[] _Args)
    {
        // The refresh is skipped while the list is hidden; OnEnable refreshes it when shown again.
        if (mMyScrollList.gameObject.activeSelf && mMyScrollList.gameObject.activeInHierarchy)
        {
           mMyScrollList.RefreshAllShowItem();
        }
       
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        if (mIsinit)
        {
            mMyScrollList.RefreshAllShowItem();
        }
    }
   

    private void Init()
    {
        // Gives the scroll list the row count, RefreshItem as its fill callback and the scroll
        // rect's InitState.
        mMyScrollList.StartUpdataDragInfo(mAllShowQuicks.Count, RefreshItem, null, 0, mSimpleScrollRect.InitState);
    }
    /// <summary>
    /// Called by the scroll list with a row's transform and index. It sets every field of the row
    /// from the matching QuickQueuGroup.
    /// </summary>
    private void RefreshItem(Transform _Transform, int _Index)
    {
        QuickQueuGroup tempQuickQueuGroup = mAllShowQuicks[_Index];
        _Transform.Find("InnerIcon").GetComponent<AorImage>().LoadImage("Ui/TagIcon/TagIcon2_RGB", tempQuickQueuGroup.InnerIconName);
        _Transform.Find("Text").GetComponent<Text>().text = tempQuickQueuGroup.QueueName;
        // Listeners are cleared before adding, so a row filled again does not collect a second
        // click handler.
        _Transform.GetComponent<AorUIEventListener>().onEventClick.RemoveAllListeners();
        _Transform.GetComponent<AorUIEventListener>().onEventClick.AddListener(tempQuickQueuGroup.ClickCallBack);
        Text tempDesc = _Transform.Find("Desc").GetComponent<Text>();
        RefreshQuickQueueDesc(tempQuickQueuGroup.QueueType, tempDesc);
        // Military and spy rows each bind their red point to their own red point type; other rows
        // leave it untouched.
        if (tempQuickQueuGroup.QueueType == QuickQueueType.Military)
        {
            RedPointPref tempRedPointPref = _Transform.Find("RedPointPref").GetComponent<RedPointPref>();
            tempRedPointPref.Init(RedPointType.QuickQueueMilitary);
        }
        if(tempQuickQueuGroup.QueueType== QuickQueueType.Spy)
        {
            RedPointPref tempRedPointPref = _Transform.Find("RedPointPref").GetComponent<RedPointPref>();
            tempRedPointPref.Init(RedPointType.CheckMapCrossServerSpy);
        }
    }

    private void RefreshQuickQueueDesc(QuickQueueType _QueueType,Text _Desc )
    {
        // Dispatches to the description for each type; types without a case leave the text
        // unchanged.
        switch (_QueueType)
        {
            case QuickQueueType.Building:
                RefreshCityQuickQueueBtnDesc(_Desc);
                break;
            case QuickQueueType.Formation:
                RefreshFormationQuickQueueBtnDesc(_Desc);
                break;
            case QuickQueueType.Military:
                RefreshMilitaryQuickQueueBtnDesc(_Desc);
                break;
            case QuickQueueType.MapRes:
                RefreshMapResQuickQueueBtnDesc(_Desc);
                break;
            case QuickQueueType.Spy:
                RefreshSpyQuickQueueBtnDesc(_Desc);
                break;
            default:
                break;
        }
    }

    //刷新快捷队列间谍Btn的描述
    private void RefreshSpyQuickQueueBtnDesc(Text _Desc)
    {
        int mNowSipyNum = MapCrossServerSpyModel.Inst.GetCurrSpyNum();
        int mMaxNum=MapCrossServerSpyModel.Inst.GetMaxQueueMaxNum();
        string tempString = mNowSipyNum + "/" + mMaxNum;
        // A full queue shows plain text, and any other count shows yellow: 3/3 is plain, 1/3 is
        // yellow.
        _Desc.text = mNowSipyNum == mMaxNum ? tempString : ColorTools.HandlerTextAddColor(Def.YellowColor2, tempString);
    }
    //刷新快捷队列城建Btn的描述
    private void RefreshCityQuickQueueBtnDesc(Text _Desc)
    {
        // Current building upgrades are counted from the message queue list, and the maximum comes
        // from BuildingManager.
        int mNowUpgradeNum = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.BuildingUpgrade).Count;
        int mMaxNum = BuildingManager.Inst.GetBuildingUpgradeQueueCount();
        string tempString = mNowUpgradeNum + "/" + mMaxNum;
        _Desc.text = mNowUpgradeNum == mMaxNum ? tempString : ColorTools.HandlerTextAddColor(Def.YellowColor2, tempString);
    }

    //刷新快捷队列地图资源点Btn的描述
    private void RefreshMapResQuickQueueBtnDesc(Text _Desc)
    {
        int mNowNum = MapResCheckModel.Inst.HaveRes2Count;
        int mMaxNum = MapResCheckModel.Inst.NowResLimit;//拥有最大数量
        string tempString = mNowNum + "/" + mMaxNum;
        _Desc.text = mNowNum == mMaxNum ? tempString : ColorTools.HandlerTextAddColor(Def.YellowColor2, tempString);
    }


    // 刷新快捷队列编队Btn的描述
    private void RefreshFormationQuickQueueBtnDesc(Text _Desc)
    {
        // Copies the dictionary values into a list for the indexed loop.
        List<FormationData> mFormationList = new List<FormationData>(FormationManager.Instance.FormationDic.Values);
        int mNowNum = 0;
        int mMaxNum = 0;
        for (int i = 0; i < mFormationList.Count; i++)
        {
            FormationData mFormationItem = mFormationList[i];
            // Counts only unlocked, edited formations with at least one role. The maximum is that
            // count and the current value is those not Idle: three such formations with one Idle
            // give "2/3" in yellow.
            if (!mFormationItem.IsLocked() && mFormationItem.CurrentState != FormationState.NotEdited)
            {
                if (mFormationItem.GetRoleList().Count == 0)
                {
                    continue;
                }
                mMaxNum++;
                if (mFormationItem.CurrentState != FormationState.Idle)
                {
                    mNowNum++;
                }
            }
        }
        string tempString = mNowNum + "/" + mMaxNum;
        _Desc.text = mNowNum == mMaxNum ? tempString : ColorTools.HandlerTextAddColor(Def.YellowColor2, tempString);
    }

    // 刷新快捷队列军事Btn的描述
    private void RefreshMilitaryQuickQueueBtnDesc(Text _Desc)
    {
        // Adds one for active recruiting and one for active treatment.
        int mNowNum = 0;
        if (BarracksModel.Inst.IsRecruit)
        {
            mNowNum++;
        }
        if (InvalidesModel.Inst.IsTreatment)
        {
            mNowNum++;
        }
        // Barracks and invalides always count. The weapon factory adds a third slot only when it
        // is unlocked and the player is not in a cross-battle server.
        int mMaxNum = 2;

        if (BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WeaponFactory).IsUnLock()&&
            !CrossBattleModel.Inst.IsInServer)
        {
            if (WeaponModel.Inst.CurQueueData != null)
            {
                mNowNum++;
            }
            mMaxNum++;
        }
        string tempString = mNowNum + "/" + mMaxNum;
        _Desc.text = mNowNum == mMaxNum ? tempString : ColorTools.HandlerTextAddColor(Def.YellowColor2, tempString);
    }

    /// <summary>
    /// Bound to RechTopEvent: the up hint is hidden when the event passes true and shown otherwise.
    /// </summary>
    private void RefreshUpHint(bool _IsReachDown)
    {
        mUpHint.SetActive(!_IsReachDown);
    }
    /// <summary>
    /// Bound to RechDownEvent: the down hint is hidden when the event passes true.
    /// </summary>
    private void RefreshDownHint(bool _IsReachTop)
    {
        mDownHint.SetActive(!_IsReachTop);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Each handler registered in Initialization is removed here, so global events stop calling
        // into this destroyed view.
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.WeaponQueueFinish, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshTaskModel, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshQuickQueueForResEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.Barracks_Update, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.Invalides_Update, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshQuickQueueBtnDescEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMapResCheckWindow, RefreshQuickQueueBtnDescEvent);

    }
}

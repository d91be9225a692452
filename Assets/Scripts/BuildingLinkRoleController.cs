/*
 * Shows a window listing buildings under two tabs, function and resource, with the role linked to
 * each; the player can unlink a role through a network call or open a selection window to link
 * one. InitData reads the opening building's area SID from the window start args, loads and sorts
 * both building lists, picks the tab matching that building's type and finds its row. InitPageTag
 * then builds the tabs from that choice, and RefreshView has the scroll list draw each row through
 * RefreshItem. A tab change swaps mCurShowBuildings and restarts at the first row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using YoukiaCore;
using YoukiaUnity.GUI;

public class BuildingLinkRoleController : GuiTreeController
{
    /// <summary>
    /// Tab index equals the enum ordinal, because InitPageTag adds the values in enum order and
    /// passes (int)mCurSelectType as the starting tab.
    /// </summary>
    public enum PageTagType
    {
        FunctionBuilding,       //功能建筑
        ResoureceBuilding,      //资源产出建筑
    }
    /// <summary>
    /// Optional callback taken from the second start argument; OnCloseBtn runs it after closing the
    /// window.
    /// </summary>
    private CallBack m_callBack;
    private PageTagType mCurSelectType;
    private List<PageTagType> mNowSoldierTyps;
    private List<BuildingAreaItemData> mFunctionBuildings;
    private List<BuildingAreaItemData> mResoureceBuildings;
    private List<BuildingAreaItemData> mCurShowBuildings;
    /// <summary>
    /// Row the scroll list starts at. InitData sets it, OnTagChange resets it to 0, and RefreshItem
    /// overwrites it with each row it draws.
    /// </summary>
    private int mCurSelectBuildingIndex = 0;
    private Color32 promoteColor = new Color32(127, 176, 94, 0);
    private Color32 titleColor = new Color32(219, 219, 219, 0);
    private Color32 contentColor = new Color32(219, 219, 219, 0);
    private Color32 HintColor = new Color32(255, 78, 78, 0);
    /// <summary>
    /// Area SID of the building that opened the window, -1 until InitData parses it; RefreshItem
    /// shows the Hint marker on its row.
    /// </summary>
    private long mBuildingAreaSID = -1;
    private PageTagManager mPageManager;
    private MyScrollList mMyScrollList;
    private AorButton mCloseBtn;

    #region mono method

    public override void OnAwake()
    {
        base.OnAwake();
        // Child paths must exist, or the GetComponent call on a null Find result throws.
        mPageManager = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
        mMyScrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        mCloseBtn.onClick.AddListener(OnCloseBtn);

        // Order matters: InitPageTag needs mCurSelectType and RefreshView needs mCurShowBuildings,
        // both set by InitData.
        InitData();
        InitPageTag();
        RefreshView();

        AorButton.IsDisableAllBtn = false;
    }

    private void InitData()
    {
        mFunctionBuildings = new List<BuildingAreaItemData>();
        mResoureceBuildings = new List<BuildingAreaItemData>();

        object[] objArgs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.BuildingLinkRoleView);
        // The first start argument is required and is parsed through ToString, so any value whose
        // text is a long is accepted; other text throws FormatException.
        mBuildingAreaSID = long.Parse(objArgs[0].ToString());
        if (objArgs.Length > 1)
        {
            m_callBack = (CallBack)objArgs[1];
        }

        BuildingAreaItemData curBu = BuildingManager.Inst.GetMatchBuildingAreaModel(mBuildingAreaSID);
        // The opening building's type decides which tab is shown first.
        mCurSelectType = BuildingManager.Inst.IsResourceBuilding((BuildingSID)curBu.BuildingItemData.SID) ? PageTagType.ResoureceBuilding : PageTagType.FunctionBuilding;
        // The out parameters replace the empty lists created just above.
        BuildingManager.Inst.GetBuildingLinkBuildingS(out mFunctionBuildings, out mResoureceBuildings);
        mFunctionBuildings.Sort(LinkCompare);
        mResoureceBuildings.Sort(LinkCompare);
        // This holds a reference to one of the two lists, so both are sorted beforehand.
        mCurShowBuildings = mCurSelectType == PageTagType.FunctionBuilding ? mFunctionBuildings : mResoureceBuildings;

        //默认选中当前选中的项
        for (int i = 0; i < mCurShowBuildings.Count; i++)
        {
            // If no row matches, the index keeps its earlier value; if several match, the last one
            // wins.
            if (mCurShowBuildings[i].BuildingAreaSID == mBuildingAreaSID)
            {
                mCurSelectBuildingIndex = i;
            }
        }
    }

    private void InitPageTag()
    {
        List<string> titles = new List<string>();
        mNowSoldierTyps = new List<PageTagType>();
        foreach (PageTagType item in Enum.GetValues(typeof(PageTagType)))
        {
            mNowSoldierTyps.Add(item);
            // Titles come from keys built from enum names, e.g.
            // "BuildingLinkType_ResoureceBuilding".
            titles.Add(Lang.get("BuildingLinkType_" + item.ToString()));
        }
        mPageManager.InitData(titles, OnTagChange, null, new Vector2(0, -100), (int)mCurSelectType, false, "Ui/TagIcon/TagIcon2_RGB");
    }

    private void OnTagChange(int index, GameObject nobj, GameObject oldobj)
    {
        // Maps the tab index back to its type through the list filled in enum order.
        mCurSelectType = mNowSoldierTyps[index];
        mCurShowBuildings = mCurSelectType == PageTagType.FunctionBuilding ? mFunctionBuildings : mResoureceBuildings;
        mCurSelectBuildingIndex = 0;
        RefreshView();
    }

    private void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BuildingLinkRoleView);
        if (m_callBack != null)
        {
            m_callBack();
        }
    }

    private void RefreshViewEvent(params System.Object[] Args)
    {
        // Args[0] carries the queue type; only BuildingUpgrade redraws the view.
        MSGQueueType _qType = (MSGQueueType)Args[0];
        switch (_qType)
        {
            case MSGQueueType.BuildingUpgrade:
                {
                    RefreshView();
                }
                break;
        }
    }

    #endregion

    #region public method

    private void RefreshView()
    {
        // Passes the row count, the row renderer and the row to start at.
        mMyScrollList.StartUpdataDragInfo(mCurShowBuildings.Count, RefreshItem, null, mCurSelectBuildingIndex);
    }

    #endregion

    #region private method

    /// <summary>
    /// Orders ascending by GetBuildingLinkSortID, e.g. 3 against 5 gives -1. Equal keys return 0,
    /// and List.Sort is unstable, so such rows may swap.
    /// </summary>
    private int LinkCompare(BuildingAreaItemData _Left, BuildingAreaItemData _Right)
    {
        int _Result = 0;
        if (_Left.GetBuildingLinkSortID() < _Right.GetBuildingLinkSortID())
        {
            _Result = -1;
        }
        else if (_Left.GetBuildingLinkSortID() > _Right.GetBuildingLinkSortID())
        {
            _Result = 1;
        }
        else
        {
            _Result = 0;
        }
        return _Result;
    }

    private void RefreshItem(Transform _Item, int _Index)
    {
        mCurSelectBuildingIndex = _Index;
        BuildingAreaItemData _CurAreaData = mCurShowBuildings[_Index];
        _Item.Find("Title/Writing").GetComponent<Text>().text = _CurAreaData.BuildingItemData.GetName() + " Lv." + _CurAreaData.BuildingItemData.LV;
        _Item.Find("BuildingIcon/InnerIcon").GetComponent<AorRawImage>().LoadImage(_CurAreaData.BuildingItemData.GetIcon());
        _Item.Find("Hint").gameObject.SetActive(_CurAreaData.BuildingAreaSID == mBuildingAreaSID);

        AorButton _CancleButton = _Item.Find("RoleItem/CancleBtn").GetComponent<AorButton>();
        GameObject _AddButton = _Item.Find("RoleItem/AddBtn").gameObject;
        ItemPref _RolePref = _Item.Find("RoleItem").GetComponent<ItemPref>();
        Text _NameText = _Item.Find("Condition1/Value").GetComponent<Text>();
        Text _ValueText = _Item.Find("Condition2/Value").GetComponent<Text>();
        Text _InitPoliticDesc = _Item.Find("Condition3").GetComponent<Text>();
        Text _FunctionValueText = _Item.Find("Condition3/Value").GetComponent<Text>();
        // Handed to the selection window so the visible rows redraw after a role is chosen.
        CallBack _Callback = new CallBack(() =>
            {
                RefreshMyScrollList();
            });
        if (_CurAreaData.BuildingItemData.LinkRole != null)
        {
            #region RoleItem
            _RolePref.SetData(_CurAreaData.BuildingItemData.LinkRole);
            _RolePref.transform.Find("quality").gameObject.SetActive(true);
            _RolePref.transform.GetComponentInChildren<ItemPrefBase>().SetData(_CurAreaData.BuildingItemData.LinkRole.baseConfig.quality, _CurAreaData.BuildingItemData.LinkRole.baseConfig.icon + "_Small");
            #endregion
            _NameText.text = _CurAreaData.BuildingItemData.LinkRole.name;
            // One decimal place, e.g. 12.46 shows as 12.5.
            _ValueText.text = System.Math.Round(_CurAreaData.BuildingItemData.LinkRole.CurrentPoliticalPower, 1).ToString();

            string _FunTriggerString = GameUtils.GetFunctionDescLangKey((BuildingSID)_CurAreaData.BuildingItemData.SID);
            _InitPoliticDesc.text = Lang.get(_FunTriggerString);

            if (mCurSelectType == PageTagType.ResoureceBuilding)
            {
                // The resource tab shows the difference between the output rate computed without
                // the role and with it, e.g. 100 and 120 give "+20".
                int _CurNum = _CurAreaData.BuildingItemData.GetOutputRateForShow();
                int _NextNum = _CurAreaData.BuildingItemData.GetOutputRateForShow(_CurAreaData.BuildingItemData.LinkRole);
                int _GrowNum = _NextNum - _CurNum;
                _FunctionValueText.text = ColorTools.HandlerTextAddColor(Def.GreenColor, "+" + _GrowNum);
            }
            else
            {

                // The function tab shows a speed percentage derived from the role's political
                // power.
                _FunctionValueText.text = ColorTools.HandlerTextAddColor(Def.GreenColor, GameUtils.LinkRoleSpeedPercentDesc(_CurAreaData.BuildingItemData.LinkRole.CurrentPoliticalPower));
            }
            _CancleButton.gameObject.SetActive(true);
            GameUtils.JustAddOneButtonEvent(_CancleButton, () =>
                {
                    // The handler captures this row's area data, so it acts on the row it was
                    // built for.
                    long _Sid = _CurAreaData.BuildingAreaSID;
                    // Sends role ID "0"; on success the callback clears the link on both sides.
                    string _ID = "0";
                    GameNetBase.getNet<BuildingNet>().LinkOrCancleBuildingRole((int)_Sid, _ID, new CallBack(() =>
                        {
                            BuildingAreaItemData _AreaData = BuildingManager.Inst.GetMatchBuildingAreaModel((int)_Sid);
                            // The role's back-reference is cleared first, since LinkRole is null
                            // after the next line.
                            _AreaData.BuildingItemData.LinkRole.LinkBuildingItemData = null;
                            _AreaData.BuildingItemData.LinkRole = null;
                            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip3"));
                            // Redraws the visible rows so the row drops the linked role.
                            mMyScrollList.RefreshAllShowItem();
                        }));
                });
            _AddButton.gameObject.SetActive(false);
        }
        else
        {
            _InitPoliticDesc.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_50");
            _NameText.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            _ValueText.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            _FunctionValueText.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            // An empty row shows placeholder texts and the add button in place of the cancel
            // button.
            _RolePref.SetData(null);
            _RolePref.transform.Find("quality").gameObject.SetActive(false);
            _CancleButton.gameObject.SetActive(false);
            _AddButton.gameObject.SetActive(true);
        }
        // Clicking the role slot opens the selection window for this building, but only if enough
        // roles with PlayerCountry.None exist.
        _RolePref.SetClick((GameObject obj) =>
            {
                int _Count = 0;
                _Count = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None).Count;
                // With a role already linked, one or fewer such roles shows Tip5; with none
                // linked, zero roles shows Tip4.
                if (_CurAreaData.BuildingItemData.LinkRole != null && _Count <= 1)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip5"));
                    return;
                }
                else if (_CurAreaData.BuildingItemData.LinkRole == null && _Count <= 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip4"));
                    return;
                }
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingLinkSelectRoleWindow, _CurAreaData, _Callback);
            }, true);
    }

    private void RefreshMyScrollList()
    {
        // Redraws only the rows currently shown, keeping the scroll position.
        mMyScrollList.RefreshAllShowItem();
    }

    /// <summary>
    /// Only calls the base cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    #endregion
}

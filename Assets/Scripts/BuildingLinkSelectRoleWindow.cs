/*
 * Lets the player pick a role to link to a chosen building area, showing the building's current
 * role next to a candidate. On initialization it reads the area and a close callback from the
 * window's start args. It builds a role list sorted by descending political power and moves either
 * the current role or a recommended one to the front. Index 0 is preselected. Clicking a list
 * entry changes the selection and redraws the preview items and the list. Confirming sends one or
 * two requests through BuildingNet, and their callbacks set both sides of the link in local data
 * before closing.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.Configs.MainData;
using UnityEngine.UI;
using System;
using GameStruct;
using ProtoObject;

/// <summary>
/// 将领关联建筑 选择登场将领 界面
/// </summary>
public class BuildingLinkSelectRoleWindow : GuiTreeController
{
    //选定的建筑模型
    BuildingAreaItemData mBuildingAreaItemData;
    //没有将领时的条目
    ItemPref mAddRoleItem;
    //替换建筑上的将领的将领条目1
    ItemPref mReplaceRoleItem1;
    //替换建筑上的将领的将领条目2
    ItemPref mReplaceRoleItem2;
    //将领列表
    MyScrollList mLinkHeroScrollList;
    //确定按钮
    AorButton mSureBtn;
    //关闭按钮
    AorButton mCloseBtn;

    //选定将领的序列 前端取的
    int mSelectIndex = 0;
    //选定将领的的数据 替换时再从后端取一次
    RoleData mSelectData = null;
    /// <summary>
    /// Backs the scroll list, and every _Index passed to RefreshItem points into it, so sorting and
    /// reordering must finish before RefreshRole starts the list.
    /// </summary>
    List<RoleData> mNowHeroList = new List<RoleData>();
    /// <summary>
    /// Taken from start arg 1 and invoked after the window closes; it may be null, which OnCloseBtn
    /// checks.
    /// </summary>
    YoukiaCore.CallBack mCallBack;



    /// <summary>
    /// Fetches child components by fixed path names; if a child is missing, Transform.Find returns
    /// null and the GetComponent call throws.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        mAddRoleItem = transform.Find("AddRoleItem").GetComponent<ItemPref>();
        mReplaceRoleItem1 = transform.Find("ReplaceRoleItem1").GetComponent<ItemPref>();
        mReplaceRoleItem2 = transform.Find("ReplaceRoleItem2").GetComponent<ItemPref>();
        mLinkHeroScrollList = transform.Find("ScrollView").GetComponent<MyScrollList>();
        mSureBtn = transform.Find("SureBtn").GetComponent<AorButton>();
    }


    /// <summary>
    /// InitData must run before RefreshRole and RefreshShowRoleItem, because both read mNowHeroList
    /// and mSelectData, which it fills.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        mCloseBtn.onClick.AddListener(OnCloseBtn);
        mSureBtn.onClick.AddListener(OnSureBtn);
        InitData();
        //初始化将领排序 将领列表
        RefreshRole();

        RefreshShowRoleItem();
        // Clears the static flag shared by all AorButtons, so buttons respond again while this
        // window is open.
        AorButton.IsDisableAllBtn = false;
    }

    /// <summary>
    /// Closes the window first, then notifies the opener; every successful link path and every
    /// "nothing to change" path ends here.
    /// </summary>
    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BuildingLinkSelectRoleWindow);
        if(mCallBack!=null)
            mCallBack();
    }

    void OnSureBtn()
    {
        // Stays null when the role list was empty, so confirming then does nothing.
        if (mSelectData == null)
            return;
        // The selection is already this building's role (both uid and sid match), so no request is
        // needed.
        if(mBuildingAreaItemData.BuildingItemData.LinkRole!=null&&mSelectData.uid==mBuildingAreaItemData.BuildingItemData.LinkRole.uid&&mBuildingAreaItemData.BuildingItemData.LinkRole.sid==mSelectData.sid)
        {
            OnCloseBtn();
            return;
        }
        // The selected role is linked to another building, so the player must confirm moving it
        // before anything is sent.
        if (mSelectData.LinkBuildingItemData!=null)
        {
            
            PopViewManager.Instance.ShowConfirmView(Lang.get("BuildingLikkRole_HasBuilding_Confirm_Tip", mSelectData.name, mSelectData.LinkBuildingItemData.GetName(), mBuildingAreaItemData.BuildingItemData.GetName()), "", "", (object[] _Data) =>
            {
                
                // Finds the area of the role's old building by that building's SID, so the unlink
                // request can address its position.
                var _BuildingAreaItemData = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID((BuildingSID)(int)mSelectData.LinkBuildingItemData.SID);
                var _AreaPos = (int)_BuildingAreaItemData.BuildingAreaSID;
                // Sending "0" as the role uid for an area is how this code asks the server to
                // unlink that area's role.
                var _RoleUID = "0";

                GameNetBase.getNet<BuildingNet>().LinkOrCancleBuildingRole(_AreaPos, _RoleUID, () =>
                {
                    // Re-fetches the area by position inside the callback and clears both sides of
                    // the old link before linking to this building. LinkRoleToBuilding(false) then
                    // skips the same-SID check.
                    BuildingAreaItemData _BuildingAreaItemData1 = BuildingManager.Inst.GetMatchBuildingAreaModel(_AreaPos);
                    _BuildingAreaItemData1.BuildingItemData.LinkRole.LinkBuildingItemData = null;
                    _BuildingAreaItemData1.BuildingItemData.LinkRole = null;
                    LinkRoleToBuilding(false);
                });

            });
            
        }
        else
        {
            // The role is free, so linking proceeds with the same-SID check enabled.
            LinkRoleToBuilding(true);
        }



    }


    /// <summary>
    /// Empty building: one link request. Occupied building: an unlink request followed by a link
    /// request, where the second is sent only from the first one's success callback. Local state
    /// changes only inside those callbacks.
    /// </summary>
    void LinkRoleToBuilding(bool _NeedCheck=false)
    {

        // No current role, so the selected role is linked directly.
        if(mBuildingAreaItemData.BuildingItemData.LinkRole==null)
        {
            //检查是否可以替换
            if (_NeedCheck && BuildingManager.Inst.IsHasSameSIDRoleInlink(mSelectData))
            {
                // Refuses with a tip and sends nothing when BuildingManager reports a same-SID
                // role among linked roles.
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip1"), 0.5f);
                return;
            }


            var _AreaPos = (int)mBuildingAreaItemData.BuildingAreaSID;
            var _RoleUID = mSelectData.uid;
            // In the callback the role is looked up again by uid and the area by position, then
            // the building's LinkRole and the role's LinkBuildingItemData are set to point at each
            // other.
            GameNetBase.getNet<BuildingNet>().LinkOrCancleBuildingRole(_AreaPos, _RoleUID, () =>
            {
                RoleData _RoleData = BagManager.Inst.GetRoleDataByUid(_RoleUID);
                BuildingAreaItemData _BuildingAreaItemData = BuildingManager.Inst.GetMatchBuildingAreaModel(_AreaPos);
                _BuildingAreaItemData.BuildingItemData.LinkRole = _RoleData;
                _RoleData.LinkBuildingItemData = _BuildingAreaItemData.BuildingItemData;
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip2"), 0.5f);
                OnCloseBtn();
            });
        }
        else
        {
            // Same guard as in OnSureBtn; this path is also reached after OnSureBtn's confirmation
            // flow.
            if (mSelectData.uid==mBuildingAreaItemData.BuildingItemData.LinkRole.uid && mBuildingAreaItemData.BuildingItemData.LinkRole.sid == mSelectData.sid)
            {
                OnCloseBtn();
                return;
            }
                

            //已经有将领 则替换
            if (_NeedCheck && BuildingManager.Inst.IsHasSameSIDRoleInlinkAndExcept(mSelectData,mBuildingAreaItemData.BuildingItemData.LinkRole.sid))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip1"), 0.5f);
                return;
            }


            // _RoleUID "0" first unlinks the current role; _RoleUID2 is captured for the follow-up
            // link request.
            var _AreaPos = (int)mBuildingAreaItemData.BuildingAreaSID;
            var _RoleUID = "0";
            var _RoleUID2 = mSelectData.uid;
            GameNetBase.getNet<BuildingNet>().LinkOrCancleBuildingRole(_AreaPos, _RoleUID, () =>
            {
                BuildingAreaItemData _BuildingAreaItemData1 = BuildingManager.Inst.GetMatchBuildingAreaModel(_AreaPos);
                // Both sides of the old link are cleared before the new request, so the old role
                // no longer points at this building.
                _BuildingAreaItemData1.BuildingItemData.LinkRole.LinkBuildingItemData = null;
                _BuildingAreaItemData1.BuildingItemData.LinkRole = null;

                // Nested so the new role is linked only after the unlink succeeded.
                GameNetBase.getNet<BuildingNet>().LinkOrCancleBuildingRole(_AreaPos, _RoleUID2, () =>
                {
                    RoleData _RoleData = BagManager.Inst.GetRoleDataByUid(_RoleUID2);
                    // Re-fetched after the second response so the new link is written to the area
                    // object BuildingManager currently holds.
                    _BuildingAreaItemData1 = BuildingManager.Inst.GetMatchBuildingAreaModel(_AreaPos);
                    _BuildingAreaItemData1.BuildingItemData.LinkRole = _RoleData;
                    _RoleData.LinkBuildingItemData = _BuildingAreaItemData1.BuildingItemData;
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip6"), 0.5f);
                    OnCloseBtn();
                });
            });
        }
    }






    //初始化数据
    void InitData()
    {
        // Arg 0 must be a BuildingAreaItemData and arg 1 a CallBack; the casts throw if the opener
        // passed anything else.
        var _Args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.BuildingLinkSelectRoleWindow);
        mBuildingAreaItemData = (BuildingAreaItemData)_Args[0];
        mCallBack = (YoukiaCore.CallBack)_Args[1];



        //当前身上没将领 则为空白样式 否则为一对多样式
        if (mBuildingAreaItemData.BuildingItemData.LinkRole == null)
        {
            mAddRoleItem.gameObject.SetActive(true);
            mReplaceRoleItem1.gameObject.SetActive(false);
            mReplaceRoleItem2.gameObject.SetActive(false);
        }
        else
        {
            mAddRoleItem.gameObject.SetActive(false);
            mReplaceRoleItem1.gameObject.SetActive(true);
            mReplaceRoleItem2.gameObject.SetActive(true);
        }
        //取得符合的将领 得出的列表
        mNowHeroList = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None);
        mNowHeroList.Sort(LinkRoleCompare);
        //将上次连接的武将前置
        FrontLinkRole();
        // mSelectData is still null on a fresh window, so the first entry after reordering becomes
        // the default selection.
        if (mNowHeroList.Count > 0 && mSelectData == null)
        {
            //去当前最高的那个职业
            mSelectData = mNowHeroList[0];
            mSelectIndex = 0;
        }       
    }


    //刷新页面显示的将领条目1 或者1和2
    //区别在于 条目有没将领
    void RefreshShowRoleItem()
    {
        //条目1 则为旧的武将 ，条目2则为推荐武将
        if (mBuildingAreaItemData.BuildingItemData.LinkRole == null)
        {
            // The two-argument overload shows the candidate alone with no comparison arrow.
            SetOneShowItem(mAddRoleItem, mSelectData);
        }
        else
        {
            // The current role is drawn alone in slot 1, and slot 2 shows the candidate compared
            // against it.
            SetOneShowItem(mReplaceRoleItem1, mBuildingAreaItemData.BuildingItemData.LinkRole);

            // When the selection is the current role, slot 2 falls back to the empty style and its
            // hint arrow is hidden.
            if (mSelectData.uid==mBuildingAreaItemData.BuildingItemData.LinkRole.uid && mBuildingAreaItemData.BuildingItemData.LinkRole.sid == mSelectData.sid)
            {
                SetOneShowItem(mReplaceRoleItem2, null);
                mReplaceRoleItem2.transform.Find("Condition3/Hint").gameObject.SetActive(false);
            }
            else
            {
                SetOneShowItem(mReplaceRoleItem2, mSelectData, mBuildingAreaItemData.BuildingItemData.LinkRole);
            }
                
        }
    }


    //刷新指定将领条目
    //条件1 姓名 值
    //条件2 政治点 值
    //Condition3 功能 值
    void SetOneShowItem(ItemPref _ItemScript, RoleData _Data, RoleData _CurRoleData)
    {
        // Shows _Data compared with _CurRoleData, and the arrow shows whether switching raises or
        // lowers the building's bonus. The children Condition1/Value, Condition2/Value,
        // Condition3/Value and Condition3/Hint must exist.
        Text Condition1_Value = _ItemScript.transform.Find("Condition1/Value").GetComponent<Text>();
        Text Condition2_Value = _ItemScript.transform.Find("Condition2/Value").GetComponent<Text>();
        Text Condition3 = _ItemScript.transform.Find("Condition3").GetComponent<Text>();
        Text Condition3_Value = _ItemScript.transform.Find("Condition3/Value").GetComponent<Text>();
        //条件3提升描述
        AorImage mPromote = Condition3.transform.Find("Hint").GetComponent<AorImage>();

        if (_Data != null)
        {
            //将领不为空 显示具体将领的各条件数据
            //显示将领图标
            _ItemScript.SetData(_Data, true);
            _ItemScript.transform.Find("quality").gameObject.SetActive(true);
            Condition1_Value.text = _Data.name;
            Condition2_Value.text = Math.Round(_Data.CurrentPoliticalPower, 1).ToString();
            var key = GameUtils.GetFunctionDescLangKey((BuildingSID)mBuildingAreaItemData.BuildingItemData.SID);
            Condition3.text = Lang.get(key);
            

            // Resource buildings compare output gains over the no-role rate. For example, with a
            // base of 100, 120 with the current role and 130 with the candidate, the old gain is
            // 20 and the new gain is 30, so an up arrow and a green "+30" are shown.
            if(BuildingManager.Inst.IsResourceBuilding((BuildingSID)mBuildingAreaItemData.BuildingItemData.SID))
            {
                var _BaseValue = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow(null);
                var _CurValue = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow(_CurRoleData);
                var _OldOffset = _CurValue - _BaseValue;
                _CurValue = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow(_Data);
                var _NewOffset = _CurValue - _BaseValue;
                // Equal gains hide the arrow; the >= below still colours the value green.
                mPromote.gameObject.SetActive(_NewOffset != _OldOffset);
                Color32 _Promote= _NewOffset >= _OldOffset ? Def.GreenColor : Def.RedColor;
                mPromote.LoadImage("Ui/Common_New/Common_New_RGB", _NewOffset >= _OldOffset ? "Common_Arrow_Up" : "Common_Arrow_Down");
                Condition3_Value.text = ColorTools.HandlerTextAddColor(_Promote, "+" + _NewOffset);
            }
            else
            {
                // Other buildings compare speed percentages derived from political power and
                // rounded to 3 decimals. _CurRoleData is read here, which is non-null because this
                // overload is only called when the building has a role.
                var _BaseValue = Math.Round(GameUtils.LinkRoleSpeedPercent(_CurRoleData.CurrentPoliticalPower),3);
                var _CurValue = Math.Round(GameUtils.LinkRoleSpeedPercent(_Data.CurrentPoliticalPower), 3);
                mPromote.gameObject.SetActive(_CurValue != _BaseValue);

                Color32 _Promote;
                if (_CurValue >= _BaseValue)
                {
                    _Promote = Def.GreenColor;
                    mPromote.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Arrow_Up");
                }
                else
                {
                    _Promote = Def.RedColor;
                    mPromote.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Arrow_Down");
                }
                // The text shows the candidate's own speed description, not the difference.
                Condition3_Value.text = ColorTools.HandlerTextAddColor(_Promote, GameUtils.LinkRoleSpeedPercentDesc(_Data.CurrentPoliticalPower));
            }
        }
        else
        {
            //将领为空 显示空将领样式
            Condition3.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_50");
            Condition1_Value.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            Condition2_Value.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            Condition3_Value.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            mPromote.gameObject.SetActive(false);
            _ItemScript.SetData(null, true);
            _ItemScript.transform.Find("quality").gameObject.SetActive(false);
        }
    }


    //刷新指定将领条目
    //条件1 姓名 值
    //条件2 政治点 值
    //Condition3 功能 值
    void SetOneShowItem(ItemPref _ItemScript, RoleData _Data)
    {
        // Shows one role without comparison, so the value is always green. Resource buildings show
        // the gain over the no-role output rate.
        Text Condition1_Value = _ItemScript.transform.Find("Condition1/Value").GetComponent<Text>();
        Text Condition2_Value = _ItemScript.transform.Find("Condition2/Value").GetComponent<Text>();
        Text Condition3 = _ItemScript.transform.Find("Condition3").GetComponent<Text>();
        Text Condition3_Value = _ItemScript.transform.Find("Condition3/Value").GetComponent<Text>();

        if (_Data != null)
        {
            //将领不为空 显示具体将领的各条件数据
            //显示将领图标
            _ItemScript.SetData(_Data, true);
            _ItemScript.transform.Find("quality").gameObject.SetActive(true);
            Condition1_Value.text = _Data.name;
            Condition2_Value.text = Math.Round(_Data.CurrentPoliticalPower, 1).ToString();
            var key = GameUtils.GetFunctionDescLangKey((BuildingSID)mBuildingAreaItemData.BuildingItemData.SID);
            Condition3.text = Lang.get(key);

            if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)mBuildingAreaItemData.BuildingItemData.SID))
            {
                var _BaseValue = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow(null);
                var _CurValue = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow(_Data);
                var _NewOffset = _CurValue - _BaseValue;
                Condition3_Value.text = ColorTools.HandlerTextAddColor(Def.GreenColor, "+" + _NewOffset);
            }
            else
            {
                Condition3_Value.text = ColorTools.HandlerTextAddColor(Def.GreenColor, GameUtils.LinkRoleSpeedPercentDesc(_Data.CurrentPoliticalPower));
            }
        }
        else
        {
            //将领为空 显示空将领样式
            Condition3.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_50");
            Condition1_Value.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            Condition2_Value.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            Condition3_Value.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
            _ItemScript.SetData(null, true);
            // In the empty case this overload leaves the quality frame active.
            _ItemScript.transform.Find("quality").gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// The scroll list calls RefreshItem with an index for each entry it draws, using
    /// mNowHeroList's count.
    /// </summary>
    void RefreshRole()
    {
        mLinkHeroScrollList.StartUpdataDragInfo(mNowHeroList.Count, RefreshItem);
    }


    Color32 promoteColor =new Color32(127,176,94,0);
    Color32 titleColor = new Color32(219, 219, 219, 0);
    Color32 contentColor = new Color32(219, 219, 219, 0);
    Color32 HintColor = new Color32(255,78,78,0);


    #region 排序函数

    /// <summary>
    /// Sorts in descending political power; equal power returns 0, and List.Sort is unstable, so
    /// roles with equal power may end up in any order.
    /// </summary>
    int LinkRoleCompare(RoleData _Left, RoleData _Right)
    {
        int result = 0;
        if (_Left.CurrentPoliticalPower > _Right.CurrentPoliticalPower) result = -1;
        else if (_Left.CurrentPoliticalPower < _Right.CurrentPoliticalPower) result = 1;
        return result;
    }




    #endregion

    /// <summary>
    /// 将有将领的那个靠前 
    /// </summary>
    void FrontLinkRole()
    {
        // With no current role, the recommended role is moved to index 0; an index of -1 (empty
        // list) leaves the list unchanged.
        if (mBuildingAreaItemData.BuildingItemData.LinkRole == null)
        {
            var _Index = GetRecommandedRole();
            if (_Index != -1)
            {
                var _CurHeroData = mNowHeroList[_Index];
                mNowHeroList.RemoveAt(_Index);
                mNowHeroList.Insert(0, _CurHeroData);
            }
            return;
        }

        // Moves the role matching the current link by uid and sid to the front, so [A,B,C] with C
        // linked becomes [C,A,B]. Without a match the order is unchanged.
        for (int i = mNowHeroList.Count - 1; i >= 0; i--)
        {
            if (mNowHeroList[i].uid == mBuildingAreaItemData.BuildingItemData.LinkRole.uid&& mNowHeroList[i].sid==mBuildingAreaItemData.BuildingItemData.LinkRole.sid)
            {
                var _RoleData = mNowHeroList[i];
                mNowHeroList.RemoveAt(i);
                mNowHeroList.Insert(0, _RoleData);
                break;
            }
        }
    }

    /// <summary>
    /// 获取推荐武将
    /// </summary>
    int GetRecommandedRole()
    {
        //先找空闲政点最高的
        var _TempPP1 = double.MinValue;
        // Tracks the best free role (1) and the best already-linked role (2) separately.
        int _TempCount1 = -1;

        var _TempPP2 = double.MinValue;
        int _TempCount2 = -1;

        //空将领的时候 推荐武将顺序
        //1找政点最高的空闲将领 有则取 没有则找政点最高的将领
        for (int i = mNowHeroList.Count - 1; i >= 0; i--)
        {
            var _RoleData = mNowHeroList[i];
            if (_RoleData.LinkBuildingItemData == null)
            {
                if (_TempPP1 < _RoleData.CurrentPoliticalPower)
                {
                    _TempPP1 = _RoleData.CurrentPoliticalPower;
                    _TempCount1 = i;
                }
            }
            else
            {
                if (_TempPP2 < _RoleData.CurrentPoliticalPower)
                {
                    _TempPP2 = _RoleData.CurrentPoliticalPower;
                    _TempCount2 = i;
                }
            }
        }

        // Free roles are preferred. Without one, the best linked role is returned, and -1 is
        // returned when the list is empty.
        if (_TempCount1 == -1)
        {
            return _TempCount2;
        }

        return _TempCount1;
    }

    #region 武将列表刷新

    /// <summary>
    /// 刷新条目 具体标题显示在Title上
    /// </summary>
    void RefreshItem(Transform _Item, int _Index)
    {
        // _Index follows the reordered list, so index 0 is the current role or the recommended
        // one.
        var curData = mNowHeroList[_Index];

        ItemPref _ItemScript = _Item.GetComponent<ItemPref>();
        _ItemScript.SetData(curData, true);
        (_ItemScript.transform.GetComponentInChildren<ItemPrefBase>()).SetData(curData.baseConfig.quality, curData.baseConfig.icon + "_Small");
        // Highlights the entry whose index matches the selection; clicks update mSelectIndex and
        // redraw every item.
        _ItemScript.SetSelect(_Index == mSelectIndex);


        Text _TitleText = _Item.Find("ShowTitle/Text").GetComponent<Text>();
        // The first entry's title is the "recommended" text for an empty building, or this
        // building's name otherwise. Other entries show their linked building's name, or hide the
        // title when the role is free.
        if (_Index == 0)
        {
            _TitleText.transform.parent.gameObject.SetActive(true);
            if (mBuildingAreaItemData.BuildingItemData.LinkRole == null)
            {
                _TitleText.text = ColorTools.HandlerTextAddColor(Def.YellowColor2, Lang.get("BuildingLinkRoleTitle_4"));
            }
            else
            {
                _TitleText.text = ColorTools.HandlerTextAddColor(Def.YellowColor2, mBuildingAreaItemData.BuildingItemData.GetName());
            }
        }
        else
        {
            if (curData.LinkBuildingItemData != null)
            {
                _TitleText.transform.parent.gameObject.SetActive(true);
                _TitleText.text = curData.LinkBuildingItemData.GetName();
            }
            else
            {
                _TitleText.transform.parent.gameObject.SetActive(false);
            }
        }

        // The closure captures this entry's index and data. A click updates both, redraws the
        // preview items, then redraws all visible entries so the highlight moves.
        _ItemScript.SetClick((GameObject obj) =>
        {
            mSelectIndex = _Index;
            mSelectData = curData;
            RefreshShowRoleItem();
            mLinkHeroScrollList.RefreshAllShowItem();
        },true);
    }
    #endregion
    /// <summary>
    /// Only calls the base teardown; the button listeners added in Initialization are not removed
    /// here.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
    }
}

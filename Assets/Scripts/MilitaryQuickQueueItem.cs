/*
 * Shows the queue row for one military building: barracks, invalides or weapon factory. OnAwake
 * looks up the child widgets, so it must run before InitData. InitData stores the building SID,
 * loads the icon and the name with level from BuildingManager, then calls RefreshState.
 * RefreshState reads the matching model and sets the status text. While a queue is running, it
 * also stores that queue's data and starts a one-second timer. OnTimer uses the stored data to
 * update the remaining-time label and the progress slider, and removes itself when time runs out;
 * OnDestroy removes it as well.
 */
using SimpleFramework;
using System;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
/// <summary>
/// 军事队列
/// 训兵加工伤兵
/// </summary>
public class MilitaryQuickQueueItem : MonoSwitch
{
    /// <summary>
    /// 军事相关所属建筑的图标
    /// </summary>
    private AorRawImage mMilitaryIcon;
    /// <summary>
    /// 所属建筑的类型
    /// </summary>
    private Text mMilitaryName;
    /// <summary>
    /// 所属建筑状态的描述
    /// </summary>
    private Text mMilitaryDescr;
    /// <summary>
    /// 剩余时间
    /// </summary>
    private Text mNeedTime;
    /// <summary>
    /// 下一级的进度
    /// </summary>
    private Slider mNextLVCostTime;
    /// <summary>
    /// 文本显示下一级的进度
    /// </summary>
    private Text mNextLVCostWriting;
    /// <summary>
    /// 军事相关所属建筑的SID
    /// </summary>
    public BuildingSID ThisBuildingSID;
    /// <summary>
    /// Model of the building named by ThisBuildingSID, fetched in InitData and read for the icon,
    /// name and level.
    /// </summary>
    private BuildingItemData mThisBuildingItemModel;
    /// <summary>
    /// Queue entry read by OnTimer, set by RefreshState when a queue is running; OnTimer does
    /// nothing while it is null.
    /// </summary>
    private MSGQueueItemData mMSGQueueItemModel;
    public override void OnAwake()
    {
        // Child paths are fixed by the prefab; if a child is missing, Find returns null and the
        // following GetComponent call throws.
        mMilitaryIcon = transform.Find("BuildingIcon/InnerIcon").GetComponent<AorRawImage>();
        mMilitaryName = transform.Find("Name").GetComponent<Text>();
        mMilitaryDescr = transform.Find("Descr").GetComponent<Text>();
        mNextLVCostTime = transform.Find("Progress").GetComponent<Slider>();
        // The label is found under the slider, so the slider lookup must come first.
        mNextLVCostWriting = mNextLVCostTime.transform.Find("Label").GetComponent<Text>();
    }
    public void InitData(BuildingSID _BuildingSID)
    {
        ThisBuildingSID = _BuildingSID;
        mThisBuildingItemModel = BuildingManager.Inst.GetMatchBuildingModel(ThisBuildingSID);
        mMilitaryIcon.LoadImage(mThisBuildingItemModel.GetIcon());
        // The level text comes from the localized "Common_Level" string formatted with LV, shown
        // in green after the building name.
        mMilitaryName.text = mThisBuildingItemModel.GetName() + " " + ColorTools.HandlerTextAddColor(Def.GreenColor, Lang.get("Common_Level", mThisBuildingItemModel.LV));
        RefreshState();
    }

    /// <summary>
    /// 更新状态
    /// </summary>
    public void RefreshState()
    {
        // Each case shows the progress slider only while its queue runs; any other SID leaves the
        // row unchanged.
        switch (ThisBuildingSID)
        {
            case BuildingSID.Barrack:
                bool IsRecruit = BarracksModel.Inst.IsRecruit;
                bool mCanRecruit = BarracksModel.Inst.Data.CanRecruitNum > 0;
                mNextLVCostTime.gameObject.SetActive(IsRecruit);
                if (IsRecruit)
                {
                    mMilitaryDescr.text = ColorTools.HandlerTextAddColor(Def.GrayColor, Lang.get("InRecruit"));
                    mMSGQueueItemModel = BarracksModel.Inst.GetQueueBarracks;
                    // Calling OnTimer once fills the label and slider at once, instead of waiting
                    // for the first one-second tick.
                    OnTimer();
                    TimerManager.AddTimer(1, OnTimer);
                }
                else
                {
                    // Not recruiting: the timer is removed. The text then says either that
                    // recruiting is possible (CanRecruitNum above zero) or that the queue is idle.
                    if (mCanRecruit)
                    {
                        TimerManager.RemoveTimer(OnTimer);
                        mMilitaryDescr.text =
                           ColorTools.HandlerTextAddColor(Def.GreenColor, Lang.get("CanCall"));
                    }
                    else
                    {
                        TimerManager.RemoveTimer(OnTimer);
                        mMilitaryDescr.text =
                        ColorTools.HandlerTextAddColor(Def.WhiteColor, Lang.get("MSGQueue_Idle"));
                    }
                }
                break;
            // Same pattern as the barracks, using the treatment flag and CanTreatNum.
            case BuildingSID.Invalides:
                bool mIsInvalides = InvalidesModel.Inst.IsTreatment;
                bool mCanInvalides = InvalidesModel.Inst.Data.CanTreatNum > 0;
                mNextLVCostTime.gameObject.SetActive(mIsInvalides);
                if (mIsInvalides)
                {
                    mMilitaryDescr.text = ColorTools.HandlerTextAddColor(Def.GrayColor, Lang.get("MSGQueue_InTreatMent"));
                    mMSGQueueItemModel = InvalidesModel.Inst.GetQueueInvalides;
                    OnTimer();
                    TimerManager.AddTimer(1, OnTimer);
                }
                else
                {
                    if (mCanInvalides)
                    {
                        TimerManager.RemoveTimer(OnTimer);
                        mMilitaryDescr.text =
                           ColorTools.HandlerTextAddColor(Def.GreenColor, Lang.get("CanTreat"));
                    }
                    else
                    {
                        TimerManager.RemoveTimer(OnTimer);
                        mMilitaryDescr.text =
                        ColorTools.HandlerTextAddColor(Def.WhiteColor, Lang.get("MSGQueue_Idle"));
                    }
                }
                break;
            case BuildingSID.WeaponFactory:
                // The weapon factory has no separate running flag. A non-null current entry means
                // work is in progress, and a null one is stored too, so OnTimer stops updating.
                mMSGQueueItemModel = WeaponModel.Inst.CurQueueData;
                bool mIsWeapon = mMSGQueueItemModel != null;
                mNextLVCostTime.gameObject.SetActive(mIsWeapon);
                if (mIsWeapon)
                {
                    // Arg is read as an object array whose second element is an int: 0 selects the
                    // making text, and any other value the promoting text.
                    object[] mData = (object[])mMSGQueueItemModel.Arg;
                    int isMake = (int)mData[1];
                    string DescrString = isMake == 0 ?"MSGQueue_InMakeWeapon":"MSGQueue_InPromoteWeapon";
                    mMilitaryDescr.text = ColorTools.HandlerTextAddColor(Def.GrayColor, Lang.get(DescrString));
                    OnTimer();
                    TimerManager.AddTimer(1, OnTimer);
                }
                else
                {
                    TimerManager.RemoveTimer(OnTimer);
                    mMilitaryDescr.text = ColorTools.HandlerTextAddColor(Def.WhiteColor, Lang.get("MSGQueue_Idle"));
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs each second while a queue is active, driven by the timer added in RefreshState.
    /// </summary>
    private void OnTimer()
    {
        if (mMSGQueueItemModel == null)
        {
            return;
        }
        mNextLVCostWriting.text = GameUtils.GetTimeFormatExtra(mMSGQueueItemModel.LeftTime);
        // Progress is the elapsed fraction: 30 left of 120 gives 1 - 30/120 = 0.75. The 1.0f makes
        // the division float, so it is not truncated to 0.
        mNextLVCostTime.value = 1 - mMSGQueueItemModel.LeftTime * 1.0f / mMSGQueueItemModel.OriginNeedTime;
        // Once no time remains the timer is removed; what to show next is left to the following
        // RefreshState call.
        if (mMSGQueueItemModel.LeftTime <= 0)
        {
            TimerManager.RemoveTimer(OnTimer);
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removing the timer here stops it from calling into a destroyed object.
        TimerManager.RemoveTimer(OnTimer);
    }
}

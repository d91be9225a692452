/*
 * Fills one UI row for a building with its icon and name. When an upgrade is running, it also
 * shows the current and next level and a live countdown bar; when idle, it shows the buffed
 * upgrade duration. OnAwake caches the child widgets by path, so InitData must run after it.
 * InitData can be called again to rebind the row. While upgrading, OnTimer runs once a second and
 * reads the building's upgrade queue entry. The timer is removed when the row is rebound to an
 * idle building, when the countdown reaches zero, or when the row is destroyed.
 */
using System;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine.UI;

/// <summary>
/// 显示建筑可升级的那些货
/// </summary>
public class CityQuickQueueBuildingItem : MonoSwitch {

    private AorRawImage mBuildingIcon;
    private Text mBuildingName;
    private Text mCurLV;
    private Text mNextLV;
    private Text mNeedTime;

    private Slider mNextLVCostTime;
    private Text mNextLVCostWriting;

    private GameObject mArrow;

    public BuildingAreaItemData ThisBuildingAreaItemdata;
    public override void OnAwake()
    {
        mBuildingIcon = transform.Find("BuildingIcon/InnerIcon").GetComponent<AorRawImage>();
        mBuildingName = transform.Find("Name").GetComponent<Text>();
        mCurLV = transform.Find("CurLV").GetComponent<Text>();
        mNextLV = transform.Find("NextLV").GetComponent<Text>();

        mNextLVCostTime = transform.Find("Progress").GetComponent<Slider>();
        mNextLVCostWriting = mNextLVCostTime.transform.Find("Label").GetComponent<Text>();
        mNeedTime = transform.Find("SandClock/NeedTime").GetComponent<Text>();

        mArrow = transform.Find("Arrow").gameObject;
    }

    /// <summary>
    /// 显示每个建筑的基本信息与升级状态
    /// </summary>
    public void InitData(BuildingAreaItemData _BuildingAreaItemData)
    {
        ThisBuildingAreaItemdata = _BuildingAreaItemData;
        mBuildingIcon.LoadImage(ThisBuildingAreaItemdata.BuildingItemData.GetIcon(), null, "");
        var isinupgrade = ThisBuildingAreaItemdata.BuildingItemData.IsInUpgrade();
        // The name gets a level suffix only when the building is idle and its level is above zero;
        // while upgrading, the level shows in the current/next fields instead.
        mBuildingName.text = isinupgrade ? ThisBuildingAreaItemdata.BuildingItemData.GetName() : ThisBuildingAreaItemdata.BuildingItemData.LV == 0 ? ThisBuildingAreaItemdata.BuildingItemData.GetName() 
            : ThisBuildingAreaItemdata.BuildingItemData.GetName() + " " + ColorTools.HandlerTextAddColor(Def.GreenColor2
            , Lang.get("BuildingUpgrade_LV1") + ThisBuildingAreaItemdata.BuildingItemData.LV);
        if (isinupgrade)
        {
            mCurLV.text = ColorTools.HandlerTextAddColor(Def.GreenColor2, ThisBuildingAreaItemdata.BuildingItemData.LV.ToString());
            mNextLV.text = ColorTools.HandlerTextAddColor(Def.GreenColor2, Lang.get("BuildingUpgrade_LV1")) + (ThisBuildingAreaItemdata.BuildingItemData.LV + 1);
        }
        else
        {
            mCurLV.text = "";
            mNextLV.text = "";
        }
        mArrow.SetActive(isinupgrade);
        if (isinupgrade)
        {
            // The queue entry is looked up by the building's SID, and OnTimer reads its LeftTime
            // and OriginNeedTime on every tick.
            mMSGQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(ThisBuildingAreaItemdata.BuildingItemData.SID, MSGQueueType.BuildingUpgrade);
            // Called once right away so the bar and text are correct before the first timer tick.
            OnTimer();
            mNextLVCostTime.gameObject.SetActive(true);
            TimerManager.AddTimer(1, OnTimer);
            mNeedTime.text = "";
        }
        else
        {
            // Stops a timer left over from an earlier upgrading binding of this same row.
            TimerManager.RemoveTimer(OnTimer);
            mNextLVCostTime.gameObject.SetActive(false);
            mNeedTime.text = GameUtils.ConvertSecondSTo_h_m_s(ThisBuildingAreaItemdata.BuildingItemData.GetUpgradeTimeAfterBuff());
        }
    }

    private MSGQueueItemData mMSGQueueItemData;

    private void OnTimer()
    {
        mNextLVCostWriting.text = GameUtils.ConvertSecondSTo_h_m_s(mMSGQueueItemData.LeftTime);
        // Fraction of the upgrade already elapsed: LeftTime 30 of OriginNeedTime 120 gives 1 -
        // 0.25 = 0.75.
        mNextLVCostTime.value = 1 - (float)(mMSGQueueItemData.LeftTime) / (float)(mMSGQueueItemData.OriginNeedTime);
        if (mMSGQueueItemData.LeftTime <= 0)
        {
            TimerManager.RemoveTimer(OnTimer);
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unregisters the callback so the timer no longer touches this object's widgets after
        // destruction.
        TimerManager.RemoveTimer(OnTimer);

    }

}

/*
 * Drives one slot of the city's queue bar, shown in one of three states: 0 shows the permanent
 * background, 1 shows the temporary background with a draining slider, and 2 shows an add effect
 * that leads to a VIP prompt. OnAwake resolves the child objects by name, so it must run before
 * InitData. InitData stores the slot data, re-registers OnTimer with TimerManager and rebuilds the
 * click handler for the state and for whether the slot holds an item. OnTimer reads the same
 * shared fields to refresh the countdown text, and OnDestroy unregisters it.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;
public class CityQueueQueueItem : MonoSwitch
{
    /// <summary>
    /// SetInnerIcon shows this texture when the slot has no item, and the second path when an item
    /// is in the queue.
    /// </summary>
    private const string mIdleInnerIconPath = "Textures/Building/MSGQueue";
    private const string mInQueueInnerIconPath = "Textures/BuildingFunctionCircle/Speed";
    private AorButton mClickBtn;
    private GameObject mTempQueueBG;
    private GameObject mAddEffectObj;
    private Image mTempSliderIcon;
    private GameObject mPermanentQueueBG;
    private AorRawImage mInnerIcon;
    private GameObject mAddInnerIcon;

    private Text mWriting;
    /// <summary>
    /// Value given to InitData, one of 0, 1 or 2; OnTimer and the empty-slot click handler read it.
    /// </summary>
    private int mState;
    private MSGQueueItemData mItemData;
    /// <summary>
    /// In state 1 OnTimer always reads this for the slider, so it must be non-null whenever the
    /// state is 1.
    /// </summary>
    private MSGQueueItemData mTempQueueItemData;
    public override void OnAwake()
    {
        // Children are found by exact name; a missing child makes the following .gameObject or
        // GetComponent call throw.
        mClickBtn = transform.GetComponent<AorButton>();
        mTempQueueBG = transform.Find("TempQueueBG").gameObject;
        mAddEffectObj = transform.Find("AddEffect").gameObject;
        mTempSliderIcon = mTempQueueBG.transform.Find("SliderIcon").GetComponent<Image>();
        mPermanentQueueBG = transform.Find("PermanentQueueBG").gameObject;
        mInnerIcon = transform.Find("InnerIcon").GetComponent<AorRawImage>();
        mWriting = transform.Find("Writing").GetComponent<Text>();
        mAddInnerIcon = transform.Find("AddInnerIcon").gameObject;
    }

    public void InitData(int _State, MSGQueueItemData _MsgQueueItemData, CallBack<bool,Vector3>_ClickCallBack,MSGQueueItemData _TempQueueItemData = null)
    {
        mItemData = _MsgQueueItemData;
        mTempQueueItemData = _TempQueueItemData;
        this.mState = _State;
        mPermanentQueueBG.SetActive(_State == 0);
        mTempQueueBG.SetActive(_State == 1);
        // Removing before adding keeps a reused slot from registering OnTimer twice across
        // repeated InitData calls.
        TimerManager.RemoveTimer(_CallBack: OnTimer);
        TimerManager.AddTimer(1,OnTimer);
        // Clears handlers from earlier InitData calls so each click runs only the handler added
        // below.
        mClickBtn.onClick.RemoveAllListeners();

        // Fills the text once right away so the slot is correct before the timer's first call.
        OnTimer();
        switch (_State)
        { 
            case 0:
                mInnerIcon.gameObject.SetActive(true);
                SetInnerIcon();
                break;
            case 1:
                mInnerIcon.gameObject.SetActive(true);
                SetInnerIcon();
                break;
            case 2:
                mAddEffectObj.SetActive(true);
                break;
        }
        if (_State != 2)
        {
            if (mItemData == null)
            {
                // Empty slot: the caller gets true for a permanent slot and false for a temporary
                // one, plus the slot's world position.
                mClickBtn.onClick.AddListener(() =>
                {
                    _ClickCallBack(mState == 0, this.transform.position);
                });
            }
            else
            {
                
                mClickBtn.onClick.AddListener(() =>
                {
                    // Occupied slot: a click offers to finish the upgrade for gold ingots, and a
                    // short balance shows the not-enough prompt instead.
                    int mUpgradeNeedGoldIngot = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mItemData.SID, true);
                    
                    if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, mUpgradeNeedGoldIngot))
                    {
                        GameUtils.ShowNoEnoughRmb();
                        return;
                    }

                    var _BuildingAreaItemData = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(mItemData.SID);

                    PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp2", mUpgradeNeedGoldIngot, Lang.get("BuildingUpgrade_Upgrade")), Lang.get("BuildingUpgrade_Upgrade"), "", delegate (object[] _Data) {
                        // Confirming finishes the upgrade directly; the last argument passes the
                        // item's end time, StartTime plus NeedTime.
                        BuildingManager.Inst.FinishUpgrade(_BuildingAreaItemData.BuildingAreaSID, _BuildingAreaItemData.BuildingItemData.SID, BuildingUpgradeType.DirectlyFinish);
                    }, null, (long)(mItemData.StartTime + mItemData.NeedTime));
                });

            }
        }
        else
        {
            mClickBtn.onClick.AddListener(() =>
            {
                // The prompt names the next VIP config id that allows another building queue, and
                // confirming opens the recharge guide.
                VipConfig _Conf = VIPModel.Inst.GetNextCanAddBuildingVipConfig();
                PopViewManager.Instance.ShowConfirmView(Lang.get("Vip_Tip16", _Conf.id), "", "", delegate (object[] _Data) {
                    FunctionGuide.Instance.GuideRecharge(false);
                }, null);
            });
        }
    }

    private void SetInnerIcon()
    {
        mInnerIcon.LoadImage(
             mItemData == null ? mIdleInnerIconPath :
             mInQueueInnerIconPath);
    }

    void OnTimer()
    {
        switch (mState)
        {
            case 0:
                if (mItemData == null)
                {
                    mWriting.text = "";

                }
                else
                {
                    mWriting.text = GameUtils.ConvertSecondSTo_h_m_s(mItemData.LeftTime);
                }
                break;
            case 1:
                if (mItemData == null)
                {
                    mWriting.text = GameUtils.ConvertSecondSTo_h_m_s(mTempQueueItemData.LeftTime);
                    // Fraction of time left, for example 30 of 120 seconds gives 0.25, so the fill
                    // shrinks as time runs out.
                    mTempSliderIcon.fillAmount = (float) mTempQueueItemData.LeftTime/(float) mTempQueueItemData.NeedTime;

                }
                else
                {
                    mWriting.text = GameUtils.ConvertSecondSTo_h_m_s(mItemData.LeftTime);

                    // The text follows the building's remaining time while the slider still
                    // follows the temporary queue's.
                    mTempSliderIcon.fillAmount = (float)mTempQueueItemData.LeftTime / (float)mTempQueueItemData.NeedTime;

                }
                break;
            case 2:
                mWriting.text = "";
                break;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unregistering stops TimerManager from calling OnTimer after this object is destroyed.
        TimerManager.RemoveTimer(_CallBack: OnTimer);
    }
}

/*
 * Drives the floating label over one city building area: its name and level, a lock or unlock
 * hint, a function bubble, an upgrade countdown bar and the harvest state of resource buildings.
 * Init binds the item to a MajorCityBuildingItemData. That data also holds the scene objects this
 * item loads lazily from the pool and switches on and off: lock and unlock effects, the self
 * effect, the upgrade animation model, and the full and normal harvest states. RefreshInfo derives
 * a BuildingAreaState, and SetBuildingState applies it to the label and to those scene objects.
 * StartCountDown and EndCoutnDown bracket a TimerManager callback that updates the bar, and
 * OnDestroy detaches the timers and the global event registered in Init.
 */
using UnityEngine;
using YoukiaUnity.GUI.AorUI.Components;
using UnityEngine.UI;
using YoukiaUnity.App;
using Spine.Unity;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;

public class MainGameBuildingShowItem : MonoSwitch
{
    #region Field
	//建筑信息节点
	private GameObject mActiveNode;

	/// <summary>
	/// The normal name label; mBuildingClickName mirrors its text and is shown instead while the
	/// building is selected (see SwitchClickShow).
	/// </summary>
	private Text mBuildingName;
	private Text mBuildingClickName;
	private Text mBuildingLV;
    private Image BG;

	/// <summary>
	/// Shown only between StartCountDown and EndCoutnDown; its LoadedBytes takes a 0 to 100
	/// percentage.
	/// </summary>
	private ProgressBarHandler mBarHandler;
	private Text mCountDown;

	private BuildingItemData mBuildingItemData;

	/// <summary>
	/// Holds the area's scene-side objects (effects, models, harvest states), which this item reads
	/// and replaces.
	/// </summary>
	private MajorCityBuildingItemData mMajorItemData;

	/// <summary>
	/// Set by StartCountDown and read on every tick by UpgradeOnTimer, so StartCountDown must run
	/// before that callback fires.
	/// </summary>
	private MSGQueueItemData mUpgradeData;

	//建筑状态节点
	private GameObject mBuildingStateHint;
	private GameObject mBuildingStateLock;
	private GameObject mBuildingStateUnlock;
    private AorButton mBuildingStateUnlockBtn;
    /// <summary>
    /// The function bubble; which kind it shows is chosen in InitBuildingBubble.
    /// </summary>
    private RedPointPref mBuildingBubble;

    private AorUIManager mUIManager;

    /// <summary>
    /// Static, so one value is shared by every instance of this item.
    /// </summary>
    public static MainSceneView MainSceneView;
    public static RectTransform SubFloatLayer;

    /// <summary>
    /// Read by OnHarvestBtnCallBack to decide how many harvest units fly.
    /// </summary>
    private int hasOutputTime = 0;   //建筑已经产出的静态资源


    #endregion

    #region Unity Life Circle

    /// <summary>
    /// Finds every child by a fixed hierarchy path, so the prefab must contain each named node, an
    /// AorButton on "UnLock" and a FloatingItemHandler on this object; a renamed node fails here.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        mUIManager = YKApplication.Instance.GetManager<AorUIManager>();

        mActiveNode = transform.Find("ActiveNode").gameObject;

        mBuildingName = mActiveNode.transform.Find("Name/Writing").GetComponent<Text>();
        mBuildingClickName = mActiveNode.transform.Find("ClickName/Writing").GetComponent<Text>();
        mBuildingLV = mActiveNode.transform.Find("Name/LV/Writing").GetComponent<Text>();
        BG = mActiveNode.transform.Find("Name/BG").GetComponent<Image>();

        mBarHandler = mActiveNode.transform.Find("BuildingUpgradeBar").GetComponent<ProgressBarHandler>();
        mCountDown = mActiveNode.transform.Find("BuildingUpgradeBar/CountDown/Writing").GetComponent<Text>();

        mBuildingStateHint = mActiveNode.transform.Find("BuildingStateHint").gameObject;
        mBuildingStateLock = mBuildingStateHint.transform.Find("Lock").gameObject;
        mBuildingStateUnlock = mBuildingStateHint.transform.Find("UnLock").gameObject;
        mBuildingStateUnlockBtn = mBuildingStateUnlock.transform.GetComponent<AorButton>();
        mBuildingBubble = mActiveNode.transform.Find("BuildingFunctionHint").GetComponent<RedPointPref>();

        mBuildingStateUnlockBtn.onClick.AddListener(OnStateHintClick);
        FloatingItemHandler itemHandler = this.transform.GetComponent<FloatingItemHandler>();
        // The floating handler's visibility events toggle the whole ActiveNode, hiding all labels
        // while the item is off screen; the activeSelf checks skip redundant SetActive calls.
        itemHandler.onVisible.AddListener((_Return) =>
        {
            if (!this.mActiveNode.activeSelf)
                this.mActiveNode.SetActive(true);
        });
        itemHandler.onInvisible.AddListener((_Return) =>
        {
            if (this.mActiveNode.activeSelf)
                this.mActiveNode.SetActive(false);
        });
    }

    #endregion

    #region Public Member


    /// <summary>
    /// Binds the data, shows the item and rebuilds the bubble; Init is expected before RefreshInfo
    /// or StartCountDown, which read the data fields it sets.
    /// </summary>
    public void Init(MajorCityBuildingItemData _MajorBuildingItemData)
    {
        mMajorItemData = _MajorBuildingItemData;
        mBuildingItemData = _MajorBuildingItemData.BuildingAreaItemData.BuildingItemData;
        gameObject.SetActive(true);
        // Only resource buildings and empty areas get the harvest-state check.
        if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)(int)mBuildingItemData.SID) || mMajorItemData.BuildingAreaItemData.IsEmptyArea()) //资源类，收获按钮存在
        {
            
            // Hands OnShowHarvest to TimerManager with a value of 1; OnDestroy removes it by the
            // same delegate.
            TimerManager.AddTimer(1, OnShowHarvest);

        }

        InitBuildingBubble();

        // Subscribed here and removed in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CancelBuild, CancleBuildingBubbleEvent);
    }

    public void OnHarvestBtn()
    {

        mBuildingBubble.OnResBuildingHarvest(false);
     
    }

    public void OnJustShowHarvetFly(int _ResHasOutPutTime)
    {
        mBuildingBubble.OnJustShowHarvestFly(_ResHasOutPutTime);
    }
    /// <summary>
    /// _Args[0] is a building SID and _Args[1] a condition type, both parsed from their string
    /// form. The bubble is rebuilt only when the SID is this building's, it is a resource building
    /// and the type is 1.
    /// </summary>
    private void InitBuildingBubbleEvent(params object[] _Args)
    {
        long SID = long.Parse(_Args[0].ToString());
        var conditionType = int.Parse(_Args[1].ToString());
        if (mBuildingItemData.SID == SID && BuildingManager.Inst.IsResourceBuilding((BuildingSID)SID) && conditionType == 1)
        {
            InitBuildingBubble();
        }
    }

    /// <summary>
    /// _Args[0] is compared with the area SID, not the building SID; a match resets the bubble to
    /// RedPointType.None.
    /// </summary>
    private void CancleBuildingBubbleEvent(params object[] _Args)
    {
        long SID = long.Parse(_Args[0].ToString());
        if (SID == mMajorItemData.BuildingAreaItemData.BuildingAreaSID)
        {
            mBuildingBubble.Init(RedPointType.None);
        }

    }
    /// <summary>
    /// Picks the bubble from the building SID. Each functional building in the switch gets its own
    /// RedPointType and returns, and Mintage uses the data-driven init. Anything else falls through
    /// to the resource check. SID -1 leaves the bubble untouched. Example: Altar maps to
    /// BuildingBubble_Altar, while TimberYard is not in the switch and reaches the resource branch.
    /// </summary>
    public void InitBuildingBubble()
    {
        long SID = mMajorItemData.BuildingAreaItemData.BuildingItemData.SID;
        if (SID != -1)
        {
            BuildingSID type = (BuildingSID)SID;
            switch (type)
            {
                case BuildingSID.DefensiveWall:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_DefensiveWall);
                    return;
                case BuildingSID.Altar:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Altar);
                    return;
                case BuildingSID.MarketPlace:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Market);
                    return;
                case BuildingSID.Barrack:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Barrack);
                    return;
                case BuildingSID.Invalides:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Invalides);
                    return;
                case BuildingSID.StrategyAcademy:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Strategy);
                    return;
                case BuildingSID.TechnologyAcademy:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Technology);
                    return;
                case BuildingSID.Armoury:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Armament);
                    return;
                case BuildingSID.WineShop:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_WineShop);
                    return;
                case BuildingSID.Mintage:
                    mBuildingBubble.InitBuildingBubbleMintage(mMajorItemData.BuildingAreaItemData.BuildingItemData);
                    return;
                case BuildingSID.LordMansion:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_LordMansion);
                    return;
                case BuildingSID.BlackMarket:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_TreasureMaterial);
                    return;
                case BuildingSID.Treasury:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Treasury);
                    return;
                case BuildingSID.WareHouse:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_WareHouse);
                    return;
                case BuildingSID.WeaponFactory:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_WeaponFactory);
                    return;

            }
            // TimberYard and SilverMine get the resource bubble even if IsResourceBuilding does
            // not accept them.
            if (BuildingManager.Inst.IsResourceBuilding(type) || type == BuildingSID.TimberYard || type == BuildingSID.SilverMine)
            {
                mBuildingBubble.InitBuildingBubbleResource(mMajorItemData.BuildingAreaItemData.BuildingItemData);
            }
        }
    }
    /// <summary>
    /// Two rule sets apply. If the area config needs building: not buildable gives UnOpen;
    /// otherwise unlocking in progress is checked before unlocked, so it wins. Otherwise an
    /// unlocked building returns Unlock first, an unlockable one is IsInUnLocking or Lock, and
    /// anything else is UnOpen.
    /// </summary>
    private BuildingAreaState JudgeBuildingAreaState()
    {
        if (mMajorItemData.BuildingAreaItemData.BaseConfig.IsNeedBuild)//需要建造
        {
            if (!mMajorItemData.BuildingAreaItemData.IsCanBuild())
            {
                return BuildingAreaState.UnOpen;
            }
            else if (mMajorItemData.BuildingAreaItemData.BuildingItemData.IsInUnlock())
            {
                return BuildingAreaState.IsInUnLocking;
            }
            else if (mMajorItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
            {
                return BuildingAreaState.Unlock;
            }
            else
            {
                return BuildingAreaState.Lock;
            }
        }
        else
        {
            if (mBuildingItemData.IsUnLock())
            {
                return BuildingAreaState.Unlock;
            }
            else if (mBuildingItemData.IsCanUnlock())
            {
                if (mBuildingItemData.IsInUnlock())
                {
                    return BuildingAreaState.IsInUnLocking;
                }
                else
                {
                    return BuildingAreaState.Lock;
                }
            }
            else
            {
                return BuildingAreaState.UnOpen;
            }
        }
    }

    /// <summary>
    /// For an empty area in UnOpen or Lock, the item is hidden and only a scene effect shows.
    /// UnOpen shows the lock effect and hides the unlock one; Lock does the reverse. Each effect is
    /// loaded once, chosen by inner or outer city and day or night, then stored on mMajorItemData;
    /// later calls only reactivate it.
    /// </summary>
    private void SetBuildingState(BuildingAreaState _BuildingState)
    {
        string path = "";
        if (mMajorItemData.BuildingAreaItemData.IsEmptyArea())
        {
            if (_BuildingState == BuildingAreaState.UnOpen || _BuildingState == BuildingAreaState.Lock)
            {
                switch (_BuildingState)
                {
                    case BuildingAreaState.UnOpen:
                        gameObject.SetActive(false);

                        if (mMajorItemData.BuildingShowUnlockEffect != null)
                        {
                            mMajorItemData.BuildingShowUnlockEffect.SetActive(false);
                        }
                        if (mMajorItemData.BuildingShowLockEffect == null)
                        {
                            if (BuildingManager.Inst.IsInnerResouceBuilding(mMajorItemData.BuildingAreaItemData.BuildingAreaSID))
                            {
                                path = MainGameController.CurSceneNight ? Def.BuildingInnerCityLockEffectPath_Night : Def.BuildingInnerCityLockEffectPath_Day;
                            }
                            else
                            {
                                path = MainGameController.CurSceneNight ? Def.BuildingOutterCityLockEffectPath_Night : Def.BuildingOutterCityLockEffectPath_Day;
                            }
                            // If this item was destroyed before the async load completes (Unity's
                            // == treats a destroyed object as null), the loaded effect is
                            // destroyed instead of being attached.
                            AorUIAssetLoader.LoadPrefabFromPool(path, (_LoadEffect) =>
                            {
                                if (this == null || _LoadEffect == null)
                                {
                                    if (_LoadEffect != null)
                                    {
                                        GameObject.Destroy(_LoadEffect);
                                    }
                                    return;
                                }

                                mMajorItemData.BuildingShowLockEffect = _LoadEffect;
                                // Parented with worldPositionStays false, so the effect takes the
                                // building model's local frame.
                                mMajorItemData.BuildingShowLockEffect.transform.SetParent(mMajorItemData.BuildingParentShowModel, false);
                            });
                        }
                        else
                        {
                            mMajorItemData.BuildingShowLockEffect.SetActive(true);
                        }


                        break;
                    case BuildingAreaState.Lock:

                        gameObject.SetActive(false);
                        if (mMajorItemData.BuildingShowLockEffect != null)
                        {
                            mMajorItemData.BuildingShowLockEffect.SetActive(false);
                        }
                        if (mMajorItemData.BuildingShowUnlockEffect == null)
                        {

                            if (BuildingManager.Inst.IsInnerResouceBuilding(mMajorItemData.BuildingAreaItemData.BuildingAreaSID))
                            {
                                path = MainGameController.CurSceneNight ? Def.BuildingInnerCityUnlockEffectPath_Night : Def.BuildingInnerCityUnlockEffectPath_Day;
                            }
                            else
                            {
                                path = MainGameController.CurSceneNight ? Def.BuildingOutterCityUnlockEffectPath_Night : Def.BuildingOutterCityUnlockEffectPath_Day;
                            }
                            AorUIAssetLoader.LoadPrefabFromPool(path, (_LoadEffect) =>
                            {
                                if (this == null || _LoadEffect == null)
                                {
                                    if (_LoadEffect != null)
                                    {
                                        GameObject.Destroy(_LoadEffect);
                                    }
                                    return;
                                }
                                mMajorItemData.BuildingShowUnlockEffect = _LoadEffect;
                                mMajorItemData.BuildingShowUnlockEffect.transform.SetParent(mMajorItemData.BuildingParentShowModel, false);

                            });
                        }
                        else
                        {
                            mMajorItemData.BuildingShowUnlockEffect.SetActive(true);
                        }


                        break;
                }
                return;
            }
        }
        // Every other case lands here, and any lock or unlock effect from an empty-area state is
        // destroyed before the label is set up.
        if (mMajorItemData.BuildingShowUnlockEffect != null)
        {
            GameObject.Destroy(mMajorItemData.BuildingShowUnlockEffect);
        }

        if (mMajorItemData.BuildingShowLockEffect != null)
        {
            GameObject.Destroy(mMajorItemData.BuildingShowLockEffect);
        }
        // UnOpen shows the Lock hint, and Lock shows the UnLock button that opens the function
        // circle. IsInUnLocking shows neither. Only Unlock shows the level and turns the self
        // effect on.
        switch (_BuildingState)
        {
            case BuildingAreaState.UnOpen:
                mBuildingLV.transform.parent.gameObject.SetActive(false);
                SetBuildingState(true, false);
                SetSelfEffectState(false);


                break;
            case BuildingAreaState.Lock:
                mBuildingLV.transform.parent.gameObject.SetActive(false);
                SetBuildingState(false, true);
                SetSelfEffectState(false);

                break;
            case BuildingAreaState.IsInUnLocking:
                mBuildingLV.transform.parent.gameObject.SetActive(false);
                SetBuildingState(false, false);
                SetSelfEffectState(false);

                break;
            case BuildingAreaState.Unlock:
                mBuildingLV.transform.parent.gameObject.SetActive(true);
                SetBuildingState(false, false);
                SetSelfEffectState(true);


                break;
            default:
                break;
        }

        // The item is shown again here, since the empty-area branch or an earlier call may have
        // hidden it.
        gameObject.SetActive(true);
        SetBuldingModelstate(_BuildingState);
    }

    /// <summary>
    /// _IsShowLock drives the "Lock" child and _IsShowUnlock the "UnLock" button child.
    /// </summary>
    private void SetBuildingState(bool _IsShowLock, bool _IsShowUnlock)
    {
        mBuildingStateLock.gameObject.SetActive(_IsShowLock);
        mBuildingStateUnlock.gameObject.SetActive(_IsShowUnlock);
    }

    private void SetSelfAnimationState(bool _IsEnable)
    {

    }

    /// <summary>
    /// Applies only to buildings with a dedicated effect. The effect is loaded once and kept on
    /// mMajorItemData; later calls just toggle it.
    /// </summary>
    private void SetSelfEffectState(bool _IsEnable)
    {
        if (GameUtils.IsHasSelfEffectBuilding((BuildingSID)mMajorItemData.BuildingAreaItemData.BuildingItemData.SID))
        {

            if (mMajorItemData.SelfEffect == null)
            {
                AorUIAssetLoader.LoadPrefabFromPool(GameUtils.GetBuildingEffectAddress((BuildingSID)mMajorItemData.BuildingAreaItemData.BuildingItemData.SID), (go) =>
                {
                    // The item, its data or the parent model may be gone when the load completes,
                    // and the instance is then destroyed.
                    if (this == null || mMajorItemData == null || mMajorItemData.BuildingParentShowModel == null)
                    {
                        GameObject.Destroy(go);
                        return;
                    }
                    go.transform.SetParent(mMajorItemData.BuildingParentShowModel.transform, false);
                    mMajorItemData.SelfEffect = go;
                    // Uses the _IsEnable value captured when the load was requested.
                    mMajorItemData.SelfEffect.SetActive(_IsEnable);


                });
            }
            else
            {
                mMajorItemData.SelfEffect.SetActive(_IsEnable);
            }
        }
    }


    private void SetBuldingModelstate(BuildingAreaState _BuildingState)
    {



    }

    /// <summary>
    /// True only for the four out-of-city types listed in IsOutCityBuilding, and only while UnOpen
    /// or Lock.
    /// </summary>
    private bool IsNotShowModelResourceBuilding(BuildingAreaState _BuildingState)
    {
        if (IsOutCityBuilding((BuildingSID)mMajorItemData.BuildingAreaItemData.BuildingItemData.SID))
        {
            if (_BuildingState == BuildingAreaState.UnOpen || _BuildingState == BuildingAreaState.Lock)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Cropland, sawmill, stone pit and iron mine buildings count as out-of-city.
    /// </summary>
    private bool IsOutCityBuilding(BuildingSID _BuildingType)
    {
        if (BuildingManager.Inst.IsCroplandBuilding(_BuildingType) ||
            BuildingManager.Inst.IsSawmillBuilding(_BuildingType) ||
             BuildingManager.Inst.IsStonePitBuilding(_BuildingType) ||
              BuildingManager.Inst.IsIronMineBuilding(_BuildingType))
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// RefreshInfo runs this after SetBuildingState, so interactive buildings lose the level label
    /// even when the Unlock state has just shown it.
    /// </summary>
    private void SetInteractiveBuilding()
    {
        if (BuildingManager.Inst.IsInteractiveBuilding((BuildingSID)mBuildingItemData.SID))
        {
            mBuildingLV.transform.parent.gameObject.SetActive(false);
        }
    }

    private void SetActiveItemAndModel(bool _IsActive)
    {
    }

    /// <summary>
    /// Clicking the UnLock hint broadcasts OpenCircleFunctionn with this area's SID and true.
    /// </summary>
    private void OnStateHintClick()
    {
        YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.OpenCircleFunctionn, mMajorItemData.BuildingAreaItemData.BuildingAreaSID, true);
    }

    /// <summary>
    /// Fly count is hasOutputTime / 50 in integer division, capped at 15 and raised to 3 when below
    /// 1. Example: 1000 gives 20, capped to 15; 120 gives 2; 30 gives 0, becoming 3. StartCoroutine
    /// by string needs a coroutine method named FlyHarvestUnit on this component.
    /// </summary>
    private void OnHarvestBtnCallBack()
    {
        int hasTimesForFly = hasOutputTime / 50;
        if (hasTimesForFly > 15)
        {
            hasTimesForFly = 15;
        }
        if (hasTimesForFly < 1)
        {
            hasTimesForFly = 3;
        }
        StartCoroutine("FlyHarvestUnit", hasTimesForFly);


    }
    /// <summary>
    /// Acts only when both harvest state objects exist, the building is unlocked and it is not a
    /// house building; otherwise the states are left as they are.
    /// </summary>
    private void OnShowHarvest()
    {

        if (mMajorItemData.ResourceBuildingFullState != null && mMajorItemData.ResourceBuildingNormalState != null && mBuildingItemData.IsUnLock() && !BuildingManager.Inst.IsHouseBuilding((BuildingSID)mBuildingItemData.SID))
        {
            // Counted as full once 30% of the empty-to-full time has passed since output started.
            // Example: full after 3600 s means the full state shows from 1080 s on.
            if (TimeKit.GetSecondTime() - mBuildingItemData.OutputStartTime >= mBuildingItemData.GetNullToFullOutputTime() * 0.3)    //需要等建造好几分钟后再检测产量状态
            {
                // The activeSelf guards keep repeated timer ticks from calling SetActive when
                // nothing changes.
                if (!mMajorItemData.ResourceBuildingFullState.activeSelf)
                {
                    mMajorItemData.ResourceBuildingFullState.SetActive(true);
                }
                if (mMajorItemData.ResourceBuildingNormalState.activeSelf)
                {
                    mMajorItemData.ResourceBuildingNormalState.SetActive(false);
                }
            }
            else
            {
                if (mMajorItemData.ResourceBuildingFullState.activeSelf)
                {
                    mMajorItemData.ResourceBuildingFullState.SetActive(false);
                }
                if (!mMajorItemData.ResourceBuildingNormalState.activeSelf)
                {
                    mMajorItemData.ResourceBuildingNormalState.SetActive(true);
                }
            }
        }

    }
    #endregion

    #region Function Menber

    /// <summary>
    /// Rebuilds the label from the building data and re-applies the area state; SwitchClickShow
    /// also calls it to restore the normal display.
    /// </summary>
    public void RefreshInfo()
    {
        gameObject.SetActive(true);

        mBuildingName.text = mBuildingItemData.GetName();
        mBuildingClickName.text = mBuildingName.text;
        mBuildingLV.text = mBuildingItemData.LV.ToString();
        // Resize bg
            mBuildingLV.fontSize = 18;
            mBuildingName.fontSize = 18;
            mBuildingClickName.fontSize = 18;
        // Only the height changes to 43; the current width is kept.
        BG.GetComponent<RectTransform>().sizeDelta = new Vector2(BG.GetComponent<RectTransform>().sizeDelta.x, 43);
            mBuildingName.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 50);
            mBuildingName.horizontalOverflow = HorizontalWrapMode.Wrap;



        // The state goes first so SetInteractiveBuilding can override the level visibility it
        // sets.
        SetBuildingState(JudgeBuildingAreaState());

        SetInteractiveBuilding();
    }

    //开启倒计时
    public void StartCountDown(MSGQueueItemData _MSGQueueItemData, Transform _UpgradeAnimationNode)
    {
        // Stored before the immediate first tick below, which reads it.
        mUpgradeData = _MSGQueueItemData;
        mBarHandler.gameObject.SetActive(true);
        string path = mBuildingItemData.GetUpgradeAnimation();
        // Loads a model only if the area has none. The callback still destroys any model that
        // appeared in the meantime, so only one stays.
        if (mMajorItemData.UpgradeAnimationModel == null)
        {
            AorUIAssetLoader.LoadPrefabFromPool(path, (go) =>
            {
                if (this == null)
                {
                    GameObject.Destroy(go);
                    return;
                }

                // When _UpgradeAnimationNode is null, the instance is stored without being
                // parented or having its animation set.
                if (_UpgradeAnimationNode != null)
                {
                    Animation anim = go.GetComponentInChildren<Animation>();
                    anim.playAutomatically = false;

                    // The queue entry is fetched again when the load completes; if the upgrade is
                    // no longer queued, the instance is discarded.
                    MSGQueueItemData data = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemData.SID, MSGQueueType.BuildingUpgrade);
                    if (data == null)
                    {
                        GameObject.Destroy(go);
                        return;
                    }
                    int iSpendTime = data.SpendTime;
                    // A SpendTime of 2 or more plays only "loop"; a smaller value plays "Take 001"
                    // first and queues "loop" after it. Example: 0 plays the intro then the loop;
                    // 5 plays the loop only.
                    if (iSpendTime >= 2.0f)      //上次打开游戏时间离建造结束时间超过2秒。播放loop动画
                    {
                        anim.Play("loop");
                    }
                    else
                    {
                        anim.PlayQueued("Take 001", QueueMode.PlayNow);
                        anim.PlayQueued("loop");
                    }

                    go.transform.SetParent(mMajorItemData.BuildingParentShowModel, false);
                    // At night, materials whose name contains that text get _Lighting 0.6;
                    // renderer.material gives each renderer its own material instance.
                    if (MainGameController.CurSceneNight)
                    {
                        MeshRenderer[] _Renderers = go.GetComponentsInChildren<MeshRenderer>();
                        for (int i = 0; i < _Renderers.Length; ++i)
                        {
                            if (_Renderers[i].material.name.Contains("Dawei_objectDawei"))
                            {
                                _Renderers[i].material.SetFloat("_Lighting", 0.6f);
                            }
                        }
                    }
                }
                if (mMajorItemData.UpgradeAnimationModel != null)
                {
                    GameObject.Destroy(mMajorItemData.UpgradeAnimationModel);
                    mMajorItemData.UpgradeAnimationModel = null;
                }

                mMajorItemData.UpgradeAnimationModel = go;
            });
        }

        // Called once right away so the text and bar are filled before the first timer tick.
        this.UpgradeOnTimer();
        TimerManager.AddTimer(1.0f, UpgradeOnTimer);
    }

    /// <summary>
    /// Returns the first original clip in the override controller whose name equals _ClipName, or
    /// null when none matches.
    /// </summary>
    private AnimationClip FindAnimationClipOfName(AnimatorOverrideController _AnimOverrideController, string _ClipName)
    {
        AnimationClipPair[] _ClipPairs = _AnimOverrideController.clips;
        foreach (AnimationClipPair _Pair in _ClipPairs)
        {
            if (_Pair.originalClip.name == _ClipName)
            {
                return _Pair.originalClip;
            }
        }
        return null;
    }

    //结束倒计时
    public void EndCoutnDown()
    {
        // Does nothing without a bar. Otherwise it hides the bar, destroys the upgrade model and
        // removes the tick, which lets UpgradeOnTimer end its own countdown.
        if (mBarHandler == null)
        {
            return;
        }

        mBarHandler.gameObject.SetActive(false);

        if (mMajorItemData.UpgradeAnimationModel != null)
        {
            GameObject.Destroy(mMajorItemData.UpgradeAnimationModel);
            mMajorItemData.UpgradeAnimationModel = null;
        }

        TimerManager.RemoveTimer(UpgradeOnTimer);
    }

    //倒计时事件
    private void UpgradeOnTimer()
    {
        // The countdown text is written before the bar null check, so it updates even without a
        // bar.
        mCountDown.text = GameUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);

        if (mBarHandler == null)
        {
            return;
        }

        // Percent done. Example: LeftTime 30 of OriginNeedTime 120 gives (1 − 0.25) × 100 = 75;
        // the float cast avoids integer division.
        mBarHandler.LoadedBytes = (1 - (mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime)) * 100;
        // Reaching zero ends the countdown, which also removes this callback from TimerManager.
        if (mUpgradeData.LeftTime <= 0)
        {
            EndCoutnDown();
        }
    }
    /// <summary>
    /// Selected hides the normal name and level and shows the click name. Deselected hides the
    /// click name, shows the normal name and calls RefreshInfo to restore level and state nodes.
    /// </summary>
    public void SwitchClickShow(bool _IsClick)
    {
        mBuildingClickName.transform.parent.gameObject.SetActive(_IsClick);
        mBuildingName.transform.parent.gameObject.SetActive(!_IsClick);
        if (_IsClick)
            mBuildingLV.transform.parent.gameObject.SetActive(!_IsClick);
        else RefreshInfo(); // 恢复持续显示的异常显示
    }

    public void SetClickNameShowOffset(int[] _ShowOffset)
    {
        // _ShowOffset[0] and _ShowOffset[1] become the x and y of the click-name anchored
        // position, so the array needs at least two entries.
        mBuildingClickName.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(_ShowOffset[0], _ShowOffset[1]);
    }
    #endregion


    protected override void OnDestroy()
    {
        // Removes both timer callbacks and the CancelBuild listener so none of them runs against a
        // destroyed item.
        TimerManager.RemoveTimer(UpgradeOnTimer);
        TimerManager.RemoveTimer(OnShowHarvest);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CancelBuild, CancleBuildingBubbleEvent);
        base.OnDestroy();
    }


}

/*
 * Shows a ring of up to five action buttons floating over a clicked city building, or opens a
 * window straight away for some building types. PassClickEvent is the entry point. It stores the
 * clicked building's data and then does one of four things: opens a view, shows a floating message
 * for a locked building, closes the ring on a repeat click, or calls RefreshBtnS to set up the
 * buttons and ShowFuncitonCircle to anchor and animate the ring in. PassClickEvent fills the
 * fields mMajorCityItemData, mBuildingSID and mBuildingItemData, which the button handlers, the
 * three global-event handlers and OnUpdate all read. Closing goes through HideFunctionCircle,
 * which tweens the ring out when it is visible or runs the caller's callback at once when it is
 * not. Initialization caches the child references, hides the object and subscribes three global
 * events, and OnDestroy removes them.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.Audio;
using YoukiaUnity.GUI.AorUI.Components;
using DG.Tweening;
using YoukiaCore;

public class BuildingCircleSelect : MonoSwitch
{
    /// <summary>
    /// Each of the five slots has a button, a main label "Writing", an upper label "UpWriting" and
    /// an icon, all found by child name in Initialization. In RefreshBtnS, slot 1 is the link-role
    /// button, slots 2 and 3 hold speed-up, upgrade or WineShop tab actions, and slot 5 opens the
    /// building's own function.
    /// </summary>
    AorButton mBtn_1;
    UnityEngine.UI.Text mBtn_1Writing;
    UnityEngine.UI.Text mBtn_1UpWriting;
    AorRawImage mBtn_1Icon;

    AorButton mBtn_2;
    UnityEngine.UI.Text mBtn_2Writing;
    UnityEngine.UI.Text mBtn_2UpWriting;
    AorRawImage mBtn_2Icon;

    AorButton mBtn_3;
    UnityEngine.UI.Text mBtn_3Writing;
    UnityEngine.UI.Text mBtn_3UpWriting;
    AorRawImage mBtn_3Icon;

    AorButton mBtn_4;
    UnityEngine.UI.Text mBtn_4Writing;
    UnityEngine.UI.Text mBtn_4UpWriting;
    AorRawImage mBtn_4Icon;

    AorButton mBtn_5;
    UnityEngine.UI.Text mBtn_5Writing;
    UnityEngine.UI.Text mBtn_5UpWriting;
    AorRawImage mBtn_5Icon;

    /// <summary>
    /// RefreshBtnS never activates slot 4, but the hide tween still scales it. The background's
    /// alpha is faded and its interactable flag is switched off for the length of each show or hide
    /// tween.
    /// </summary>
    CanvasGroup mBackGround;
    /// <summary>
    /// This is the parent of the button slots. GetActiveChildren walks its children for the show
    /// tween and the scale reset, and RefreshBtnS calls SetPosition on it after changing which
    /// slots are active.
    /// </summary>
    CircleLayout mCircleLayout;
    /// <summary>
    /// Fetched lazily on the first ShowFuncitonCircle and reused after that.
    /// </summary>
    FloatingItemHandler mFloatingHandler;

    /// <summary>
    /// Area SID of the latest click, written at the end of every PassClickEvent whatever branch
    /// ran. It drives the same-area toggle and is passed to the upgrade, link-role, info and
    /// item-speed views.
    /// </summary>
    long mSelectBuildingAreaSID;
    /// <summary>
    /// Building SID taken from the clicked area. It hides slot 1 for TimberYard and SilverMine,
    /// picks the resource-building graying in OnUpdate, and is the harvest argument for slot 5.
    /// </summary>
    long mBuildingSID;
    /// <summary>
    /// Data from the click before the current one, kept so CloseBeforeNameShow can switch that
    /// building's name display off.
    /// </summary>
    MajorCityBuildingItemData mBeforeMajorCityItemData;
    MajorCityBuildingItemData mMajorCityItemData;
    /// <summary>
    /// Supplied by the caller of PassClickEvent. It is run when a show or hide tween completes, or
    /// directly by HideFunctionCircle when the ring is already inactive, which also clears it.
    /// </summary>
    CallBack mCallBack;
    /// <summary>
    /// Building model looked up by mBuildingSID rather than taken from the click data. It supplies
    /// LinkRole, the SID for the upgrade-queue lookup and OutputStartTime for OnUpdate.
    /// </summary>
    BuildingItemData mBuildingItemData;

    public override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // The child paths are fixed as BtnS/Btn1 to Btn5, each with Writing, UpWriting and Icon.
        // If a child is renamed, Find returns null and the chained GetComponent call throws.
        mBtn_1 = transform.Find("BtnS/Btn1").GetComponent<AorButton>();
        mBtn_1Writing = mBtn_1.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>();
        mBtn_1UpWriting = mBtn_1.transform.Find("UpWriting").GetComponent<UnityEngine.UI.Text>();
        mBtn_1Icon = mBtn_1.transform.Find("Icon").GetComponent<AorRawImage>();
        mBtn_1Writing.fontSize = 18;
        mBtn_1UpWriting.fontSize = 18;

        mBtn_2 = transform.Find("BtnS/Btn2").GetComponent<AorButton>();
        mBtn_2Writing = mBtn_2.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>();
        mBtn_2UpWriting = mBtn_2.transform.Find("UpWriting").GetComponent<UnityEngine.UI.Text>();
        mBtn_2Icon = mBtn_2.transform.Find("Icon").GetComponent<AorRawImage>();
        mBtn_2Writing.fontSize = 18;
        mBtn_2UpWriting.fontSize = 18;

        mBtn_3 = transform.Find("BtnS/Btn3").GetComponent<AorButton>();
        mBtn_3Writing = mBtn_3.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>();
        mBtn_3UpWriting = mBtn_3.transform.Find("UpWriting").GetComponent<UnityEngine.UI.Text>();
        mBtn_3Icon = mBtn_3.transform.Find("Icon").GetComponent<AorRawImage>();
        mBtn_3Writing.fontSize = 18;
        mBtn_3UpWriting.fontSize = 18;

        mBtn_4 = transform.Find("BtnS/Btn4").GetComponent<AorButton>();
        mBtn_4Writing = mBtn_4.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>();
        mBtn_4UpWriting = mBtn_4.transform.Find("UpWriting").GetComponent<UnityEngine.UI.Text>();
        mBtn_4Icon = mBtn_4.transform.Find("Icon").GetComponent<AorRawImage>();
        mBtn_4Writing.fontSize = 18;
        mBtn_4UpWriting.fontSize = 18;

        mBtn_5 = transform.Find("BtnS/Btn5").GetComponent<AorButton>();
        mBtn_5Writing = mBtn_5.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>();
        mBtn_5UpWriting = mBtn_5.transform.Find("UpWriting").GetComponent<UnityEngine.UI.Text>();
        mBtn_5Icon = mBtn_5.transform.Find("Icon").GetComponent<AorRawImage>();
        mBtn_5Writing.fontSize = 18;
        mBtn_5UpWriting.fontSize = 18;


        mBackGround = transform.Find("BackGround").GetComponent<CanvasGroup>();
        mCircleLayout = transform.Find("BtnS").GetComponent<CircleLayout>();

        // The ring starts hidden and only becomes visible through ShowCircleEffect after a
        // building click.
        gameObject.SetActive(false);

        // The upgrade-timer event goes to RefreshBtnSEvent, which ignores its arguments. Queue
        // changes and the VIP free-speed event both go to RefreshBtnsEvent2, which reads argument
        // 0 as MSGQueueType and argument 1 as long, so both events must be dispatched with that
        // shape.
        YKApplication.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshBtnSEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshBtnsEvent2);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, RefreshBtnsEvent2);
    }

    /// <summary>
    /// Handles a click on a city building; the click data must carry BuildingAreaItemData with a
    /// BuildingItemData, and the caller's callback is stored for the next show or hide. Locked
    /// buildings never show the ring. A second click on the area already shown closes it. Altar,
    /// MarketPlace, Smithy, Mount and, with features off, WineShop open their window directly. All
    /// other buildings get the ring.
    /// </summary>
    public void PassClickEvent(MajorCityBuildingItemData _MajorCityBuildingData, CallBack _CallBack)
    {
        // Dispatched on every call before any branch runs.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.DisableEventSystem);
        mCallBack = _CallBack;
        // The old current data is moved to mBeforeMajorCityItemData before being replaced, so the
        // previous building stays reachable.
        mBeforeMajorCityItemData = mMajorCityItemData;
        mMajorCityItemData = _MajorCityBuildingData;
        BuildingItemData itemData = _MajorCityBuildingData.BuildingAreaItemData.BuildingItemData;
        mBuildingSID = itemData.SID;
        mBuildingItemData = BuildingManager.Inst.GetMatchBuildingModel(mBuildingSID);


        // This branch is for a building that is neither unlocked nor in the middle of unlocking.
        // If IsCanUnlock passes, the upgrade view opens so the player can unlock it. Otherwise a
        // floating message names the prerequisite building oooName and its level oLV, and a config
        // sound plays.
        if (!itemData.IsUnLock() && !itemData.IsInUnlock())
        {
            string oooName;
            int oLV;
            if (itemData.IsCanUnlock(out oooName, out oLV))
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, _MajorCityBuildingData.BuildingAreaSID);
                HideFunctionCircle(true);
                YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID, BuildingLocateType.UpgradeView);
            }
            else
            {
                string opName = Lang.get("BuildingUpgrade_PreBuildingRequest", oooName, oLV);
                HideFunctionCircle(true);
                PopViewManager.Instance.ShowFloatView(opName, 0.5f, 0);
                GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            }
        }
        else
        {
            // Clicking the same area while the ring is showing works as a toggle and closes it.
            if (gameObject.activeSelf && mSelectBuildingAreaSID == _MajorCityBuildingData.BuildingAreaSID)
            {
                HideFunctionCircle(true);
            }
            else
            {
                // The path is read once for the direct-open cases; a null or empty path plays no
                // sound.
                string audioPath = mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetCircleFunctionAudioPath();
                // The direct-open cases call HideFunctionCircle(false), which leaves
                // MainSceneView.IsMainSceneCanClick false while their window is open. The ring
                // cases set it to true in ShowFuncitonCircle.
                switch ((BuildingSID)_MajorCityBuildingData.BuildingAreaItemData.BuildingItemData.SID)
                {
                    case BuildingSID.Altar:
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.WorshipWindow);
                        if (!string.IsNullOrEmpty(audioPath))
                        {
                            YKApplication.Instance.GetManager<AudioManager>().PlaySound(audioPath);
                        }
                        HideFunctionCircle(false);
                        break;

                    case BuildingSID.MarketPlace:
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShopView);
                        if (!string.IsNullOrEmpty(audioPath))
                        {
                            YKApplication.Instance.GetManager<AudioManager>().PlaySound(audioPath);
                        }
                        HideFunctionCircle(false);
                        break;

                    case BuildingSID.Smithy:                        
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArtificeView);
                        if (!string.IsNullOrEmpty(audioPath))
                        {
                            YKApplication.Instance.GetManager<AudioManager>().PlaySound(audioPath);
                        }
                        HideFunctionCircle(false);
                        break;

                    case BuildingSID.WineShop:
                        
						// WineShop shows the ring only when both GM switches and the
						// TreasureLottery function are open. Otherwise it behaves like the
						// direct-open cases and opens the hero tab.
						if(PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_TreasureCard)
						   && PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure)
							&& FunctionModel.Instance.IsOpen(FUNCTION_ID.TreasureLottery)) {
							// The ring needs a collider to float over; without one nothing is
							// shown and the callback is kept for a later show or hide.
							if (_MajorCityBuildingData.BuildingPosReferCollider != null) {
								RefreshBtnS (_MajorCityBuildingData.BuildingAreaItemData.BuildingItemData.SID);
								ShowFuncitonCircle (_MajorCityBuildingData);
							}
						} else {
	                        WineShopModel.Instance.OpenPanel(WineShop_Tag.Hero);
	                        if (!string.IsNullOrEmpty(audioPath))
	                        {
	                            YKApplication.Instance.GetManager<AudioManager>().PlaySound(audioPath);
	                        }
	                        HideFunctionCircle(false);
						}
                        break;

                    case BuildingSID.Mount:
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MountShopView);
                        if (!string.IsNullOrEmpty(audioPath))
                        {
                            YKApplication.Instance.GetManager<AudioManager>().PlaySound(audioPath);
                        }
                        HideFunctionCircle(false);
                        break;

                    default:
                        // Same collider requirement as the WineShop ring case: with no collider,
                        // no buttons are set up and nothing appears.
                        if (_MajorCityBuildingData.BuildingPosReferCollider != null)
                        {
                            RefreshBtnS(_MajorCityBuildingData.BuildingAreaItemData.BuildingItemData.SID);
                            ShowFuncitonCircle(_MajorCityBuildingData);
                        }
                        break;
                }
            }
        }

        // Recorded after the branches, so the same-area test above compares against the previous
        // click's area.
        mSelectBuildingAreaSID = _MajorCityBuildingData.BuildingAreaSID;
    }

    /// <summary>
    /// A click on empty ground closes the ring and makes the main scene clickable again.
    /// </summary>
    public void PassClickNoThing()
    {
        HideFunctionCircle(true);
    }

    /// <summary>
    /// True only while the ring is active and anchored to the given area; a hidden ring returns
    /// false even for the stored area.
    /// </summary>
    public bool IsCurrentBuildingAndShow(long _BuildingAreaSID)
    {
        return _BuildingAreaSID == mSelectBuildingAreaSID && gameObject.activeSelf;
    }

    /// <summary>
    /// Rebuilds the buttons when an upgrade timer ends. It is ignored before the first click and
    /// while the ring is inactive in the hierarchy.
    /// </summary>
    void RefreshBtnSEvent(params object[] _Args)
    {
        if (mMajorCityItemData == null)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        RefreshBtnS(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID);

        // The hide tween leaves all five slots at scale 0.01, and the show tween only rescales
        // slots that were active when it started. A slot switched on by this refresh would stay
        // tiny without the reset.
        ResetShowCircleScale();
    }

    /// <summary>
    /// Reacts to queue changes and the VIP free-speed event only while the ring is visible in the
    /// hierarchy.
    /// </summary>
    void RefreshBtnsEvent2(params object[] _Args)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // A missing argument or a different type here throws before the null check below runs.
        MSGQueueType msgQueueType = (MSGQueueType)_Args[0];
        long uid = (long)_Args[1];

        if (mMajorCityItemData == null)
        {
            return;
        }

        // Since && binds tighter than ||, this matches either a BuildingUpgrade event whose uid
        // equals this building's SID, or any event whose queue type's integer value equals that
        // SID.
        if (msgQueueType == MSGQueueType.BuildingUpgrade && uid == mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID
            || (int)msgQueueType == mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID)
        {
            RefreshBtnS(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID);

            ResetShowCircleScale();
        }
    }

    /// <summary>
    /// Rebuilds every slot for a building SID. It clears listeners, sets up slot 1, hides slots 2
    /// to 5 and clears their upper labels, then lets the switch activate the slots that building
    /// needs. The switch keys on the argument, while slot 1 and the queue lookup use mBuildingSID
    /// and mBuildingItemData; in the normal flow all of these come from the same click.
    /// </summary>
    void RefreshBtnS(long _BuildingSID)
    {
        // Each refresh adds fresh listeners, so old ones must go first; otherwise one tap would
        // fire the handlers of every earlier refresh.
        mBtn_1.onClick.RemoveAllListeners();
        mBtn_2.onClick.RemoveAllListeners();
        mBtn_3.onClick.RemoveAllListeners();
        mBtn_4.onClick.RemoveAllListeners();
        mBtn_5.onClick.RemoveAllListeners();

        mBtn_1.gameObject.SetActive((mBuildingSID != (long)BuildingSID.TimberYard) && (mBuildingSID != (long)BuildingSID.SilverMine)); // 如果是木场铁矿屏蔽掉
        // The listener is added even when slot 1 is hidden. Like the other slot handlers, it
        // clears its own button's listeners after firing, so a second tap during the hide tween
        // does nothing.
        mBtn_1.onClick.AddListener(() => { OnLinkRoleBtn(); HideFunctionCircle(true); mBtn_1.onClick.RemoveAllListeners(); });
        // Uses the linked role's configured icon, or the fixed LinkRole texture when no role is
        // linked.
        if (mBuildingItemData.LinkRole != null)
        {
            mBtn_1Icon.LoadImage(mBuildingItemData.LinkRole.baseConfig.LinkIcon);
        }
        else
        {
            mBtn_1Icon.LoadImage("Textures/BuildingFunctionCircle/LinkRole");
        }

        // Everything but slot 1 starts hidden, so only the slots the switch turns on are seen and
        // picked up by GetActiveChildren.
        mBtn_2.gameObject.SetActive(false);
        mBtn_3.gameObject.SetActive(false);
        mBtn_4.gameObject.SetActive(false);
        mBtn_5.gameObject.SetActive(false);

        // Only SetBtnRmbUpgradeSpeed writes an upper label (the gold-ingot cost), so clearing them
        // here keeps a stale cost from showing on another building.
        mBtn_1UpWriting.text = "";
        mBtn_2UpWriting.text = "";
        mBtn_3UpWriting.text = "";
        mBtn_4UpWriting.text = "";
        mBtn_5UpWriting.text = "";

        // A non-null entry means this building has an upgrade in the queue. Then slot 2 gets the
        // gold-ingot speed-up and slot 3 the item speed-up if speed items exist. With no entry,
        // slot 3 offers an upgrade and slot 2 stays hidden.
        MSGQueueItemData queueData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemData.SID, MSGQueueType.BuildingUpgrade);

        switch ((BuildingSID)_BuildingSID)
        {
            // LordMansion shows its view button in slot 5 with no unlock check, unlike the later
            // building cases.
            case BuildingSID.LordMansion:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                
                mBtn_5.gameObject.SetActive(true);
                mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_LordMasion");
                mBtn_5.onClick.AddListener(() => {
                    // Sets the shared AorButton.IsDisableAllBtn flag before opening the view.
                    AorButton.IsDisableAllBtn = true;
                    HideFunctionCircle(true);
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.LordMansionView);
                });
                break;

            // From here to the default case, every building except WineShop follows one pattern.
            // The speed-up or upgrade slots come first, and slot 5 opens the building's view only
            // once the building is unlocked.
            case BuildingSID.WareHouse:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_WareHouse");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        WarehouseModel.Inst.OpenPanel();
                    });
                }
                break;
            // WineShop gets no upgrade or speed-up slots, only two shortcuts into WineShopModel
            // tabs.
            case BuildingSID.WineShop:
       
                mBtn_2.gameObject.SetActive(true);
                mBtn_2Writing.text = Lang.get("BuildingUpgradeBar_Barrack");
                mBtn_2Icon.LoadImage("Textures/BuildingFunctionCircle/WineShopBarrack");
                mBtn_2.onClick.AddListener(() =>
                {
                    AorButton.IsDisableAllBtn = true;
                    HideFunctionCircle(true);
                    WineShopModel.Instance.OpenPanel(WineShop_Tag.Hero);
                });

                mBtn_3.gameObject.SetActive(true);
                mBtn_3Writing.text = Lang.get("BuildingUpgradeBar_FindTreasure");
                mBtn_3Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());              
                mBtn_3.onClick.AddListener(() => {
                    AorButton.IsDisableAllBtn = true;
                    HideFunctionCircle(true);
                    // When the treasure function is closed, the button lock is lifted again before
                    // returning, so the UI is not left disabled.
                    if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.TreasureLottery, true))
                    {
                        AorButton.IsDisableAllBtn = false;
                        return;
                    }
                    WineShopModel.Instance.OpenPanel(WineShop_Tag.Treasure);
                });
                break;
            case BuildingSID.Barrack:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_Barrack");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        BarracksModel.Inst.OpenPanel();
                    });
                }
                break;
            case BuildingSID.Invalides:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_Invalides");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        InvalidesModel.Inst.OpenPanel();
                    });
                }
                break;
            case BuildingSID.TechnologyAcademy:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_TechnologyAcademy");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.TechnologyView);
                    });
                }
                break;
            case BuildingSID.StrategyAcademy:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_StrategyAcademy");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.StrategyView);
                    });
                }
                break;
            case BuildingSID.Armoury:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_Armoury");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmamentView);
                    });
                }
                break;
            case BuildingSID.DefensiveWall:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_DefensiveWall");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        CityDefenceModel.Instance.OpenPanel(CityDefenceTag.CityDefenceUpgrade);
                    });
                }
                break;
            case BuildingSID.Mintage:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_Mintage");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        // The SID is forwarded to MintageModel as a BuildingSID.
                        MintageModel.Instance.OpenPanel((BuildingSID)_BuildingSID);
                    });
                }
                break;
            case BuildingSID.BlackMarket:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_BlackMarket");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.TreasureMaterialWindow);
                    });
                }
                break;
            case BuildingSID.Treasury:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_Treasure");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.TreasuryView);
                    });
                }
                break;
            case BuildingSID.WeaponFactory:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }
                if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                {
                    mBtn_5.gameObject.SetActive(true);
                    mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                    mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_WeaponFactory");
                    mBtn_5.onClick.AddListener(() => {
                        AorButton.IsDisableAllBtn = true;
                        HideFunctionCircle(true);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.WeaponFactoryWindow);
                    });
                }
                break;
            // Any other SID, including resource buildings, gets the same speed-up or upgrade slots
            // and a slot 5 that dispatches MainGame.Harvest with mBuildingSID. This slot 5 has no
            // unlock check and does not set IsDisableAllBtn, and OnUpdate grays it for resource
            // buildings.
            default:
                if (queueData != null)
                {
                    SetBtnRmbUpgradeSpeed(mBtn_2, queueData);
                    SetBtnItemUpgradeSpeed(mBtn_3);
                }
                else
                {
                    SetBtnBuildingUpgrade(mBtn_3);
                }

                mBtn_5.gameObject.SetActive(true);
                mBtn_5Icon.LoadImage(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath());
                mBtn_5Writing.text = Lang.get("BuildingUpgradeBar_Resource");
                mBtn_5.onClick.AddListener(() => { HideFunctionCircle(true); YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.Harvest, mBuildingSID); });
                break;
        }

        // Runs after all activation changes so the layout sees the final set of visible slots.
        mCircleLayout.SetPosition();
    }

    /// <summary>
    /// Turns a slot into the gold-ingot speed-up for a running upgrade. If the remaining time is
    /// above VIP's free threshold, the slot shows "speed" with the cost in its upper label;
    /// otherwise it shows "free" with no cost. Example: threshold 300 and LeftTime 120 gives the
    /// free label.
    /// </summary>
    void SetBtnRmbUpgradeSpeed(AorButton _Btn, MSGQueueItemData _ItemData)
    {
        _Btn.gameObject.SetActive(true);

        _Btn.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage("Textures/BuildingFunctionCircle/RMBSpeed");

        if (_ItemData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            _Btn.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>().text = Lang.get("Common_Speed");
            // The cost shown is computed at refresh time; OnRmbSpeedUpgradeView computes it again
            // when the slot is clicked.
            int reqRmb = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, true);
            _Btn.transform.Find("UpWriting").GetComponent<UnityEngine.UI.Text>().text = reqRmb.ToString();
        }
        else
        {
            _Btn.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>().text = Lang.get("Common_Free");
        }

        // The handler captures the queue item from this refresh, not a later copy.
        _Btn.onClick.AddListener(() => { OnRmbSpeedUpgradeView(_ItemData); HideFunctionCircle(true); _Btn.onClick.RemoveAllListeners(); });
    }

    /// <summary>
    /// Shows the item speed-up slot only if at least one speed item in the goods bag applies to the
    /// All queue or the BuildingUpgrade queue. With no such item, the slot stays hidden as
    /// RefreshBtnS left it.
    /// </summary>
    void SetBtnItemUpgradeSpeed(AorButton _Btn)
    {
        bool isSpeedMatch = false;
        List<ItemData> speedItemList = BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.goods, ItemChildType.speed_item);

        for (int i = 0; i < speedItemList.Count; i++)
        {
            // The loop stops at the first matching item; only the presence of a match matters, not
            // how many items there are.
            Dictionary<MSGQueueType, int> speedItemQueue = speedItemList[i].GetQueueSpeedItemUseResult();  

            if (speedItemQueue.ContainsKey(MSGQueueType.All))
            {
                isSpeedMatch = true;
                break;
            }

            if (speedItemQueue.ContainsKey(MSGQueueType.BuildingUpgrade))
            {  
                isSpeedMatch = true;
                break;
            }
        }

        if (isSpeedMatch)
        {
            _Btn.gameObject.SetActive(true);
            _Btn.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage("Textures/BuildingFunctionCircle/ItemSpeed");
            _Btn.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>().text = Lang.get("Common_Speed");
            _Btn.onClick.AddListener(() => {
                // Passes the area SID, not the building SID, to the guide.
                FunctionGuide.Instance.GuideBuildingQueueSpeed(mSelectBuildingAreaSID, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingUpgrade);
                HideFunctionCircle(true);
                _Btn.onClick.RemoveAllListeners();
            });
        }
    }

    /// <summary>
    /// Turns a slot into the plain upgrade button; its handler is OnUpgradeBtn, which checks the
    /// level cap.
    /// </summary>
    void SetBtnBuildingUpgrade(AorButton _Btn)
    {
        _Btn.gameObject.SetActive(true);
        // The icon path comes from GameUtils with index 1.
        _Btn.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage(GameUtils.GetBuildingCircleFunctionIconPath(1));
        _Btn.transform.Find("Writing").GetComponent<UnityEngine.UI.Text>().text = Lang.get("BuildingUpgradeBar_Upgrade");
        _Btn.onClick.AddListener(() => { OnUpgradeBtn(); HideFunctionCircle(true); _Btn.onClick.RemoveAllListeners(); });
    }

    /// <summary>
    /// Click handler for the gold-ingot slot. Above the free threshold, it checks the player's
    /// ingots and asks for confirmation. On confirmation, it finishes the upgrade at once through
    /// BuildingManager with an empty completion callback. The confirm view also receives the
    /// queue's end time, StartTime plus NeedTime. At or below the threshold, no dialog appears and
    /// the queue item's NeedTime is set to 0.
    /// </summary>
    void OnRmbSpeedUpgradeView(MSGQueueItemData _UpgradeItemData)
    {
        if (_UpgradeItemData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            int needRmb = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, true);

            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needRmb, false, ""))
            {
                // If the player has too few ingots, a notice is shown and no confirmation opens.
                GameUtils.ShowNoEnoughRmb();
                return;
            }

            PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbUpgrade", needRmb, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetName(), mMajorCityItemData.BuildingAreaItemData.BuildingItemData.LV + 1), "", "",
                (object[] _Data) => { BuildingManager.Inst.FinishUpgrade(mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, BuildingUpgradeType.DirectlyFinish, () => { }); },
                 null,_UpgradeItemData.StartTime + _UpgradeItemData.NeedTime );                                                                                                                                                                                               
        }
        else
        {
            _UpgradeItemData.NeedTime = 0;
        }
    }

    /// <summary>
    /// Anchors the ring over the building and plays the show tween. The object is deactivated first
    /// so the tween's OnStart activation starts from hidden. The offset array must hold at least
    /// two entries, used as the screen x and y.
    /// </summary>
    void ShowFuncitonCircle(MajorCityBuildingItemData _ItemData)
    {
        gameObject.SetActive(false);
        mFloatingHandler = mFloatingHandler == null ? transform.GetComponent<FloatingItemHandler>() : mFloatingHandler;
        mFloatingHandler.ItemScaleDef = _ItemData.BuildingAreaItemData.BuildingItemData.GetFunctionShowScale();
        int[] offset = _ItemData.BuildingAreaItemData.BuildingItemData.GetFunctionShowOffset();
        mFloatingHandler.SrceenOffset = new Vector2(offset[0], offset[1]);
        mFloatingHandler.FloatingTarget = _ItemData.BuildingPosReferCollider;
        // Putting the ring last among its siblings makes Unity UI draw it above them.
        transform.SetAsLastSibling();
        MainSceneView.IsMainSceneCanClick = true;
        // Fades and scales from 0.2 to 1 over 0.2 seconds, stays active, and runs mCallBack when
        // the tween completes.
        ShowCircleEffect(0.2f, 1f, 0.2f, true , mCallBack);
    }

    /// <summary>
    /// The parameter sets whether the main scene accepts clicks. A visible ring tweens from 1 down
    /// to 0.01 over 0.2 seconds, then deactivates and runs mCallBack. A hidden ring runs the
    /// callback at once and clears it, so it runs only once on that path.
    /// </summary>
    void HideFunctionCircle(bool IsMainSceneCanClick = true)
    {
        MainSceneView.IsMainSceneCanClick = IsMainSceneCanClick;
        if (gameObject.activeSelf)
        {
            HideCircleEffect(1, 0.01f, 0.2f, false , mCallBack);
        }
        else
        {
            if (mCallBack != null)
            {
                mCallBack();
                mCallBack = null;
            }
        }
    }

    /// <summary>
    /// These three helpers switch the click-name display on the previous or current building's
    /// BuildingShowItem, and each does nothing when that data is null.
    /// </summary>
    void CloseBeforeNameShow()
    {
        if (mBeforeMajorCityItemData != null)
        {
            mBeforeMajorCityItemData.BuildingShowItem.SwitchClickShow(false);
        }
    }

    void CloseCurrentNameShow()
    {
        if (mMajorCityItemData != null)
        {
            mMajorCityItemData.BuildingShowItem.SwitchClickShow(false);
        }
    }

    void SwitchNameShow()
    {
        if (mMajorCityItemData != null)
        {
            mMajorCityItemData.BuildingShowItem.SwitchClickShow(true);
        }
    }

    /// <summary>
    /// Forces active slots back to full scale, but only while the ring is active; a hidden ring
    /// keeps its scales for the next show tween.
    /// </summary>
    void ResetShowCircleScale()
    {
        List<RectTransform> ChildrenBtnS = GetActiveChildren(mCircleLayout.transform);

        if (gameObject.activeSelf)
        {
            for (int i = 0; i < ChildrenBtnS.Count; i++)
            {
                ChildrenBtnS[i].transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Builds a DOTween sequence for showing. OnStart sets the start alpha and scale, locks the
    /// background, plays the building's audio and activates the object. The background fade is the
    /// appended track, and each active slot's scale tween is inserted at i times 0.05 seconds.
    /// Example: three slots with a 0.2 second duration start at 0, 0.05 and 0.10, so OnComplete
    /// fires at 0.30 seconds.
    /// </summary>
    void ShowCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, CallBack _OnCompelete = null)
    {
        // The slot list is taken when the sequence is built, so later activation changes do not
        // affect this run.
        List<RectTransform> ChildrenBtnS = GetActiveChildren(mCircleLayout.transform);
       
        Sequence mySeq = DOTween.Sequence();

        mySeq.OnStart(() =>
        {
            mBackGround.alpha = _StartValue;

            for (int i = 0; i < ChildrenBtnS.Count; i++)
            {
                ChildrenBtnS[i].transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
            }

            mBackGround.interactable = false;
           
            string audioPath = mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetCircleFunctionAudioPath();
            if (!string.IsNullOrEmpty(audioPath))
            {
                YKApplication.Instance.GetManager<AudioManager>().PlaySound(audioPath);
            }
            gameObject.SetActive(true);
        });

        mySeq.OnComplete(() =>
        {
            mBackGround.interactable = true;
            // Leaves the object active or inactive as requested, after restoring background
            // interaction.
            gameObject.SetActive(_IsActive);
            if (_OnCompelete != null)
            {
                _OnCompelete.Invoke();
                _OnCompelete = null;
            }
        });

        mySeq.Append(mBackGround.DOFade(_EndValue, _Duration));

        for (int i = 0; i < ChildrenBtnS.Count; i++)
        {
            mySeq.Insert(i * 0.05f, ChildrenBtnS[i].transform.DOScale(_EndValue, _Duration));
        }
    }

    /// <summary>
    /// Hides by setting the start values at once and starting separate tweens on the background and
    /// all five slots, active or not. Completion is attached to slot 5's scale tween, which has the
    /// same duration as the others and so ends with them.
    /// </summary>
    void HideCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, CallBack _OnCompelete = null)
    {
        mBackGround.alpha = _StartValue;
        mBackGround.interactable = false;
        mBtn_1.transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
        mBtn_2.transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
        mBtn_3.transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
        mBtn_4.transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
        mBtn_5.transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
        gameObject.SetActive(true);
        mBackGround.DOFade(_EndValue, _Duration);
        mBtn_1.transform.DOScale(_EndValue, _Duration);
        mBtn_2.transform.DOScale(_EndValue, _Duration);
        mBtn_3.transform.DOScale(_EndValue, _Duration);
        mBtn_4.transform.DOScale(_EndValue, _Duration);
        mBtn_5.transform.DOScale(_EndValue, _Duration).OnComplete(() => {
            mBackGround.interactable = true;
            gameObject.SetActive(_IsActive);
            if (_OnCompelete != null)
            {
                _OnCompelete.Invoke();
                _OnCompelete = null;
            }
        });
    }

    /// <summary>
    /// Collects direct children whose own active flag is set, in sibling order, which also sets the
    /// stagger order of the show tween.
    /// </summary>
    List<RectTransform> GetActiveChildren(Transform _Parent)
    {
        List<RectTransform> listRect = new List<RectTransform>();

        foreach (Transform child in _Parent)
        {
            if (child.gameObject.activeSelf)
            {
                listRect.Add(child.GetComponent<RectTransform>());
            }
        }

        return listRect;
    }

    /// <summary>
    /// Closes the ring and opens the info view for the selected area.
    /// </summary>
    void OnInfoBtn()
    {
        HideFunctionCircle(true);
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingInfoSView, mSelectBuildingAreaSID);
    }

    /// <summary>
    /// Locks all buttons and closes the ring. At max level, it unlocks the buttons again and shows
    /// a floating notice with a config sound instead of opening anything. Otherwise it opens the
    /// upgrade view and moves the camera to the building.
    /// </summary>
    void OnUpgradeBtn()
    {
        AorButton.IsDisableAllBtn = true;
        HideFunctionCircle(true);
        BuildingItemData itemData = BuildingManager.Inst.GetMatchBuildingModel(mBuildingSID);

        if (itemData.LV >= itemData.GetMaxLV())
        {
            AorButton.IsDisableAllBtn = false;
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"), 0.5f, 0);
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }

        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, mSelectBuildingAreaSID);
        YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, mSelectBuildingAreaSID, BuildingLocateType.UpgradeView);
    }

    /// <summary>
    /// Locks all buttons, closes the ring and opens the link-role view for the selected area.
    /// </summary>
    void OnLinkRoleBtn()
    {
        AorButton.IsDisableAllBtn = true;
        HideFunctionCircle(true);
        BuildingItemData itemData = BuildingManager.Inst.GetMatchBuildingModel(mBuildingSID);
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingLinkRoleView, mSelectBuildingAreaSID);
    }

    /// <summary>
    /// Runs each frame. For a resource building, slot 5 is grayed and non-interactable while fewer
    /// than 10 have passed on TimeKit's second clock since OutputStartTime. Example: a start of
    /// 1000 grays it at 1004 and frees it at 1010, since 10 is not below 10. Other buildings always
    /// keep it enabled.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
        //资源建筑倒计时中置灰
        if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)mBuildingSID))
        {
            if (TimeKit.GetSecondTime() - mBuildingItemData.OutputStartTime < 10)
            {
                mBtn_5.SetGrayWithInteractable(true);
            }
            else
            {
                mBtn_5.SetGrayWithInteractable(false);
            }
        }
        else
        {
            mBtn_5.SetGrayWithInteractable(false);
        }
    }

    /// <summary>
    /// Removes the same three event and handler pairs added in Initialization, so the global events
    /// stop calling into this destroyed component.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshBtnSEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshBtnsEvent2);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, RefreshBtnsEvent2);
    }
}

/*
 * Runs the military quick-queue window: a left list of building tabs and one right-side panel per
 * building. Initialization loads the left panel prefab, then loads the right panel prefab inside
 * that callback. Only after both are parented does it wire the close button and global events and
 * build the tabs. InitData decides which buildings get tabs and which starts selected; each tab's
 * toggle sets mSelectedBuildingSID, and RefreshRightPanel then shows the matching panel. Global
 * building and queue events only refresh the tab items' state, and OnDestroy removes those
 * handlers.
 */
using UnityEngine;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;
using YoukiaCore;
using System.Collections.Generic;
using YoukiaUnity.GUI;using UnityEngine.UI;
using CSV;


public class MilitaryQuickQueue : GuiTreeController
{
    Color32 promoteColor = new Color32(127,176,94,0) ;
    Color32 titleColor = new Color32(219,219,219,0);
    Color32 contentColor = new Color32(219,219,219,0);
    Color32 HintColor = new Color32(255, 78, 78, 0); 
    private Transform mAllMilitaryContent;
    private ScrollRect mAllMilitaryScorllRect;
    private ContentSizeFitter mAllMilitaryContentSizeFitter;
    private GameObject mMilitaryItemPref;
    private GameObject mBarrackPanel;
    private GameObject mInvalidesPanel;
    private GameObject mWeaponPanel;
    /// <summary>
    /// Tabs in display order. Each pairs a building with its right panel and, once built, its list
    /// item.
    /// </summary>
    List<MilitaryQuickData> mShowMilitarys = new List<MilitaryQuickData>();
    private AorButton mCloseBtn;
    /// <summary>
    /// Building whose tab and panel are selected; it is Barrack unless InitData picks Invalides.
    /// </summary>
    private BuildingSID mSelectedBuildingSID = BuildingSID.Barrack;
    private int lastCount =1;

    public override void OnAwake()
    {
        base.OnAwake();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
    }
    protected override void Initialization()
    {
        base.Initialization();
        // The right panel is loaded inside the left panel's callback, so the left content and item
        // template exist before InitData needs them.
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/MilitaryQuickQueueLeftPanel", delegate(GameObject go)
        {
            // A destroyed Unity object compares equal to null, so if the window is gone when the
            // prefab arrives, the loaded instance is destroyed instead of attached.
            if (this == null)
            {
                Destroy(go.gameObject);
                return;
            }
            go.transform.SetParent(transform, false);
            mAllMilitaryContent = transform.Find("MilitaryQuickQueueLeftPanel/Content").transform;
            mAllMilitaryContentSizeFitter = mAllMilitaryContent.GetComponent<ContentSizeFitter>();
            mAllMilitaryScorllRect = transform.Find("MilitaryQuickQueueLeftPanel").GetComponent<ScrollRect>();
            mMilitaryItemPref = transform.Find("MilitaryQuickQueueLeftPanel/MilitaryItemPref").gameObject;
            //InitData foemation and UI
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/MilitaryQuickQueueRightPanel", delegate(GameObject go1)
            {
                if (this == null)
                {
                    Destroy(go1.gameObject);
                    return;
                }
                go1.transform.SetParent(transform, false);
                mBarrackPanel = transform.Find("MilitaryQuickQueueRightPanel/BarrackPanel").gameObject;
                mInvalidesPanel = transform.Find("MilitaryQuickQueueRightPanel/InvalidesPanel").gameObject;
                mWeaponPanel = transform.Find("MilitaryQuickQueueRightPanel/WeaponPanel").gameObject;
                mCloseBtn.onClick.AddListener(OnCloseBtn);
                // Handlers are added only once both panels are in place, just before the tab list
                // is filled.
                YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.Barracks_Update, RefreshLeftViewEvent);
                YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.Invalides_Update, RefreshLeftViewEvent);
                YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshLeftViewEvent);
                YKApplication.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshLeftViewEvent);
                InitData();
            });
        });
        // Runs straight away in Initialization, not inside the load callbacks.
        AorButton.IsDisableAllBtn = false;
    }

    private void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MilitaryQuickQueue, null);
    }

    private void InitData()
    {
        mShowMilitarys.Clear();
        mShowMilitarys.Add(new MilitaryQuickData(BuildingSID.Barrack, mBarrackPanel));
        mShowMilitarys.Add(new MilitaryQuickData(BuildingSID.Invalides, mInvalidesPanel));
        // The WeaponFactory tab is added only when that building is unlocked and CrossBattleModel
        // reports IsInServer as false.
        if (BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WeaponFactory).IsUnLock() && !CrossBattleModel.Inst.IsInServer)
        {
            mShowMilitarys.Add(new MilitaryQuickData(BuildingSID.WeaponFactory, mWeaponPanel));
        }
        // When the red-point check for the military quick queue is true, the Invalides tab starts
        // selected instead of Barrack.
        if (RedPointModel.Instance.CheckQuickQueueMilitary())
        {
            mSelectedBuildingSID = BuildingSID.Invalides;
        }
        InitMilitaryContent();
    }
    private void InitMilitaryContent()
    {
        // Every toggle listener captures this variable. It is true while the loop turns on the
        // starting toggle, so that selection plays no sound, and false afterwards, so user clicks
        // play sound config 1.
        bool mIsInitTab = true;
        // Removes items from earlier builds before copying the template once per tab.
        GameUtils.ClearChildren(mAllMilitaryContent);
        for (int i = 0; i < mShowMilitarys.Count; i++)
        {
            MilitaryQuickData _Data = mShowMilitarys[i];
            GameObject vFormationItemGo = GameUtils.addChild(mMilitaryItemPref, mAllMilitaryContent, true);
            MilitaryQuickQueueItem itemScript = vFormationItemGo.GetComponent<MilitaryQuickQueueItem>();
            itemScript.InitData(_Data.ThisBuildingSID);
            _Data.ThisItemScript = itemScript;
            Toggle _Toggle = itemScript.GetComponent<Toggle>();
            _Toggle.onValueChanged.AddListener((bool _IsSelected) =>
            {
                if (_IsSelected)
                {
                    if (!mIsInitTab)
                    {
                        GameAudioManager.Inst.PlaySoundWithConfigID(1);
                    }
                    // The selection comes from the item script, which was given the tab's building
                    // just above.
                    mSelectedBuildingSID = itemScript.ThisBuildingSID;
                    RefreshView();
                }
            });
            // Turning the selected tab's toggle on fires the listener added above, which records
            // the selection and shows its panel.
            if(mShowMilitarys[i].ThisBuildingSID == mSelectedBuildingSID)
            {
                _Toggle.isOn = true;
            }
        }
        mIsInitTab = false;
    }
    private void RefreshLeftViewEvent(params object[] Args)
    {
        // Event arguments are ignored; every tab item just re-reads its own state.
        for (int i = 0; i < mShowMilitarys.Count; i++)
        {
            mShowMilitarys[i].ThisItemScript.RefreshState();
        }
    }
    private void RefreshView()
    {
        RefreshRightPanel();
    }
    /// <summary>
    /// Shows the selected building's panel and hides the other listed panels. A panel with no tab,
    /// such as the weapon panel when it is not added, is left as it was.
    /// </summary>
    private void RefreshRightPanel()
    {
        for (int i = 0; i < mShowMilitarys.Count; i++)
        {
            if (mShowMilitarys[i].ThisBuildingSID == mSelectedBuildingSID)
            {
                mShowMilitarys[i].ThisPanel.SetActive(true);

            }
            else
            {
                mShowMilitarys[i].ThisPanel.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Returns the last entry for the building, or null when it has no tab.
    /// </summary>
    private MilitaryQuickData GetMatchModel(BuildingSID _BuildingSID)
    {
        MilitaryQuickData vModel = null;
        for (int i = 0; i < mShowMilitarys.Count; i++)
        {
            if (mShowMilitarys[i].ThisBuildingSID == _BuildingSID)
            {
                vModel = mShowMilitarys[i];
            }
        }
        return vModel;
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the same handlers that were added after the panels loaded.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.Barracks_Update, RefreshLeftViewEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.Invalides_Update, RefreshLeftViewEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshLeftViewEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshLeftViewEvent);
    }
}

/// <summary>
/// Per-tab record pairing a building ID with its right-side panel; InitMilitaryContent fills
/// ThisItemScript.
/// </summary>
public class MilitaryQuickData{

	public BuildingSID ThisBuildingSID;
	public GameObject ThisPanel;
    public MilitaryQuickQueueItem ThisItemScript;

	public MilitaryQuickData (BuildingSID _BuildingSID,GameObject _Panel){
		ThisBuildingSID = _BuildingSID;
		ThisPanel = _Panel;
	}
}

/*
 * Fills one row of the formation quick-queue list with what a formation is doing, and keeps its
 * countdown bar current. InitData takes the player's own formation, looks up its message-queue
 * entry and the map army data carried in it, then picks the icon, title, three description lines
 * and coordinate link by the formation's state. It falls back to the waiting hint when that state
 * has nothing to show. InitOtherData and InitOtherPlayerArmyData fill the same row for another
 * player's troops and hide the coordinates and bar. OnTimer is registered in Initialization and
 * removed in OnDestroy; it redraws the bar and, while collecting, the gathered amount from the
 * shared queue entry.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;
using YKBattle;
using CSV;
using YoukiaCore.CLGame;
using YoukiaCore.Parsers;
public class FormationQuickQueueItem : MonoSwitch 
{
    
    /// <summary>
    /// Widgets are found by path in OnAwake. The state icon is a child of the formation icon, and
    /// the title, descriptions and progress bar sit under the Info node, so hiding Info hides them
    /// all.
    /// </summary>
    private AorImage mFormationIcon;
    private AorImage mFormationStateIcon;
    private Transform mFormationInfoNode;
    private Text mInfoTitle;
    private AorTextIncSprites mInfoDescr1;
    private AorTextIncSprites mInfoDescr2;
    private AorTextIncSprites mInfoDescr3;
    private Slider mProgress;
    private Text mProgressLabel;
    private GameObject mInOrderHint;
    /// <summary>
    /// Set by whichever Init method filled the row. ThisFormationData is also read by OnTimer to
    /// detect the Collect state.
    /// </summary>
    public  FormationData ThisFormationData;
    public OtherFormationData ThisOtherFormationData;
    public MapArmyData ThisOtherArmyData;
	/// <summary>
	/// Queue entry for this formation, fetched in InitData. While it is null, OnTimer hides the bar
	/// and most states fall back to the idle look.
	/// </summary>
	private	MSGQueueItemData mMSGQueueItemData;
    /// <summary>
    /// Taken from the queue entry's Arg only when that Arg is a MapArmyData. It supplies
    /// destinations and the keys for resource, member and building lookups.
    /// </summary>
    private MapArmyData mMapArmyData;
	public override void OnAwake()
	{
        mFormationIcon = transform.Find("FormationIcon").GetComponent<AorImage>();
        mFormationStateIcon = mFormationIcon.transform.Find("FormationStateIcon").GetComponent<AorImage>();
        mFormationInfoNode = transform.Find("Info");
        mInfoTitle = mFormationInfoNode.Find("Title").GetComponent<Text>();
        mInfoDescr1 = mFormationInfoNode.Find("Descr1").GetComponent<AorTextIncSprites>();
        mInfoDescr2 = mFormationInfoNode.Find("Descr2").GetComponent<AorTextIncSprites>();
        mInfoDescr3 = mFormationInfoNode.Find("Descr3").GetComponent<AorTextIncSprites>();
        mProgress = mFormationInfoNode.Find("Progress").GetComponent<Slider>();
        mProgressLabel = mProgress.transform.Find("Label").GetComponent<Text>();
        mInOrderHint = transform.Find("InOrderHint").gameObject;
	}

    protected override void Initialization()
    {
        base.Initialization();
        // Registers OnTimer for repeated calls. OnDestroy removes the same delegate, so the row
        // stops updating once destroyed.
        TimerManager.AddTimer(1, OnTimer);
    }

    public void InitData(FormationData _FormationData)
    {
        ThisFormationData = _FormationData;
        mFormationIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", GameUtils.GetMSGFormationIconName((int)ThisFormationData.id));
        // Looks up the entry by formation id with the Formation queue type; it is null when the
        // formation has nothing queued.
        mMSGQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(ThisFormationData.id, MSGQueueType.Formation);
        if(mMSGQueueItemData != null && mMSGQueueItemData.Arg is MapArmyData)
        {
            mMapArmyData = mMSGQueueItemData.Arg as MapArmyData;
        }
        // Calls OnTimer once right away, so the bar and label are filled before the first timer
        // tick.
        OnTimer();
        // Shows the info node and state icon first. The cases below switch back to the idle look
        // when a state has no queue data to show.
        SetActionState();
        // A state not listed here keeps the action look with whatever text the prefab already
        // held.
        switch(ThisFormationData.CurrentState)
        {
           //这种情况不显示在这
            case FormationState.Idle:
                SetIdleState();
                break;
            case FormationState.March:
            case FormationState.March_GoBack:
                {
                    // Without a queue entry there is no destination to show, so the row shows the
                    // waiting hint instead.
                    if(mMSGQueueItemData == null)
                    {
                        SetIdleState();
                        break;
                    }
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(ThisFormationData.CurrentState,null));
                    mInfoTitle.text = Lang.get("MSGQueue_Destination");
                    // The destination is shown as a coordinate link, and the listener added below
                    // sends clicks on it to OnJumpClick.
                    mInfoDescr1.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr2.text = "";
                    mInfoDescr3.text = "";
                    mInfoDescr1.onHrefClick.AddListener(OnJumpClick);
                }
                break;
            case FormationState.Garrison:
                {
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.Garrison, null));
                    mInfoTitle.text = Lang.get("MSGQueue_SelfCity");
                    // Falls back to the not-in-sociaty text when the player's sociaty name is null
                    // or empty.
                    mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                    // The country label key is built from the enum name, as "Country_" followed by
                    // PlayerModel.Inst.Country.
                    mInfoDescr2.text = Lang.get("MSGQueue_Country") + ":" + Lang.get("Country_" + PlayerModel.Inst.Country.ToString());
                    // A garrisoned formation is at home, so the coordinate is the player's own
                    // city position rather than an army destination.
                    mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(MapModel.Inst.myCityMapPos));
                    mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                    // The two non-link lines get a CanvasGroup that stops blocking raycasts, so
                    // clicks pass through them while the coordinate line stays clickable.
                    mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                }
                break;
            case FormationState.Collect_Def:
                {
                    // This case checks the army data itself, because its title comes from the
                    // resource config keyed by the army's endPosInfo.
                    if(mMapArmyData == null)
                    {
                        SetIdleState();
                        break;
                    }
                    // Reuses the Garrison state icon for defending a collection point.
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.Garrison, null));
                    MapResourseConfig vFormationConfig =TileMapData.GetResConfig((int)mMapArmyData.endPosInfo);
                    mInfoTitle.text = Lang.get("CityEarlyWarning_Title1",vFormationConfig.Lv,vFormationConfig.name);
                    mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                    mInfoDescr2.text = Lang.get("MSGQueue_Country") + ":" + Lang.get("Country_" + PlayerModel.Inst.Country.ToString());
                    mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                }
                break;
            case FormationState.HelpDefense:
                {
                    if(mMSGQueueItemData == null)
                    {
                        SetIdleState();
                        break;
                    }
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.HelpDefense,mMapArmyData));
                    // endPosInfo is turned into a string and used as a member uid. If no member of
                    // the player's sociaty matches, the title is left empty.
                    SociatyMemberData vMemberData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mMapArmyData.endPosInfo.ToString());
                    if(vMemberData == null)
                    {
                        mInfoTitle.text = "";
                    }
                    else
                    {
                        mInfoTitle.text = vMemberData.name;
                    }
                    mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                    mInfoDescr2.text = Lang.get("MSGQueue_Country") + ":" + Lang.get("Country_" + PlayerModel.Inst.Country.ToString());
                    mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                }
                break;
            case FormationState.Mapcity_Defense:
                {
                    if(mMSGQueueItemData == null)
                    {
                        SetIdleState();
                        break;
                    }
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.Mapcity_Defense,null));
                    // Finds the town from the destination's integer map coordinates; the casts
                    // drop any fractional part of endPos.
                    MapAreaTownConfig vTownConfig = MapModel.Inst.GetMapAreaTownForUV((int)mMapArmyData.endPos.x, (int)mMapArmyData.endPos.y);
                    mInfoTitle.text = vTownConfig.IsCapital ? Lang.get("MSGQueue_Capital") + vTownConfig.name : Lang.get("MSGQueue_County") + vTownConfig.name;
                    SociatyMemberData vMemberData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mMapArmyData.endPosInfo.ToString());
                    // A capital shows the country as its owner and moves the coordinate link up to
                    // the second line. A county shows the sociaty and country, with the coordinate
                    // on the third line.
                    if (vTownConfig.IsCapital)
                    {
                        mInfoDescr1.text = Lang.get("MSGQueue_Belong") + ":" + Lang.get("Country_" + PlayerModel.Inst.Country.ToString());
                        mInfoDescr2.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                        mInfoDescr3.text = "";
                        mInfoDescr2.onHrefClick.AddListener(OnJumpClick);
                        mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                    else
                    {
                        mInfoDescr1.text = Lang.get("MSGQueue_Belong") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                        mInfoDescr2.text = Lang.get("MSGQueue_Country") + ":" + Lang.get("Country_" + PlayerModel.Inst.Country.ToString());
                        mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                        mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                        mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                        mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                }
                break;
            case FormationState.Collect:
                {
                    if(mMSGQueueItemData == null)
                    {
                        SetIdleState();
                        break;
                    }
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.Collect, null));
                    MapResourseConfig vResConfig = TileMapData.GetResConfig((int)mMapArmyData.endPosInfo);
                    // The title is the resource name followed by green text made of the level
                    // label and vResConfig.Lv.
                    mInfoTitle.text = vResConfig.name+ColorTools.HandlerTextAddColor(Def.GreenColor2,Lang.get("BuildingUpgrade_LV1")+vResConfig.Lv);
                    mInfoDescr1.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr1.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    // Asks the army data for the amount gathered after SpendTime. The callback
                    // writes it to the second line, and OnTimer repeats this on each tick.
                    mMapArmyData.CalcNowCollectCount(mMSGQueueItemData.SpendTime, delegate(int num)
                    {
                        // The resource label key is the ResType enum name of the config's first
                        // output.
                        this.mInfoDescr2.text = Lang.get("MSGQueue_HasCollect") + Lang.get(((ResType)vResConfig.output[0]).ToString())+num;
                    });
                    mInfoDescr3.text = "";
                }
                break;
            case FormationState.Map_Explore:
                {
                    if(mMSGQueueItemData == null)
                    {
                        SetIdleState();
                        break;
                    }
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.Map_Explore, null));
                    mInfoTitle.text = Lang.get("MSGQueue_Destination");
                    mInfoDescr1.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr1.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr2.text = "";
                    mInfoDescr3.text = "";
                }
                break;
            case FormationState.RoleStation:
                {
                    if (mMSGQueueItemData == null)
                    {
                        SetIdleState();
                        break;
                    }
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.RoleStation, null));
                    mInfoTitle.text = Lang.get("MSGQueue_RoleStation");
                    mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                    mInfoDescr2.text = Lang.get("MSGQueue_Country") + ":" + Lang.get("Country_" + PlayerModel.Inst.Country.ToString());
                    mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                }
                break;
            case FormationState.MapBuidingDefense:
                {
                    if (mMSGQueueItemData == null)
                    {
                        SetIdleState();
                        break;
                    }
                    mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.Garrison, null));
                    // The title is the name of the map building config found by endPosInfo.
                    mInfoTitle.text = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(mMapArmyData.endPosInfo).name;
                    mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                    mInfoDescr2.text = Lang.get("MSGQueue_Country") + ":" + Lang.get("Country_" + PlayerModel.Inst.Country.ToString());
                    mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                }
                break;
        }
        
    }

    /// <summary>
    /// Fills the row for another player's formation. mMSGQueueItemData stays null here, so OnTimer
    /// keeps the progress bar hidden.
    /// </summary>
    public void InitOtherData(OtherFormationData data)
    {
        ThisOtherFormationData = data;
        SetActionState();
        // Always uses the HelpDefense icon, and the sociaty and country shown are the local
        // player's own.
        mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.HelpDefense, null));
        mInfoTitle.text = data.PlayerName;
        mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
        mInfoDescr2.text = Lang.get("MSGQueue_Country") + ":" + Lang.get("Country_" + PlayerModel.Inst.Country.ToString());
        // The coordinate line and the bar are hidden, since this entry has no destination or
        // timing to show.
        mInfoDescr3.gameObject.SetActive(false);
        mProgress.gameObject.SetActive(false);
        mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
        mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
    }
    /// <summary>
    /// Same layout as InitOtherData, but the sociaty name and country come from the caller instead
    /// of the local player.
    /// </summary>
    public void InitOtherPlayerArmyData(MapArmyData data, PlayerCountry _country, string sociatyName)
    {
        ThisOtherArmyData = data;
        SetActionState();
        mFormationStateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(FormationState.HelpDefense, null));
        mInfoTitle.text = data.userName;
        mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + sociatyName;
        // Concatenating the enum builds "Country_" plus its name, the same key form used for the
        // local player.
        mInfoDescr2.text = Lang.get("MSGQueue_Country") + ":" + Lang.get("Country_" + _country);
        mInfoDescr3.gameObject.SetActive(false);
        mProgress.gameObject.SetActive(false);
        mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
        mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
    }

    /// <summary>
    /// Handles a click on a coordinate link: it hands the link string to ChatModel's
    /// special-function handler, then closes the FormationQuickQueue window.
    /// </summary>
    private void OnJumpClick(string link) {
        ChatModel.Instance.OnClickSpecFuntion(link);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationQuickQueue, null);
    }

    /// <summary>
    /// Formats a position as "x,y" using the floats' default text, so (120, 45) gives "120,45".
    /// </summary>
    private string GetXYShowString(Vector2 _ShowVector2)
    {
        return _ShowVector2.x + "," + _ShowVector2.y;
    }
    /// <summary>
    /// Idle look: hides the state icon and the info node with its title, lines and bar, and shows
    /// the in-order hint.
    /// </summary>
    private void SetIdleState()
    {
        mFormationStateIcon.gameObject.SetActive(false);
        mFormationInfoNode.gameObject.SetActive(false);
        mInOrderHint.SetActive(true);
    }
    private void SetActionState()
    {
        mFormationStateIcon.gameObject.SetActive(true);
        mFormationInfoNode.gameObject.SetActive(true);
        mInOrderHint.SetActive(false);
    }

	/// <summary>
	/// Runs once from InitData and then on each timer tick.
	/// </summary>
	private void OnTimer()
	{
        if (mMSGQueueItemData != null)
        {
            mProgress.gameObject.SetActive(true);
            // A NeedTime of -1 marks an entry without a fixed duration, and the bar is hidden for
            // it.
            if(mMSGQueueItemData.NeedTime != -1)
            {
                int vLeftTime = mMSGQueueItemData.LeftTime;
                // LeftTime is kept within 0..NeedTime before anything is shown.
                vLeftTime = Mathf.Clamp(vLeftTime, 0, mMSGQueueItemData.NeedTime);
                // Label and fill both count one unit below LeftTime. With NeedTime 11 and LeftTime
                // 6, the label shows 5 and the fill is 1 - 5/10 = 0.5; LeftTime 11 gives 0 and
                // LeftTime 1 gives 1.
                mProgressLabel.text = GameUtils.GetTimeChineseDescWithDay(Mathf.Max(vLeftTime-1,0));
                mProgress.value = 1-(float)(vLeftTime-1) / (mMSGQueueItemData.NeedTime-1);
            }
            else
            {
                mProgress.gameObject.SetActive(false);
            }
            // Only the Collect state refreshes the gathered amount. ThisFormationData is set at
            // this point, because mMSGQueueItemData is only non-null after InitData.
            if(mMapArmyData != null && ThisFormationData.CurrentState == FormationState.Collect)
            {
                mMapArmyData.CalcNowCollectCount(mMSGQueueItemData.SpendTime, delegate(int num)
                {
                    MapResourseConfig vResConfig = TileMapData.GetResConfig((int)mMapArmyData.endPosInfo);
                    // Checks the text component before writing to it, since a destroyed Unity
                    // component compares equal to null.
                    if (this.mInfoDescr2 != null)
                    {
                        this.mInfoDescr2.text = Lang.get("MSGQueue_HasCollect") + Lang.get(((ResType)vResConfig.output[0]).ToString()) + num;
                    }
                });
            }
        }
        else
        {
            mProgress.gameObject.SetActive(false);
        }
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unregisters the tick handler added in Initialization.
        TimerManager.RemoveTimer(OnTimer);
    }
}

/*
 * Shows one task row and holds the per-task state that the row reads. TaskItemData resolves its
 * display config through Step and BaseData. RefreshTaskProgressAndState recomputes progress and
 * state from the config's condition array plus player and server values, and TaskGoTo routes the
 * player to the relevant screen. TaskItem binds that data in InitData after OnAwake has found its
 * widgets. While a task is in its offline period, a repeating timer updates a countdown, a
 * progress bar and the speed-up cost until the end time passes or the player pays to skip it;
 * either ending dispatches RefreshTaskModel.
 */
using UnityEngine;
using System;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Components;
using UnityEngine.UI;

public class TaskItem : YoukiaUnity.App.MonoSwitch
{
    AorImage mIcon;

    Text mTitle;

    Text mDescription;

    UnityEngine.UI.Text mIntegral;

    Text mTaskProgress;

    public TaskItemData mItemData;

    AorButton mStartOrSpeedBtn;

    Text mStartOrSpeedUPWriting;

    Text mSpeedUpCostIngotNum;

    GameObject mCountDownNode;

    Text mCountDownWriting;

    ProgressBarHandler mCountDownProgress;

    GameObject mHasFinishHint;

    GameObject mCanGetAwardHint;

    /// <summary>
    /// Caches widget references by child path once. InitData depends on these references, so it can
    /// only run after OnAwake.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        mIcon = transform.Find("Icon/InnerIcon").GetComponent<AorImage>();

        mTitle = transform.Find("Title/Writing").GetComponent<Text>();

        mHasFinishHint = transform.Find("HasFinishHint").gameObject;

        mCanGetAwardHint = transform.Find("HasGetAward").gameObject;

        mDescription = transform.Find("Description").GetComponent<Text>();

        mIntegral = transform.Find("Integral").GetComponent<Text>();

        mTaskProgress = transform.Find("TaskProgress").GetComponent<Text>();
        mTaskProgress.rectTransform.anchoredPosition = new Vector2(250.1f, -50.0f);

        mStartOrSpeedBtn = transform.Find("StartOrSpeedUpBtn").GetComponent<AorButton>();

        mStartOrSpeedUPWriting = mStartOrSpeedBtn.transform.Find("Writing").GetComponent<Text>();

        mSpeedUpCostIngotNum = mStartOrSpeedBtn.transform.Find("UpDescription/Writing").GetComponent<Text>();

        mCountDownNode = transform.Find("CountDown").gameObject;

        mCountDownWriting = mCountDownNode.transform.Find("CountDownWriting").GetComponent<Text>();

        mCountDownProgress = mCountDownNode.transform.Find("ProgressBar").GetComponent<ProgressBarHandler>();

        // Starts the bar empty before any countdown fills it.
        mCountDownProgress.LoadedBytes = 0;

        // 背景显示
        UnityEngine.UI.Image background = transform.GetComponent<UnityEngine.UI.Image>();
        if (null != background )
        {
            background.enabled = true;
        }
    }

    /// <summary>
    /// mItemData is assigned first because RefreshOfflineShow and RefreshStateHint both read it.
    /// The integral text appears only for ActiveTask tasks and is set to empty otherwise.
    /// </summary>
    public void InitData(TaskItemData _TaskItemData)
    {
        mItemData = _TaskItemData;
        mIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", _TaskItemData.BaseData.TaskIcon, null, "Ui/TagIcon/TagIcon4");
        mTitle.text = _TaskItemData.BaseData.TaskName;
        mDescription.text = _TaskItemData.BaseData.TaskDescription;
		mTaskProgress.text = string.Format("({0})", _TaskItemData.Progress);
        mIntegral.text = mItemData.TaskType == TaskType.ActiveTask ? Lang.get("Task_Integral", mItemData.BaseData.taskIntegral) : "";
        RefreshOfflineShow();
        RefreshStateHint();
    }

    /// <summary>
    /// At most one hint shows: the finished mark for a rewarded task, or the claim mark for a task
    /// that is finished but not yet claimed.
    /// </summary>
    void RefreshStateHint()
    {
        mHasFinishHint.SetActive(mItemData.State == TaskState.FinishAndGetAward);
        mCanGetAwardHint.SetActive(mItemData.State == TaskState.FinishButNotAward);
    }

    /// <summary>
    /// Only a task still inside its offline period changes here. Its progress label is hidden and
    /// the button becomes a speed-up button; other tasks leave the button and countdown as they
    /// were.
    /// </summary>
    void RefreshOfflineShow()
    {
        if(mItemData.IsInOfflinne())
        {
            StartOfflineCountDown();
            mTaskProgress.gameObject.SetActive(false);
            mStartOrSpeedBtn.gameObject.SetActive(true);
            mStartOrSpeedUPWriting.text = Lang.get("Task_Speed");
            // Clearing listeners first keeps repeated InitData calls from stacking several
            // speed-up handlers on the button.
            mStartOrSpeedBtn.onClick.RemoveAllListeners();
            mStartOrSpeedBtn.onClick.AddListener(() =>
            {
                // The cost is recomputed at click time from the seconds left, so it matches the
                // current countdown rather than the shown label. If the player has too few coins,
                // the handler returns before any request is sent.
                int lefTime = mItemData.EndTimeStamp - TimeKit.GetSecondTime();
                int costIngotNum = GameUtils.GetTimeAndResChangeRmb(lefTime);
                if(!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costIngotNum))
                {
                    return;
                }
                GameNetBase.getNet<TaskSystemNet>().OnSpeedUpOfflineTask((int)mItemData.SID, () =>
                {
                    // After the server confirms, the cost is deducted locally and EndTimeStamp is
                    // moved 100 seconds into the past. This makes IsInOfflinne false and satisfies
                    // the OfflineTask finish check, which needs EndTimeStamp at or before now and
                    // not 0.
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, costIngotNum);
                    mItemData.EndTimeStamp = TimeKit.GetSecondTime() - 100;
                    EndOfflineCountDown();
                    PopViewManager.Instance.ShowFloatView(mItemData.BaseData.describe + Lang.get("TaskGoTo_Tip6"), 0.5f);
                });
            });
        }
    }


    /// <summary>
    /// Calls OnTimer once right away so the labels are filled before the first timer tick.
    /// </summary>
    void StartOfflineCountDown()
    {
        mCountDownNode.gameObject.SetActive(true);
        mDescription.gameObject.SetActive(false);
        OnTimer();
        YoukiaCore.TimerManager.AddTimer(1, OnTimer);
    }

    /// <summary>
    /// Removing the timer here is what stops the countdown. The dispatched RefreshTaskModel
    /// announces that the task's state has changed.
    /// </summary>
    void EndOfflineCountDown()
    {
        mCountDownNode.gameObject.SetActive(false);
        mDescription.gameObject.SetActive(true);
        YoukiaCore.TimerManager.RemoveTimer(OnTimer);
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
    }

    /// <summary>
    /// Each tick derives the seconds left from EndTimeStamp and the current time, and prices them
    /// with GetTimeAndResChangeRmb. The bar shows the elapsed share of OfflineCostTime as a
    /// percentage: with OfflineCostTime 600 and 150 seconds left, (1 - 150/600) * 100 = 75.
    /// </summary>
    void OnTimer()
    {
        int lefTime = mItemData.EndTimeStamp - TimeKit.GetSecondTime();
        int costIngotNum = GameUtils.GetTimeAndResChangeRmb(lefTime);
        mSpeedUpCostIngotNum.text = costIngotNum.ToString();
        if(lefTime <= 0)
        {
            EndOfflineCountDown();
        }
        mCountDownProgress.LoadedBytes = (1 - lefTime / (float)mItemData.BaseData.OfflineCostTime) * 100;
        mCountDownWriting.text = GameUtils.ConvertSecondSTo_h_m_s(lefTime);
    }

    /// <summary>
    /// Removes the timer so it no longer calls OnTimer on a destroyed row.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        YoukiaCore.TimerManager.RemoveTimer(OnTimer);
    }

}

/// <summary>
/// Client model of one task, combining fields set from outside (SID, State, Progress,
/// ServerProgress, ServerProgress2, EndTimeStamp) with values derived from the config that
/// ConfigSID selects.
/// </summary>
public class TaskItemData
{
    public long SID;
    private long ConfigSID;     // 对应的数据展现配置表的Sid 
    public TaskState State;
    public TaskState StateForServer;
    public string Progress;
    public int ServerProgress;
    public int ServerProgress2;
    public TaskType TaskType;
    /// <summary>
    /// Offline end time in seconds, compared against TimeKit.GetSecondTime. Both IsInOfflinne and
    /// the OfflineTask finish check treat 0 as not set.
    /// </summary>
    public int EndTimeStamp;

    private int currentProgressValue;
    private int maxProgressValue;

	/// <summary>
	/// Maps state to a rank: claimable is 3, unfinished 2, rewarded 1, and any other state 0.
	/// </summary>
	public int SortId
	{
		get
		{
			switch (State)
			{
			case TaskState.UnFinish:
				return 2;
			case TaskState.FinishButNotAward:
				return 3;
			case TaskState.FinishAndGetAward:
				return 1;
			default:
				return 0;
			}
		}
	}

	/// <summary>
	/// After the task window has ended, a positive ServerProgress2 takes priority over the locally
	/// computed value.
	/// </summary>
	public int CurrentProgressValue
	{
		get{ 
			if (ServerProgress2 > 0 && IsTaskEnd ()) {
				return ServerProgress2;
			}
			return currentProgressValue; 
		}
	}

    public int MaxProgressValue
    {
        get { return maxProgressValue; }
    }

    private TaskSystemConfig mBaseData;
    /// <summary>
    /// Loaded lazily from ConfigSID and then cached; a ConfigSID of 0 returns null. The cache is
    /// never cleared, so Step has to be set before the first read for the step's config to be used.
    /// </summary>
    public TaskSystemConfig BaseData
    {
        get {
            if( null == mBaseData && ConfigSID != 0 )
            {
                mBaseData = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(ConfigSID);
            }
            return mBaseData; }
    }

    /// <summary>
    /// Colour used for the finished label that RefreshTaskProgressAndState writes into Progress.
    /// </summary>
    UnityEngine.Color32 mPromoteColor = new UnityEngine.Color32(0x90, 0xB9, 0x99, 0);


    int mStep;
    /// <summary>
    /// Setting Step chooses which config this task shows. It loads the config for SID; a nonzero
    /// step uses entry Step - 1 of stepTaskArr, so Step 2 selects stepTaskArr[1], and Step 0 uses
    /// SID itself. If no config exists for SID, ConfigSID keeps its previous value.
    /// </summary>
    public int Step
    {
        get
        {
            return mStep;
        }
        set
        {
            mStep = value;
            TaskSystemConfig cfg = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(SID);
            if (cfg != null)
            {
                if (mStep != 0)
                {
                    ConfigSID = cfg.stepTaskArr[mStep - 1];
                }
                else
                {
                    // 如果 mStep ==0  的话 那么直接是用SID，
                    ConfigSID = SID;
                }
            }
        }
    }


    public TaskItemData(long _SID, TaskState _State, string _Progress)
    {
        SID = _SID;
        State = _State;
        Progress = _Progress;
    }

    public TaskItemData()
    {

    }

    /// <summary>
    /// True only while an end time is set and still lies in the future.
    /// </summary>
    public bool IsInOfflinne()
    {
        return EndTimeStamp > 0 && EndTimeStamp > TimeKit.GetSecondTime();
    }

    /// <summary>
    /// 是否达到任务需求等级
    /// </summary>
    public bool ReachLVRequest()
    {
        // Reads BaseData, so it needs a resolved config.
        if (PlayerModel.Inst.Lv < BaseData.Level)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// condition[0] picks the task subtype and the later entries are its parameters. Most subtypes
    /// read the target from condition[1]; building, equipment and similar checks read an id or
    /// level from [1] or [2] and take the target from the last slot. A subtype with no case leaves
    /// both progress values as they were and isFinish false.
    /// </summary>
    public void RefreshTaskProgressAndState()
    {
        int[] condition = BaseData.TaskCondition;
        bool isFinish = false;
        switch ((TaskSubType)condition[0])
        {
            case TaskSubType.AchieveLordLV:
                currentProgressValue = PlayerModel.Inst.Lv;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.AchieveVIPLV:
                currentProgressValue = PlayerModel.Inst.VipLv;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.PassDuplicate:
                // Pass checks are binary: progress is 1 of 1 once the level is passed, otherwise 0
                // of 1.
                isFinish = LevelModel.Instance.OnHasPassed(condition[1]);
                currentProgressValue = isFinish ? 1 : 0;
                maxProgressValue = 1;
                break;
            case TaskSubType.PassTypeDuplicate:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.AchieveBuildingLV:
                BuildingItemData buildingItemData = BuildingManager.Inst.GetMatchBuildingModel((long)condition[1]);
                currentProgressValue = buildingItemData == null ? 0 : buildingItemData.LV;
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.AchieveBuildingFunctionLV:
                switch ((BuildingSID)condition[1])
                {
                    case BuildingSID.TechnologyAcademy:
                        currentProgressValue = TechnologyModel.Instance.GetLevel(condition[2]);
                        maxProgressValue = condition[3];
                        isFinish = currentProgressValue >= maxProgressValue;
                        break;
                    case BuildingSID.Armoury:
                        currentProgressValue = ArmamentModel.Instance.GetLevel(condition[2]);
                        maxProgressValue = condition[3];
                        isFinish = currentProgressValue >= maxProgressValue;
                        break;
                    case BuildingSID.StrategyAcademy:
                        currentProgressValue = StrategyModel.Instance.GetLevel(condition[2]);
                        maxProgressValue = condition[3];
                        isFinish = currentProgressValue >= maxProgressValue;
                        break;
                    case BuildingSID.DefensiveWall:
                        currentProgressValue = CityDefenceModel.Instance.GetLevel(condition[2]);
                        maxProgressValue = condition[3];
                        isFinish = currentProgressValue >= maxProgressValue;
                        break;
                }
                break;
            case TaskSubType.HeroStageAchieveNum:
                currentProgressValue = BagManager.Inst.GetRolesBeyondByStage(condition[1]).Count;
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.HeroLVAchieveNum:
                currentProgressValue = BagManager.Inst.GetRolesBeyondByLv(condition[1]).Count;
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.EquipStrenthAchieveNum:
                currentProgressValue = BagManager.Inst.GetEquipDataBeyondByStrength(condition[1]).Count;
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.TakeCardAchieveNum:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.FeteAchieveNum:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.BarrackEmployNum:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.InvalidsTreatNum:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.OfficialAchieveLevel:
                currentProgressValue = (int)PlayerModel.Inst.OfficialLv;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.ActiveTask:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.OfflineTask:
                int currenTimeStamp = TimeKit.GetSecondTime();
                currentProgressValue = 0;
                maxProgressValue = 1;
                // The offline task counts as finished once its end time has been reached, and
                // never while EndTimeStamp is 0.
                isFinish = EndTimeStamp <= currenTimeStamp && EndTimeStamp != 0;
                break;
            case TaskSubType.SociatyDonateTime:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.BarrackEmployTotalNum:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.BarrackEmployOnceNum:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.InvalidsTreatTotalNum:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.InvalidsTreatOnceNum:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.AttackMonsterSuccessCount:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.CaptureResPointCount:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.GrabOtherPlayerCount:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.SociatyShopButCount:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.SociatyDuplicateCount:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.ResBuildingReachLVCount:
                ResBuildingType buildingType = (ResBuildingType)condition[1];
                int lv = condition[2];

                currentProgressValue = BuildingManager.Inst.GetResBuildingReachLVCountBy(buildingType, lv);
                maxProgressValue = condition[3];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.InformationHeroWearNeedQualityEquipReachCount:
                currentProgressValue = BagManager.Inst.GetInformationEquipmentReachQualityHeroCount(condition[1], condition[2]);
                maxProgressValue = condition[3];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.InformationHeroWearNeedLVEquipReachCount:
                currentProgressValue = BagManager.Inst.GetInformationEquipmentReachIntersifyHeroCount(condition[1], condition[2]);
                maxProgressValue = condition[3];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.FormationFightCapacityReachCount:
                currentProgressValue = FormationManager.Instance.GetReachFightCapacityFormationCount(condition[1]);
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;

            case TaskSubType.PassChapter:
                isFinish = LevelModel.Instance.HasPassedChapterBy(condition[1]);
                currentProgressValue = isFinish ? 1 : 0;
                maxProgressValue = 1;
                break;
            case TaskSubType.TechnologyReachLVCount:
                currentProgressValue = TechnologyModel.Instance.GetReachLVTechnologyCount(condition[1]);
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.DefenceReachLVCount:
                currentProgressValue = CityDefenceModel.Instance.GetReachLVDefenceCount(condition[1]);
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.StrategyReachLVCount:
                currentProgressValue = StrategyModel.Instance.GetReachLVStrategyCount(condition[1]);
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.ArmoryReachLVCount:
                currentProgressValue = ArmamentModel.Instance.GetReachLVArmamentCount(condition[1]);
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.FormationSoldierCapacityReachCount:
                currentProgressValue = FormationManager.Instance.GetReachSoldierCapacityFormationCount(condition[1]);
                maxProgressValue = condition[2];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
            case TaskSubType.AllCountTask:
                currentProgressValue = ServerProgress;
                maxProgressValue = condition[1];
                isFinish = currentProgressValue >= maxProgressValue;
                break;
        }		
		
		// 检查任务是否在开启时间 
		if( BaseData.TaskEndTime > 0 && BaseData.TaskEndTime >= BaseData.TaskStartTime )
		{
			// The window applies only when an end day is set and is not earlier than the start
			// day. Before TaskStartTime, progress is zeroed and finishing is blocked; after
			// TaskEndTime, ServerProgress is compared against the same max. With start 3 and end
			// 7, day 2 shows 0 and day 8 uses the server count.
			int dayXPassCreateRole = CommonModel.Inst.GetCreatPlayerPassDay();
			if( dayXPassCreateRole < BaseData.TaskStartTime )
			{
				currentProgressValue = 0;
				isFinish = false; 
			}
			else if ( dayXPassCreateRole > BaseData.TaskEndTime )
			{
				currentProgressValue = this.ServerProgress;
				isFinish = currentProgressValue >= maxProgressValue;
			}
		}
		
        // A rewarded task keeps that state whatever its progress, so recomputing never un-claims
        // it; every other state becomes claimable or unfinished from isFinish.
        if (State != TaskState.FinishAndGetAward)
        {
            State = isFinish ? TaskState.FinishButNotAward : TaskState.UnFinish;
        }

		// Unfinished tasks show current/max, for example 3/10; claimable and rewarded tasks show
		// the coloured finished text instead.
		Progress = State == TaskState.UnFinish ? (currentProgressValue + "/" + maxProgressValue) : ColorTools.HandlerTextAddColor(mPromoteColor, Lang.get("Task_HasFinish"));
    }

    /// <summary>
    /// Compares the days since role creation with the config's start day, inclusive.
    /// </summary>
    public bool IsTaskStart()
    {
        int dayXPassCreateRole = CommonModel.Inst.GetCreatPlayerPassDay();
        return dayXPassCreateRole >= BaseData.TaskStartTime;
    }

    /// <summary>
    /// An end day of 0 or less means the task never ends; otherwise the task has ended only once
    /// that day has passed.
    /// </summary>
    public bool IsTaskEnd()
    {
        if (BaseData.TaskEndTime <= 0)
        {
            return false;
        }
        int dayXPassCreateRole = CommonModel.Inst.GetCreatPlayerPassDay();
        return dayXPassCreateRole > BaseData.TaskEndTime;
    }

    /// <summary>
    /// taskGoto[0] picks the destination and the later entries carry its parameters, such as a
    /// building id or a level. An unmatched type does nothing.
    /// </summary>
    public void TaskGoTo()
    {
        int[] taskGoto = BaseData.TaskGoTo;
        switch ((TaskGoToType)taskGoto[0])
        {
            case TaskGoToType.Null:                
                    PopViewManager.Instance.ShowFloatView("", 0.5f);
                break;
            case TaskGoToType.Building:
                FunctionGuide.Instance.GuideBuildingForTask((BuildingSID)taskGoto[1]);
                break;
            case TaskGoToType.BuildingUpgrade:
                FunctionGuide.Instance.GuideBuildingUpgrade((BuildingSID)taskGoto[1]);
                break;
            case TaskGoToType.BuildingFunction:
                FunctionGuide.Instance.GuideBuildingFunction((BuildingSID)taskGoto[1], null);
                break;
            case TaskGoToType.Duplicate:
                FunctionGuide.Instance.GuideFightFB();
                break;
            case TaskGoToType.AssignDuplicate:
                FunctionGuide.Instance.GuideFightFB(taskGoto[1]);
                break;
            case TaskGoToType.Hero:
                FunctionGuide.Instance.GuideHero();
                break;
            case TaskGoToType.VIP:
                FunctionGuide.Instance.GuideVIP();
                break;
            case TaskGoToType.SociatyTech:
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CloseSociatyTaskView);
                FunctionGuide.Instance.GuideSociatyTech();
                break;
            case TaskGoToType.SociatyShop:
                FunctionGuide.Instance.GuideSociatyShop();
                break;
            case TaskGoToType.AnyResBuildingLVLessThan:
                ResBuildingType buildingType = (ResBuildingType)taskGoto[1];
                int lv = taskGoto[2];
                FunctionGuide.Instance.GuideAnyResBuildingLVLessThan(buildingType, lv);
                break;
            case TaskGoToType.AnyResBuildingCanUnlock:
                ResBuildingType canUnlockBuildingType = (ResBuildingType)taskGoto[1];
                FunctionGuide.Instance.GuideAnyResBuildingCanUnlock(canUnlockBuildingType);
                break;
            case TaskGoToType.AnyBuildingCanUpgrade:
                FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction(BuildingManager.Inst.RandomCanUpgradeBuilding(),null);
                PopViewManager.Instance.ShowFloatView(Lang.get("TaskGoTo_Tip1"), 0.5f);
                break;
            case TaskGoToType.MapView:
                FunctionGuide.Instance.GuideMapView(null);
                break;
            case TaskGoToType.MainRoadMid:
                FunctionGuide.Instance.GuideMainRoadMid();
                break;
            case TaskGoToType.CurrentDuplicate:
                // A taskGoto[1] of 0 selects Difficulty and any other value selects Normal. If
                // LevelModel has no destination level for that mode, the mode is set back to
                // Normal and a tip is shown instead of navigating.
                LevelModel.Instance.CurrentDiffcultyType = taskGoto[1] == 0 ? LevelDifficultyType.Difficulty : LevelDifficultyType.Normal;
                if (LevelModel.Instance.DestinationItemData == null)
                {
                    LevelModel.Instance.CurrentDiffcultyType = LevelDifficultyType.Normal;
                    PopViewManager.Instance.ShowFloatView(Lang.get("Task_Level_NoDifficluty"), 0.5f);
                    return;
                }
                FunctionGuide.Instance.GuideFightFB(LevelModel.Instance.DestinationItemData.config.id);
                break;
            case TaskGoToType.MapViewMonster:
                FunctionGuide.Instance.GuideMapViewForMonster(BaseData);
                break;
            case TaskGoToType.MapGroupOccupyTown:
                FunctionGuide.Instance.GuideMapViewGroupOccupyTown();
                break;
            case TaskGoToType.MapViewResByLV:
                FunctionGuide.Instance.GuideMapViewForRes(taskGoto[1]);
                break;
            case TaskGoToType.MapViewResByResType:
                FunctionGuide.Instance.GuideMapViewForResType((ResType)taskGoto[1]);
                break;
        }
    }
}

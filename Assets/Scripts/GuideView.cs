/*
 * Runs a step-by-step tutorial. Each check reads the player's guide step, looks up its GuideConfig
 * and starts the handler chosen by the config's action string, while a full-screen mask, a pointer
 * effect and a tip box show on this view. Handlers either finish at once or wait on coroutines,
 * timers, UI callbacks or server replies, then call OnGuideComplete, OnGuideFailed or
 * OnGuideDataCheckFailed. Each of these writes the next, failure or fallback step into guideStep,
 * clears currentGuide and calls OnCheckExcute again, so steps chain until a check finds no config,
 * a special-cased step or a negative step. currentGuide works as a lock: a check returns while it
 * is set. Click steps clone the target control onto this view above the mask and hide the
 * original, restoring it on click or timeout.
 */
using UnityEngine;
using System.Collections;
using YoukiaCore;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;
using DG.Tweening;
using YoukiaUnity.Audio;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.Resource;
using BattleSystem;
using YoukiaUnity.Stage;
using FrameWork;
//指引界面
public class GuideView : MonoSwitch
{
    long[] makeUpRole = new long[] { 10019, 10219, 10416 };
    /// <summary>
    /// Fixed children found in Initialization: the full-screen mask, the pointer effect holder and
    /// the tip box. IsSelfHadTrans and StopForce keep these three when clearing temporary children.
    /// </summary>
    Transform mask;
    Transform effect;
    Transform tips;
    Text tipsText;

    /// <summary>
    /// Set in Initialization to the instance that initialized last.
    /// </summary>
    static public GuideView Inst;

    /// <summary>
    /// Config of the step now running. While it is non-null, OnCheckExcute starts nothing new;
    /// every finish path sets it back to null before checking again.
    /// </summary>
    public GuideConfig currentGuide;
    /// <summary>
    /// Set when ShowGuideMap or FinishGuideExceptAssighBtn add temporary global listeners, so that
    /// CleanGuideEvent removes them at the next check.
    /// </summary>
    bool waitClean = false;

    /// <summary>
    /// Id of the step whose DelayTime timer is pending. DelayTimeCallBack completes only if the
    /// running step still has this id, so a timer left from an earlier step cannot finish a later
    /// one.
    /// </summary>
    long CurDelayCompleteConfID = 0;//当前需要延时完成的GuieConID

    protected override void Initialization()
    {
        base.Initialization();
        mask = transform.Find("mask");
        effect = transform.Find("effect");
        tips = transform.Find("tips");
        // tips must have a child named Text; ShowUITips writes the tip string into it.
        tipsText = tips.Find("Text").GetComponent<Text>();
        Inst = this;
    }

    public void InitEventListen()
    {
       // Guarded so that repeated calls register OnCheckExcute only once.
       if(!Main.Inst.GlobalEvent.ContainedEvent(eNameUI.GuideViewCheckExcute))
        {
            Main.Inst.GlobalEvent.AddEvent(eNameUI.GuideViewCheckExcute, OnCheckExcute);
        }
    }

    //返回当前是否在指引中
    public bool IsInGuide()
    {
        return currentGuide != null;
    }

    //触发检测
    void OnCheckExcute(params object[] args)
    {
        // Temporary listeners and any pending auto-finish timer from the previous step are dropped
        // on every call, even when the checks below return early.
        CleanGuideEvent();
        TimerManager.RemoveTimer(DelayTimeCallBack);

        if (Main.Inst.IsShowTeach == false)
            return;

        // A step is already running; its handler calls back here when it ends.
        if (currentGuide != null)
            return;

        if (MapModel.Inst.currMapType == MapType.CrossServer)
            return;

        currentGuide = null;
        // guideStep is the id of the GuideConfig to run; finish paths overwrite it with nextId,
        // faildJumpId or a fallback sid before calling back here.
        long step = PlayerModel.Inst.guideStep;
        //完成所有指引
        if (step < 0)
        {
            // Reached for any negative step, including the -1 written by OnCancleGuide; no config
            // is looked up after this.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RookieGuideFinish, new object[] { });


            SpecialWindowModel.Inst.IsLoginInGame = true;

            SDKHandler.inst.SendCompleteXinshou();
            return;
        }

        
        // This step only records a preference flag, then falls through and runs normally.
        if(step == 1009)
        {
            PlayerPrefsManager.Instance.SetGuideFirstStory(true);
        }

        // The special-window steps below run no guide. Each clears its pending window flag, lets
        // SpecialWindowModel go on through SpecialWindowFinishCallBack and returns without
        // touching currentGuide.
        if(step == 3000051) //十连抽
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.TENLOTTERYGUIDE, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if(step == 5000001) //开启析城
        {
            PlayerPrefsManager.Instance.SetNeedShowBuildingAreaOpen(0);
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.BUILDINGAREAOPEN, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if(step == 6000001 || step == 7000001) //自动解锁轮转阵营阵型位
        {
            FormationSelectRoleView.IsShowTroopPosOpen = false;
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.TROOPPOSTIONOPEN, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }
        if (step == 8000351) //使用护盾
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.USESHEILDTOKEN, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if (step == 8000081) //自动驻守城墙
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.DEFENCEWALLGARRISON, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if (step == 8001851 || step == 8002041) //兵书装备
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.ARMEQUIP, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if(step == 8001561) //兵书角色 升级等指引
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.ARMSTURY, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if (step == 8000951 || step == 8001241) //策略装备
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.STRATEGYEQUIP, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if (step == 8000661) //策略研习
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.STRATEGYSTUDY, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if (step == 8002391 || step == 8002681) //英雄升阶
        {
            HeroView.IsGuideHeroRiseStage = false;
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.HERORISESTAGE, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        if (step == 8002991 || step == 8003281) //英雄升星
        {
            HeroView.IsGuideHeroRiseStar = false;
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.HERORISESTAR, false);
            SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
            return;
        }

        //指引5-1  不触发指引 指引5-2能使用 有缺陷先屏蔽
        if(step == 900000)
        {
            // Returns without changing guideStep, so every later check stops here as well.
            return;
        }

        //当需要修正引导步骤时，会进入这段代码
        if (PlayerModel.Inst.guideWaitFix == true)
        {
            // The flag is cleared at once, so the correction runs only on the first check after it
            // is set.
            PlayerModel.Inst.guideWaitFix = false;
            //使用默认步数
            if (step == 0)
            {
                //第一次登录修正为1000
                if (PlayerModel.Inst.Uid == null)
                {
                    step = 1000;
                }
                else
                {
                    //老玩家登录默认指引结束
                    step = 30000;
                }

                // The default is written back to PlayerModel because the finish paths read the
                // step from there, not from the local variable.
                PlayerModel.Inst.guideStep = step;
            }
            else //修正引导步骤在黑白名单组件会传入这个消息,在这里回滚
			{
				// A nonzero step that needs correcting is sent to its faildJumpId, synced to the
				// server and checked again.
				OnGuideFailed();
				return;
			}
        }

        Log.Warning(new string[]
		{
			"开始检测引导:" +  step
		});
        // A step id with no config ends the chain quietly: guideStep is kept and no mask is shown.
        GuideConfig guideConf = ConfigManager.Instance.GetConfigFromDic<GuideConfig>(step);
        if (guideConf == null)
        {
            return;
        }

       
        excute(guideConf);
    }

    public void StopForce()
    {
        // Unity's overloaded == makes this true after the object is destroyed, so late callers do
        // nothing.
        if (this == null)
            return;
        if (this.transform == null)
            return;
        currentGuide = null;
        // Stops every coroutine on this behaviour, which covers all the waiting handlers that
        // excute starts by name.
        base.StopAllCoroutines();
        HideMaskNode();
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.GuideTalkView);
        // A child is kept when its name occurs inside the string, as the three fixed nodes do. All
        // others, such as clones and click buttons, are destroyed.
        for (int i = this.transform.childCount - 1; i >= 0; i--)
        {
            var child = this.transform.GetChild(i);
            if ("effect;tips;mask".Contains(child.name) == false)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    void excute(GuideConfig conf)
    {
        // The mask goes up before the handler runs; handlers that let the player act freely hide
        // it again.
        mask.gameObject.SetActive(true);
        currentGuide = conf;

        // Armed before dispatch. If the step finishes first, the next OnCheckExcute removes the
        // timer.
        AddDelayNextTimer(conf);//添加延时完成定时器
        switch (conf.action)
        {
            case "talk":
                ShowTalkView(conf, OnGuideComplete);
                break;
            case "move":
                ShowMovePosition(conf);
                break;
            case "clickBuilding":
                ShowClickBuilding(conf);
                break;
            case "clickUIButton":
                // Coroutines are started by name so that DelayTimeCallBack can stop them by name.
                // The int picks the layer ShowClickUIButton searches: 0 for the panel layer, 1 for
                // the back layer, 2 for the stage.
                StartCoroutine("ShowClickUIButton",new object[] { conf, 0 });
                break;
            case "clickFloatButton":
                StartCoroutine("ShowClickUIButton",new object[] { conf, 1 });
                break;
            case "clickUIButton2":
                StartCoroutine("ShowClickUIButton", new object[] { conf, 2 });
                break;
            case "waitUIActive":
                // true searches the panel layer, false searches the stage.
                StartCoroutine("WaitUIActive", new object[] { conf,true });
                break;
            case "waitUIActive2":
                StartCoroutine("WaitUIActive", new object[] { conf, false });
                break;
            case "waitTime":
                StartCoroutine("WaitTime",conf);
                break;
            case "invokeBuilding":
                InvokeBuilding(conf);
                break;
            case "silderValue":
                StartCoroutine("CheckSilderValue",conf);
                break;
            case "showGetRole":
                ShowGetRoleView(conf);
                break;
            case "hideGetRole":
                HideGetRoleView(conf);
                break;
            case "showMapView":
                ShowMapView(conf);
                break;
            // These two ignore conf and only pause or resume the scene's BattleManager.
            case "pauseBattle":
                ShowBattlePause(true);
                break;
            case "playBattle":
                ShowBattlePause(false);
                break;
            case "waitRadioValue":
                StartCoroutine("WaitRadioValue",conf);
                break;
            case "unlockUI":
                UnlockUI(conf);
                break;
            case "playGameStory":
                PlayGameStory(conf);
                break;
            case "waitUIUnActive":
               StartCoroutine("WaitUIUnActive",conf);
                break;
            case "showGuideMap":
                ShowGuideMap(conf);
                break;
            case "showGuideHelp":
                ShowGuideHelp(conf);
                break;
            case "showGuideBattle":
                ShowGuideBattle(conf);
                break;
            case "showCreateRole":
                ShowCreateRole(conf);
                break;
            case "clickMapPoint":
                ClickMapPoint(conf);
                break;
            case "showGuideMarch":
                ShowGuideMarch(conf);
                break;
            case "setGuideMapStart":
                SetGuideMapStart(conf);
                break;
            case "setGuideMapOk":
                SetGuideMapOk(conf);
                break;
            case "hideViewTrans":
                HideViewTrans(conf);
                break;
            case "showThrowStoneCar":
                ShowThrowStoneCar(conf);
                break;
            case "waitLoaded":
                StartCoroutine("ShowWaitLoaded", conf);
                break;
            case "showGuideMapEffect":
                ShowGuideMapEffect(conf);
                break;
            case "preloadBattle":
                PreloadBattle(conf);
                break;
            case "showGetAward":
                ShowGetAward(conf);
                break;
            case "attackDummyMonstor":
                AttackDummyMonstor(conf);
                break;
            case "RandomCanOccupyResource":
                JumpToRandomResourcePoint(conf);
                break;
            case "FinishGuideExceptAssighBtn":
                FinishGuideExceptAssighBtn(conf);
                break;
            case "jumpToOpenedArea":
                JumpToOpenedArea(conf);
                break;
            case "checkUIPath":
                CheckUIPath(conf);
                break;
            case "CanRecruit":
                CheckCanRecruit(conf);
                break;
            case "JumpChapter":
                JumpChapter(conf);
                break;
            case "CanWearEquip":
                CanWearEquip(conf);
                break;
            case "BuildingCanUpgrade":
                BuildingCanUpgrade(conf);
                break;
            case "WineShopHasFree":
                WineShopHasFree(conf);
                break;
            case "Formation1CanFight":
                Formation1CanFight(conf);
                break;
            case "HasCountry":
                HasCountry(conf);
                break;
            case "HasBattleReport":
                HasBattleReport(conf);
                break;
            case "MainActiveIsShow": //判断右侧区域是否展开显示
                MainActiveIsShow(conf);
                break;
            default:
                // For an unknown action the step is dropped without moving guideStep. The chain
                // stops and no tips are shown.
                currentGuide = null;
                HideMaskNode();
                Log.Warning(new string[] { "未知的引导类型:" + conf.id + ":" + conf.action});
                return;


        }
        // Tips are shown for every known action, after its handler has been started.
        ShowUITips(conf);
    }

    void CheckUIPath(GuideConfig conf)
    {
        // param[0] is a scene path for GameObject.Find. The step passes only if that object exists
        // and is active in the hierarchy.
        GameObject searchObj = GameObject.Find(conf.param[0]);
        if (searchObj != null && searchObj.gameObject.activeInHierarchy == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideFailed();
        }
    }

    void CheckCanRecruit(GuideConfig conf)
    {
        bool b_Result = false;
        string[] tParam = conf.param;
        // param[0] is the count needed, compared against CanRecruitNum; param[1] is the step to
        // jump to on failure. Example: needing 3 with CanRecruitNum 2 fails before the coin check
        // runs.
        int BaroracksIndex = GameUtils.Str2Int(tParam[0]);
        long _FacilSid = GameUtils.Str2Long(tParam[1]);

        int useBarracksIndex = BarracksModel.Inst.Data.CanRecruitNum;
        b_Result = BaroracksIndex <= useBarracksIndex;
        if(b_Result == true)
        {
            // Only the first cost item is tested; its sid is cast to ResType for the coin check.
            List<ItemData> costItemDic = BarracksModel.Inst.Data.CalcCostItemWithNum(BaroracksIndex);
			b_Result = PlayerModel.Inst.CheckCoinEnough((ResType)((int)costItemDic[0].sid), costItemDic[0].count);
        }

        if(b_Result == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideDataCheckFailed(_FacilSid);
        }

    }

    void JumpChapter(GuideConfig conf)
    {
        string[] tParam = conf.param;
        long chapterID = GameUtils.Str2Long(tParam[0]);
        // Completion waits for the listener of InLevelViewJumpChapter to invoke this callback;
        // until it does, the step stays running.
        CallBack finshcallback = () => { OnGuideComplete(); };
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.InLevelViewJumpChapter, chapterID, finshcallback);
    }

    void CanWearEquip(GuideConfig conf)
    {
        bool b_result = false;
        string[] tParam = conf.param;
        // param[0] is the equipment part index; param[1] is the fallback step.
        int equipPartIndex = GameUtils.Str2Int(tParam[0]);
        long _FacilSid = GameUtils.Str2Long(tParam[1]);

        //获取过滤文武排序的结果列表
        UISortData sortData = UISortModel.Instance.GetUISortData(UISortType.HeroView);
        // The hero list is sorted and filtered with the saved HeroView sort settings, so the first
        // hero here is the one the hero screen lists first.
        RoleSortOrder sortOrderIndex = (RoleSortOrder)sortData.m_nSortIndex;
        bool isSortSelected = sortData.m_bSelctAll;
        List<int> excludeOrderDatas = sortData.m_nSelectIndex;

        List<RoleExcludeOrder> excludeOrders = new List<RoleExcludeOrder>();
        for (int i = 0; i < excludeOrderDatas.Count; i++)
        {
            excludeOrders.Add((RoleExcludeOrder)excludeOrderDatas[i]);
        }

        List<RoleData> allHeroListBeforeChoose = GameUtils.HeroSortOrder(BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None), sortOrderIndex, false, 0, isSortSelected, excludeOrders);

        // Passes only if that first hero has nothing in the part and the equipment bag holds at
        // least one item for that part.
        if (allHeroListBeforeChoose.Count > 0 && allHeroListBeforeChoose[0].FindEquipmentWithPart((EquipPart)equipPartIndex) == null)
        {
            List<ItemData> curEquipBagDic = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;
            // Each non-null bag item is treated as EquipData so its part can be read from
            // EquipConfig.
            List<ItemData> curEquipBagDicByIndex = curEquipBagDic.FindAll((ItemData equ) => { return equ != null && (equ as EquipData).GetBaseData<EquipConfig>().equipPart == equipPartIndex; });
            if(curEquipBagDic != null && curEquipBagDicByIndex.Count > 0)
            {
                b_result = true;
            }
            else
            {
                b_result = false;
            }
        }
        else
        {
            b_result = false;
        }

        if (b_result == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideDataCheckFailed(_FacilSid);
        }
    }

    void BuildingCanUpgrade(GuideConfig conf)
    {
        bool b_result = false;
        string[] tParam = conf.param;
        long buildingSid = GameUtils.Str2Long(tParam[0]);
        long _FacilSid = GameUtils.Str2Long(tParam[1]);

        // param[0] picks the building area; param[1] is the fallback step.
        BuildingAreaItemData bud = BuildingManager.Inst.GetMatchBuildingAreaModel(buildingSid);

        // Passes only when the area holds a building that IsCanPromoteLV allows and whose upgrade
        // cost the bag covers. tipsStr and limitLevel are not used here.
        if (bud.IsEmptyArea() == true)
        {
            b_result = false;
        }
        else
        {
            string tipsStr;
            int limitLevel;
            if(bud.BuildingItemData.IsCanPromoteLV(out tipsStr, out limitLevel) == false)
            {
                b_result = false;
            }
            else
            {
                if(BagManager.Inst.CheckItemCountEnough(bud.BuildingItemData.GetUpgradeResourceCost()) == false)
                {
                    b_result = false;
                }
                else
                {
                    b_result = true;
                }
            }
        }

        if (b_result == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideDataCheckFailed(_FacilSid);
        }
    }

    void WineShopHasFree(GuideConfig conf)
    {
        bool b_result = false;
        string[] tParam = conf.param;
        long _FacilSid = GameUtils.Str2Long(tParam[0]);
        // Passes while the gold lottery is in its free state.
        b_result = WineShopModel.Instance.IsGoldLotteryFreeState();

        if (b_result == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideDataCheckFailed(_FacilSid);
        }
    }

    void Formation1CanFight(GuideConfig conf)
    {
        bool b_result = false;
        string[] tParam = conf.param;
        long _FacilSid = GameUtils.Str2Long(tParam[0]);

        // Uses the formation stored under key 1, which must exist in FormationDic. It needs at
        // least one role and must pass CanGoOutToBattle(false).
        FormationData formationData = FormationManager.Instance.FormationDic[1];

        b_result = (formationData.GetRoleList().Count > 0 && formationData.CanGoOutToBattle(false));

        if(b_result == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideDataCheckFailed(_FacilSid);
        }
    }

    void HasCountry(GuideConfig conf)
    {
        bool b_result = false;
        string[] tParam = conf.param;
        long _FacilSid = GameUtils.Str2Long(tParam[0]);

        // Passes once the player has any country other than None.
        b_result = PlayerModel.Inst.Country != PlayerCountry.None;

        if(b_result == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideDataCheckFailed(_FacilSid);
        }
    }

    void HasBattleReport(GuideConfig conf)
    {
        bool b_result = false;
        string[] tParam = conf.param;
        long _FacilSid = GameUtils.Str2Long(tParam[0]);

        // Passes when at least one new battle report is counted.
        b_result = MailModel.Instance.NewBattleReportCount > 0;

        if (b_result == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideDataCheckFailed(_FacilSid);
        }
    }

    void MainActiveIsShow(GuideConfig conf)
    {
        bool b_result = false;
        string[] tParam = conf.param;
        long _FacilSid = GameUtils.Str2Long(tParam[0]);

        // Reads a static flag on MainRightTopView; no scene lookup is done.
        b_result = MainRightTopView.is_pull_top;

        if (b_result == true)
        {
            OnGuideComplete();
        }
        else
        {
            OnGuideDataCheckFailed(_FacilSid);
        }
        
    }

    /// <summary>
    /// Shared failure path for the data checks. Unlike OnGuideFailed, it jumps to the sid given in
    /// the step's params instead of to faildJumpId.
    /// </summary>
    void OnGuideDataCheckFailed(long _FailSID)
    {
        HideMaskNode();
        Log.Warning(new string[] { "数据检测失败:" + PlayerModel.Inst.guideStep });
        PlayerModel.Inst.guideStep = _FailSID;
        Log.Warning(new string[] { "检测失败补救:" + _FailSID });
        // The fallback step is sent to the server through GuideNet.SetStep before the check runs
        // again.
        GameNetBase.getNet<GuideNet>().SetStep(PlayerModel.Inst.guideStep);
        currentGuide = null;
        // Runs the fallback step right away, inside the same call.
        OnCheckExcute();
    }

    //指引完成
    void OnGuideComplete()
    {
        // Looks up the config by guideStep, not by currentGuide, so if a handler changed guideStep
        // while running, that step is the one finished.
        GuideConfig conf = ConfigManager.Instance.GetConfigFromDic<GuideConfig>(PlayerModel.Inst.guideStep);
        if (conf != null)
        {
            PlayerModel.Inst.guideStep = conf.nextId;
            Log.Warning(new string[]
			{
				"引导完成开始下一步:" + conf.nextId
			});
            // Only next steps of 10000 or above are saved to the server; lower ones send a BI step
            // computed from the finished id instead. Example: finishing id 1005 sends -3000 - 1005
            // = -4005.
            if (PlayerModel.Inst.guideStep >= 10000)
            {
                GameNetBase.getNet<GuideNet>().SetStep(PlayerModel.Inst.guideStep);
            }
            else 
            {
                SDKHandler.inst.SendBIStep(-3000 - (int)conf.id, null);
            }
            HideMaskNode();
            currentGuide = null;
            // Chains straight into the next step, so a run of instant steps nests these calls.
            OnCheckExcute();
        }
    }
    //取消指引
    void OnCancleGuide(params object[] _Args)
    {
        // Removes the click mask made by FinishGuideExceptAssighBtn. The stage canvas's parent
        // must have a Background child with a MainSceneView.
        Main.Inst.GetManager<AorUIManager>().StageCanvasCroup.transform.parent.Find("Background").GetComponent<MainSceneView>().DestroyShowClickMask();
        HideMaskNode();
        currentGuide = null;
        // -1 makes the following OnCheckExcute take the all-done branch.
        PlayerModel.Inst.guideStep = -1;
        SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.TENLOTTERYGUIDE, false);
        SpecialWindowModel.Inst.SpecialWindowFinishCallBack();
        OnCheckExcute();
    }

    //指引失败
    void OnGuideFailed()
    {
        HideMaskNode();
        Log.Warning(new string[] { "引导失败:" + PlayerModel.Inst.guideStep });
        // The current step's faildJumpId becomes the new step; the config for guideStep must
        // exist.
        GuideConfig conf = ConfigManager.Instance.GetConfigFromDic<GuideConfig>(PlayerModel.Inst.guideStep);
        PlayerModel.Inst.guideStep = conf.faildJumpId;
        Log.Warning(new string[] { "引导失败补救:" + conf.faildJumpId });
        GameNetBase.getNet<GuideNet>().SetStep(PlayerModel.Inst.guideStep);
        currentGuide = null;
        OnCheckExcute();
    }

    void CleanGuideEvent()
    {
        // The flag limits removal to checks made after listeners were actually added.
        if(waitClean == true)
        {
            waitClean = false;
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.GuideMainSceneClickMask, OnCancleGuide);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.LoadingComplete, OnGuideMapLoadOk);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingMapClose, OnGuideMapInitOk);
        }
    }

    //显示对话框
    public void ShowTalkView(GuideConfig conf, CallBack callFunc)
    {
        // With no params nothing opens and callFunc is not called.
        if (conf.param.Length == 0)
        {
            return;
        }
        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GuideTalkView, (win) =>{
            // The window is reparented under UI layer 1, keeping its local values, and made fully
            // visible.
            var sorting = YKApplication.Instance.GetManager<AorUIManager>().GetLayerById(1);

            var resRef = win.gameObject.transform.GetComponent<FResourceRefKeeper>();
            resRef.gameObject.transform.SetParent(sorting, false);
            resRef.GetComponent<CanvasGroup>().alpha = 1f;

            var talk = resRef.GetComponent<GuideTalkView>();
            talk.callBack = callFunc;
            talk.Init(conf);
            // Voice holds one path, or three paths joined by '|'. With three, the player's country
            // enum value minus one picks the entry. Example: 'a|b|c' with a country valued 2 plays
            // 'b'.
            if (!string.IsNullOrEmpty(conf.Voice))
            {
                string[] voice = conf.Voice.Split(new char[] { '|' });
                string voicepath = voice.Length == 3 ? voice[(int)PlayerModel.Inst.Country - 1] : voice[0];
                GameAudioManager.Inst.PlaySound(voicepath);
            }
            

        });
    }

    //移动位置
    void ShowMovePosition(GuideConfig conf)
    {
        string[] param = conf.param;
        // Needs five params: object path, local x, y, z and tween time. With fewer, nothing
        // happens and the step is not completed.
        if (param.Length <= 4)
        {
            return;
        }
        GameObject moveObj = GameObject.Find(param[0]);
        Transform trans = moveObj != null ? moveObj.transform : null;
        if (trans == null)
        {
            OnGuideFailed();
            return;
        }

        Vector3 vec = new Vector3(float.Parse(param[1]), float.Parse(param[2]), float.Parse(param[3]));
        // DOTween moves the object in local space, and the step completes when the tween ends.
        trans.DOLocalMove(vec, float.Parse(param[4])).OnComplete(() =>
        {
            OnGuideComplete();
        });
    }

    void JumpToOpenedArea(GuideConfig conf)
    {
        // The target area comes from the saved preference, not from conf.
        int needGotoBuildingArea = PlayerPrefsManager.Instance.GetNeedShowBuildingAreaOpen();
        FunctionGuide.Instance.GuideBuildingArea(needGotoBuildingArea, () =>
        {
            OnGuideComplete();
        }, true);
    }

    //点击建筑
    void ShowClickBuilding(GuideConfig conf)
    {
        string[] param = conf.param;
        // Params are the building sid, then the local x, y, width and height of the invisible
        // click area. Fewer than five does nothing.
        if (param.Length < 5)
        {
            return;
        }
        float px = float.Parse(param[1]);
        float py = float.Parse(param[2]);
        float dw = float.Parse(param[3]);
        float dh = float.Parse(param[4]);

        ShowUIEffect(px, py, true);
        // A transparent Image gives the Button something to hit, so the area is invisible but
        // still takes clicks. It is created after the mask, so it draws over it.
        GameObject tempObj = new GameObject("Button");
        tempObj.transform.SetParent(transform, false);
        RectTransform rect = tempObj.AddComponent<RectTransform>();
        Image img = tempObj.AddComponent<Image>();
        Button btn = tempObj.AddComponent<Button>();
        img.color = new Color(0, 0, 0, 0);
        rect.sizeDelta = new Vector2(dw, dh);
        rect.localPosition = new Vector3(px, py);

        btn.onClick.AddListener(() =>
        {
            Transform trans = Main.Inst.GetManager<AorUIManager>().GetLayerById((int)Def.LayerID.UIPanelLayer).Find("TS_MainPage");
            MainGameController mgc = trans.GetComponent<MainGameController>();
            // -1 means the building area saved in the preference.
            int sid = int.Parse(param[0]);
            if(sid == -1)
            {
                sid = PlayerPrefsManager.Instance.GetNeedShowBuildingAreaOpen();
            }
            // ClickNoBuildingArea is called first, then SetClickBuilding selects the sid.
            mgc.ClickNoBuildingArea();
            mgc.SetClickBuilding(sid);
            OnGuideComplete();
            Destroy(tempObj);

        });
    }

    void ClickMapPoint(GuideConfig conf)
    {
        string[] param = conf.param;
        if (param.Length < 5)
        {
            return;
        }
        // Params are the tile x and y, the click width and height, then x and y offsets added to
        // the pointer in UI world space.
        int px = int.Parse(param[1]);
        int py = int.Parse(param[2]);
        int dw = int.Parse(param[3]);
        int dh = int.Parse(param[4]);
        float x_pianyi = float.Parse(param[5]);
        float y_pianyi = float.Parse(param[6]);

        AorUIManager uiManager = Main.Inst.GetManager<AorUIManager>();
        Transform trans = uiManager.GetLayerById((int)Def.LayerID.UIPanelLayer).Find("MapViewPage");

        MapViewController mapViewController = trans.GetComponent<MapViewController>();

        // The tile's world position goes from the map camera to the screen, then to the UI
        // camera's world, so the button lands over the tile on screen.
        TileDataInfo tdi = mapViewController.mapView.GetLiveTile(px, py);
        Vector3 ttpos = mapViewController.mapView.viewCamera.WorldToScreenPoint(tdi.transform.position);
        Vector3 desPosi = uiManager.UICamera.ScreenToWorldPoint(ttpos);
        desPosi.x += x_pianyi;
        desPosi.y += y_pianyi;

        ShowUIEffect(desPosi.x, desPosi.y, false);
        GameObject tempObj = new GameObject("Button");
        tempObj.transform.SetParent(transform, false);
        RectTransform rect = tempObj.AddComponent<RectTransform>();
        Image img = tempObj.AddComponent<Image>();
        Button btn = tempObj.AddComponent<Button>();
        img.color = new Color(0, 0, 0, 0);
        rect.sizeDelta = new Vector2(dw, dh);
        rect.position = new Vector3(desPosi.x, desPosi.y);

        btn.onClick.AddListener(() =>
        {
            // The click is passed to the map as a tap at the tile's screen point.
            mapViewController.mapView.OnClickMapTile(new Vector2(ttpos.x, ttpos.y));
            OnGuideComplete();
            Destroy(tempObj);

        });
    }


    //显示点击按钮
    IEnumerator ShowClickUIButton(System.Object[] args)
    {
        // args[0] is the config; args[1] is the layer selector set in excute.
        GuideConfig conf = args[0] as GuideConfig;
        string[] param = conf.param;

        Transform trans = null;

        // With no params nothing happens in this coroutine.
        if (param.Length != 0)
        {
            // Polls each frame until param[0] is found in the chosen layer, falling back to
            // FloatUIBackLayer. If the path never appears it waits indefinitely.
            while (true)
            {
                switch ((int)args[1])
                {
                    case 0:
                        trans = Main.Inst.GetManager<AorUIManager>().GetLayerById((int)Def.LayerID.UIPanelLayer).Find(param[0]);
                        break;
                    case 1:
                        trans = Main.Inst.GetManager<AorUIManager>().UIBackLayer.Find(param[0]);
                        break;
                    case 2:
                        trans = Main.Inst.GetManager<AorUIManager>().Stage.Find(param[0]);
                        break;
                }
                if(trans == null)
                {
                    trans = Main.Inst.GetManager<AorUIManager>().FloatUIBackLayer.Find(param[0]);
                }
                if (trans != null)
                {
                    
                    break;
                }
                yield return 0;
            }
            // Then waits for the target to be active and, for an AorRawImage, for its texture, so
            // the clone copies a loaded control.
            while (true)
            {
                if (trans.gameObject.activeInHierarchy)
                {

                    break;
                }
                yield return 0;
            }

            AorRawImage img = trans.GetComponent<AorRawImage>();
            if (img != null)
            {
                while (true)
                {

                    if (img.texture != null)
                    {
                        break;
                    }
                    yield return 0;
                }
            }
            // The target's own CanvasGroup is forced visible and clickable, ignoring parent groups
            // that may be faded or blocking.
            CanvasGroup c = trans.GetComponent<CanvasGroup>();
            if (c != null)
            {
                c.alpha = 1;
                c.interactable = true;
                c.blocksRaycasts = true;
                c.ignoreParentGroups = true;
            }

            Transform tempTrans = null;
            List<GameObject> needDestroyGameObjs = new List<GameObject>();
            List<GameObject> needActiveObjs = new List<GameObject>();

            // This loop runs once, except when asset bundles are used and the target has neither
            // button type yet; then it waits a frame and tries again.
            while (true)
            {
                var ab = trans.GetComponent<AorButton>();
                if (ab != null)
                {
                    #region 克隆 AorButton 游戏对象
                    // The clone is parented to this view so it draws over the mask and is placed
                    // on the original. The original is hidden so only the clone can be clicked.
                    var cloneAb = (Instantiate(ab.gameObject) as GameObject).GetComponent<AorButton>();
                    cloneAb.transform.GetComponent<RectTransform>().sizeDelta = trans.GetComponent<RectTransform>().sizeDelta;
                    cloneAb.transform.SetParent(transform, false);
                    cloneAb.transform.position = ab.transform.position;
                    ab.gameObject.SetActive(false);
                    tempTrans = cloneAb.transform;
                    cloneAb.interactable = true;

                    // These lists record what the timeout below has to undo.
                    needDestroyGameObjs.Add(cloneAb.gameObject);
                    needActiveObjs.Add(ab.gameObject);

                    cloneAb.onClick.AddListener(() =>
                    {
                        // Nulling the lists tells the timeout that the click has already restored
                        // everything.
                        needDestroyGameObjs = null;
                        needActiveObjs = null;

                        Destroy(cloneAb.gameObject);
                        ab.gameObject.SetActive(true);
                        ab.interactable = true;
                        // The original is shown again before its handler runs, so the handler sees
                        // the normal UI.
                        ab.onClick.Invoke();
                        OnGuideComplete();
                    });
                    #endregion
                }
                else
                {
                    var listener = trans.GetComponent<AorUIEventListener>();
                    if (listener != null)
                    {
                        #region 克隆 AorUIEventListener 游戏对象
                        var cloneAb = (Instantiate(listener.gameObject) as GameObject).GetComponent<AorUIEventListener>();
                        cloneAb.transform.SetParent(transform, false);
                        cloneAb.transform.position = listener.transform.position;
                        listener.gameObject.SetActive(false);
                        tempTrans = cloneAb.transform;

                        // Any listeners the clone carries are cleared so only the guide's handler
                        // runs.
                        cloneAb.onEventClick.RemoveAllListeners();
                        cloneAb.Click = true;

                        needDestroyGameObjs.Add(cloneAb.gameObject);
                        needActiveObjs.Add(listener.gameObject);

                        cloneAb.onEventClick.AddListener((a, b) =>
                        {
                            // Only events with both a sender and data set count as the click.
                            if (a != null && b != null)
                            {
                                needDestroyGameObjs = null;
                                needActiveObjs = null;

                                cloneAb.onEventClick.RemoveAllListeners();
                                Destroy(cloneAb.gameObject);
                                listener.gameObject.SetActive(true);
                                // The original receives the click with itself as sender and the
                                // clone's event data.
                                listener.onEventClick.Invoke(listener.gameObject, b);
                                OnGuideComplete();
                            }
                        });
                        #endregion
                    }
                    else
                    {
                        if (Main.Inst.UsedAssetBundle)
                        {
                            yield return 0;
                            continue;
                        }
                        Log.Warning("按钮类型不对,不是一个AorButton 也不是一个 AorUIEventListener ");
                        // Without asset bundles, a control of neither type fails the step.
                        OnGuideFailed();
                    }
                }
                break;
            }

            if (tempTrans != null)
            {
                // The pointer goes at the clone's local position plus the optional offsets
                // param[1] and param[2]. Example: a clone at (100, -50) with offsets 20 and 30
                // puts it at (120, -20).
                Vector3 vec3 = tempTrans.localPosition;


                if (param.Length >= 3)
                {
                    float px = float.Parse(param[1]);
                    float py = float.Parse(param[2]);
                    vec3.x += px;
                    vec3.y += py;
                }
                ShowUIEffect(vec3.x, vec3.y, true);
            }

            // If no click has happened param[3] seconds later, clones are destroyed, originals
            // shown again and the step completed without invoking the original handler.
            if (param.Length >= 4)
            {
                float time = float.Parse(param[3]);
                TimerManager.AddTimer(time, () =>
                {
                    if (needActiveObjs != null && needDestroyGameObjs != null)
                    {
                        for (int i = 0; i < needDestroyGameObjs.Count; i++)
                        {
                            Destroy(needDestroyGameObjs[i]);
                        }
                        for (int i = 0; i < needActiveObjs.Count; i++)
                        {
                            needActiveObjs[i].SetActive(true);
                        }
                        OnGuideComplete();
                    }
                }, true);
            }
        }
    }

    //等待该UI激活
    IEnumerator WaitUIActive(System.Object[] args)
    {
        GuideConfig conf = args[0] as GuideConfig;
        bool isUiLayer = (bool)args[1];

        string[] param = conf.param;
        Transform trans = null;
        // param[1] 'false' hides the mask nodes while waiting, letting the player act.
        if (param.Length > 1 && param[1] == "false")
        {
            HideMaskNode();
        }
        while (true)
        {
            // The found transform is cached; only the active check repeats each frame.
            if (trans == null)
            {
                if(isUiLayer)
                {
                    trans = Main.Inst.GetManager<AorUIManager>().GetLayerById((int)Def.LayerID.UIPanelLayer).Find(param[0]);
                }
                else
                {
                    trans = Main.Inst.GetManager<AorUIManager>().Stage.Find(param[0]);
                }  
            }
            if (trans != null && trans.gameObject.activeInHierarchy)
            {
                break;
            }
            yield return 0;
        }
        // Waits one extra frame after the target becomes active before completing.
        yield return 0;
        OnGuideComplete();

    }

    //等待一段时间
    IEnumerator WaitTime(GuideConfig conf)
    {
        string[] param = conf.param;

        if (param.Length != 0)
        {
            if (param.Length > 1 && param[1] == "false")
            {
                HideMaskNode();
            }
            float time = 0;
            // If param[0] does not parse, time stays 0 and the step completes after a frame.
            float.TryParse(param[0], out time);
            yield return new WaitForSeconds(time);
            OnGuideComplete();
        }
    }

    IEnumerator WaitRadioValue(GuideConfig conf)
    {
        string[] param = conf.param;
        // param[0] is the Image path and param[1] the fill amount to wait for, compared exactly;
        // param[2] 'false' hides the mask nodes.
        float value = float.Parse(param[1]);
        if (param.Length > 2 && param[2] == "false")
        {
            HideMaskNode();
        }
        Transform trans = null;
        while (true)
        {
            if (trans == null)
            {
                trans = Main.Inst.GetManager<AorUIManager>().GetLayerById((int)Def.LayerID.UIPanelLayer).Find(conf.param[0]);
            }
            if (trans != null)
            {
                break;
            }
            yield return 0;
        }
        Image silder = trans.GetComponent<Image>();
        // Only a Filled image is watched; any other type logs a warning and leaves the step
        // running.
        if (silder.type == Image.Type.Filled)
        {
            while (true)
            {
                if (silder.fillAmount == value)
                {
                    break;
                }
                yield return 0;
            }
            OnGuideComplete();
        }
        else
        {
            Log.Warning(new string[] { (param[0] + " 不是一个 Filled 的Image") });
        }
    }

    //触发建筑
    void InvokeBuilding(GuideConfig conf)
    {
        Transform trans = Main.Inst.GetManager<AorUIManager>().GetLayerById((int)Def.LayerID.UIPanelLayer).Find("TS_MainPage");
        MainGameController mgc = trans.GetComponent<MainGameController>();
        // Selects the building sid from param[0] on the main page and completes in the same call.
        mgc.SetClickBuilding(int.Parse(conf.param[0]));
        OnGuideComplete();

    }

    //等待滑动条的值
    IEnumerator CheckSilderValue(GuideConfig conf)
    {
        Transform trans = null;

        while (true)
        {
            if (trans == null)
            {
                trans = Main.Inst.GetManager<AorUIManager>().GetLayerById((int)Def.LayerID.UIPanelLayer).Find(conf.param[0]);
            }
            if (trans != null)
            {
                break;
            }
            yield return 0;
        }

        // The active state is checked once, right after the slider is found; an inactive slider
        // fails the step.
        if (trans.gameObject.activeInHierarchy)
        {
            Slider slider = trans.GetComponent<Slider>();
            if (slider != null)
            {

                // The player drags a clone placed over the mask. The original stays hidden until
                // the clone reaches param[1].
                GameObject tempObj = GameObject.Instantiate(slider.gameObject) as GameObject;
                Slider tempSlider = tempObj.GetComponent<Slider>();
                tempObj.transform.SetParent(transform, false);
                tempObj.transform.position = slider.transform.position;
                slider.gameObject.SetActive(false);

                int val = int.Parse(conf.param[1]);
                while (true)
                {
                    // Checked each frame: the int target is compared exactly with the clone's
                    // float value.
                    if (tempSlider.value != val)
                    {
                        yield return 1;
                        continue;
                    }

                    slider.gameObject.SetActive(true);
                    Destroy(tempObj);
                    // The target value is copied to the original before completing.
                    slider.value = val;
                    OnGuideComplete();
                    tempSlider = null;
                    break;
                }
            }
            slider = null;

        }
        else
        {
            OnGuideFailed();
        }

    }

    //显示获得角色界面
    void ShowGetRoleView(GuideConfig conf)
    {
        // The window finishes the step: GuideGetRoleView calls the success or failure callback set
        // here.
        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GuideGetRoleView, (win) =>
        {
            var resRef = win.gameObject.transform.GetComponent<FResourceRefKeeper>();
            resRef.gameObject.transform.SetParent(transform.parent, false);
            resRef.GetComponent<CanvasGroup>().alpha = 1f;

            var talk = resRef.GetComponent<GuideGetRoleView>();
            talk.conf = conf;
            talk.OnCallBackSuccess = OnGuideComplete;
            talk.OnCallBackFailed = OnGuideFailed;

        }, conf);
    }

    //隐藏角色界面
    void HideGetRoleView(GuideConfig conf)
    {
        // Searches under this view's parent, where ShowGetRoleView put the window. With none open,
        // the step completes at once.
        GuideGetRoleView guildGetRoleView = transform.parent.GetComponentInChildren<GuideGetRoleView>();
        if (guildGetRoleView != null)
        {
            guildGetRoleView.OnRoleTalkFinish();
            guildGetRoleView.OnCallBackSuccess = OnGuideComplete;
            guildGetRoleView.OnCallBackFailed = OnGuideFailed;
        }
        else
        {
            OnGuideComplete();
        }
    }

    //显示地图界面
    void ShowMapView(GuideConfig conf)
    {

        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GuideMapView, (o) =>
        {
            // The window may open after this view is destroyed; the Unity null check skips the
            // setup then.
            if (this != null)
            {
                RectTransform layer = Main.Inst.GetManager<AorUIManager>().GetLayerById((int)Def.LayerID.UIPanelLayer);
                o.gameObject.transform.SetParent(layer, false);
                o.GetComponent<CanvasGroup>().alpha = 1f;
                var mapview = o.GetComponent<GuideMapView>();
                // The step completes as soon as the map window is placed on the panel layer.
                OnGuideComplete();
            }
        });
    }

    //暂停战争
    void ShowBattlePause(bool isPause)
    {
        GameObject battlemgObj = GameObject.Find("BattleManager");
        if (battlemgObj == null)
        {
            OnGuideFailed();
            return;
        }
        BattleManager battlemg = battlemgObj.GetComponent<BattleManager>();
        battlemg.Pause = isPause;
        OnGuideComplete();
    }

    void UnlockUI(GuideConfig conf)
    {
        // The step is not completed here. guideStep becomes param[0] but no check follows, and
        // currentGuide stays set, so OnCheckExcute returns early until a finish path or StopForce
        // clears it.
        HideMaskNode();
        if(conf.param.Length != 0)
        {
            long unlockStep = long.Parse(conf.param[0]);
            PlayerModel.Inst.guideStep = unlockStep;
        }
    }

    void PlayGameStory(GuideConfig conf)
    {
        // param[1] is the story index. Params from index 2 on are scene paths hidden during the
        // story and shown again after it.
        int arr_index = int.Parse(conf.param[1]);
        List<GameObject> tempArr = new List<GameObject>();
        for (int k = 2; k < conf.param.Length; k++)
        {
            GameObject temp = GameObject.Find(conf.param[k]);
            if (temp != null)
            {
                temp.gameObject.SetActive(false);
                tempArr.Add(temp);
            }
            else
            {
                Log.Warning("PlayGameStory:需要隐藏的节点不存在:" + conf.param[k]);
            }
        }

        // The step with id 1000 also sets the current level from a fixed LevelConfig before the
        // story plays.
        if(1000 == conf.id)
        {
            LevelModel.Instance.CurrentLevelItemData = new LevelItemData(ConfigManager.Instance.GetConfigFromDic<LevelConfig>(610000));
        }

        // Runs when the story ends: hidden objects that still exist are shown again, the story
        // view is cleared and the step completes.
        GameStoryManager.s_instanc.PlayGameStoty(arr_index, () =>
        {
            for(int i = 0; i < tempArr.Count; i++)
            {
                GameObject tempObj = tempArr[i];
                if(tempObj != null)
                {
                    tempObj.SetActive(true);
                }
            }
            GameStoryManager.s_instanc.ClearView();

            HideMaskNode();
            OnGuideComplete();
        });
    }

    void ShowGuideMap(GuideConfig conf)
    {
        // A null conf switches to the dummy map without completing; the step finishes later from
        // OnGuideMapLoadOk.
        SetGuideMapStart(null);
        HideMaskNode();
        // The listeners are added once, and waitClean makes the next check remove them.
        if (!Main.Inst.GlobalEvent.ContainedEvent(eNameUI.LoadingComplete, OnGuideMapLoadOk))
        {
            waitClean = true;
            Main.Inst.GlobalEvent.AddEvent(eNameUI.LoadingComplete, OnGuideMapLoadOk, true);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingMapClose, OnGuideMapInitOk, true);
        }
    }

    void OnGuideMapLoadOk(params object[] args)
    {
        // A loading event with no running step is ignored. With more than one param, the step's
        // story plays and completes it.
        if (currentGuide != null)
        {
            if (currentGuide.param.Length > 1)
            {
                PlayGameStory(currentGuide);
            }
            else
            {
                OnGuideComplete();
            }

        }
    }

    void OnGuideMapInitOk(params object[] args)
    {
        //播放大地图音乐
        GameAudioManager.Inst.PlayGuideMapMusic();

        // param[0] of the running step selects which fixed tiles the dummy map shows. The five
        // tiles updated first are set for every value.
        int step = int.Parse(currentGuide.param[0]);
        MapTileView tileView = GameObject.Find("TileMap2DView45R").GetComponent<MapTileView>();
        tileView.UpdateTileData(0, 630, 422, true);
        tileView.UpdateTileData(0, 630, 421, true);
        tileView.UpdateTileData(0, 629, 421, true);
        tileView.UpdateTileData(0, 633, 420, true);
        tileView.UpdateTileData(0, 633, 423, true);
        if (step == 1)
        {
            MapModel.Inst.UpdateTileDataMap(MapTileData.Create(630, 420, 100, 550110));
            MapModel.Inst.UpdateTileDataMap(MapTileData.Create(632, 419, 100, 550110));
            MapModel.Inst.UpdateTileDataMap(MapTileData.Create(631, 422, 100, 550110));
            MapModel.Inst.UpdateTileDataMap(MapTileData.Create(633, 420, 100, 550110));
            tileView.OnShowTileCallBack.Invoke(630, 420, 100);
            tileView.OnShowTileCallBack.Invoke(632, 419, 100);
            tileView.OnShowTileCallBack.Invoke(631, 422, 100);
            tileView.OnShowTileCallBack.Invoke(633, 420, 100);
        }
        else if (step == 3)
        {
            MapModel.Inst.UpdateTileDataMap(MapTileData.Create(630, 420, 100, 550160));
            tileView.UpdateTileData(100, 630, 420, true);
        }
        else if (step == 4)
        {
            tileView.UpdateTileData(51, 632, 419, true);
        }
        if (step == 1 || step == 3)
        {
            MapEffectManage.Inst.CreateFightEffect1(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
        }
        // The camera jumps to the player's city position offset by (+1, -1).
        MapViewController.JumpMapPoint(MapModel.Inst.MyCityPosX + 1, MapModel.Inst.MyCityPosY - 1, MapJumpType.None);
    }

    void ShowGuideHelp(GuideConfig conf)
    {
        AorUIManager uiManager = Main.Inst.GetManager<AorUIManager>();
        Transform trans = uiManager.GetLayerById((int)Def.LayerID.UIPanelLayer).Find("MapViewPage");
        MapViewController mvc = trans.GetComponent<MapViewController>();
        // Pushes a one-off friendly march from the city offset by (+20, +20) to the city. param[0]
        // is the speed; param[1] is the duration in seconds added to the current time.
        MapArmyData data = new MapArmyData();
        data.ServerState = FormationServerState.March;
        data.armySid = 0;
        data.startPos = new Vector2(MapModel.Inst.MyCityPosX + 20, MapModel.Inst.MyCityPosY + 20);
        data.endPos = new Vector2(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
        data.endPosype = MapInfoType.role_show;
        data.endPosInfo = 0;
        data.BaseSpeed = float.Parse(conf.param[0]);
        data.startTime = TimeKit.GetSecondTime();
        data.endTime = data.startTime + int.Parse(conf.param[1]);
        data.userUid = null;
        data.UseSpeedItemCount = 0;
        data.ArmyAttribute = MapArmyData.ArmyAtrr.Fri;
		data.needPlaySound = false;
        List<MapArmyData> arr = new List<MapArmyData>();
        arr.Add(data);
        mvc.UpdateMapArmyDataList(arr);

		// The sound plays half a second later; the Unity null check skips it if the view is gone.
		TimerManager.AddTimer(0.5f,delegate() {
            if (this == null)
                return;
			GameAudioManager.Inst.PlaySoundWithConfigID (10);
		},true);

        // Completes at once; the march keeps animating without the guide waiting for it.
        OnGuideComplete();

    }

    void ShowGuideMarch(GuideConfig conf)
    {
        AorUIManager uiManager = Main.Inst.GetManager<AorUIManager>();
        Transform trans = uiManager.GetLayerById((int)Def.LayerID.UIPanelLayer).Find("MapViewPage");
        MapViewController mapView = trans.GetComponent<MapViewController>();

        // param[0] is the type, param[1] the speed, param[2] the travel seconds. Types 1 and 2
        // march out from the city; type 3 marches back from the resource tile to it.
        int type = int.Parse(conf.param[0]);
        int useTime = int.Parse(conf.param[2]);
        MapArmyData _data = new MapArmyData();
        _data.ServerState = FormationServerState.March;
        _data.armySid = 0;
        _data.startPos = new Vector2(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
        _data.endPosInfo = 0;
        _data.BaseSpeed = float.Parse(conf.param[1]);
        _data.startTime = TimeKit.GetSecondTime();
        _data.endTime = _data.startTime + useTime;
        _data.userUid = "NULL";
        _data.UseSpeedItemCount = 0;
        _data.ArmyAttribute = MapArmyData.ArmyAtrr.Mine;
        _data.startPosType = MapInfoType.role_show;
        if (type == 1)
        {
            _data.endPos = new Vector2(630, 420);
            _data.endPosype = MapInfoType.monster;
        }
        else if (type == 2)
        {
            _data.endPos = new Vector2(632, 419);
            _data.endPosype = MapInfoType.resource;
        }
        else if (type == 3)
        {
            _data.startPos = new Vector2(632, 419);
            _data.endPos = new Vector2(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
            _data.endPosype = MapInfoType.resource;
            _data.ServerState = FormationServerState.March_GoBack;
        }

        List<MapArmyData> arr = new List<MapArmyData>();
        arr.Add(_data);
        mapView.UpdateMapArmyDataList(arr);

        // After the travel time, type 1 clears the target tile, shows a return march two seconds
        // later and completes after the return trip. Example: with 5 seconds of travel, the return
        // shows at 7 s and the step completes at 12 s.
        TimerManager.AddTimer(useTime, () =>
        {
            if (type == 1)//用兵攻打怪物
            {
                MapEffectManage.Inst.CreateFightEffect_Monster((int)_data.endPos.x, (int)_data.endPos.y, 2f, null);
                MapTileData old = MapModel.Inst.GetMapTileData(MapUtils.UVToInt((int)_data.endPos.x, (int)_data.endPos.y));
                MapTileData newM = MapTileData.Create((int)_data.endPos.x, (int)_data.endPos.y, 0, 0);
                MapModel.Inst.UpdateTileDataMap(newM);
                mapView.mapView.UpdateTileData(0,(int)_data.endPos.x, (int)_data.endPos.y, true);

                MapArmyData data = new MapArmyData();
                data.startPos = _data.endPos;
                data.endPos = _data.startPos;
                data.BaseSpeed = _data.BaseSpeed;
                // The return march starts two seconds after the outbound end time, matching the
                // 2-second timer below.
                data.startTime = _data.endTime + 2;
                data.startPosType = _data.startPosType;

                data.endTime = data.startTime + useTime;
                data.ServerState = FormationServerState.March_GoBack;
                data.armySid = _data.armySid;
                data.endPosype = _data.endPosype;
                data.userUid = _data.userUid;
                data.ArmyAttribute = _data.ArmyAttribute;
                arr.Clear();
                arr.Add(data);

                TimerManager.AddTimer(2, () =>
                {
                    mapView.UpdateMapArmyDataList(arr);
                }, true);
                TimerManager.AddTimer(useTime + 2, () =>
                {
                    OnGuideComplete();
                }, true);

            }
            else if (type == 2)//收集资源
            {
                MapEffectManage.Inst.CreateFightEffect1((int)_data.endPos.x, (int)_data.endPos.y, 2);
                OnGuideComplete();
            }
            else//资源返回
            {
                OnGuideComplete();
            }
        }, true);

    }

    void SetGuideMapStart(GuideConfig conf)
    {
        // The real city position is not saved here; SetGuideMapOk restores it from
        // DummyMap_Backup.
        MapModel.Inst.DummyMap = true;
        MapModel.Inst.myCityMapPos.x = 631;
        MapModel.Inst.myCityMapPos.y = 421;
        if(conf!=null)
            OnGuideComplete();
    }


    void SetGuideMapOk(GuideConfig conf)
    {
        if (MapModel.Inst.DummyMap)
        {
            MapModel.Inst.DummyMap = false;
            // DummyMap_Backup packs x in the high 16 bits and y in the low 16. Example: 655380
            // gives x = 655380 >> 16 = 10 and y = 655380 & 65535 = 20.
            MapModel.Inst.myCityMapPos.x = MapModel.Inst.DummyMap_Backup >>16;
            MapModel.Inst.myCityMapPos.y = MapModel.Inst.DummyMap_Backup & 65535;
        }
        // Completes even when no dummy map was active.
        OnGuideComplete();
    }

    void ShowGuideBattle(GuideConfig conf)
    {
        // Discards the loop sound that ShowGuideMapEffect started with the same audio config id.
        YKApplication.Instance.GetManager<AudioManager>().DiscardLoopSound(GameAudioManager.Inst.GetAudioPathWithConfigID(61));
        LevelModel.Instance.CurrentLevelItemData = new LevelItemData(ConfigManager.Instance.GetConfigFromDic<LevelConfig>(610000));
        LoadingController.LoadingImage = "Textures/loadingbg";
        // LoadingImage is set only for this loading screen and cleared inside the callback.
        YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
        {
            LoadingController.LoadingImage = "";
            ErlKVMessage msg = new ErlKVMessage("/game/drama/get_fight_info");
            GameNetBase.getNet<FightNet>().Access(msg, (c, obj, state) =>
            {
                ErlKVMessage data = obj as ErlKVMessage;
                GameUtils.PrintCmdInfo(data);
                // Only an ErlArray reply opens the battle and completes; any other reply leaves
                // the step running.
                if (data.getValue("msg") is ErlArray)
                {

                    SGGame.BattleDataErlArray = data.getValue("msg") as ErlArray;
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage, new object[0]);
                    OnGuideComplete();
                }
            });
        }, 0, eSceneType.PVE);
    }

    void PreloadBattle(GuideConfig conf)
    {
        // param[0] is a delay in seconds, and a negative one fails the step. param[1] onward are
        // asset paths cached into the pool after the delay.
        float tm = float.Parse(conf.param[0]);
        if(tm < 0)
        {
            OnGuideFailed();
            return;
        }
        // The step completes before preloading starts, so the guide moves on while assets load.
        OnGuideComplete();
        TimerManager.AddTimer(tm, () =>
        {
            ResourcesManager rm = YKApplication.Instance.GetManager<ResourcesManager>();
            for(int i = 1; i < conf.param.Length; i++)
            {
                rm.PoolMg.CacheObjToPool(conf.param[i], null, false);
            }

			ErlKVMessage msg = new ErlKVMessage("/game/drama/get_fight_info");
			GameNetBase.getNet<FightNet>().Access(msg, (c, obj, state) =>
			{
				ErlKVMessage data = obj as ErlKVMessage;
				GameUtils.PrintCmdInfo(data);
				if (data.getValue("msg") is ErlArray)
				{
                    
					SGGame.BattleDataErlArray = data.getValue("msg") as ErlArray;
                    BattleData tempBDate = new BattleData();
                    tempBDate.Init(SGGame.BattleDataErlArray);
                    SGGame.s_BattleData = tempBDate;
					// The parsed battle data is also stored globally in SGGame.s_BattleData.
					StartCoroutine("_PreloadBattle", tempBDate);
				}
			});
        }
        , true);
    }

    /// <summary>
    /// Caches every asset the battle needs with a one-second wait after each, spreading the load
    /// over time. Order: attacker roles, defender groups, both sides' strategy skills, then
    /// behaviour 9001 if it has a config.
    /// </summary>
    IEnumerator _PreloadBattle(BattleData data)
    {
        ResourcesManager rm = YKApplication.Instance.GetManager<ResourcesManager>();
        ConfigManager config = ConfigManager.Instance;
        float waitTime = 1f;

        for (int i = 0; i < data.AttackRoles.Count; i++)
        {
            FightRoleData roleData = data.AttackRoles[i];
            BattleRoleConfig roleConfig = config.GetConfigFromDic<BattleRoleConfig>(roleData.Sid);
            yield return 0;
            if(roleConfig.Attack != null)
            {
                foreach(string strAsset in roleConfig.Attack.Assets)
                {
                    rm.PoolMg.CacheObjToPool(strAsset, null, false);
                    yield return new WaitForSeconds(waitTime);
                }
            }
            if(roleData.SkillId != 0)
            {
                int skillLv;
                // A skill id maps to a behaviour id and a level, and the level selects the config
                // variant through LevelVaryingExtension.
                BattleBehaviorConfig skillConfig = config.GetConfigFromDic<BattleBehaviorConfig>(BattleAPI.GetSkillBattleBehaviorId(roleData.SkillId, out skillLv), new LevelVaryingExtension(skillLv));
                foreach (string strAsset in skillConfig.Assets)
                {
                    rm.PoolMg.CacheObjToPool(strAsset, null, false);
                    yield return new WaitForSeconds(waitTime);
                }
            }
            
        }

        for (int i = 0; i < data.DefenseRoles.Count; i++)
        {
            // DefenseRoles is a list of groups; every role in every group is handled the same way
            // as an attacker.
            List<FightRoleData> rolesData = data.DefenseRoles[i];
            for(int j = 0; j < rolesData.Count; j++)
            {
                FightRoleData roleData = rolesData[j];
                BattleRoleConfig roleConfig = config.GetConfigFromDic<BattleRoleConfig>(roleData.Sid);
                yield return 0;
                if (roleConfig.Attack != null)
                {
                    foreach (string strAsset in roleConfig.Attack.Assets)
                    {
                        rm.PoolMg.CacheObjToPool(strAsset, null, false);
                        yield return new WaitForSeconds(waitTime);
                    }
                }
                if (roleData.SkillId != 0)
                {
                    int skillLv;
                    BattleBehaviorConfig skillConfig = config.GetConfigFromDic<BattleBehaviorConfig>(BattleAPI.GetSkillBattleBehaviorId(roleData.SkillId, out skillLv), new LevelVaryingExtension(skillLv));
                    foreach (string strAsset in skillConfig.Assets)
                    {
                        rm.PoolMg.CacheObjToPool(strAsset, null, false);
                        yield return new WaitForSeconds(waitTime);
                    }
                }
            }
      
        }

        for (int i = 0; i < data.AttackThirtySixSkills.Count; i++)
        {
            int lev;
            BattleBehaviorConfig skillConfig = config.GetConfigFromDic<BattleBehaviorConfig>(BattleAPI.GetStrategyBattleBehaviorId(data.AttackThirtySixSkills[i].BehaviorId,out lev), new LevelVaryingExtension(lev));
            foreach (string strAsset in skillConfig.Assets)
            {
                rm.PoolMg.CacheObjToPool(strAsset, null, false);
                yield return new WaitForSeconds(waitTime);
            }
        }
        for (int i = 0; i < data.DefenseThirtySixSkills.Count; i++)
        {
            int lev;
            BattleBehaviorConfig skillConfig = config.GetConfigFromDic<BattleBehaviorConfig>( BattleAPI.GetStrategyBattleBehaviorId(data.DefenseThirtySixSkills[i].BehaviorId,out lev), new LevelVaryingExtension(lev));
            foreach (string strAsset in skillConfig.Assets)
            {
                rm.PoolMg.CacheObjToPool(strAsset, null, false);
                yield return new WaitForSeconds(waitTime);
            }
        }

        BattleBehaviorConfig tempSkillConfig = config.GetConfigFromDic<BattleBehaviorConfig>(9001);
        if(tempSkillConfig != null)
        {
            foreach(string strAsset in tempSkillConfig.Assets)
            {
                rm.PoolMg.CacheObjToPool(strAsset, null, false);
                yield return new WaitForSeconds(waitTime);
            }
        }
    }

    void ShowGetAward(GuideConfig conf)
    {
        GameNetBase.getNet<GuideNet>().GetGuideAward((awardList) =>
        {
            // The reply may arrive after the view is destroyed.
            if (this == null)
                return;
            // An empty or null award list fails the step to its faildJumpId.
            if (awardList == null || awardList.Count <= 0)
            {
                OnGuideFailed();
                return;
            }

            CallBack<bool> action = (bRaffleOnceAgain) =>
            {
                if (this == null)
                    return;
            };

            List<object> tempList = new List<object>();

            for (int i = 0; i < awardList.Count; i++)
            {
                // Only awards whose sid has a RoleConfig are shown in the award window.
                RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(awardList[i].sid);

                if (roleConfig != null)
                {
                    tempList.Add(roleConfig);
                }
            }

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.WineShopAwardWindow,
            tempList,
            LotteryType.GuideLottery,
            action);

            // Completes right after opening the window, without waiting for it to close.
            OnGuideComplete();
        });
    }

    void AttackDummyMonstor(GuideConfig conf)
    {
        // The server reply decides the outcome: true completes the step, false fails it.
        GameNetBase.getNet<MapNet>().AttackDummyMonstor((status) => 
        {
            if (status == true)
            {
                OnGuideComplete();
            }
            else
            {
                OnGuideFailed();
            }
        });
    }

    void JumpToRandomResourcePoint(GuideConfig conf)
    {
        // The random occupiable resource point string is turned into tile coordinates; the jump
        // completes the step through its callback.
        Vector2 vec = MapUtils.StrToUV(MapModel.Inst.GetRandomCanOccupyResourcePoint());
        FunctionGuide.Instance.GuideMapView_Pos((int)vec.x, (int)vec.y, OnGuideComplete, MapJumpType.JustShowSelect);
    }

    void FinishGuideExceptAssighBtn(GuideConfig conf)
    {
        string[] param = conf.param;

        // Shows a click mask over the main scene. Tapping it fires GuideMainSceneClickMask, which
        // OnCancleGuide handles by ending the whole guide.
        MainSceneView mainSceneView = Main.Inst.GetManager<AorUIManager>().StageCanvasCroup.transform.parent.Find("Background").GetComponent<MainSceneView>();
       var tempTrans =mainSceneView.ShowClickMask();

        HideMaskNode();

       

        // The listener is registered before the param check, so it stays active even when no
        // building button is made.
        waitClean = true;
        Main.Inst.GlobalEvent.AddEvent(eNameUI.GuideMainSceneClickMask, OnCancleGuide);

        if (param.Length < 5)
        {
            return;
        }
        float px = float.Parse(param[1]);
        float py = float.Parse(param[2]);
        float dw = float.Parse(param[3]);
        float dh = float.Parse(param[4]);
        ShowUIEffect(px, py, true);
        GameObject tempObj = new GameObject("Button");
        // The button is parented under the click mask so it sits above it; params are read as in
        // ShowClickBuilding.
        tempObj.transform.SetParent(tempTrans, false);
        RectTransform rect = tempObj.AddComponent<RectTransform>();
        Image img = tempObj.AddComponent<Image>();
        Button btn = tempObj.AddComponent<Button>();
        img.color = new Color(0, 0, 0, 0);
        rect.sizeDelta = new Vector2(dw, dh);
        rect.localPosition = new Vector3(px, py);


        btn.onClick.AddListener(() =>
        {
            Transform trans = Main.Inst.GetManager<AorUIManager>().GetLayerById((int)Def.LayerID.UIPanelLayer).Find("TS_MainPage");
            MainGameController mgc = trans.GetComponent<MainGameController>();
            mgc.SetClickBuilding(int.Parse(param[0]));

            OnGuideComplete();
            Destroy(tempObj);
            // The mask is removed after the building is selected and the step completed.
            mainSceneView.DestroyShowClickMask();
        });
    }

    void ShowCreateRole(GuideConfig conf)
    {
        YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.RoleSelectPage);
            OnGuideComplete();
        } );
    }

    IEnumerator WaitUIUnActive(GuideConfig conf)
    {
        string[] param = conf.param;
        {
            if (param.Length > 1 && param[1] == "false")
            {
                HideMaskNode();
            }

            // Searched once: if the path is not found, the step completes at once.
            Transform trans = Main.Inst.GetManager<AorUIManager>().Stage.Find(param[0]);

            if (trans == null)
            {
                OnGuideComplete();
            }
            else
            {

                while (true)
                {
                    // Destroyed objects compare equal to null under Unity's ==, so either
                    // destruction or deactivation ends the wait.
                    if (trans == null || trans.gameObject == null || (trans != null && !trans.gameObject.activeInHierarchy))
                    {
                        break;
                    }
                    yield return 0;
                }
                OnGuideComplete();
            }
        }

    }

    void HideViewTrans(GuideConfig conf)
    {
        string[] param = conf.param;
        Transform stageTrans = Main.Inst.GetManager<AorUIManager>().Stage.Find(param[0]);
        if (stageTrans == null)
        {
            OnGuideFailed();
            return;
        }
        // param[2] 'true' or '1' shows the node and anything else hides it; param[0] is a path
        // under Stage.
        bool isShow = param[2] == "true" || param[2] == "1";
        stageTrans.gameObject.SetActive(isShow);
        OnGuideComplete();
    }

    void ShowThrowStoneCar(GuideConfig conf)
    {
        // Only fires the event and completes; whatever listens does the work.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideThrowStoneCar);
        OnGuideComplete();
    }

    IEnumerator ShowWaitLoaded(GuideConfig conf)
    {
        string[] param = conf.param;
        {
            if (param.Length > 1 && param[1] == "false")
            {
                HideMaskNode();
            }

            Transform trans;
            while (true)
            {
                // Searched again on each pass, so a node replaced while loading is still found.
                trans = Main.Inst.GetManager<AorUIManager>().Stage.Find(param[0]);
                if (trans != null && trans.gameObject.activeInHierarchy)
                {
                    break;
                }
                yield return 1;
            }

            // Then waits for the image's texture, AorRawImage.texture or AorImage.mainTexture; a
            // node with neither component completes at once.
            AorRawImage img = trans.GetComponent<AorRawImage>();
            if (img != null)
            {
                while (img.texture == null)
                {
                    yield return 0;
                }
            }
            else
            {
                AorImage img2 = trans.GetComponent<AorImage>();
                if (img2 != null)
                {
                    while (img2.mainTexture == null)
                    {
                        yield return 0;
                    }
                }
            }
        }
        OnGuideComplete();
    }

    void ShowGuideMapEffect(GuideConfig conf)
    {
        string[] param = conf.param;
        if (param.Length < 2)
        {
            OnGuideFailed();
            return;
        }

        // Music stops and a loop sound starts; ShowGuideBattle later discards the same loop sound.
        YKApplication.Instance.GetManager<AudioManager>().StopMusic();
        YKApplication.Instance.GetManager<AudioManager>().PlayLoopSound(GameAudioManager.Inst.GetAudioPathWithConfigID(61));

        float scale = float.Parse(param[1]);
        // param[0] is the effect name and param[1] its scale, placed at the player's city.
        MapEffectManage.Inst.CreateEffect(param[0], MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY, scale);
        OnGuideComplete();
    }

    //特效
    void ShowUIEffect(float x, float y, bool useLocalPostion)
    {
        effect.gameObject.SetActive(true);
        if (useLocalPostion)
        {
            effect.localPosition = new Vector3(x, y);
        }
        else
        {
            effect.position = new Vector3(x, y);
        }
        // The effect and then the tips are moved to the end of the sibling list, so they draw over
        // clones and click buttons made earlier.
        effect.SetSiblingIndex(transform.childCount);
        tips.SetAsLastSibling();

        // The effect prefab is loaded only once; later calls reuse the child already under effect.
        if(effect.childCount > 0)
        {
            return;
        }


        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/yindao_effect/yindao_effect", o =>
        {
            if(o == null)
            {
                return;
            }

            // The load is asynchronous; if the view was destroyed meanwhile, the new instance is
            // destroyed instead of attached.
            if(this == null)
            {
                Destroy((o as FResourceRefKeeper).gameObject);
                return;
            }

            // Only the first copy to return is attached under effect.
            if(this != null && effect.childCount <= 0)
            {
                FResourceRefKeeper resRef = o as FResourceRefKeeper;
                resRef.gameObject.transform.SetParent(effect, false);
            }
        });

    }

    void ShowUITips(GuideConfig conf)
    {
        // The tips array needs four entries: [1] is local x, [2] is local y, [3] is the text.
        if (conf.tips.Length < 4)
        {
            return;
        }
        float px = float.Parse(conf.tips[1]);
        float py = float.Parse(conf.tips[2]);
        tips.transform.localPosition = new Vector3(px, py);
        tipsText.text = conf.tips[3];
        tips.gameObject.SetActive(true);

        // Voice is played here as a single path, without the '|' split done in ShowTalkView.
        if (!string.IsNullOrEmpty(conf.Voice))
        {
            GameAudioManager.Inst.PlaySound(conf.Voice);
        }
    }

    void AddDelayNextTimer(GuideConfig conf)
    {
        // A DelayTime of 0 or less arms no timer.
        int DelayTime = conf.DelayTime;
        CurDelayCompleteConfID = conf.id;

        if (DelayTime > 0)
        {
            Log.Warning(new string[] { "GuideViewAutoFinishAddTimer" + CurDelayCompleteConfID });
            TimerManager.AddTimer(DelayTime, DelayTimeCallBack, true);
        }
    }

    void DelayTimeCallBack()
    {
        // Acts only if the step that armed the timer is still running.
        if (currentGuide != null && currentGuide.id == CurDelayCompleteConfID)
        {
            Log.Warning(new string[] { "GuideViewAutoFinishTimerTrigger" + CurDelayCompleteConfID });
            // Stops every named coroutine a waiting action may have started, then destroys clones
            // and click buttons while keeping the fixed nodes.
            StopCoroutine("ShowClickUIButton");
            StopCoroutine("WaitUIActive");
            StopCoroutine("WaitTime");
            StopCoroutine("CheckSilderValue");
            StopCoroutine("WaitRadioValue");
            StopCoroutine("WaitUIUnActive");
            StopCoroutine("ShowWaitLoaded");

            for (int i = 0; i < this.transform.childCount; i++)
            {
                Transform childTrans = this.transform.GetChild(i);
                if (IsSelfHadTrans(childTrans) == false)
                {
                    Destroy(childTrans.gameObject);
                }
            }
            // Completes from guideStep like any other finish path.
            OnGuideComplete();
        }
    }

    bool IsSelfHadTrans(Transform _ComparaTrans)
    {
        // True only for the three fixed nodes found in Initialization.
        if (effect != null && effect == _ComparaTrans)
        {
            return true;
        }

        if (tips != null && tips == _ComparaTrans)
        {
            return true;
        }

        if (mask != null && mask == _ComparaTrans)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hides the fixed nodes but leaves clones and buttons, which the handlers destroy themselves.
    /// </summary>
    void HideMaskNode()
    {
        if (effect != null)
        {
            effect.gameObject.SetActive(false);
        }
        if (tips != null)
        {
            tips.gameObject.SetActive(false);
        }
        if (mask != null)
        {
            mask.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        // Unregisters the check and any pending auto-finish timer so neither calls into a
        // destroyed view.
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.GuideViewCheckExcute, OnCheckExcute);
        TimerManager.RemoveTimer(DelayTimeCallBack);

        base.OnDestroy();
    }
}

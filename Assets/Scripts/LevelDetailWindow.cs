/*
 * Shows the details of the level held in LevelModel.Instance.CurrentLevelItemData and handles
 * fighting, resetting and sweeping it. Initialization finds the child widgets and reads the close
 * callback and an optional sweep-only flag from the window's StartArgs. It then calls RefreshAll,
 * which rebuilds base info, stars, awards and buttons from the current level; global events call
 * RefreshAll or RefreshPveText again later. Button handlers open the formation and sweep windows
 * and send requests through FightNet and LevelNet, and each reply updates the model and refreshes
 * the view. While a drop-addition activity runs, a once-per-second invoke shows a countdown, and
 * OnDestroy removes the event handlers and cancels that invoke.
 */
using System;
using System.Collections.Generic;
using BattleSystem;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Binding;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;



internal class LevelDetailWindow : GuiTreeController
{
	//==================================================================
	// Initialization
	//==================================================================
	// Text
	//__NAME_Text>TextValue#Text
	private Text mLevelTitle;

	//__NAME_Text>TextValue#Description
	private Text mDescription;

	//__NAME_RawImge>NormalImage#Icon
	private AorRawImage mIcon;

	//__NAME_Node#StarSContent
	private Transform mStarSContent;

	//__NAME_GameObject#ItemPref
	private GameObject mStarItemPref;

	//__NAME_Text>TextValue#RecommendFightPower
	private Text mRecommendFightPower;

	//__NAME_Text>TextValue#FightNum
	private Text mFightNum;

	//__NAME_Node#AwardContent
	private Transform mAwardContent;

	//__NAME_Text>TextValue#Num
	private Text mPveCostNum;

	private AorButton mCloseBtn;

	private AorButton mFightBtn;

	private AorButton mResetBtn;

	private AorButton mSweepBtn;

	/// <summary>
	/// In sweep-only mode this button shows the stored formation number and reopens the formation
	/// picker.
	/// </summary>
	private AorButton mSetBtn;

	/// <summary>
	/// Runs a whole battle locally and compares its winner with the server's result for the same
	/// command buffer.
	/// </summary>
	private AorButton mTestBtn;

	/// <summary>
	/// Snapshot taken in RefreshAll; much code reads LevelModel.Instance.CurrentLevelItemData
	/// directly, so both must refer to the same level while the window is open.
	/// </summary>
	private LevelItemData mCurrentLevelItemData;

	/// <summary>
	/// Its StartArgs carry the close callback at index 0 and an optional bool at index 1.
	/// </summary>
	private AorWindowBase m_AorWindowBase;

	/// <summary>
	/// Called by both close paths (close button and CloseView) before the window is closed.
	/// </summary>
	private CallBack m_CallBack;

	private GameObject m_Mask;

	/// <summary>
	/// Local positions of the fight button [0] and sweep button [1], captured before RefreshBtns
	/// can move the sweep button into the fight button's slot.
	/// </summary>
	private Vector2[] m_nPosBtn = new Vector2[2];
	/// <summary>
	/// Set only from a bool in StartArgs[1]; switches the buttons to sweep-only mode and makes
	/// SweepBtn store the chosen formation.
	/// </summary>
	private bool m_bOnlyShowSweepBtn;

	/// <summary>
	/// Normal title and activity-countdown title; duplicate_drop_add and its invoke switch between
	/// them.
	/// </summary>
	private Transform m_Title;
	private Transform m_ActivityTitle;

	protected override void Initialization()
	{
		base.Initialization();
		
		m_Mask = transform.Find("Mask").gameObject;
		m_Mask.SetActive(false);
		
		mLevelTitle = transform.Find("Window#/UpNode/Title/Text").GetComponent<Text>();
		mDescription = transform.Find("Window#/UpNode/Scroll/Description").GetComponent<Text>();
		mIcon = transform.Find("Window#/UpNode/Icon").GetComponent<AorRawImage>();
		mStarSContent = transform.Find("Window#/UpNode/StarSRoot/StarSContent").transform;
		mStarItemPref = transform.Find("Window#/UpNode/StarSRoot/ItemPref").gameObject;
		mRecommendFightPower = transform.Find("Window#/UpNode/RecommendFightPowerBack/RecommendFightPower").GetComponent<Text>();
		mFightNum = transform.Find("Window#/UpNode/FightNumBack/FightNum").GetComponent<Text>();
		mAwardContent = transform.Find("Window#/DownNode/AwardRoot/AwardContent").transform;
		mPveCostNum = transform.Find("Window#/DownNode/CostPve/Num").GetComponent<Text>();
		m_Title = transform.Find("Window#/DownNode/Title");
		m_ActivityTitle = transform.Find("Window#/DownNode/ActivityTitle");

		mCloseBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
		mFightBtn = transform.Find("Window#/FightBtn").GetComponent<AorButton>();
		mResetBtn = transform.Find("Window#/ResetBtn").GetComponent<AorButton>();
		mSweepBtn = transform.Find("Window#/SweepBtn").GetComponent<AorButton>();
		mSetBtn = transform.Find("Window#/SetBtn").GetComponent<AorButton>();
		mTestBtn = transform.Find("Window#/TestBtn").GetComponent<AorButton>();
		
		// Must run before RefreshAll, because RefreshBtns can already move the sweep button.
		m_nPosBtn[0] = mFightBtn.transform.localPosition;
		m_nPosBtn[1] = mSweepBtn.transform.localPosition;
		
		m_AorWindowBase = GetComponent<AorWindowBase>();
		// The "as" cast gives null for any other argument type, and the close paths then skip the
		// call.
		m_CallBack = m_AorWindowBase.StartArgs[0] as CallBack;
		
		// The length and type checks keep the unboxing cast from throwing when the second argument
		// is absent or not a bool.
		if (m_AorWindowBase.StartArgs.Length > 1 && m_AorWindowBase.StartArgs[1] is bool)
		{
			m_bOnlyShowSweepBtn = (bool)m_AorWindowBase.StartArgs[1];
		}
		
		RefreshAll();
		// PveUpdate is handed every resource update and filters for the pve resource itself.
		YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, PveUpdate);
		YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.LevelDetailUpdate, OnReceiveLevelDetailUpdate);
		YKApplication.Instance.GlobalEvent.AddEvent(eName.LevelTimeUpdate, OnReceiveLevelTimeUpdate);
		
		// Runs after RefreshAll, so the countdown title can override the normal title that the
		// first refresh left visible.
		duplicate_drop_add();
	}

	/// <summary>
	/// A detail update rebuilds the whole view from the model's current level.
	/// </summary>
	private void OnReceiveLevelDetailUpdate(params object[] args)
	{
		RefreshAll();
	}

	//更新挑战次数数据
	private void OnReceiveLevelTimeUpdate(params object[] args)
	{
		RefreshAll();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, PveUpdate);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.LevelDetailUpdate, OnReceiveLevelDetailUpdate);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.LevelTimeUpdate, OnReceiveLevelTimeUpdate);
		// Stops the repeating countdown invoke, which would otherwise keep touching this
		// component's titles.
		CancelInvoke();
	}
	
	/// <summary>
	/// Swaps in the countdown title when the "duplicate_drop_add" addition is open. If the activity
	/// info has not yet been fetched, it is requested first and the check runs in the reply; if
	/// there is no short info, the normal title stays.
	/// </summary>
	private void duplicate_drop_add()
	{
		CallBack callBack = delegate()
		{
			if (ActivityModel.Inst.IsAdditionActivityOpen("duplicate_drop_add"))
			{
				m_Title.gameObject.SetActive(false);
				m_ActivityTitle.gameObject.SetActive(true);
				
				// Cancelling first keeps a second call from starting a parallel repeating invoke;
				// the string must match the method name exactly.
				if (IsInvoking("duplicate_drop_addInvoke")) CancelInvoke("duplicate_drop_addInvoke");
				// Zero delay shows the countdown at once, then it repeats every second.
				InvokeRepeating("duplicate_drop_addInvoke", 0, 1);
			}
		};
		
		ActivityShortInfo shortInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_addition");
		if (shortInfo != null)
		{
			if (shortInfo.AccessedNet)
			{
				callBack();
			}
			else
			{
				ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_addition", delegate
				{
					callBack();
				});
			}
		}
	}
	
	/// <summary>
	/// Each tick recomputes the remaining time; when it reaches zero or less, the normal title
	/// returns and the invoke stops. If no activity data is found, nothing changes and the invoke
	/// keeps running.
	/// </summary>
	private void duplicate_drop_addInvoke()
	{
		ActivityDataBuff temp = ActivityModel.Inst.GetTheAdditionActivity("duplicate_drop_add");
		if (temp != null)
		{
			// Remaining = start + duration − now; e.g. start 1000, duration 3600, now 4000 gives
			// 600 seconds left.
			long time = temp.durationTime + temp.startTime - TimeKit.GetNowUnixTime();
			Text timer = m_ActivityTitle.transform.Find("Text").GetComponent<Text>();
			if (time > 0)
			{
				timer.text = "(" + GameUtils.ConvertSecondSTo_h_m_s(time) + Lang.get("LevelDetailWindow_16");
			}
			else
			{
				m_Title.gameObject.SetActive(true);
				m_ActivityTitle.gameObject.SetActive(false);
				CancelInvoke("duplicate_drop_addInvoke");
			}
		}
	}

	/// <summary>
	/// The snapshot must be taken first, because the four refreshes after it all read
	/// mCurrentLevelItemData.
	/// </summary>
	private void RefreshAll()
	{
		mCurrentLevelItemData = LevelModel.Instance.CurrentLevelItemData;
		InitBaseInfo();
		RefreshStars();
		RefreshAwards();
		RefreshBtns();
	}

	private void RefreshBtns()
	{
		// Runs the same steps as CloseView: callback, close, clear the current level and the
		// drop-mode flag.
		GameUtils.JustAddOneButtonEvent(mCloseBtn, () =>
		{
			if(m_CallBack != null) m_CallBack();
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelDetailWindow);
			LevelModel.Instance.CurrentLevelItemData = null;
			LevelModel.Instance.IsFromDropMode = false;
		});

		GameUtils.JustAddOneButtonEvent(mFightBtn, FightBtn);
		GameUtils.JustAddOneButtonEvent(mResetBtn, ResetBtn);
		// Requests battle data for formation 1, simulates with random player input, and submits
		// the result.
		GameUtils.JustAddOneButtonEvent(mTestBtn, () =>
		{
			mTestBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("LevelDetailWindow_17");
			GameNetBase.getNet<FightNet>().PveFight(1, (int) LevelModel.Instance.CurrentLevelItemData.config.id,
				(array) =>
				{
					BattleData battleData = new BattleData();
					battleData.Init(array);

					BattleScene scene = new BattleScene();
					Battle battle = BattleAPI.Create(scene, battleData);
					ThreeKingdomsBattle threeBattle = (ThreeKingdomsBattle) battle;

					for (int i = 0; i < threeBattle.Attackers.Count; i++)
					{
						// Each attacker gets 0–3 casts (the int max is exclusive), the first at
						// 400–1498; e.g. start 500 with two casts at +200 and +300 lands at 700
						// and 1000.
						int castCount = UnityEngine.Random.Range(0, 4);
						int nextTime = UnityEngine.Random.Range(300, 1000);
						for (int j = 0; j < castCount; j++)
						{
							nextTime += UnityEngine.Random.Range(100, 500);
							battle.DoExternalAction(new CastSkillExternalAction(threeBattle.Attackers[i].UUID), nextTime);
						}
					}

					// Stratagems are cast in index order, the first at 500–999 and each later one
					// 50–999 after the previous.
					int nextCastStratagemTime = UnityEngine.Random.Range(500, 1000);
					for (int i = 0; i < threeBattle.ThirtySixStratagems.Infos.Length; i++)
					{
						battle.DoExternalAction(new CastThirtySixExternalAction(i), nextCastStratagemTime);
						nextCastStratagemTime += UnityEngine.Random.Range(50, 1000);
					}
					
					bool isEnd = false;
					// The handler only sets the flag; Update is then called on this thread until
					// BattleEnd fires.
					scene.AddEvent(EBattleEvent.BattleEnd, (obj) => { isEnd = true; });
					battle.Start();
					
					while (!isEnd)
					{
						battle.Update();
					}
					
					// The local winner is read after the loop so it reflects the finished battle.
					int localResult = threeBattle.VictorCamp;
					ByteBuffer cmd = battle.GetCMD();
					GameNetBase.getNet<FightNet>().FightResult(cmd, "1.1", (msg) =>
					{
						if (msg is ErlArray)
						{
							ErlArray result = (ErlArray) msg;
							// The server's winner is the first element of its reply, parsed as an
							// int.
							int serverResult = GameUtils.Str2Int(result.Value[0].getValueString());
							if (serverResult != localResult)
							{
								Log.Error("前后台测试战斗结果不一致！");
								return;
							}
						}
						else
						{
							Log.Error("Web 报错");
						}
					});
				});
			mTestBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("LevelDetailWindow_18");
		});

		// All four buttons start hidden, and the branches below turn on only the ones that apply.
		mFightBtn.gameObject.SetActive(false);
		mSweepBtn.gameObject.SetActive(false);
		mResetBtn.gameObject.SetActive(false);
		mSetBtn.gameObject.SetActive(false);
		


		//execlvel 表里每天最大可次数
		if (mCurrentLevelItemData.AllFightTimes >= mCurrentLevelItemData.config.maxTimes)
		{
			// With the fight count at the maximum, only the reset button is offered, and the cost
			// label shows the reset price instead of pve.
			mResetBtn.gameObject.SetActive(true);

			//重置次数
			int _resetTimes = LevelModel.Instance.CurrentLevelItemData.resetTimes;
			// The index is kept inside the cost array; e.g. three prices and five resets gives
			// index 2, so later resets reuse the last price.
			_resetTimes = Mathf.Clamp(_resetTimes, 0, LevelModel.Instance.CurrentLevelItemData.config.cost.Length - 1);

			// 消耗图标
			AorImage icon = transform.Find("Window#/DownNode/CostPve/Icon").GetComponent<AorImage>();
			icon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Rmb), 
				(img)=> 
				{
                    img.SetNativeSize();
				});

			// 消耗
			if(LevelModel.Instance.CurrentLevelItemData.config.cost != null)
			{
				// An empty price list leaves the label blank.
				if(!LevelModel.Instance.CurrentLevelItemData.config.cost.Length.Equals(0))
				{
					// RefreshAll ran InitBaseInfo before this, so the reset price replaces the pve
					// text that RefreshPveText wrote.
					mPveCostNum.text = LevelModel.Instance.CurrentLevelItemData.config.cost[_resetTimes].ToString();
				}
				else
				{
					mPveCostNum.text =string.Empty;
				}
			}
			else
			{
				mPveCostNum.text =string.Empty;
			}
			

		}
		else
		{
			// 消耗图标
			AorImage icon = transform.Find("Window#/DownNode/CostPve/Icon").GetComponent<AorImage>();
			// Below the limit the cost icon shows the pve resource, matching RefreshPveText's
			// label.
			icon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Pve), 
				(img)=> 
				{
					img.SetNativeSize();
				});
			
			// Sweep-only mode: fight is hidden for sweepable levels and shown for the rest.
			if (m_bOnlyShowSweepBtn && LevelModel.Instance.CurrentLevelItemData != null)
			{
				if(LevelModel.Instance.CurrentLevelItemData.CanSweep)
				{
					// A non-zero stored formation lets the sweep button sweep with it directly and
					// makes the set button reopen the picker; with zero, both buttons open the
					// picker.
					int sweepNum = PlayerPrefsManager.Instance.GetDropDuplicateSweep();
					if (sweepNum != 0)
					{
						mSetBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("LevelDetailWindow_Title_1", GameUtils.GetChineseNumDesc(sweepNum));
						GameUtils.JustAddOneButtonEvent(mSweepBtn, DirectSweepBtn);
						GameUtils.JustAddOneButtonEvent(mSetBtn, SweepBtn);
					}
					else
					{
						mSetBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("LevelDetailWindow_Title_2");
						GameUtils.JustAddOneButtonEvent(mSweepBtn, SweepBtn);
						GameUtils.JustAddOneButtonEvent(mSetBtn, SweepBtn);
					}
					mFightBtn.gameObject.SetActive(false);
					mSweepBtn.gameObject.SetActive(true);
					mSetBtn.gameObject.SetActive(true);
					// Fight is hidden here, so sweep takes its slot.
					mSweepBtn.transform.localPosition = m_nPosBtn[0];
				}
				else
				{
					mFightBtn.gameObject.SetActive(true);
					mSweepBtn.gameObject.SetActive(false);
				}
			}
			else
			{
				// Normal mode shows both buttons; SweepBtn checks CanSweep itself and shows a
				// message when sweeping is not allowed.
				GameUtils.JustAddOneButtonEvent(mSweepBtn, SweepBtn);
				mFightBtn.gameObject.SetActive(true);
				mSweepBtn.gameObject.SetActive(true);
			}
			

		}
	}

	private void RefreshStars()
	{
		// Clearing first keeps repeated refreshes from stacking stars; one prefab copy is added
		// per earned star.
		GameUtils.ClearChildren(mStarSContent);
		for (int i = 0; i < mCurrentLevelItemData.GotStarCount; i++)
		{
			GameUtils.addChild(mStarItemPref, mStarSContent);
		}
	}
	
	/// <summary>
	/// Also used after a sweep in drop mode; it clears the model's current level, so no refresh may
	/// follow it.
	/// </summary>
	private void CloseView(params object[] args)
	{
		if(m_CallBack != null) m_CallBack();
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelDetailWindow);
		LevelModel.Instance.CurrentLevelItemData = null;
		LevelModel.Instance.IsFromDropMode = false;
	}

	private void RefreshAwards()
	{
		// Cleared before the config check, so a level without an award config shows an empty award
		// area.
		GameUtils.ClearChildren(mAwardContent);

		// 读取关卡奖励配置
		AwardConfig _LevelAwardConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(mCurrentLevelItemData.config.AwardSid);
		if (_LevelAwardConfig == null)
		{
			return;
		}

		// Finds the activity drop entry that matches this level's difficulty and chapter and adds
		// its item sids to the awards.
		CallBack callBack = delegate() {
            string[] activityAwards = null;
            List<ActivityDuplicateDrop> list = ActivityModel.Inst.GetActivityListByType<ActivityDuplicateDrop>
			("active_duplicate_drop");

            // Only the first activity of this type is read.
            ActivityDuplicateDrop ac = list[0];
            for (int i = 0; i < ac.ActivityDropDataList.Count; i++)
            {
                // Type 0 matches any difficulty, type 1 only Normal and type 3 only Difficulty;
                // other types never match.
                ActivityDropData temp = ac.ActivityDropDataList[i];
                //普通模式下显示 //地图对应的类型
		       if (temp.Type == 0 || (temp.Type == 1 && mCurrentLevelItemData.DifficultyType == LevelDifficultyType.Normal)
			       || (temp.Type == 3 && mCurrentLevelItemData.DifficultyType == LevelDifficultyType.Difficulty))
                {
                    //大于低位章节 和小于高位章节
                    if (temp.LowLevel <= mCurrentLevelItemData.config.chapterIndex && mCurrentLevelItemData.config.chapterIndex <= temp.HightLevel)
                    {
                        // Chapter bounds are inclusive; e.g. Low 2 and High 5 match chapters 2 to
                        // 5. The first matching entry wins because of the break.
                        activityAwards = new string[temp.PreAwardDataList.Count];
                        for (int j = 0; j < temp.PreAwardDataList.Count; j++)
                        {
                            activityAwards[j] = temp.PreAwardDataList[j].sid.ToString();
                        }
                        break;
                    }
                }
            }

            // activityAwards stays null when no entry matched.
            InitAward(_LevelAwardConfig, activityAwards);
      };

		ActivityShortInfo shortInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_duplicate_drop");
		if (shortInfo != null)
		{
			if (shortInfo.AccessedNet)
			{
				callBack.Invoke();
			}
			else
			{
				ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_duplicate_drop", delegate
				{
					callBack.Invoke();
				});
			}
		}
		else
		{
			// Without activity info, the plain level awards are shown without fetching anything.
			InitAward(_LevelAwardConfig, null);
		}
	}

	private void InitAward(AwardConfig awardConfig, string[] activityAwards)
	{
		//生成奖励数据
		List<AwardData> _awardDataList = null;
		// First-clear rewards are added only while the level has not been passed.
		bool IsFirst = !LevelModel.Instance.OnHasPassed(mCurrentLevelItemData.config.id);//是否是首次通关

        //首次通关显示奖励
		if (IsFirst)
		{
				// Only the first entry of awards and FirstAwards is used.
				_awardDataList = GameUtils.ParseItemToAwardData(awardConfig.awards[0], awardConfig.FirstAwards[0], activityAwards);
		}
		else
		{
			_awardDataList = GameUtils.ParseItemToAwardData(awardConfig.awards[0], null, activityAwards);
		}
		//生成奖励物品
		for (int i = 0; i < _awardDataList.Count; i++)
		{
			// Each iteration gets its own copy, because the loop variable is shared by all
			// callbacks that run later.
			int _index = i;
			ItemPref.LoadPref((_go) => {
				// Unity's overloaded == is true once this component is destroyed, so items loaded
				// after closing are ignored.
				if (this == null) {
					return;
				}
				_go.SetActive(true);
				_go.transform.localScale = Vector3.one*0.8f;
				ItemPref itemPref = _go.GetComponent<ItemPref>();
				itemPref.SetData(_awardDataList[_index]);
				itemPref.ShowFirstPass(_awardDataList[_index].isFirst);
			} , mAwardContent);
		}
	}


	private void InitBaseInfo()
	{
		mIcon.LoadImage(mCurrentLevelItemData.config.icon, (img)=>
		{
			// The component's bool conversion skips the resize if the window is already destroyed.
			if (this)
			{
				img.SetNativeSize();
			}
		});
		// E.g. order 3 and name "Pass" gives "3.Pass".
		mLevelTitle.text = mCurrentLevelItemData.config.order + "." + mCurrentLevelItemData.config.name;
		mDescription.text = mCurrentLevelItemData.config.desc;
		mRecommendFightPower.text = mCurrentLevelItemData.config.recommondFighting;
		
		RefreshPveText();
		//已挑战次数
		int maxTimes = LevelModel.Instance.CurrentLevelItemData.config.maxTimes;
		// Shows remaining over maximum; e.g. max 3 with one fight done gives "2/3".
		mFightNum.text = "" + (maxTimes - mCurrentLevelItemData.AllFightTimes) + "/" + maxTimes;
	}

	// 更新pve点
	private void PveUpdate(params object[] args)
	{
		// The first event argument is the changed resource type; only pve changes the label.
		ResType _type = (ResType) args[0];
		if (_type == ResType.Res_Pve)
		{
			RefreshPveText();
		}
	}

	private void RefreshPveText()
	{
		// Shows cost/current points and colours the current points red when they are short; e.g.
		// cost 6 with 4 points shows "6/" followed by a red 4.
		if (PlayerModel.Inst.PvePoint >= mCurrentLevelItemData.config.strength)
		{
			mPveCostNum.text = mCurrentLevelItemData.config.strength.ToString() + "/" + PlayerModel.Inst.PvePoint;
		}
		else
		{
			mPveCostNum.text = mCurrentLevelItemData.config.strength.ToString() + "/" +
			                   ColorTools.HandlerTextAddColor(Color.red, PlayerModel.Inst.PvePoint.ToString());
		}
	}

	/// <summary>
	/// Checks pve points against strength first, then opens the formation picker. Its callback
	/// starts the fight, shows loading, stores the battle data, opens the battle page, deducts
	/// costPve and records the level.
	/// </summary>
	private void FightBtn()
	{
		if (PlayerModel.Inst.PvePoint < LevelModel.Instance.CurrentLevelItemData.config.strength)
		{
			CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_15"), false);
			return;
		}

		CallBack<int> callBack = delegate(int formationIndex)
		{
			LevelModel.Instance.CurrentLevelFormationIndex = formationIndex;
			GameNetBase.getNet<FightNet>().PveFight(formationIndex, (int) LevelModel.Instance.CurrentLevelItemData.config.id, (array) =>
			{
				LoadingController.LoadingImage = "Textures/loadingbg";
				YKApplication.Instance.GetManager<YoukiaUnity.Stage.StageManager>().CurrentStage.ShowLoading(delegate()
				{
					LoadingController.LoadingImage = "";
					SGGame.BattleDataErlArray= array;
				
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage);
					//成功后扣除PVE点
					PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, LevelModel.Instance.CurrentLevelItemData.config.costPve);
					//存储上一个战斗的信息
					LevelModel.Instance.SetRecordLevelItemData(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.CurrentLevelItemData);

				}, 0, eSceneType.PVE);
			});
		};

		// The picker gets the callback, the challenge label and the level's strength cost.
		ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, false, callBack, Lang.get("Common_Challenge"), true, LevelModel.Instance.CurrentLevelItemData.config.strength);
	}

	/// <summary>
	/// Needs a price list. Remaining resets are the VIP level's levelReset minus resets used. If
	/// some remain, it asks for confirmation and resets through the server; otherwise it points to
	/// the lowest VIP level with more resets, or reports that none has more.
	/// </summary>
	private void ResetBtn()
	{

		if(LevelModel.Instance.CurrentLevelItemData.config.cost == null || LevelModel.Instance.CurrentLevelItemData.config.cost.Length.Equals(0))
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailWindow_1"));
			return;
		}
		
		//扣除角色的总重置次数
		VipConfig vipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);
		int _resetTimes = LevelModel.Instance.CurrentLevelItemData.resetTimes;
		// E.g. levelReset 3 with one reset used leaves 2.
		int leftTimes = vipConfig.levelReset - _resetTimes;
		//消耗的rmb
		int cost = LevelModel.Instance.CurrentLevelItemData.config.cost[Mathf.Clamp(_resetTimes, 0, LevelModel.Instance.CurrentLevelItemData.config.cost.Length - 1)];
		Mathf.Clamp(leftTimes, 0, vipConfig.levelReset);
		if (leftTimes > 0)
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Tips_LevelReset", leftTimes,
					vipConfig.levelReset),"", "", "", (obj) =>
					{
						Mathf.Clamp(_resetTimes, 1, LevelModel.Instance.CurrentLevelItemData.config.cost.Length);
						if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false))
						{
							GameUtils.ShowNoEnoughRmb();
							return;
						}

						GameNetBase.getNet<LevelNet>().ResetNum((int) LevelModel.Instance.CurrentLevelItemData.config.id, () =>
						{
							// The model is changed only after the server confirms; RefreshAll then
							// swaps the reset button back to fight and sweep.
							mCurrentLevelItemData.AllFightTimes = 0;
							LevelModel.Instance.CurrentLevelItemData.resetTimes ++;
							RefreshAll();
							//重置成功后扣除rmb
							PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, cost);
						});
					}, null, ResType.Res_Rmb, cost);
		}
		else
		{
			VipConfig[] vipConfigs = ConfigManager.Instance.GetConfigDic<VipConfig>();
			int nextvipLv = PlayerModel.Inst.VipLv;
			VipConfig nextvipConfig =
				ConfigManager.Instance.GetConfigFromDic<VipConfig>(nextvipLv);

			VipConfig nextNextVipConfig = null;
			// At the last VIP config the same config is used, so the reset counts compare equal
			// and the float message is shown.
			if (nextvipLv.Equals(vipConfigs.Length - 1))
			{
				nextNextVipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(nextvipLv);
			}
			else
			{
				// Scans upward from the current VIP level and stops at the first config with more
				// resets; if none has more, it ends on the last config scanned.
				for (int i = nextvipLv; i < vipConfigs.Length; i++)
				{
					nextNextVipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(i);
					if (nextNextVipConfig.levelReset > nextvipConfig.levelReset)
					{
						break;
					}
				}
			}
			
			nextvipLv = nextvipLv > vipConfigs.Length - 1 ? vipConfigs.Length - 1 : nextvipLv;
			string content = string.Empty;
			if (nextNextVipConfig.levelReset == nextvipConfig.levelReset)
			{
				content = Lang.get("LevelDetailWindow_2") +
				          (LevelModel.Instance.CurrentChapter.style == "PT"
					          ? Lang.get("Common_Normal")
					          : Lang.get("Common_Elete")) + LevelModel.Instance.CurrentLevelItemData.config.name +
				          Lang.get("LevelDetailWindow_3");
				PopViewManager.Instance.ShowFloatView(content);
				return;
			}
			else
			{
				content = Lang.get("LevelDetailWindow_2") + (LevelModel.Instance.CurrentChapter.style == "PT"
					          ? Lang.get("Common_Normal")
					          : Lang.get("Common_Elete")) +
				          LevelModel.Instance.CurrentLevelItemData.config.name + Lang.get("LevelDetailWindow_4") +
				          nextNextVipConfig.id
				          + Lang.get("LevelDetailWindow_5") + nextNextVipConfig.levelReset + Lang.get("LevelDetailWindow_6");
			}

			// Confirming goes to the recharge guide.
			PopViewManager.Instance.ShowConfirmView(content, Lang.get("Common_Title"), null, (ok) =>
			{
				//前往充值
				FunctionGuide.Instance.GuideRecharge(false);
			});
		}


	}

	//一键攻打
	private void SweepBtn()
	{
		// Opens the formation picker, prefilled in sweep-only mode with the stored formation; the
		// picker's callback then opens the sweep-count window, which calls Sweep.
		if(LevelModel.Instance.CurrentLevelItemData.CanSweep)
		{
			CallBack<int> callBack = delegate(int formationIndex)
			{
				if (m_bOnlyShowSweepBtn)
				{
					// In sweep-only mode the chosen formation is saved for DirectSweepBtn and for
					// the button labels.
					PlayerPrefsManager.Instance.SetDropDuplicateSweep(formationIndex);
				}
				// Checked after the picker returns, so a level that ran out in the meantime only
				// refreshes.
				if (mCurrentLevelItemData.AllFightTimes >= mCurrentLevelItemData.config.maxTimes)
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("Tips_LevelTimeRunOut"));
					RefreshAll();
					return;
				}
				CallBack<int> callBack1 = delegate(int number) { Sweep(formationIndex, number); };
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelSweepWindow, callBack1);
			};

			int sweepNum = 0;
			if (m_bOnlyShowSweepBtn)
			{
				sweepNum = PlayerPrefsManager.Instance.GetDropDuplicateSweep();
			}
			
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, false, callBack, Lang.get("Common_Sweep"), false, LevelModel.Instance.CurrentLevelItemData.config.strength, sweepNum);
		}
		else
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("Tips_Sweep"));
		}
	}
	
	/// <summary>
	/// Same flow as SweepBtn but skips the picker and uses the stored formation index.
	/// </summary>
	private void DirectSweepBtn()
	{
		if(LevelModel.Instance.CurrentLevelItemData.CanSweep)
		{
			int sweepNum = PlayerPrefsManager.Instance.GetDropDuplicateSweep();
			
			CallBack<int> callBack = delegate(int formationIndex)
			{
				if (mCurrentLevelItemData.AllFightTimes >= mCurrentLevelItemData.config.maxTimes)
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("Tips_LevelTimeRunOut"));
					RefreshAll();
					return;
				}
				CallBack<int> callBack1 = delegate(int number) { Sweep(formationIndex, number); };
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelSweepWindow, callBack1);
			};
			callBack(sweepNum);
		}
		else
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("Tips_Sweep"));
		}
	}

	/// <summary>
	/// Sends the sweep and, on reply, shows drops and per-role exp messages and updates the fight
	/// count and pve points. It refreshes the view and closes the window when it was opened from
	/// drop mode.
	/// </summary>
	private void Sweep(int formationIndex, int number)
	{
		GameNetBase.getNet<LevelNet>().Sweep((int) LevelModel.Instance.CurrentLevelItemData.config.id,
			formationIndex, number, (erlArray) =>
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailWindow_7") + " " + number + Lang.get("LevelDetailWindow_8"));
				// The formation index must be a key in FormationDic, or this lookup throws.
				FormationData team = FormationManager.Instance.FormationDic[formationIndex];
				ErlArray data = erlArray as ErlArray;
				// Reply element 0 holds the drops and element 2 the exp given to each role.
				List<AwardData> awardList = PlayerModel.Inst.ParseAward(data.Value[0] as ErlArray, 2);
				List<RoleData> roleList = team.GetRoleList();
				int getExp = GameUtils.Str2Int(data.Value[2].getValueString());
				int leveledUpRoleTotalExp = 0;
				float tweenDelaySeconds = 0.5f;

				for (int i = 0; i < roleList.Count; i++)
				{
					// The max-level flag and level are read before exp is added, so the messages
					// describe the change.
					bool _isMaxLv = roleList[i].IsReachedMaxLevel;
						
					int _lvBeforeAdd = roleList[i].Lv;
					roleList[i].Exp += getExp;
					if (!roleList[i].IsLevelLimit)
					{
						// Only roles without a level limit count toward the exp award; e.g. three
						// roles at 100 exp with one limited gives 200.
						leveledUpRoleTotalExp += getExp;
					}
						
					// A level-up is found by comparing Lv before and after the exp is added.
					bool _levelUp = _lvBeforeAdd == roleList[i].Lv ? false : true;
					int _i = i;
					string _roleName = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(roleList[i].baseConfig.quality),
						roleList[i].baseConfig.name);
					int _getExp = getExp;
					int _nowLv = roleList[i].Lv;
					if(_getExp > 0 && !roleList[i].IsLevelLimit)
					{
						// Messages are staggered by 0.5 s per role from 2 s: role 0 at 2 s, role 1
						// at 2.5 s, role 2 at 3 s.
						TimerManager.AddTimer(2 + tweenDelaySeconds * _i, () => 
						{
							if (_isMaxLv)
							{
								PopViewManager.Instance.ShowFloatView(_roleName + " " + Lang.get("LevelDetailWindow_9"));
							}
							else
							{
								if (_levelUp)
								{
									PopViewManager.Instance.ShowFloatView(_roleName + " " + Lang.get("LevelDetailWindow_10") +
									                                      " " + _getExp + " " + Lang.get("LevelDetailWindow_11") +
									                                      " " + Lang.get("BuildingUpgrade_LV1") + " " + _nowLv);
								}
								else
								{
									PopViewManager.Instance.ShowFloatView(_roleName + " " + Lang.get("LevelDetailWindow_10") + " " + _getExp + " " + Lang.get("LevelDetailWindow_12"));
								}
							}
						});
					}
				}
					
				if (leveledUpRoleTotalExp != 0)
				{
					// The summed exp becomes one extra entry in the award popup.
					AwardData _AwardData = new AwardData(null, leveledUpRoleTotalExp, 90701L, null);
					awardList.Add(_AwardData);
				}
	                    
				//统一显示奖励弹窗
				GetAwardManager.Instance.ShowGetAwardWindow(awardList, null, null, false);
					
				LevelModel.Instance.CurrentLevelItemData.AllFightTimes += number;
				// Pve is charged per sweep; e.g. strength 6 with 5 sweeps deducts 30.
				PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, LevelModel.Instance.CurrentLevelItemData.config.strength*number);
				RefreshAll();
				
				if (LevelModel.Instance.IsFromDropMode)
				{
					// Must come after RefreshAll, because CloseView sets the current level to null
					// and RefreshAll reads it.
					CloseView();
				}
			});
	}
}

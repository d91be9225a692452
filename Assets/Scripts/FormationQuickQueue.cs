/*
 * Drives the quick-queue formation window. The window lists the player's formations on the left
 * and shows the selected one's stats, strategies, seven slots and state-dependent action buttons
 * on the right. Initialization loads three prefabs in nested callbacks (right panel, formation
 * grid, button strip), and only the last callback wires the buttons, subscribes to the global
 * queue events and runs the first RefreshData. Each refresh flows RefreshData →
 * ResetSelectedFormationData → RefreshFormationsContent → RefreshView → RefreshRightPanel and
 * RefreshButtonS, all sharing mFormationData as the current selection. openArmyTipId remembers
 * which army's map tip a button opened, so a later queue-deletion event can close that tip.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YKEvent = YoukiaCore.YKEvent;
using YKEventCallBack = YoukiaCore.EventCallBack;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.App;

public class FormationQuickQueue : GuiTreeController
{
	/// <summary>
	/// Caches the left list container and the item template. RefreshFormationsContent clones the
	/// template into that container, so both must be found before the first refresh.
	/// </summary>
	public override void OnAwake()
	{
		base.OnAwake();
		this.mAllFormationContent = base.transform.Find("LeftPanel/Content").transform;
		this.mFormationItemPref = base.transform.Find("LeftPanel/FormationItemPref").gameObject;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	/// <summary>
	/// The three prefab loads are nested because each step needs the one before it. The formation
	/// grid is parented under the right panel found after the first load, and the button lookups
	/// need the strip from the third load.
	/// </summary>
	protected override void Initialization()
	{
		base.Initialization();
		YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/FormationQuickQueueRightPanel", delegate (GameObject go)
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null. If
			// the window closed before the load returned, the pooled instance is destroyed instead
			// of being attached to a dead parent.
			if (this == null)
			{
				GameObject.Destroy(go.gameObject);
				return;
			}
			// Passing false to SetParent keeps the prefab's local layout instead of preserving its
			// world position.
			go.transform.SetParent(base.transform, false);
			this.mFightPower = base.transform.Find("FormationQuickQueueRightPanel/Info/FightPower").GetComponent<Text>();
			this.mSoldierCount = base.transform.Find("FormationQuickQueueRightPanel/Info/SoldierCount").GetComponent<Text>();
			this.mWeaponCount = base.transform.Find("FormationQuickQueueRightPanel/Info/WeaponCount").GetComponent<Text>();
			this.mBaggageCount = base.transform.Find("FormationQuickQueueRightPanel/Info/BaggageCount").GetComponent<Text>();
			this.mSkillNode = base.transform.Find("FormationQuickQueueRightPanel/StrategyPanel");
			YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/FormationQuickQueueFormation", delegate (GameObject formationGo)
			{
				if (this == null)
				{
					GameObject.Destroy(formationGo.gameObject);
					return;
				}
				this.mRightPanelNode = base.transform.Find("FormationQuickQueueRightPanel").gameObject;
				formationGo.transform.SetParent(this.mRightPanelNode.transform, false);
				this.mFormationNode = base.transform.Find("FormationQuickQueueRightPanel/FormationQuickQueueFormation");
				YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/FormationQuickQueueBtnS", delegate (GameObject btnsGo)
				{
					if (this == null)
					{
						GameObject.Destroy (btnsGo.gameObject);
						return;
					}
					btnsGo.transform.SetParent(base.transform, false);
					this.mBtnS = base.transform.Find("FormationQuickQueueBtnS").gameObject;
					this.mCloseBtn = base.transform.Find("CloseBtn").GetComponent<AorButton>();
					this.mGoToBtn = base.transform.Find("FormationQuickQueueBtnS/GoToBtn").GetComponent<AorButton>();
					this.mReCallBtn = base.transform.Find("FormationQuickQueueBtnS/RecallBtn").GetComponent<AorButton>();
					this.mUnGarrsonBtn = base.transform.Find("FormationQuickQueueBtnS/UnGarrsonBtn").GetComponent<AorButton>();
					this.mAccelerateBtn = base.transform.Find("FormationQuickQueueBtnS/AccelerateBtn").GetComponent<AorButton>();
					this.mChangeFormationBtn = base.transform.Find("FormationQuickQueueBtnS/ChangeFormationBtn").GetComponent<AorButton>();
					this.mSupplementBtn = base.transform.Find("FormationQuickQueueBtnS/SupplementBtn").GetComponent<AorButton>();
					this.mWeaponBtn = base.transform.Find("FormationQuickQueueBtnS/WeaponBtn").GetComponent<AorButton>();
					// Cross-server mode hides the weapon button here, and RefreshButtonS repeats
					// the same rule after every refresh.
					if (CrossBattleModel.Inst.IsInServer)
					{
						mWeaponBtn.gameObject.SetActive(false);
					}
					else
					{
						mWeaponBtn.gameObject.SetActive(true);
					}
					this.mOneKeySupplementBtn = base.transform.Find("FormationQuickQueueBtnS/OneKeySupplementBtn").GetComponent<AorButton>();
					this.mGarrisonBtn = base.transform.Find("FormationQuickQueueBtnS/GarrisonBtn").GetComponent<AorButton>();
					this.mChangeFormationBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnChangeFormationBtn));
					// Each handler reads mFormationData when clicked, so it acts on whichever
					// formation is selected at that moment. Passing RefreshData as the callback
					// redraws the panel once the manager finishes.
					this.mSupplementBtn.onClick.AddListener(delegate
					{
						FormationManager.Instance.Allocate((int)this.mFormationData.id, new CallBack(this.RefreshData));
					});
					this.mWeaponBtn.onClick.AddListener(delegate
					{
						FormationManager.Instance.Equip((int)this.mFormationData.id, new CallBack(this.RefreshData));
					});
					this.mOneKeySupplementBtn.onClick.AddListener(delegate
					{
						FormationManager.Instance.OneKeyAllocate((int)this.mFormationData.id, new CallBack(this.RefreshData), false);
					});
					// The checks run in a fixed order, each with its own tip: wall locked,
					// formation not edited, not idle, no roles, unassigned soldiers. A garrison
					// request is sent only when all of them pass.
					this.mGarrisonBtn.onClick.AddListener(delegate
					{
						if (BuildingManager.Inst.IsLock(BuildingSID.DefensiveWall))
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GarrisonNotOpen"), 0.5f, 0f, false);
							return;
						}
						FormationData formationData = this.mFormationData;
						if (formationData.CurrentState == FormationState.NotEdited)
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"), 0.5f, 0f, false);
							return;
						}
						if (formationData.CurrentState != FormationState.Idle)
						{
							FormationManager.Instance.ShowFormationStateTip(formationData);
							// Hides the name background that RefreshFormation recorded last.
							nameBg.SetActive(false);
							return;
						}
						if (formationData.GetRoleList().Count == 0)
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip1"), 0.5f, 0f, false);
							return;
						}
						if (formationData.HasArmyNotAssignSoilder())
						{
							PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GarrisonLimitBySoilder"), 0.5f, 0f, false);
							return;
						}
						FormationManager.Instance.SendGarrisonSetTeam(formationData.id, new CallBack(delegate
						{
							this.RefreshData();
						}));
					});
					this.mCloseBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnCloseBtn));
					// OnDestroy removes both subscriptions using the same handler methods.
					YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, new YKEventCallBack(this.RefreshDataEvent), false, false);
					YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueDel, new YKEventCallBack(this.CloseArmyTipWindow), false, false);
					// The first refresh waits until all three prefabs are attached, because
					// RefreshFormationsContent toggles mRightPanelNode and mBtnS and RefreshView
					// touches every button.
					this.RefreshData();
					this.mIsinit = true;
				});
			});
		});
		// Clears the global button-disable flag right after the first load is requested, without
		// waiting for the nested callbacks.
		AorButton.IsDisableAllBtn = false;
	}

	/// <summary>
	/// Sends the id as an int together with RefreshData, so the list and panel redraw after the
	/// formation view reports back.
	/// </summary>
	private void OnChangeFormationBtn()
	{
		ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationView, new object[]
		{
			(int)this.mFormationData.id,
			new CallBack(this.RefreshData)
		});
	}

	private void OnCloseBtn()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationQuickQueue, null);
	}

	/// <summary>
	/// Adapts the global event signature to RefreshData and ignores the event arguments.
	/// </summary>
	private void RefreshDataEvent(params object[] _Args)
	{
		this.RefreshData();
	}

	/// <summary>
	/// Expects _Args[0] to be the queue type and _Args[1] to be a boxed long army id. Unboxing
	/// needs that exact type. The tip closes only for a Formation queue whose id matches
	/// openArmyTipId. The id is then reset to -1 so a repeated event does nothing.
	/// </summary>
	private void CloseArmyTipWindow(params object[] _Args)
	{
		MSGQueueType msgqueueType = (MSGQueueType)_Args[0];
		if (msgqueueType != MSGQueueType.Formation)
		{
			return;
		}
		if (this.openArmyTipId != (long)_Args[1])
		{
			return;
		}
		MapFuncMenuManage.Inst.CloseMapCommTipWindow();
		this.openArmyTipId = -1;
	}

	private void RefreshData()
	{
		// Re-reads the formation list on every call, so buttons and events always see the
		// manager's current data.
		this.mCanUseFormationData = FormationManager.Instance.GetAllQuickQueueShowFormations();
		this.ResetSelectedFormationData();
		this.RefreshFormationsContent();
	}

	/// <summary>
	/// Keeps the selection only if a formation with the same id is still in the fresh list.
	/// Otherwise it clears the selection so RefreshFormationsContent falls back to the first item.
	/// An empty list always clears it.
	/// </summary>
	private void ResetSelectedFormationData()
	{
		if (this.mFormationData == null)
		{
			return;
		}
		for (int i = 0; i < this.mCanUseFormationData.Count; i++)
		{
			if (this.mFormationData.id == this.mCanUseFormationData[i].id)
			{
				return;
			}
		}
		this.mFormationData = null;
	}

	/// <summary>
	/// Orders by higher LV first, then lower SID. Example: LV 5 vs LV 3 gives -1, so LV 5 comes
	/// first. At equal LV, SID 10 vs SID 20 gives -1, so SID 10 comes first. Equal LV and SID gives
	/// 0.
	/// </summary>
	private int QuickQueueFormationComparer(BuildingItemData a, BuildingItemData b)
	{
		int result = 0;
		if (a.LV > b.LV)
		{
			result = -1;
		}
		else if (a.LV < b.LV)
		{
			result = 1;
		}
		else if (a.SID > b.SID)
		{
			result = 1;
		}
		else if (a.SID < b.SID)
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Rebuilds the whole left list on every refresh. The right panel and button strip are hidden
	/// when no formation qualifies. Because ResetSelectedFormationData leaves either null or an id
	/// present in the list, exactly one item ends up checked and RefreshView runs once per rebuild.
	/// </summary>
	private void RefreshFormationsContent()
	{
		GameUtils.ClearChildren(this.mAllFormationContent);
		// With an empty list, no item is created and RefreshView never runs, so the right panel
		// keeps its old contents while hidden.
		this.mRightPanelNode.SetActive(this.mCanUseFormationData.Count != 0);
		this.mBtnS.SetActive(this.mCanUseFormationData.Count != 0);
		for (int i = 0; i < this.mCanUseFormationData.Count; i++)
		{
			// itemScript and _btn are declared inside the loop, so each click closure captures its
			// own item rather than the last one created.
			FormationQuickQueueItem itemScript = GameUtils.addChild(this.mFormationItemPref, this.mAllFormationContent, true).GetComponent<FormationQuickQueueItem>();
			itemScript.InitData(this.mCanUseFormationData[i]);
			AorButton _btn = itemScript.transform.Find("BG").GetComponent<AorButton>();
			_btn.transform.parent.Find("Check").gameObject.SetActive(false);
			if (this.mFormationData != null)
			{
				if (this.mCanUseFormationData[i].id == this.mFormationData.id)
				{
					_btn.transform.parent.Find("Check").gameObject.SetActive(true);
					this.RefreshView();
				}
			}
			else if (i == 0)
			{
				_btn.transform.parent.Find("Check").gameObject.SetActive(true);
				this.mFormationData = itemScript.ThisFormationData;
				this.RefreshView();
			}
			// Clears every check mark in the container first, so only the clicked item stays
			// marked.
			GameUtils.JustAddOneButtonEvent(_btn, delegate
			{
				for (int j = 0; j < this.mAllFormationContent.childCount; j++)
				{
					Transform child = this.mAllFormationContent.GetChild(j);
					Transform check = child.Find("Check");
					check.gameObject.SetActive(false);
				}
				_btn.transform.parent.Find("Check").gameObject.SetActive(true);
				this.mFormationData = itemScript.ThisFormationData;
				this.RefreshView();
			});
		}
	}

	private void RefreshViewEvent(params object[] Args)
	{
		this.RefreshData();
	}

	private void RefreshView()
	{
		// Guards the empty-list case, where the selection is null and the right-panel fields would
		// have nothing to show.
		if (this.mFormationData == null)
		{
			return;
		}
		this.RefreshRightPanel();
		this.RefreshButtonS();
	}

	/// <summary>
	/// Runs on every refresh, so the old listeners on the four action buttons are removed before
	/// new ones are added. Without this, clicks would fire stacked handlers from earlier
	/// selections.
	/// </summary>
	private void RefreshButtonS()
	{
		// Editing and supply buttons appear only while the formation is idle. Go-to, accelerate
		// and recall start visible and are then hidden per state below.
		this.mChangeFormationBtn.gameObject.SetActive(this.mFormationData.CurrentState == FormationState.Idle);
		this.mSupplementBtn.gameObject.SetActive(this.mFormationData.CurrentState == FormationState.Idle);
		this.mWeaponBtn.gameObject.SetActive(this.mFormationData.CurrentState == FormationState.Idle);
		if (CrossBattleModel.Inst.IsInServer)
		{
			mWeaponBtn.gameObject.SetActive(false);
		}
		this.mOneKeySupplementBtn.gameObject.SetActive(this.mFormationData.CurrentState == FormationState.Idle);
		this.mGarrisonBtn.gameObject.SetActive(this.mFormationData.CurrentState == FormationState.Idle);
		this.mGoToBtn.gameObject.SetActive(true);
		this.mAccelerateBtn.gameObject.SetActive(true);
		this.mReCallBtn.gameObject.SetActive(true);
		this.mUnGarrsonBtn.gameObject.SetActive(this.mFormationData.CurrentState == FormationState.Garrison);
		this.mGoToBtn.onClick.RemoveAllListeners();
		this.mAccelerateBtn.onClick.RemoveAllListeners();
		this.mReCallBtn.onClick.RemoveAllListeners();
		this.mUnGarrsonBtn.onClick.RemoveAllListeners();
		MapArmyData mapArmyData = null;
		// mapArmyData is set only when the formation's queue entry carries a MapArmyData. Most
		// branches below test the queue entry, while RoleStation tests mapArmyData itself.
		MSGQueueItemData msgqueueItemData = MSGQuequeManager.Inst.GetMSGQueue(this.mFormationData.id, MSGQueueType.Formation);
		if (msgqueueItemData != null && msgqueueItemData.Arg is MapArmyData)
		{
			mapArmyData = (msgqueueItemData.Arg as MapArmyData);
		}
		switch (this.mFormationData.CurrentState)
		{
		// An idle formation has no army on the map, so all four action buttons are hidden.
		case FormationState.Idle:
			this.DisableAllBtns();
			break;
		case FormationState.March:
			if (msgqueueItemData == null)
			{
				this.DisableAllBtns();
			}
			else
			{
				this.mAccelerateBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.JiaSu, new object[0]);
					// Records the army so that its tip is closed when the QueueDel event for this
					// army arrives.
					this.openArmyTipId = mapArmyData.armySid;
				});
				this.mReCallBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.XingJunZhaoHui, new object[0]);
					this.openArmyTipId = mapArmyData.armySid;
				});
				this.mGoToBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
				});
			}
			break;
		// A garrisoned team can be located or released but not recalled or sped up. Go-to jumps to
		// the player's city on the map when cross-server, and otherwise to the defensive wall's
		// garrison view.
		case FormationState.Garrison:
			this.mReCallBtn.gameObject.SetActive(false);
			this.mAccelerateBtn.gameObject.SetActive(false);
			this.mGoToBtn.onClick.AddListener(delegate
			{
				if (CrossBattleModel.Inst.IsInServer)
				{
                    FunctionGuide.Instance.GuideMapView_Pos(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY, null, MapJumpType.OpenMenu);
				}
				else
				{
					FunctionGuide.Instance.GuideDefenciveWallWithPreShowId(CityDefenceTag.Garrison, 0L);
				}
			});
			// Repeats the wall-lock check at click time before sending the cancel request, then
			// refreshes on reply.
			this.mUnGarrsonBtn.onClick.AddListener(delegate
			{
				if (BuildingManager.Inst.IsLock(BuildingSID.DefensiveWall))
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GarrisonNotOpen"), 0.5f, 0f, false);
					return;
				}
				FormationManager.Instance.SendGarrisonCancelTeam(new CallBack(delegate
				{
					this.RefreshData();
				}));
			});
			break;
		// Help-defense, city-defense, collect, explore, collect-defense and building-defense
		// states hide accelerate. Each routes recall to the model that owns that kind of
		// deployment.
		case FormationState.HelpDefense:
			if (msgqueueItemData == null)
			{
				this.DisableAllBtns();
			}
			else
			{
				this.mAccelerateBtn.gameObject.SetActive(false);
				this.mReCallBtn.onClick.AddListener(delegate
				{
					MapBuildingModel.Inst.MapBuildingArmyRecall(mapArmyData.armySid);
				});
				this.mGoToBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
				});
			}
			break;
		case FormationState.Mapcity_Defense:
			if (msgqueueItemData == null)
			{
				this.DisableAllBtns();
			}
			else
			{
				this.mAccelerateBtn.gameObject.SetActive(false);
				this.mReCallBtn.onClick.AddListener(delegate
				{
					MapModel.Inst.RecallFormation_CityDefence(mapArmyData.armySid);
				});
				this.mGoToBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
				});
			}
			break;
		// A returning march can be sped up and located but not recalled again.
		case FormationState.March_GoBack:
			if (msgqueueItemData == null)
			{
				this.DisableAllBtns();
			}
			else
			{
				this.mAccelerateBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.JiaSu, new object[0]);
					this.openArmyTipId = mapArmyData.armySid;
				});
				this.mReCallBtn.gameObject.SetActive(false);
				this.mGoToBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
				});
			}
			break;
		case FormationState.Collect:
			if (msgqueueItemData == null)
			{
				this.DisableAllBtns();
			}
			else
			{
				this.mAccelerateBtn.gameObject.SetActive(false);
				this.mReCallBtn.onClick.AddListener(delegate
				{
					MapModel.Inst.RecallFormation_ResourceCollect(mapArmyData.armySid);
				});
				this.mGoToBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
				});
			}
			break;
		case FormationState.Map_Explore:
			if (msgqueueItemData == null)
			{
				this.DisableAllBtns();
			}
			else
			{
				this.mAccelerateBtn.gameObject.SetActive(false);
				this.mReCallBtn.onClick.AddListener(delegate
				{
					MapXunFangInfoModel.Inst.SendRecallVisitTeam(mapArmyData.armySid);
					this.openArmyTipId = mapArmyData.armySid;
				});
				this.mGoToBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
				});
			}
			break;
		case FormationState.Collect_Def:
			if (msgqueueItemData == null)
			{
				this.DisableAllBtns();
			}
			else
			{
				this.mAccelerateBtn.gameObject.SetActive(false);
				this.mReCallBtn.onClick.AddListener(delegate
				{
					this.openArmyTipId = mapArmyData.armySid;
					MapModel.Inst.RecallFormation_Resource2Collect(mapArmyData.armySid);
				});
				this.mGoToBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
				});
			}
			break;
		// Recall here first asks for confirmation, then sends the network recall, and clears the
		// station point data only when the reply arrives.
		case FormationState.RoleStation:
			if (mapArmyData == null)
			{
				this.DisableAllBtns();
				break;
			}
			this.mAccelerateBtn.gameObject.SetActive(false);
			this.mReCallBtn.onClick.AddListener(delegate
			{
				PopViewManager.Instance.ShowConfirmView(Lang.get("MapFormationInfoWindow_GoBackTip"), "", "", new YoukiaCore.CallBack<object[]>((objs) =>
				{
					GameNetBase.getNet<MapNet>().RoleStationRecall(mapArmyData.armySid, new YoukiaCore.CallBack<object>((msg) =>
					{
						MapRoleStationModel.Instance.ClearRoleStationPointData(mapArmyData.armySid);
					}));
				}), null, 0L);
				this.openArmyTipId = mapArmyData.armySid;
			});
			this.mGoToBtn.onClick.AddListener(delegate
			{
				mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
			});
			break;
		case FormationState.MapBuidingDefense:
			if (msgqueueItemData == null)
			{
				this.DisableAllBtns();
			}
			else
			{
				this.mAccelerateBtn.gameObject.SetActive(false);
				this.mReCallBtn.onClick.AddListener(delegate
				{
					MapBuildingModel.Inst.MapBuildingArmyRecall(mapArmyData.armySid);
				});
				this.mGoToBtn.onClick.AddListener(delegate
				{
					mapArmyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang, new object[0]);
				});
			}
			break;
		}
	}

	/// <summary>
	/// Hides only the four map-action buttons. Idle-only buttons keep the visibility RefreshButtonS
	/// already gave them.
	/// </summary>
	private void DisableAllBtns()
	{
		this.mGoToBtn.gameObject.SetActive(false);
		this.mAccelerateBtn.gameObject.SetActive(false);
		this.mReCallBtn.gameObject.SetActive(false);
		this.mUnGarrsonBtn.gameObject.SetActive(false);
	}

	private void RefreshRightPanel()
	{
		this.RefreshInfo();
		this.RefreshSkill();
		this.RefreshFormation();
	}

	/// <summary>
	/// In cross-server mode, the weapon line is hidden and the baggage line is moved to the weapon
	/// line's anchored position. The position is read before hiding, and repeating this on later
	/// refreshes moves the baggage line to the same spot.
	/// </summary>
	private void RefreshInfo()
	{
		this.mFightPower.text = Lang.get("HeroView_MaxFightPower", this.mFormationData.GetFighting());
		this.mSoldierCount.text = Lang.get("HeroView_MaxSoldierCountHasSpace", this.mFormationData.GetCurrentSoilderCount());
		this.mWeaponCount.text = Lang.get("HeroView_MaxWeaponCountHasSpace", this.mFormationData.GetCurrentWeaponCount());
		int bearLoad = this.mFormationData.GetBearLoad();
		this.mBaggageCount.text = Lang.get("HeroView_BearLoad", bearLoad);

		if(CrossBattleModel.Inst.IsInServer)
		{
			Vector3 pos = mWeaponCount.transform.GetComponent<RectTransform>().anchoredPosition3D;
			mWeaponCount.gameObject.SetActive(false);
			mBaggageCount.transform.GetComponent<RectTransform>().anchoredPosition3D = pos;
		}
	}

	/// <summary>
	/// Strategy slots are children named "0", "1", and so on, one per SkillArray entry. An entry
	/// with no config entry gets a nearly transparent icon and shows the TextBG placeholder
	/// instead.
	/// </summary>
	private void RefreshSkill()
	{
		int skillCount = this.mFormationData.SkillArray.Length;
		for (int i = 0; i < skillCount; i++)
		{
			Transform skillItem = this.mSkillNode.Find(i.ToString());
			long key = this.mFormationData.SkillArray[i];
			StrategyConfig strategyConfig = ConfigManager.Instance.GetConfigFromDic<StrategyConfig>(key, null);
			if (strategyConfig != null)
			{
				skillItem.Find("icon").GetComponent<AorRawImage>().LoadImage(strategyConfig.icon, null, "");
				skillItem.Find("TextBG").gameObject.SetActive(false);
			}
			else
			{
				skillItem.Find("icon").GetComponent<AorRawImage>().color = new Color(1f, 1f, 1f, 0.003921569f);
				skillItem.Find("TextBG").gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The grid has seven children named "0"–"6". Slot 6 shows the armament, and slots 0–5 show the
	/// role whose CurrentPositionIndex equals the slot index.
	/// </summary>
	private void RefreshFormation()
	{
		List<RoleData> roleList = this.mFormationData.GetRoleList();
		for (int num = 0; num < 7; num++)
		{
			// i holds the same value as num for the body below.
			int i = num;
			ItemPref itemPref = this.mFormationNode.Find(num.ToString()).GetComponent<ItemPref>();
			if (i == 6)
			{
				ArmamentData currentArmamentData = this.mFormationData.CurrentArmamentData;
				if (currentArmamentData != null)
				{
					itemPref.SetData(currentArmamentData, true, false);
					// Example: Star 0 adds no suffix, while Star 3 adds "+3" to the armament name.
					string starStr = (currentArmamentData.Star == 0) ? "" : ("+" + currentArmamentData.Star.ToString());
					itemPref.ShowName(true, true, currentArmamentData.BaseData.name + starStr);
				}
				else
				{
					itemPref.SetData(null, true, false);
					itemPref.ShowName(true, true, Lang.get("QuickFormationQueuezEmptyArmant"));
				}
				itemPref.ShowStar(false, 0, false, 5);
				itemPref.ShowLevel(false);
				itemPref.ShowSoldierType(false);
				itemPref.ShowSlider(0f, false, 0f);
			}
			else
			{
				// The "|| j == 0" makes the loop run once on an empty role list, so the else
				// branch draws the empty slot. Otherwise every non-matching role redraws the slot
				// as empty until a match overwrites it and breaks. Example: roles at positions 2
				// and 4 give slot 4 one empty pass, then the filled one; slot 3 stays empty.
				for (int j = 0; j < roleList.Count || j == 0; j++)
				{
					if (j < roleList.Count && i == roleList[j].CurrentPositionIndex)
					{
						itemPref.SetData(roleList[j], false, false);
						itemPref.transform.GetComponentInChildren<ItemPrefBase>().SetData(roleList[j].baseConfig.quality, roleList[j].baseConfig.icon + "_Small", null);
						itemPref.ShowStar(true, 0, false, 5);
						itemPref.ShowSoldierType(true);
						itemPref.ShowLevel(true);
						itemPref.ShowTroops(false);
						int star = roleList[j].Star;
						itemPref.ShowStar(true, star, true, 7);
						itemPref.transform.Find("Slider/Text").GetComponent<Text>().text = roleList[j].CurrentSoldierCount.ToString();
						// The bar is the current share of capacity. Example: 300 of 500 soldiers
						// gives 0.6. The weapon bar below divides the equipped count by the same
						// maximum soldier count.
						itemPref.ShowSlider((float)roleList[j].CurrentSoldierCount / (float)roleList[j].MaxSoldierCount, true, 0f);
						itemPref.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = roleList[j].CurrentEquipInfo.equip_count.ToString();
						itemPref.ShowWeaponSlider((float)roleList[j].CurrentEquipInfo.equip_count / (float)roleList[j].MaxSoldierCount, true, 0f);
						itemPref.ShowName(true, true, roleList[j].name);
						string stageStr = (roleList[j].Stage == 0) ? "" : ("+" + roleList[j].Stage.ToString());
						this.nameBg = itemPref.transform.Find("nameBG").gameObject;
						Text stageText = itemPref.transform.Find("nameBG/Text/Text").GetComponent<Text>();
						stageText.color = GameUtils.GetColorByQuality(roleList[j].Quality);
						stageText.text = stageStr;
						itemPref.transform.Find("SoldierIcon").gameObject.SetActive(true);
						ItemPref weaponIcon = itemPref.transform.Find("WeaponIcon").GetComponent<ItemPref>();
						weaponIcon.gameObject.SetActive(true);
						// Cross-server mode clears the weapon icon.
						if (CrossBattleModel.Inst.IsInServer)
						{
							weaponIcon.itembase.SetData(0, null, null);
						}
						else
						{
							// A positive equip_sid shows the equipped item. Otherwise the default
							// weapon texture for the commander type is shown.
							if (roleList[j].CurrentEquipInfo.equip_sid > 0)
							{
								weaponIcon.SetData(roleList[j].CurrentEquipInfo, true, false);
							}
							else
							{
								weaponIcon.itembase.SetData(0, GameUtils.GetWeaponTexture(roleList[j].baseConfig.commanderType), null);
							}
						}
						break;
					}
					else
					{
						itemPref.SetData(null, true, false);
						itemPref.ShowStar(false, 0, false, 5);
						itemPref.ShowLevel(false);
						itemPref.ShowTroops(false);
						itemPref.ShowSoldierType(false);
						itemPref.ShowSlider(0f, true, 0f);
						itemPref.ShowWeaponSlider(0f, true, 0f);
						itemPref.ShowName(true, true, Lang.get("QuickFormationQueuezEmpty3"));
						itemPref.transform.Find("nameBG/Text/Text").GetComponent<Text>().text = "";
						nameBg = itemPref.transform.Find("nameBG").gameObject;
						itemPref.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = Lang.get("QuickFormationQueuezEmpty1");
						itemPref.transform.Find("Slider/Text").GetComponent<Text>().text = Lang.get("QuickFormationQueuezEmpty1");
						itemPref.transform.Find("SoldierIcon").gameObject.SetActive(false);
						itemPref.transform.Find("WeaponIcon").gameObject.SetActive(false);
					}
				}
			}
			// Reassigned for every slot, so after the loop nameBg refers to slot 6's name
			// background.
			nameBg = itemPref.transform.Find("nameBG").gameObject;
		}
	}

	/// <summary>
	/// GameObject.Destroy takes effect at the end of the frame, so childCount does not shrink
	/// during this loop and every child is visited.
	/// </summary>
	private void ClearChildren(Transform _Parent)
	{
		for (int i = 0; i < _Parent.childCount; i++)
		{
			GameObject.Destroy(_Parent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Removes the two global event subscriptions made in Initialization, so the events stop
	/// calling into this destroyed window.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, new YKEventCallBack(this.RefreshDataEvent));
		YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueDel, new YKEventCallBack(this.CloseArmyTipWindow));
	}

	private Color32 promoteColor = new Color32(127, 176, 94, 0);
	private Color32 titleColor = new Color32(219, 219, 219, 0);
	private Color32 contentColor = new Color32(219, 219, 219, 0);
	private Color32 HintColor = new Color32(255, 78, 78, 0);
	/// <summary>
	/// The formation shown on the right, matched to list entries by id. It is null when nothing is
	/// selected or the list is empty.
	/// </summary>
	private global::FormationData mFormationData;
	/// <summary>
	/// The formations returned by the manager for the quick queue, replaced on every RefreshData.
	/// </summary>
	private List<global::FormationData> mCanUseFormationData;
	private Transform mAllFormationContent;
	private GameObject mFormationItemPref;
	private Text mFightPower;
	private Text mSoldierCount;
	private Text mWeaponCount;
	private Text mBaggageCount;
	private Transform mSkillNode;
	private Transform mFormationNode;
	private GameObject mRightPanelNode;
	private GameObject mBtnS;
	private AorButton mGoToBtn;
	private AorButton mReCallBtn;
	private AorButton mAccelerateBtn;
	private AorButton mUnGarrsonBtn;
	private AorButton mChangeFormationBtn;
	private AorButton mCloseBtn;
	private AorButton mSupplementBtn;
	private AorButton mWeaponBtn;
	private AorButton mOneKeySupplementBtn;
	private AorButton mGarrisonBtn;
	/// <summary>
	/// armySid of the army whose map tip a button last opened. It starts at 0 and is set to -1
	/// after CloseArmyTipWindow closes the tip.
	/// </summary>
	private long openArmyTipId;
	private GameObject nameBg;
	private bool mIsinit;
}

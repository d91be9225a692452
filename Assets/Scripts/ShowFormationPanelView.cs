/*
 * Builds a formation screen of seven slots by cloning the hidden "item" template under "root/0" to
 * "root/6": slots 0 to 5 show heroes and slot 6 shows the armament. OnInitView looks up a
 * formation and calls ShowPositionInfo, which rebuilds every slot; the same rebuild runs after a
 * hero is removed, after the armament window's callback, and on the level-update event. Hero slots
 * share the mask, the list of per-slot menus and three drag fields, so that the press, drag and
 * release handlers can carry out a swap. Swaps and removals are sent to the server first, and
 * local formation data is changed only in the success callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YoukiaUnity.App;
using static Def;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;
using DG.Tweening;
/// <summary>
/// Script 布阵显示View
/// </summary>
public class ShowFormationPanelView : MonoSwitch
{
	/// <summary> 当前阵形id </summary>
	private int m_currentFormationIndex = 1;

	/// <summary>
	/// Full-screen button that is shown while a hero menu is open; clicking it hides itself and
	/// every menu in m_rootList.
	/// </summary>
	private AorButton m_mask;

	private FormationData m_FormationData;

	private Transform m_Transform;

	/// <summary>
	/// Set on pointer down over a working hero slot and cleared on release; the drag handler moves
	/// the slot only while it is true.
	/// </summary>
	private bool m_noticedLongPress;

	/// <summary>
	/// Slot whose hero is being dragged, set on pointer down.
	/// </summary>
	private PositionData m_nowPositionData;

	/// <summary>
	/// Nearest valid slot found on release; cleared after each swap attempt.
	/// </summary>
	private PositionData m_targetPositionData;

	/// <summary> 帧动画预设的缓存 </summary>
	private List<RoleModelView> m_RoleModelViewList = new List<RoleModelView>();

	/// <summary>
	/// Action menus of the unlocked hero slots, cleared and refilled on each rebuild so that the
	/// mask and slot buttons can hide them all.
	/// </summary>
	private List<Transform> m_rootList = new List<Transform>();
	/// <summary>
	/// AW函数
	/// </summary>
	public override void OnAwake ()
	{
		base.OnAwake ();
		m_Transform = transform;
		// Needs a child named "mask" carrying an AorButton.
		m_mask = m_Transform.Find ("mask").GetComponent<AorButton> ();
		GameUtils.JustAddOneButtonEvent (m_mask, () => {
			m_mask.gameObject.SetActive (false);
			for (int i = 0; i < m_rootList.Count; i++) {
				m_rootList[i].gameObject.SetActive (false);
			}
		});

	}

	protected override void Initialization ()
	{
		base.Initialization ();
		// Subscription that lets the view rebuild on OnLvUpdate; it is removed in OnDestroy.
		Main.Inst.GlobalEvent.AddEvent (eName.OnLvUpdate, OnLvUpdate);
	}
	/// <summary>
	/// 带参数初始化
	/// </summary>
	/// <param name="formationIndex">阵形编号.</param>
	public void OnInitView (int formationIndex)
	{
		// Kept so that the armament window's callback can rebuild the same formation.
		m_currentFormationIndex = formationIndex;
		// The dictionary indexer throws if no formation has this index.
		FormationData formationData = FormationManager.Instance.FormationDic [formationIndex];
		ShowPositionInfo (formationData);
	}
	/// <summary>
	/// 创建战位详细信息
	/// </summary>
	/// <param name="formationData">Formation data.</param>
	private void ShowPositionInfo (FormationData formationData)
	{
		// Unity's overloaded equality makes this true once the component is destroyed, so a late
		// event does not touch destroyed transforms.
		if (null == this) {
			return;
		}
		m_FormationData = formationData;
		FormationConfig config = ConfigManager.Instance.GetConfigFromDic<FormationConfig> (formationData.id - 1);
		GameObject itemGameObject = m_Transform.Find ("item").gameObject;
		itemGameObject.SetActive (false);
		// Emptied because each unlocked hero slot adds its menu again below.
		m_rootList.Clear ();
		m_mask.gameObject.SetActive (false);
		for (int i = 0; i < 7; i++) {
			int index = i;
			//生成战位
			//根据当前战位的状态生成（工作位，普通位，空位）
			Transform itemParent = m_Transform.Find ("root/" + index);
			// Removes the previous clone so that repeated rebuilds do not stack items in a slot.
			GameUtils.ClearChildren (itemParent);
			Transform item = GameUtils.addChild (itemGameObject, itemParent, true).transform;
			if (index < 6) {
				//武将
				InitItemHero (item, m_FormationData, index);
			} else {
				//装备
				InitItemArmament (item, m_FormationData, 6);
			}
		}
	}
	/// <summary>
	/// 武将布阵
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="formationData">Formation data.</param>
	private void InitItemHero (Transform item, FormationData formationData, int positionIndex)
	{
		int _formationIndex = (int)formationData.id;
		RectTransform rectParent = item.parent.GetComponent<RectTransform> ();
		item.localPosition = Vector3.zero;
		AorImage flag = item.Find ("flag").GetComponent<AorImage> ();
		flag.gameObject.SetActive (true);
		AorButton btn = item.Find ("btn").GetComponent<AorButton> ();
		// The button is named after its slot index.
		btn.name = positionIndex.ToString ();
		Transform info = item.Find ("info");
		info.gameObject.SetActive (false);
		Transform modelRoot = item.Find ("info/modelRoot");
		Text worktip = item.Find ("Text").GetComponent<Text> ();
		//如果工位未开启
		if (formationData.IsPositionLocked (positionIndex)) {
			worktip.text = "";
			flag.LoadImage ("Ui/FormationAtlas/FormationAtlas_RGB", "lock", 
				(AorImage img) => {
					img.SetNativeSize ();
				});
			if (CrossBattleModel.Inst.IsInServer) {
				GameUtils.JustAddOneButtonEvent (btn, () => {
					PopViewManager.Instance.ShowFloatView (Lang.get ("Formation_CB_Tip11", formationData.GetConfig ().PositionLv [positionIndex]), 0.5f, 0);
				});				
			} else {
				GameUtils.JustAddOneButtonEvent (btn, () => {
					PopViewManager.Instance.ShowFloatView (Lang.get ("Formation_Tip11", formationData.GetConfig ().PositionLv [positionIndex]), 0.5f, 0);
				});
			}

		} else {
			PositionData _PositionData = formationData.PositionDataArray [positionIndex];
			worktip.text = "";
			// An empty slot shows a pulsing plus icon.
			if (_PositionData.State.Equals (StatePosition.Null)) {
				worktip.text = "";
				flag.LoadImage ("Ui/FormationAtlas/FormationAtlas_RGB", "plus1", 
					(AorImage img) => {
						img.SetNativeSize ();
					});
				GameUtils.DoTweenAlphaLoop (flag.gameObject);
			} else if (_PositionData.State.Equals (StatePosition.Work)) {
				flag.gameObject.SetActive (false);
				RoleData _role = formationData.GetRole (positionIndex);
				info.gameObject.SetActive (true);
				AorRawImage imageicon = info.Find ("down/roleInfo/image").GetComponent<AorRawImage> ();
				imageicon.LoadImage (_role.baseConfig.smallIcon);
				Text level = info.Find ("down/roleInfo/Level/Text").GetComponent<Text> ();
				level.text = _role.Lv.ToString ();
			
				AorImage soldierType = info.Find ("soldierCount/soldierType").GetComponent<AorImage> ();
				soldierType.gameObject.SetActive (true);
				soldierType.LoadImage ("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName (_role.baseConfig.commanderType));
				Text soldiercount = info.Find ("soldierCount/back/Text").GetComponent<Text> ();
				// The soldier count turns orange when below the maximum, e.g. 80 of 100.
				soldiercount.text = _role.CurrentSoldierCount < _role.MaxSoldierCount ?
					ColorTools.HandlerTextAddColor (ColorTools.Qulity_Orange, _role.CurrentSoldierCount.ToString ()) :
					_role.CurrentSoldierCount.ToString ();
				//武器
				ItemPref itemPref = info.Find ("WeaponCount/item").GetComponent<ItemPref> ();
				RoleWeaponInfo weaponData = _role.CurrentEquipInfo;
				itemPref.gameObject.SetActive (true);
				Text weaponcount = info.Find ("WeaponCount/back/Text").GetComponent<Text> ();				
				// On a cross server the weapon icon and count are blanked.
				if (CrossBattleModel.Inst.IsInServer) {
					itemPref.itembase.SetData (0);
					weaponcount.text = "";
				} else if (weaponData.equip_sid == 0) {
					//武器id是0，武器空位
					itemPref.itembase.SetData (0, GameUtils.GetWeaponTexture (_role.baseConfig.commanderType));
					weaponcount.text = "0";
				} else {
					itemPref.SetData (weaponData);
					weaponcount.text = weaponData.equip_count.ToString ();
				}
					
				//星级
				Transform starRoot = info.transform.Find ("down/starRoot");
				// Hides seven star children, then shows the first Star of them, so starRoot needs
				// at least Star children.
				for (int c = 0; c < 7; c++) {
					starRoot.GetChild (c).gameObject.SetActive (false);
				}
				int nowstarNum = _role.Star;
				for (int e = 0; e < nowstarNum; e++) {
					starRoot.GetChild (e).gameObject.SetActive (true);
				}
				Text name = info.Find ("down/name").GetComponent<Text> ();
				name.text = GameUtils.CommonRoleNameFormat (_role, true);

				//模型
				GameUtils.ClearChildren (modelRoot);
				Transform _parent = modelRoot;
				// The model loads asynchronously: if the view was destroyed meanwhile the instance
				// is discarded; otherwise it is parented under modelRoot, its camera is scaled by
				// 0.7, and its RoleModelView is recorded so that drags can pause it.
				AorUIAssetLoader.LoadPrefabFromPool ("TSUprefabs/Common/Model/RoleModel", (GameObject go) => {
					if (this == null) {
						GameObject.Destroy (go);
						return;
					}
					if (null != _parent) {
						go.transform.SetParent (_parent);
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
						go.transform.Find ("Camera").localScale = Vector3.one * 0.7f;
						RoleModelView _RoleModelView = go.GetComponent<RoleModelView> ();
						if (_RoleModelView == null) {
							_RoleModelView = go.AddComponent<RoleModelView> ();
						}
						_RoleModelView.OnInitRoleView (_role, true);
						m_RoleModelViewList.Add (_RoleModelView);
					} else {
						GameObject.Destroy (go);
					}
				});
			}

			// Each unlocked slot has a menu that starts hidden and is recorded for the mask.
			Transform _root = item.Find ("root");
			m_rootList.Add (_root);
			_root.gameObject.SetActive (false);
			// By behaviour, "btn0" removes the hero from the slot and "btn1" opens hero selection.
			AorButton change = _root.Find ("btn0").GetComponent<AorButton> ();
			AorButton look = _root.Find ("btn1").GetComponent<AorButton> ();
			change.transform.Find ("Text").GetComponent<Text> ().text = Lang.get ("ShowFormationPanelView_1");
			look.transform.Find ("Text").GetComponent<Text> ().text = Lang.get ("Common_Change");

			// Opens the hero-selection window for this slot when the formation is editable;
			// otherwise it shows the formation state tip.
			CallBack _call = new CallBack (() => {
				if (formationData.CanEdite ()) {
					ShowWindowManager.Instance.OpenUI (eWindowType.FormationSelectRoleView,
						_formationIndex, positionIndex,
						formationData.PositionDataArray [positionIndex], null);
				} else {
					FormationManager.Instance.ShowFormationStateTip (formationData);
				}
			});				

			// Removal records the total fighting value first and sends the request with a 1-based
			// position. On success it returns the weapon to WeaponModel, takes the role out,
			// reports fetter results, rebuilds and dispatches the fighting change, e.g. 1200
			// before and 1000 after gives -200.
			GameUtils.JustAddOneButtonEvent (change, () => {
				int _oldFighting = FormationManager.Instance.GetAllFightingInFormation ();
				GameNetBase.getNet<FormationNet> ().ChangeCardInSameFormation ("0", _formationIndex, positionIndex + 1, () => {
					RoleData _roleData = formationData.GetRole (positionIndex);
					WeaponModel.Inst.AddKeyWeapons(_roleData.CurrentEquipInfo.equip_sid, _roleData.CurrentEquipInfo.equip_count);
					FormationManager.Instance.SetRoleOutFormation (_formationIndex, positionIndex, true);
					var otherlist = formationData.GetRoleList ();
					List<long> _fetterResultList = FormationSelectRoleView.FetterRelationshipTip (_roleData, otherlist, 
						0);
					Main.Inst.GlobalEvent.DispatchEvent (eName.FormationNewFetterCount, _fetterResultList);
					_root.gameObject.SetActive (false);
					OnInitView (_formationIndex);
					int _fighting = FormationManager.Instance.GetAllFightingInFormation ();
					Main.Inst.GlobalEvent.DispatchEvent (eName.OnFormationHeroStateUpdate, -1, _roleData, _fighting - _oldFighting);

				});
			});

			GameUtils.JustAddOneButtonEvent (look, () => {
				_call.Invoke ();
			});

			// Closes every menu, then re-reads the formation from the manager instead of using the
			// captured one. A working slot toggles its menu together with the mask; other slots
			// open selection.
			GameUtils.JustAddOneButtonEvent (btn, () => {
				m_mask.gameObject.SetActive (false);
				for (int i = 0; i < m_rootList.Count; i++) {
					m_rootList [i].gameObject.SetActive (false);
				}
				FormationData _FormationData = FormationManager.Instance.FormationDic [_formationIndex];
				if (_FormationData.CanEdite ()) {
					if (_PositionData.State.Equals (StatePosition.Work)) {
						_root.gameObject.SetActive (!_root.gameObject.activeSelf);
						if (_root.gameObject.activeSelf) {
							m_mask.gameObject.SetActive (true);
						} else {
							m_mask.gameObject.SetActive (false);
						}
					} else {
						//空位进入布阵Panel
						_call.Invoke ();
					}
				} else {
					FormationManager.Instance.ShowFormationStateTip (_FormationData);
				}
			});
			// Turns on drag, down and up events so the listeners below are called.
			AorUIEventListener btnListener = btn.transform.GetComponent<AorUIEventListener> ();
			btnListener.Drag = true;
			btnListener.Down = true;
			btnListener.Up = true;
			// A slot in Lock state only snaps back on release if a press was flagged.
			if (_PositionData.State.Equals (StatePosition.Lock)) {
				btnListener.onEventUp.AddListener ((GameObject go, PointerEventData pointerEventData) => {
					if (m_noticedLongPress) {
						m_noticedLongPress = false;
						item.localPosition = Vector3.zero;
					}
				});

			} else if (_PositionData.State.Equals (StatePosition.Null)) {
				
			} else if (_PositionData.State.Equals (StatePosition.Work)) {
				// Pointer down flags the press, records the source slot, moves its parent last so
				// it draws above the others, and pauses all models. Destroyed entries are pruned,
				// with i-- keeping the loop index valid after RemoveAt.
				btnListener.onEventDown.AddListener ((GameObject go, PointerEventData pointerEventData) => {
					m_noticedLongPress = true;
					m_nowPositionData = _PositionData;
					item.parent.SetAsLastSibling ();
					for (int i = 0; i < m_RoleModelViewList.Count; i++) {
						if (null != m_RoleModelViewList [i]) {
							m_RoleModelViewList [i].SetPause (true);
						} else {
							m_RoleModelViewList.RemoveAt (i);
							i--;
						}
					}

				});
				// Dragging closes the menu and mask, then maps the screen point into the slot
				// parent's RectTransform with the UI camera.
				btnListener.onEventDrag.AddListener ((GameObject go, PointerEventData pointerEventData) => {
					_root.gameObject.SetActive (false);
					m_mask.gameObject.SetActive (false);
					if (m_noticedLongPress) {
						Vector2 localPoint = Vector2.zero;
						RectTransformUtility.ScreenPointToLocalPointInRectangle (rectParent, pointerEventData.position, 
							Main.Inst.GetManager<AorUIManager> ().UICamera, out localPoint);
						item.transform.localPosition = localPoint;
					}
				});
				// On release it picks the closest other hero slot whose world distance is under
				// 0.8, skipping the slot being dragged and the armament slot "6"; e.g. distances
				// 0.5 and 0.3 pick 0.3, and if every distance is at least 0.8 there is no target.
				btnListener.onEventUp.AddListener ((GameObject go, PointerEventData pointerEventData) => {
					Transform rootAll = transform.Find ("root");
					Transform target = null;
					float distanceValue = 0.8f;
					for (int i = 0; i < rootAll.childCount; i++) {
						Transform go1 = rootAll.GetChild (i);
						if (go1 != item.parent && !go1.name.Equals ("6")) {
							float _n = Vector3.Distance (go1.position, item.position);  
							if (_n < distanceValue) {
								distanceValue = _n;
								target = go1;
							}
						}
					}
					if (null != target) {
						// Slot object names are parsed into indices of PositionDataArray.
						m_targetPositionData = formationData.PositionDataArray [GameUtils.Str2Int (target.name)];
					}
					if (m_noticedLongPress) {
						m_noticedLongPress = false;
						//交换换父物体后必须还原回来
						for (int i = 0; i < m_RoleModelViewList.Count; i++) {
							if (null != m_RoleModelViewList [i]) {
								m_RoleModelViewList [i].SetPause (false);
							} else {
								m_RoleModelViewList.RemoveAt (i);
								i--;
							}
						}
						// Indices 0 to 2 are Near and 3 to 5 are distance 1, so swaps are allowed
						// only within a row.
						AttackDistance _nowFormationDistance = m_nowPositionData.Index < 3 ? AttackDistance.Near : (AttackDistance)1;
						AttackDistance _targetFormationDistance = _nowFormationDistance;
						if (null != m_targetPositionData) {
							_targetFormationDistance = m_targetPositionData.Index < 3 ? AttackDistance.Near : (AttackDistance)1;
						}
						//排除掉空位的情况
						if (formationData.CanEdite () && _nowFormationDistance == _targetFormationDistance &&
							m_targetPositionData != null &&
							m_nowPositionData != m_targetPositionData && m_targetPositionData.State != StatePosition.Lock && m_targetPositionData.Index != 6) {
							// The server takes 1-based positions, while the local swap in the
							// callback uses 0-based indices; it then clears both drag fields and
							// restores the sibling order.
							GameNetBase.getNet<FormationNet> ().ExchangeCardInSameFormation (_formationIndex, m_nowPositionData.Index + 1, m_targetPositionData.Index + 1,
								() => {
									FormationManager.Instance.ExchangeCardInSameFormation (_formationIndex, 
										m_nowPositionData.Index, m_targetPositionData.Index);
									m_nowPositionData = null;
									m_targetPositionData = null;
									ReOrder ();
								});
						} else {
							// Crossing rows shows a tip chosen by the source row; e.g. dragging
							// slot 1 onto slot 4 shows ShowFormationPanelView_3 because slot 1 is
							// Near.
							if (_nowFormationDistance != _targetFormationDistance) {
								if (_nowFormationDistance == AttackDistance.Near) {
									PopViewManager.Instance.ShowFloatView (Lang.get ("ShowFormationPanelView_3"), 0.5f, 0f);
								} else {
									PopViewManager.Instance.ShowFloatView (Lang.get ("ShowFormationPanelView_4"), 0.5f, 0f);
								}
							}
							// A rejected drop snaps the slot back and restores the sibling order.
							item.transform.localPosition = Vector3.zero;
							m_targetPositionData = null;
							ReOrder ();
						}				
					}
				});
			}
		}

	}
	/// <summary>
	/// 按名字从小到大排序
	/// </summary>
	private void ReOrder ()
	{
		// Sorts the children of "root" by their numeric names and moves each one last in turn, so
		// their order ends as 0, 1, ... 6; this undoes the SetAsLastSibling done on pointer down.
		Transform rootAll = transform.Find ("root");
		List<Transform> list = new List<Transform> ();
		for (int i = 0; i < rootAll.childCount; i++) {
			Transform go1 = rootAll.GetChild (i);
			list.Add (go1);
		}             

		list = list.OrderBy (v => GameUtils.Str2Int (v.name)).ToList ();        
		for (int i = 0; i < list.Count; i++) {            
			list [i].SetAsLastSibling ();
		}              

	}
	/// <summary>
	/// 装备布阵
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="formationData">Formation data.</param>
	private void InitItemArmament (Transform item, FormationData formationData, int positionIndex)
	{
		// The armament slot reuses the hero template with its soldier, weapon, level and star
		// parts hidden.
		item.localPosition = Vector3.zero;
		Transform info = item.Find ("info");
		AorImage flag = item.Find ("flag").GetComponent<AorImage> ();
		flag.gameObject.SetActive (true);
		AorButton btn = item.Find ("btn").GetComponent<AorButton> ();
		// Clears any listeners carried over from the template before this slot adds its own.
		btn.onClick.RemoveAllListeners ();
		Text worktip = item.Find ("Text").GetComponent<Text> ();
		info.Find ("soldierCount").gameObject.SetActive (false);
		info.Find ("WeaponCount").gameObject.SetActive (false);
		AorRawImage imageicon = info.Find ("down/roleInfo/image").GetComponent<AorRawImage> ();
		AorImage imageIcon = info.Find ("down/roleInfo/Level").GetComponent<AorImage> ();
		imageIcon.gameObject.SetActive (false);
		Transform starRoot = info.transform.Find ("down/starRoot");
		Text name = info.Find ("down/name").GetComponent<Text> ();
		starRoot.gameObject.SetActive (false);
		RedPointPref _RedPointPref = item.Find("RedPointPref").GetComponent<RedPointPref>();
		_RedPointPref.InitFormationWearArmament(formationData);
		// A locked armament slot shows the unlock level from config entry id - 1 and returns
		// early, so it never gets the edit listener below.
		if (formationData.IsArmymentPositionLocked ()) {
			FormationConfig NextFormationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig> (formationData.id - 1);
			flag.LoadImage ("Ui/FormationAtlas/FormationAtlas_RGB", "lock", 
				(AorImage img) => {
					img.SetNativeSize ();
				});
			worktip.text = "";
			info.Find ("down").gameObject.SetActive (false);
			if (CrossBattleModel.Inst.IsInServer) {
				btn.onClick.AddListener (() => {
					PopViewManager.Instance.ShowFloatView (Lang.get ("Formation_CB_ArmymenttOpenLv", NextFormationConfig.ArmamentLv), 0.5f, 0);
				});
			} else {
				btn.onClick.AddListener (() => {
					PopViewManager.Instance.ShowFloatView (Lang.get ("Formation_ArmymenttOpenLv", NextFormationConfig.ArmamentLv), 0.5f, 0);
				});
			}
			return;
		} else if (formationData.CurrentArmamentData != null) {			
			imageicon.LoadImage (formationData.CurrentArmamentData.BaseData.icon);
			flag.gameObject.SetActive (false);
			worktip.text = "";
			// A nonzero star is appended to the name, e.g. star 3 gives "Name+3"; star 0 adds
			// nothing.
			string _s = formationData.CurrentArmamentData.Star == 0 ? "" : "+" + formationData.CurrentArmamentData.Star.ToString ();
			name.text = formationData.CurrentArmamentData.BaseData.name + _s;
			//模型
			Transform _parent = item.Find ("info/modelRoot");
			// Unlike hero models, this one is not added to m_RoleModelViewList, so drags do not
			// pause it.
			AorUIAssetLoader.LoadPrefabFromPool ("TSUprefabs/Common/Model/RoleModel", (GameObject go) => {
				if (this == null) {
					GameObject.Destroy (go);
					return;
				}
				if (null != transform) {
					go.transform.SetParent (_parent);
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
				}
				RoleModelView _RoleModelView = go.GetComponent<RoleModelView> ();
				if (_RoleModelView == null) {
					_RoleModelView = go.AddComponent<RoleModelView> ();
				}
				_RoleModelView.OnInitArmamentView (formationData.CurrentArmamentData);
			});			                        

		} else {
			worktip.text = "";
			flag.LoadImage ("Ui/FormationAtlas/FormationAtlas_RGB", "plus1", 
				(AorImage img) => {
					img.SetNativeSize ();
				});
			GameUtils.DoTweenAlphaLoop (flag.gameObject);
			info.Find ("down").gameObject.SetActive (false);
		}
		// Opens the armament window for the current formation, and its callback rebuilds the view
		// through OnInitView.
		btn.onClick.AddListener (() => {
			if (formationData.CanEdite ()) {
				CallBack _call = new CallBack (() => {
					OnInitView (m_currentFormationIndex);
				});
				ShowWindowManager.Instance.OpenUI (eWindowType.FormationSelectArmamentWindow, m_currentFormationIndex, _call);
			} else {
				FormationManager.Instance.ShowFormationStateTip (formationData);
			}
		});

	}

	private void OnLvUpdate (params object[] args)
	{
		// Rebuilds from the formation data stored by the last ShowPositionInfo.
		ShowPositionInfo (m_FormationData);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		// Removes the handler added in Initialization so that a destroyed view is not rebuilt.
		Main.Inst.GlobalEvent.RemoveEvent (eName.OnLvUpdate, OnLvUpdate);
	}
}

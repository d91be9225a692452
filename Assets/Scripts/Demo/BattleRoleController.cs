/*
 * Connects one logic-side BattleRole to its Unity view. Each fixed update copies the role's
 * position and facing onto the transform, runs the death fade or tumble, keeps archer soldiers in
 * formation, syncs physics and drives the shared battle loops. OnEnable subscribes handlers to the
 * role's behavior, effect, damage, heal, buff, dodge, skill-hit and shield events, to the mirror
 * role's effect events and to the global battle-end event; OnDisable removes them and disposes
 * cached effects, so the two must stay paired. A chief's controller sizes its Troops queue from
 * the HP ratio and tags each dropped soldier's controller with the death style that
 * ApplyTroopDeath plays. The audio sources and the close-up flag are static, so every controller
 * shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleSystem;
using YoukiaCore;
using YoukiaUnity.Resource;
using DG.Tweening;
using YoukiaUnity.View;
using YoukiaUnity.Misc;
using YoukiaUnity.Audio;
using YoukiaUnity.World;
using FrameWork;
using DG.Tweening.Core;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using Demo.Graphic;
using YoukiaUnity.Video;
using YoukiaCore.Battle;
using YoukiaUnity;
using Demo;
namespace Demo

{
	/// <summary>
	/// View must be assigned before OnFixedUpdate or any handler runs, because the View setter
	/// creates the physics helper and role view that those paths use.
	/// </summary>
	public class BattleRoleController : IViewController, IFixedUpdateViewController
	{
		#region fields
		/// <summary>
		/// While this role is alive and the battle is not paused, this role is copied onto the
		/// mirror each frame and the mirror's HP is pinned high. RefreshTroops reads the mirror's
		/// position, direction and AI destination when reviving soldiers, so it must be set
		/// whenever troops can be revived.
		/// </summary>
		public BattleRole MirrorRole;

		private BattleRole _battleRole;
		private ObjectView _view;
		private RoleView _roleView;
		private BattlePhysics _physics;
		private BattleManager _bm;
		/// <summary>
		/// Yaw speed in degrees per second, applied while a dead soldier is airborne;
		/// ApplyTroopDeath sets it to ±600–1500.
		/// </summary>
		private double _deathRotSpeed;
		/// <summary>
		/// Set when a DeathBehavior starts, and read at battle end to hide a dead view whose fade
		/// timer never completed.
		/// </summary>
		private bool _isDispose = false;
		/// <summary>
		/// True once the dead view has been disabled, so the hiding runs only once.
		/// </summary>
		private bool _isDeadActionDone = false;
		/// <summary>
		/// Makes sure the landing fade and the 1-second hide timer start only once per death.
		/// </summary>
		private bool _isDeadFlag = false;
		/// <summary>
		/// Forces one physics position sync on the first fixed update, even if the view has not
		/// moved.
		/// </summary>
		private bool _isPosInit = false;

		/// <summary>
		/// These flags are static, so every controller shares them. _rangeSound stops overlapping
		/// archer volley sounds: it is set when the sound plays and cleared 1.1 s later.
		/// </summary>
		private static bool _meleeSound = false;
		private static bool _rangeSound = false;
		
		/// <summary>
		/// Maps each running battle effect to its looping effect object. OnEffectStart adds
		/// entries, OnEffectEnd removes them, and OnDisable disposes all of them. Starting the same
		/// effect twice without an end makes Dictionary.Add throw.
		/// </summary>
		private Dictionary<Effect, GameObject> _effectCache = new Dictionary<Effect, GameObject>(); //特效缓存

		private BattleEffectOffset _battleEffectOffset;

		/// <summary>
		/// These are added once to the battle manager's game object and shared by all controllers.
		/// The resource refs keep the loaded clip so it can be reassigned if the source's clip is
		/// cleared.
		/// </summary>
		private static AudioSource _fightSource;
		private static FResourceRef _fightResourceRef;

		private static AudioSource _marchSource;
		private static FResourceRef _marchResourceRef;

		/// <summary>
		/// True while a super-skill close-up is running, so only one close-up runs at a time across
		/// all roles.
		/// </summary>
		private static bool _isLookAt;
		/// <summary>
		/// Twelve formation slots, with x to the side and y along the given direction, as used by
		/// PositionOffsetAdd. Slot i belongs to soldier i. Callers use the inverted facing, so
		/// slots lie behind the chief: with facing (0,1), slot (1,2) becomes offset (-1,-2).
		/// </summary>
		private static YKVector2d[] _archerFightPoints = new[]
		{
			new YKVector2d(1,2),
			new YKVector2d(-1,2),
			new YKVector2d(2.5,0.5),
			new YKVector2d(-2.5,0.5),
			new YKVector2d(4,-1),
			new YKVector2d(-4,-1),
			new YKVector2d(1,4),
			new YKVector2d(-1,4),
			new YKVector2d(2.5,2.5),
			new YKVector2d(-2.5,2.5),
			new YKVector2d(4,1),
			new YKVector2d(-4,1),
		};
		private List<SceneObject> _queryCache;
		#endregion
		#region property
		public BattlePhysics Physics
		{
			get
			{
				return _physics;
			}
		}
		public BattleRole BattleRole
		{
			get
			{
				return _battleRole;
			}
		}
		#endregion
		#region container
		/// <summary>
		/// Order matters here. Index 0 is the soldier that shows shared effects and fires the
		/// tracking volley, and index i maps to archer slot i.
		/// </summary>
		public readonly Queue<BattleRole> Troops = new Queue<BattleRole>();
		/// <summary>
		/// Soldiers removed by RefreshTroops wait here in FIFO order until rising HP revives them.
		/// Soldiers killed when the chief dies are not queued here.
		/// </summary>
		private Queue<BattleRole> _deathTroops = new Queue<BattleRole>();

		/// <summary>
		/// Written by the owning chief's RefreshTroops onto this soldier's controller, and read by
		/// ApplyTroopDeath. Until it is written, it keeps the enum's default value.
		/// </summary>
		private ETroopDeath _troopDeath;

		#endregion
		#region container logic
		public double TroopHp = -1;
		#endregion
		#region construct
		/// <summary>
		/// The constructor neither subscribes to events nor sets a view. OnEnable and the View
		/// setter must both run before the controller is live.
		/// </summary>
		public BattleRoleController(BattleRole battleRole, BattleManager bm)
		{
			_battleRole = battleRole;
			this._bm = bm;
			_battleEffectOffset = new BattleEffectOffset();
		}
		#endregion


		public ObjectView View
		{
			get
			{
				return _view;
			}
			// The cast requires every assigned view to be a RoleView. Each assignment builds a new
			// BattlePhysics, which drops any airborne state of the previous one.
			set
			{
				_view = value;
				_roleView = (RoleView) _view;
				_physics = new BattlePhysics(_roleView.gameObject);
			}
		}

		public void OnFixedUpdate()
		{
			// The position is captured before the sync below, so the check near the end can tell
			// whether the view moved horizontally this frame.
			var position0 = View.transform.position;
			if (View is FortressView)
			{
				var fortress = View as FortressView;
				// The fortress switches to status 1 below half HP but above zero, and to status 2
				// on death. For example, 400/1000 = 0.4 gives status 1.
				var hpRatio = BattleRole.Data[ERoleProperty.Hp] / BattleRole.Data[ERoleProperty.MaxHp];
				if (hpRatio < 1/2.0 && hpRatio > 0)
				{
					fortress.SetStatus(1);
				}
			}
			if (!BattleRole.CheckDeath())
			{
				if (!_bm.Pause)
				{
					// Y is taken from the current transform, so the height set by physics is kept
					// while X/Z follow the logic position.
					this.View.transform.position = _battleRole.Position.ToVector3U(this.View.transform.position.y);
					this.View.transform.forward = _battleRole.Direction.ToVector3U(0);

					if (MirrorRole != null)
					{
						MirrorRole.Position = _battleRole.Position;
						MirrorRole.Direction = _battleRole.Direction;
						MirrorRole.Data[ERoleProperty.MaxHp] = 999999;
						MirrorRole.Data[ERoleProperty.Hp] = 999999;
					}
				}
			}
			else
			{
				// A dead body spins while it is airborne. After it lands, the fade and a 1-second
				// timer start once.
				if (_physics.Floating)
				{
					View.transform.rotation = View.transform.rotation * Quaternion.Euler(0, (float)_deathRotSpeed * Time.deltaTime, 0);
				}
				else if (!_isDeadFlag)
				{
					_isDeadFlag = true;
					_view.Fade(false, 1);
					// When the timer fires, nothing happens if the role was revived or the battle
					// ended. If the view now belongs to another controller, it fades back in.
					// Otherwise it is disabled and hidden.
					_bm.AddBattleTimer(1, () =>
					{
						if (!_battleRole.CheckDeath() || _bm.IsEnd)
						{
							return;
						}
						if (View.GetController<BattleRoleController>() != this)
						{
							View.Fade(true, 0.1f);
							return;
						}
						_view.SetControllerDisable();
						_view.gameObject.SetActive(false);
						_isDeadActionDone = true;
					});
				}
			}

			// If the battle ended before the death timer could hide a dead role's view, the view
			// is hidden here.
			if (_isDispose && _bm.IsEnd && !_isDeadActionDone)
			{
				_view.SetControllerDisable();
				_view.gameObject.SetActive(false);
				_isDeadActionDone = true;
			}

			if (_battleRole.CurrentBehavior is MoveBehavior)
			{
				if (_battleRole.Data.ArmsType == EArmsType.Archer && !_bm.Pause)
				{
					// Archer soldiers are re-targeted to their formation slot every frame while
					// the chief moves. This relies on Troops holding at most 12 entries, the slot
					// count.
					var allTroop = Troops.ToArray();
					for (int i = 0; i < allTroop.Length; ++i)
					{
						(allTroop[i].AI as BattleAI).SetDestination(_battleRole.Position + PositionOffsetAdd(_battleRole.Direction.Inversed, _archerFightPoints[i]));
					}
				}
			}
			else
			{
				(View as RoleView).SetRunEffectVisible(false);
			}

			// The physics sync runs on the first frame no matter what, then only after horizontal
			// movement larger than float.Epsilon.
			if (!_isPosInit)
			{
				_physics.UpdatePosition();
				_isPosInit = true;
			}

			if (Math.Abs(View.transform.position.x - position0.x) > float.Epsilon || Math.Abs(View.transform.position.z - position0.z) > float.Epsilon)
			{
				_physics.UpdatePosition();
			}

			// Every controller runs the shared audio check each frame; the shared static sources
			// make repeated calls harmless.
			_audioCheck();

			// Physics steps last, after the transform and position sync for this frame.
			_physics.Update();
		}

		public void Update()
		{
		}

		/// <summary>
		/// Turns a local offset (x sideways, y forward) into a world offset. `right` is the
		/// direction rotated 90° clockwise, and both axes are normalized, so the direction's length
		/// does not matter. Example: direction (1,0) gives right (0,-1), and offset (2,3) becomes
		/// (3,-2).
		/// </summary>
		YKVector2d PositionOffsetAdd(YKVector2d direction, YKVector2d offect)
		{
			var right = new YKVector2d(direction.y, -1.0 * direction.x);
			return direction.Normalized * offect.y + right.Normalized*offect.x;
		}

		/// <summary>
		/// Undoes OnEnable and disposes every cached looping effect, so effects do not outlive the
		/// controller.
		/// </summary>
		public void OnDisable()
		{
			_battleRole.RemoveEvent(EAvatarEvent.BehaviorStart);
			_battleRole.RemoveEvent(EAvatarEvent.BehaviorEnd);
			_battleRole.RemoveEvent(EAvatarEvent.EffectStart);
			_battleRole.RemoveEvent(EAvatarEvent.EffectEnd);
			_battleRole.RemoveEvent(EBattleRoleEvent.RoleBuffed);
			_battleRole.RemoveEvent(EBattleRoleEvent.RoleDamaged);
			_battleRole.RemoveEvent(EBattleRoleEvent.RoleDodge);
			_battleRole.RemoveEvent(EBattleRoleEvent.RoleTotalAvoidence);
			_battleRole.RemoveEvent(EBattleRoleEvent.RoleHealed);
			_battleRole.RemoveEvent(EBattleRoleEvent.RoleSkillHit);
			_battleRole.RemoveEvent(EBattleRoleEvent.ShieldBreak, OnShieldBreak);
			
			Main.Inst.GlobalEvent.RemoveEvent(eName.BattleEndByRole, OnBattleEnd);
            
			foreach (var pair in _effectCache)
			{
				ObjectView.DisposeEffect(pair.Value);
			}
			_effectCache.Clear();

			if (MirrorRole != null)
			{
				MirrorRole.RemoveEvent(EAvatarEvent.EffectStart);
				MirrorRole.RemoveEvent(EAvatarEvent.EffectEnd);
			}
		}

		/// <summary>
		/// Resets the death flags so a reused controller starts out alive. _isPosInit is not reset.
		/// </summary>
		public void OnEnable()
		{
			_battleRole.AddEvent(EAvatarEvent.BehaviorStart, OnBehaviorStart);
			_battleRole.AddEvent(EAvatarEvent.BehaviorEnd, OnBehaviorEnd);
			_battleRole.AddEvent(EAvatarEvent.EffectStart, OnEffectStart);
			_battleRole.AddEvent(EAvatarEvent.EffectEnd, OnEffectEnd);
			_battleRole.AddEvent(EBattleRoleEvent.RoleBuffed, OnBuffed);
			_battleRole.AddEvent(EBattleRoleEvent.RoleDamaged, OnDamaged);
			_battleRole.AddEvent(EBattleRoleEvent.RoleDodge, OnDodge);
			_battleRole.AddEvent(EBattleRoleEvent.RoleTotalAvoidence, OnTotalAvoidence);
			_battleRole.AddEvent(EBattleRoleEvent.RoleHealed, OnHealed);
			_battleRole.AddEvent(EBattleRoleEvent.RoleSkillHit, OnSkillHit);
			_battleRole.AddEvent(EBattleRoleEvent.ShieldBreak, OnShieldBreak);
			Main.Inst.GlobalEvent.AddEvent(eName.BattleEndByRole, OnBattleEnd);

			if (MirrorRole != null)
			{
				MirrorRole.AddEvent(EAvatarEvent.EffectStart, OnEffectStart);
				MirrorRole.AddEvent(EAvatarEvent.EffectEnd, OnEffectEnd);
			}
			_isDispose = false;
			_isDeadActionDone = false;
			_isDeadFlag = false;
		}

		/// <summary>
		/// Cached Unity objects may already be destroyed, so null entries are skipped.
		/// </summary>
		public void SetVisibleContinueEffect(bool isVisible)
		{
			foreach (var obj in _effectCache.Values)
			{
				if (obj != null)
				{
					obj.SetActive(isVisible);
				}
			}
		}

		private void OnBattleEnd(params object[] args)
		{
			if (BattleRole.Data.BattleRoleType == EBattleRoleType.Chief)
			{
				// At battle end, a vanguard or middle chief's "ma" model is returned from the
				// highlight layer to Default if a close-up left it there.
				if (BattleRole.Data.PosType == ERolePosType.Vanguard || BattleRole.Data.PosType == ERolePosType.Middle) {
					if (View.transform.Find ("ma").gameObject.layer == LayerMask.NameToLayer ("postEffect")) {
						View.transform.Find ("ma").SetLayer (LayerMask.NameToLayer ("Default"), LayerMask.NameToLayer ("GlobalProjectorLayer"));
					}
				}
			}

			// A unit still running switches to looping idle at a random phase, so idle cycles do
			// not line up.
			if (View is ModelChiefView || View is AnimSpriteView)
			{
				if (View.CurrentAnimtation == "run")
				{
					View.PlayAnimtation(
						(BattleRole.Data.BattleRoleType == EBattleRoleType.Chief && BattleRole.Data.PosType != ERolePosType.Wall) ? "idle_01" : "idle"
						, WrapMode.Loop, 0.5f, UnityEngine.Random.Range(0f, 1f));
				}
			}

			if (BattleRole.Battle.BattleRecord.ContainsKey(BattleRole))
			{
				var record = BattleRole.Battle.BattleRecord[BattleRole];
				// Integer division rounds HP down to whole soldiers. Example: Hp 1234.7 with
				// OriginTroopHp 100 gives 1200. With OriginHp 2000, FightInjured = 8.
				var roundedCurHp = (int)BattleRole.Data[ERoleProperty.Hp] / record.OriginTroopHp * record.OriginTroopHp; //火炮连续攻击的情况下，血量只剩1左右的时候残血处理会出现溢出，因此要做一次整除
				// If rounded MaxHp is 1500 and OriginMaxHp is 2000, LossTroopNum = 5, so
				// InjuredTroopNum = 8 - 5 = 3. OriginTroopHp must be nonzero.
				var roundedMaxHp = (int)BattleRole.Data[ERoleProperty.MaxHp] / record.OriginTroopHp * record.OriginTroopHp;
				record.FightInjured = (record.OriginHp - roundedCurHp) / record.OriginTroopHp;
				record.LossTroopNum = (record.OriginMaxHp - roundedMaxHp) / record.OriginTroopHp;
				record.InjuredTroopNum = record.FightInjured - record.LossTroopNum;
			}
		}

		private void OnSkillCast(object[] args)
		{
			
		}

		private void OnSkillEnd(object[] args)
		{
			
		}

		/// <summary>
		/// Only non-troop roles react. The chief's "ma" child or the ordnance's "root" moves to the
		/// postEffect layer for args[0] seconds, then back to Default.
		/// </summary>
		private void OnSkillHit(object[] args)
		{
			if (BattleRole.Data.BattleRoleType == EBattleRoleType.Troop)
			{
				return;
			}

			var liveTime = (float)args[0];
			Transform model = View.transform;
			if (View is ModelChiefView)
			{
				model = View.transform.Find("ma");
			}
			if (View is OrdnanceView)
			{
				model = View.transform.Find("root");
			}
			model.SetLayer(LayerMask.NameToLayer("postEffect"), LayerMask.NameToLayer("GlobalProjectorLayer"));
			_bm.AddBattleTimer(liveTime, () =>
			{
				model.SetLayer(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("GlobalProjectorLayer"));
			});
		}

		/// <summary>
		/// Each property with a positive delta shows an up indicator, and each with a negative
		/// delta shows a down indicator; zero shows nothing. BuffDeltaValues must be at least as
		/// long as Properties.
		/// </summary>
		private void OnBuffed(object[] args)
		{
			var buffEffect = (BuffEffect)args[0];
			for (int i = 0; i < buffEffect.Properties.Length; ++i)
			{
				if (buffEffect.BuffDeltaValues[i] > 0)
				{
					_leaseStateEffect(buffEffect.Properties[i], true);
				}
				else if (buffEffect.BuffDeltaValues[i] < 0)
				{
					_leaseStateEffect(buffEffect.Properties[i], false);
				}
			}
		}

		/// <summary>
		/// Only chief model views show dodge tips. The pooled tip gets an HpTipView if it lacks
		/// one, and its destroy callback clears the value and returns the tip to "defaultPool".
		/// </summary>
		private void OnDodge(object[] args)
		{
			if (View is ModelChiefView)
			{
				YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool("TSUprefabs/FloatingHPTip", obj => {
				var v = (obj as FResourceRefKeeper).gameObject;
				var ht = v.GetComponent<HpTipView>();
				if (ht == null)
				{
					ht = v.AddComponent<HpTipView>();
				}

					ht.HpTipType = EHpTipType.Dodge;
				ht.DestroyCallBack = () =>
				{
					ht.TipValue = 0;

					YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.PutInPool(obj as FResourceRefKeeper, "defaultPool");
				};
				
				
					ApplyHpTip(v, ht);
				});
			}
		}

		/// <summary>
		/// Same pooled-tip flow as OnDodge, but with the total-avoidance tip type.
		/// </summary>
		private void OnTotalAvoidence(object[] args)
		{
			if (View is ModelChiefView)
			{
				YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool("TSUprefabs/FloatingHPTip", obj => {
				var v = (obj as FResourceRefKeeper).gameObject;
				var ht = v.GetComponent<HpTipView>();
				if (ht == null)
				{
					ht = v.AddComponent<HpTipView>();
				}

					ht.HpTipType = EHpTipType.TotalAvoidence;
				ht.DestroyCallBack = () =>
				{
					ht.TipValue = 0;

					YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.PutInPool(obj as FResourceRefKeeper, "defaultPool");
				};
				
					ApplyHpTip(v, ht);
				});
			}
		}

		/// <summary>
		/// Args are target, DamageEffect, damage, raw damage and crit flag. Damage from a bullet is
		/// credited to the bullet's root caster.
		/// </summary>
		private void OnDamaged(object[] args)
		{
			var role = (BattleRole) args[0];
			var effect = (DamageEffect) args[1];
			var damage = (int) args[2];
			var rawDamage = (int) args[3];
			var caster = (BattleRole)effect.Caster;
			if (caster is Bullet)
			{
				caster = (caster as Bullet).RootCaster;
			}

			// Records, troop refresh, sound and tips happen only when a chief deals damage to a
			// non-troop role.
			if (caster.Data.BattleRoleType == EBattleRoleType.Chief && role.Data.BattleRoleType != EBattleRoleType.Troop)
			{
				if (caster.Battle.BattleRecord.ContainsKey(caster))
				{
					// Normal attacks add to AttackDamage, strength and intellect skills add to
					// SkillDamage, and other attack types add to neither.
					if (effect.AttackType == EAttackType.Attack)
					{
						caster.Battle.BattleRecord[caster].AttackDamage += damage;
					}
					else if (caster.Battle.BattleRecord.ContainsKey(caster))
					{
						if (effect.AttackType == EAttackType.StrengthSkill || effect.AttackType == EAttackType.IntellectSkill)
						{
							caster.Battle.BattleRecord[caster].SkillDamage += damage;
						}
					}
				}

				if (role.Battle.BattleRecord.ContainsKey(role))
				{
					role.Battle.BattleRecord[role].AffectedDamage += damage;
				}

				// Picks how soldiers die. The stratagem casters always count as skill deaths, wall
				// attacks as ordnance deaths, skills as skill deaths, and everything else as the
				// default attack death.
				if (caster != BattleRole.Battle.ThirtySixStratagems.Caster && caster != BattleRole.Battle.ThirtySixStratagems2.Caster)
				{
					if (effect.AttackType == EAttackType.Attack && caster.Data.PosType == ERolePosType.Wall)
					{
						RefreshTroops(ETroopDeath.Ordnance);
					}
					else if (effect.AttackType == EAttackType.StrengthSkill || effect.AttackType == EAttackType.IntellectSkill)
					{
						RefreshTroops(ETroopDeath.Skill);
					}
					else
					{
						RefreshTroops();
					}
				}
				else
				{
					RefreshTroops(ETroopDeath.Skill);
				}

				// Instant effects show at once. Effects with a duration stagger the hit sound and
				// number by a random 0–0.4 s.
				var isCrit = (bool) args[4];
				var delay = effect.Duration == 0
					? 0
					: UnityEngine.Random.Range(0f, 0.4f);
				if (View is ModelChiefView)
				{
					if (delay > 0)
					{
						_bm.AddBattleTimer(delay, () =>
						{
							// The integer Random.Range excludes its upper bound, so the sound ID
							// is 901–907.
							GameAudioManager.Inst.PlaySoundWithConfigID(900 + UnityEngine.Random.Range(1, 8));
						});
					}
					else
					{
						GameAudioManager.Inst.PlaySoundWithConfigID(900 + UnityEngine.Random.Range(1, 8));
					}
				}


				// Plain non-crit attacks from ordinary casters play the sound but show no floating
				// number.
				if (effect.AttackType == EAttackType.Attack && !isCrit && caster != BattleRole.Battle.ThirtySixStratagems.Caster && caster != BattleRole.Battle.ThirtySixStratagems2.Caster)
				{
					return;
				}
				YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool("TSUprefabs/FloatingHPTip", obj => {
				var v = (obj as FResourceRefKeeper).gameObject;
				var ht = v.GetComponent<HpTipView>();
				if (ht == null)
				{
					ht = v.AddComponent<HpTipView>();
				}

				// Tip style follows attack type and crit. A skill with DamageFactor 2 uses the
				// fire variants, and the stratagem casters always get the Skill tip.
				if (caster != BattleRole.Battle.ThirtySixStratagems.Caster && caster != BattleRole.Battle.ThirtySixStratagems2.Caster)
				{
					if (effect.AttackType == EAttackType.Attack)
					{
						ht.HpTipType = isCrit
							? EHpTipType.Critical
							: EHpTipType.Normal;
					}
					else if (effect.AttackType == EAttackType.StrengthSkill || effect.AttackType == EAttackType.IntellectSkill)
					{
						if (effect.DamageFactor == 2) //火攻
						{
							ht.HpTipType = isCrit
								? EHpTipType.CritFireDamageSkill
								: EHpTipType.FireDamageSkill;
						}
						else
						{
							ht.HpTipType = isCrit
								? EHpTipType.CritDamageSkill
								: EHpTipType.DamageSkill;
						}
					}
				}
				else
				{
					ht.HpTipType = EHpTipType.Skill;
				}
				

				ht.TipValue = damage;
				ht.DestroyCallBack = () =>
				{
					ht.TipValue = 0;

					YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.PutInPool(obj as FResourceRefKeeper, "defaultPool");
				};
				
					// Uses the same delay as the hit sound, so the number and sound line up.
					ApplyHpTip(v, ht, delay);
				});
			}
		}

		/// <summary>
		/// Args are target, effect and heal amount. The bullet root caster and the
		/// chief-to-non-troop filter work as in OnDamaged.
		/// </summary>
		private void OnHealed(object[] args)
		{
			var role = (BattleRole) args[0];
			var effect = (Effect) args[1];
			var heal = (int) args[2];
			var caster = (BattleRole)effect.Caster;
			if (caster is Bullet)
			{
				caster = (caster as Bullet).RootCaster;
			}

			if (caster.Data.BattleRoleType == EBattleRoleType.Chief && role.Data.BattleRoleType != EBattleRoleType.Troop)
			{
				if (role.Battle.BattleRecord.ContainsKey(role))
				{
					role.Battle.BattleRecord[role].RecoverNum += heal;
				}

				// Healing can raise the HP ratio, so RefreshTroops may revive soldiers here.
				RefreshTroops();

				YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool("TSUprefabs/FloatingHPTip", obj => {
				var v = (obj as FResourceRefKeeper).gameObject;
				var ht = v.GetComponent<HpTipView>();
				if (ht == null)
				{
					ht = v.AddComponent<HpTipView>();
				}

					ht.HpTipType = EHpTipType.Heal;
				ht.TipValue = heal;
				ht.DestroyCallBack = () =>
				{
					ht.TipValue = 0;

					YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.PutInPool(obj as FResourceRefKeeper, "defaultPool");
				};
				
				ApplyHpTip(v, ht, effect.Duration == 0
							? 0
							: UnityEngine.Random.Range(0f, 0.4f));
				});
			}
		}


		

		/// <summary>
		/// Args[1] carries the ShieldEffect. The break effect is parented to the view so it follows
		/// the role.
		/// </summary>
		private void OnShieldBreak(object[] args)
		{
			var shieldEffect = (ShieldEffect)args[1];
			if (!string.IsNullOrEmpty(shieldEffect.ShieldBreakEffect))
			{
				var ef = View.PlayEffect(shieldEffect.ShieldBreakEffect);
				ef.transform.SetParent(View.transform);
				_battleEffectOffset.DisposeOffset(shieldEffect.ShieldBreakEffect, ef.transform);
			}
		}

		private void OnBehaviorEnd(object[] args)
		{
			var behavior = args[1] as Behavior;
			if (behavior is BattleBehavior)
			{
				var battleBehavior = (BattleBehavior)behavior;
			}
		}
		
		/// <summary>
		/// Plays the end effect on the view. If a looping effect was cached for this effect, it is
		/// then faded out and disposed.
		/// </summary>
		private void OnEffectEnd(object[] args)
		{
			var effect = args[1] as Effect;
			if (effect is BattleEffect)
			{
				var battleEffect = (BattleEffect)effect;
				if (!string.IsNullOrEmpty(battleEffect.EndEffect))
				{
					var ef = View.PlayEffect(battleEffect.EndEffect);
					ef.transform.SetParent(View.transform);
					_battleEffectOffset.DisposeOffset(battleEffect.EndEffect, ef.transform);
				}

				GameObject cache = null;
				if (!string.IsNullOrEmpty(battleEffect.ContinuedEffect) && _effectCache.TryGetValue(effect, out cache) && cache != null)
				{
					var fadeOut = cache.GetComponentInChildren<EffectFadeOut>();

					// Disposal and cache removal run only after the fade finishes. Until then, the
					// entry stays in _effectCache.
					Action destroy = () =>
					{
						_battleEffectOffset.RemoveOffset(battleEffect.ContinuedEffect);
						ObjectView.DisposeEffect(cache);
						_effectCache.Remove(effect);
					};

					if (fadeOut != null)
					{
						fadeOut.PlayFadeOut(destroy);
					}
					else
					{
						destroy();
					}
				}
			}
		}

		/// <summary>
		/// Args are the affected role and the effect. The effect sets up start, looping, floating,
		/// rage, repel and camera-shake visuals.
		/// </summary>
		private void OnEffectStart(object[] args)
		{
			var effect = args[1] as Effect;
			var role = args[0] as BattleRole;

			// Effects cast by a chief mirror role, directly or through its bullets, are skipped so
			// the visuals are not doubled. Effects from non-chief mirrors are not filtered.
			if (effect.Caster is Bullet && (effect.Caster as Bullet).RootCaster == MirrorRole &&
			    (effect.Caster as Bullet).RootCaster.Data.BattleRoleType == EBattleRoleType.Chief)
			{
				return;
			}
			if (effect.Caster == MirrorRole && effect.Caster.Data.BattleRoleType == EBattleRoleType.Chief)
			{
				return;
			}

			if (effect is BattleEffect)
			{
				var battleEffect = (BattleEffect)effect;
				if (!string.IsNullOrEmpty(battleEffect.StartEffect))
				{
					// The start effect is placed at the view but not parented to it, so it stays
					// where it spawned.
					var ef = View.PlayEffect(battleEffect.StartEffect);
					ef.transform.position = View.transform.position;
					ef.transform.rotation = View.transform.rotation;
					_battleEffectOffset.DisposeOffset(battleEffect.StartEffect, ef.transform);
				}

				if (!string.IsNullOrEmpty(battleEffect.ContinuedEffect))
				{
					// The load callback destroys the object if the role's battle is no longer the
					// current one. Otherwise it sets SurvivalTime to 999 so the effect lasts until
					// OnEffectEnd disposes it.
					var cache = View.PlayEffect(battleEffect.ContinuedEffect, (obj) =>
					{
						if (obj == null)
						{
							return;
						}

						if (role.Battle != _bm.Battle)
						{
							UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
							return;
						}

						var go = (obj as FResourceRefKeeper).gameObject;
						var effectDes = go.GetComponent<EffectDescript>();
						effectDes.SurvivalTime = 999;
					});
					cache.transform.SetParent(View.transform);
					_effectCache.Add(effect, cache);
					_battleEffectOffset.DisposeOffset(battleEffect.ContinuedEffect, cache.transform);
					_battleEffectOffset.AddOffset(battleEffect.ContinuedEffect);
				}

				if (effect is FloatingEffect)
				{
					//屍体不浮空
					if ((View as RoleView).Config.modelType != 2)
					{
						var floatingEffect = (FloatingEffect)effect;
						Physics.SetVerticalSpeed(floatingEffect.FloatingValue);
					}
				}

				// A nonzero rage change shows an up or down indicator for Rage.
				if (effect is RageEffect && (effect as RageEffect).RageValue != 0)
				{
					_leaseStateEffect(ERoleProperty.Rage, (effect as RageEffect).RageValue > 0);
				}

				// On a repel, each soldier is launched upward at speed 5–14 and tweened 5–14 units
				// behind its facing over 1 s. The integer Range excludes 15.
				if (effect is DamageEffect && (effect as DamageEffect).IsRepelled)
				{
					var allTroop = Troops.ToArray();
					for (int i = 0; i < allTroop.Length; ++i)
					{
						_bm.GetXiaoBingView(allTroop[i]).GetController<BattleRoleController>().Physics.SetVerticalSpeed(UnityEngine.Random.Range(5, 15));
						// The index is copied so each tween closure keeps its own soldier.
						var index = i;
						DOTween.To(() => allTroop[index].Position.ToVector2U(), (v2) => allTroop[index].Position = new YKVector2d(v2.x, v2.y),
							allTroop[index].Position.ToVector2U()+ BattleUtils.PositionOffsetAdd(allTroop[index].Direction.Inversed, new YKVector2d(0, UnityEngine.Random.Range(5, 15))).ToVector2U(), 1);
					}
				}

				if (effect is CameraShakeEffect)
				{
					var shakeEffect = (CameraShakeEffect) effect;
					// The camera shakes for the effect's duration with the configured amplitude
					// and interval.
					_bm.ShakeCamera(effect.Duration, shakeEffect.Amplitude.ToVector2U(), shakeEffect.ShakeInterval);
				}
			}
		}

		private void OnBehaviorStart(object[] args)
		{
			var behavior = args[1] as Behavior;
			var role = args[0] as BattleRole;
			// Battle behaviors started by the mirror role are ignored, so the chief's visuals do
			// not run twice.
			if (MirrorRole != null && behavior is BattleBehavior && role == MirrorRole)
			{
				return;
			}

			//远程
			if (role.Data.BattleRoleType == EBattleRoleType.Chief && role.Data.ArmsType == EArmsType.Archer && role.BattleBehaviors.ContainsKey(EBehaviorType.Attack) && behavior == role.BattleBehaviors[EBehaviorType.Attack])
			{
				// When an archer chief starts its attack, each soldier fires 0.1 s later plus a
				// random 0.1–0.2 s. Soldier 0 fires a tracking bullet skill, with second argument
				// 1 if more than four soldiers remain, else 2. The others briefly enable their
				// attack, run it and disable it again.
				_bm.AddBattleTimer(0.1f, () =>
				{
					var troopRoles = Troops.ToArray();
					for (int i = 0; i < troopRoles.Length; ++i)
					{
						var index = i;
						_bm.AddBattleTimer(UnityEngine.Random.Range(0.1f, 0.2f), () =>
						{
							//半连射判定
							if (index == 0)
							{
								var bullet = DemoUtils.CreateTrackBulletSkill(((BattleBehavior)troopRoles[index].BattleBehaviors[EBehaviorType.Attack]).ID, troopRoles.Length > 4 ? 1 : 2);
								troopRoles[index].DoBehavior(bullet);
							}
							else
							{
								((BattleBehavior)troopRoles[index].BattleBehaviors[EBehaviorType.Attack]).Enable = true;
								troopRoles[index].DoBehavior(troopRoles[index].BattleBehaviors[EBehaviorType.Attack]);
								((BattleBehavior)troopRoles[index].BattleBehaviors[EBehaviorType.Attack]).Enable = false;
							}
						});
					}
					// The static flag lets only one volley sound play per 1.1 s across all
					// controllers.
					if (!_rangeSound)
					{
						_rangeSound = true;
						GameAudioManager.Inst.PlaySoundWithConfigID(37);
						_bm.AddBattleTimer(1.1f, () =>
						{
							_rangeSound = false;
						});
					}
				});
			}

			if (behavior is IdleBehavior)
			{
				// Chiefs not on a wall or tower use "idle_01", and all others use "idle". Ordnance
				// plays at speed 1 and others at 0.5, each from a random phase.
				View.PlayAnimtation(
					BattleRole.Data.BattleRoleType == EBattleRoleType.Chief && BattleRole.Data.PosType != ERolePosType.Wall && BattleRole.Data.PosType != ERolePosType.Tower
						? "idle_01"
						: "idle"
					, WrapMode.Loop, View is OrdnanceView ? 1f: 0.5f, UnityEngine.Random.Range(0f,1f));
			}

			if (behavior is MoveBehavior)
			{
				// Run speed scales with MoveSpeed / 15, so MoveSpeed 30 plays at 2×. Ordnance
				// always plays at 1×.
				View.PlayAnimtation("run"
					, WrapMode.Loop, View is OrdnanceView ? 1f : (float) BattleRole.Data[ERoleProperty.MoveSpeed] / 15f, UnityEngine.Random.Range(0f, 1f));
			}

			if (behavior is AttackBehavior)
			{
				View.PlayAnimtation("attack"
					, WrapMode.Once, 0.7f);
			}

			if (behavior is StiffBehavior)
			{
				// Playback speed is 0.5 / duration, so a 0.25 s stiffness plays at 2×.
				View.PlayAnimtation(_roleView.Config.beHitAnim, WrapMode.Once, 0.5f / (float)behavior.Duration);
			}

			if (behavior is DeathBehavior)
			{
				// Marks the role dead, so OnFixedUpdate hides the view at battle end if the fade
				// timer has not done it.
				_isDispose = true;
				if (MirrorRole != null)
				{
					// A dying chief zeroes the mirror's HP and kills every soldier, emptying
					// Troops without moving the soldiers to _deathTroops.
					MirrorRole.Data[ERoleProperty.Hp] = 0;
					var troopCount = Troops.Count;
					for (int i = 0; i < troopCount; ++i)
					{
						Troops.Dequeue().Data[ERoleProperty.Hp] = 0;
					}
				}

				// Soldier views launch and spin using the death style their chief tagged them
				// with.
				if (View is AnimSpriteView)
				{
					ApplyTroopDeath();
				}

				if (View is FortressView)
				{
					(View as FortressView).SetStatus(2);
				}

				if (View is OrdnanceView)
				{
					(View as OrdnanceView).SetComplete(false);
				}
				if (View is ModelChiefView)
				{
					View.PlayAnimtation(_roleView.Config.deathAnim, WrapMode.Once, 0.7f);
					// Counts living same-camp vanguard and middle roles. If none remain, IsBack is
					// false and this is the last defender index, the death voice waits 0.2 s;
					// otherwise it plays at once. Sex 1 uses sound 50, and others get 51–53.
					var troopRoles = _bm.Battle.Scene.Query<BattleRole>(null, r => !r.CheckDeath()
					                                                           && r.Camp == role.Camp
					                                                           && (r.Data.PosType == ERolePosType.Vanguard || r.Data.PosType == ERolePosType.Middle), 1u, true)
					                        .Count;
					if (troopRoles == 0 && !_bm.IsBack && _bm.Battle.BattleIndex == _bm.Battle.Defensers.Count - 1)
					{
						_bm.AddBattleTimer(0.2f, () =>
						{
							GameAudioManager.Inst.PlaySoundWithConfigID(_roleView.Config.sex == 1 ? 50 : 50+UnityEngine.Random.Range(1,4));
						});
					}
					else
					{
						GameAudioManager.Inst.PlaySoundWithConfigID(_roleView.Config.sex == 1 ? 50 : 50+UnityEngine.Random.Range(1,4));
					}
				}
			}

			if (behavior is BattleBehavior)
			{
				var battleBehavior = (BattleBehavior) behavior;
				// When a camp-0 vanguard or middle chief starts its super skill and no close-up is
				// running, the model is highlighted, the scene darkens and the camera focuses on
				// it. FocusTime later, the close-up ends and the shared flag clears.
				if (role.BattleBehaviors.ContainsKey(EBehaviorType.SuperSkill) && battleBehavior == role.BattleBehaviors[EBehaviorType.SuperSkill])
				{
					if (role.Data.PosType == ERolePosType.Vanguard || role.Data.PosType == ERolePosType.Middle)
					{
						if (role.Camp == 0 && !_isLookAt)
						{
							View.transform.Find("ma").SetLayer(LayerMask.NameToLayer("postEffect"), LayerMask.NameToLayer("GlobalProjectorLayer"));
							_bm.DarkOcclusion(0.2f, battleBehavior.FocusTime, 0.2f);
							_bm.LookAtDialogueStart();
							_bm.LookAtDialogueChange(_roleView, () => {
								_bm.AddBattleTimer(battleBehavior.FocusTime, () => {
									View.transform.Find("ma").SetLayer(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("GlobalProjectorLayer"));
									_bm.LookAtDialogueEnd(0.2f, () => {
										_isLookAt = false;
									});
								});
							}, 0.2f);
							// The flag is set right after scheduling, so a second super skill in
							// the same frame skips its close-up.
							_isLookAt = true;
						}
					}
				}
				if (!string.IsNullOrEmpty(battleBehavior.BehaviorAnim))
				{
					View.PlayAnimtation(battleBehavior.BehaviorAnim, WrapMode.Once);
				}

				// Each effect i plays at EffectTimes[i] seconds, so EffectTimes must be at least
				// as long. The effect is skipped if the role is dead by then.
				if (battleBehavior.BehaviorEffect != null && battleBehavior.BehaviorEffect.Length > 0)
				{
					for (int i = 0; i < battleBehavior.BehaviorEffect.Length; ++i)
					{
						var index = i;
						_bm.AddBattleTimer(battleBehavior.EffectTimes[index], () =>
						{
							if (!BattleRole.CheckDeath())
							{
								var ef = View.PlayEffect(battleBehavior.BehaviorEffect[index]);
								ef.transform.position = View.transform.position;
								ef.transform.rotation = View.transform.rotation;
							}
						});
					}
				}

				// Each army effect fires per soldier at ArmyDelayTime plus a random 0–0.3 s. Only
				// soldier 0 shows the visual, and each vanguard soldier fires a tracking bullet
				// skill per effect.
				if (battleBehavior.ArmyEffect != null && battleBehavior.ArmyEffect.Length > 0 && role.Data.BattleRoleType == EBattleRoleType.Chief)
				{
					var allTroop = Troops.ToArray();
					for (int j = 0; j < allTroop.Length; ++j)
					{
						var index = j;
						//特效
						for (int i = 0; i < battleBehavior.ArmyEffect.Length; ++i)
						{
							var index1 = i;
							_bm.AddBattleTimer(battleBehavior.ArmyDelayTime[index1] + UnityEngine.Random.Range(0f, 0.3f), () =>
							{
								if(!BattleRole.CheckDeath())
								{
								if (index == 0)
								{
									var ef = _bm.GetXiaoBingView(allTroop[index]).PlayEffect(battleBehavior.ArmyEffect[index1]);
									ef.transform.position = _bm.GetXiaoBingView(allTroop[index]).transform.position;
									ef.transform.rotation = _bm.GetXiaoBingView(allTroop[index]).transform.rotation;
								}
								if (allTroop[index].Data.PosType == ERolePosType.Vanguard)
								{
									allTroop[index].DoBehavior(DemoUtils.CreateTrackBulletSkill(((BattleBehavior) allTroop[index].BattleBehaviors[EBehaviorType.Attack]).ID, 0));
								}
								}
							});
						}
					}
				}

				//攻击瞬间音效
				if (battleBehavior.AudioId != 0)
				{
					// The attack sound plays after AudioDelayTime; an AudioId of 0 means no sound.
					_bm.AddBattleTimer(battleBehavior.AudioDelayTime, () =>
					{
						GameAudioManager.Inst.PlaySoundWithConfigID(battleBehavior.AudioId);
					});
				}
			}
		}

		/// <summary>
		/// Attaches the tip as floating UI on this view when the camera exists. It counts tips
		/// shown within targetFrameRate/2 frames so ApplyValue can stack them. At 60 fps, tips at
		/// frames 100, 110 and 120 get counts 0, 1 and 2.
		/// </summary>
		private void ApplyHpTip(GameObject v, HpTipView ht, float random = 0)
		{
			var camera = _bm.GameCamera.GetComponent<UnityEngine.Camera>();
			if (camera != null)
			{
				YKApplication.Instance.GetManager<AorUIManager>().AddFloatingUiItem(this.View.transform, v.GetComponent<RectTransform>(), camera, false);
			}

			if (!v.activeInHierarchy)
			{
				v.SetActive(true);
			}

			
			// With Unity's default targetFrameRate of -1, integer division gives a 0-frame window,
			// so the count always resets to 0.
			if (Time.frameCount - _lastHpTipFrame < (Application.targetFrameRate / 2))
			{
				_lastHpTipCount++;
			}
			else
			{
				_lastHpTipCount = 0;
			}
			ht.ApplyValue(_bm, _lastHpTipCount, random);

			_lastHpTipFrame = Time.frameCount;
		}

		private int _lastHpTipFrame = 0;
		private int _lastHpTipCount = 0;

		/// <summary>
		/// Same stacking window as the tip counter, but for buff indicators. It is kept separately
		/// so tips and buffs stack independently.
		/// </summary>
		private int _lastBuffFrame = 0;
		private int _lastBuffCount = 0;

		/// <summary>
		/// Computes the stacking offset before the asynchronous load, so each indicator keeps the
		/// offset it had when it was requested.
		/// </summary>
		private void _leaseStateEffect(ERoleProperty state, bool isUp)
		{
			
			if (Time.frameCount - _lastBuffFrame < (Application.targetFrameRate / 2))
			{
				_lastBuffCount++;
			}
			else
			{
				_lastBuffCount = 0;
			}
			
			_lastBuffFrame = Time.frameCount;
			var offset = _lastBuffCount;
			string path;
			if (isUp)
			{
				// The indicator's path comes from the config entry keyed by the property's integer
				// value. An empty path shows nothing.
				path = ConfigManager.Instance.GetConfigFromDic<BuffFloatingUIConfig>((int) state).UpPath;
			}
			else
			{
				path = ConfigManager.Instance.GetConfigFromDic<BuffFloatingUIConfig>((int) state).DownPath;
			}
			if (!string.IsNullOrEmpty(path))
			{
				YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool("Effect/Ui_effect/buffFloating_effect/zhuangtai_effect", obj =>
				{
					if (obj == null)
					{
						return;
					}
					if (this == null)
					{
						UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
						return;
					}
					var v = (obj as FResourceRefKeeper).gameObject;
					var bfv = v.GetComponent<BuffFloatingView>();
					// The pooled indicator receives the manager, effect path, this view and its
					// stacking offset.
					bfv.LeaseStateEffect(_bm, path, View, offset);
				});
			}
		}

		/// <summary>
		/// The melee loop plays during the Fight and Skill states, and the march loop during Run.
		/// Both require the battle to be unpaused, not passed, not ended and not in debug;
		/// otherwise they are muted and paused. The first qualifying call only creates the source
		/// and starts loading, so playback begins on a later call.
		/// </summary>
		private void _audioCheck()
		{
			if (!_bm.Pause && !_bm.IsPass && !_bm.Battle.IsEnd && !_bm.Battle.isDebug)
			{
				if (_bm.Battle.State == EBattleState.Fight || _bm.Battle.State == EBattleState.Skill)
				{
					// A destroyed AudioSource compares equal to null in Unity, so a source lost
					// with its game object is created again here.
					if (_fightSource == null)
					{
						_fightSource = _bm.gameObject.AddComponent<AudioSource>();
						YKApplication.Instance.GetManager<AudioManager>().AddToSelfCrlAudioSource(_fightSource);
						YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Audio/Battle/Melee", obj =>
						{
							if (obj == null)
							{
								return;
							}
							if (this == null)
							{
								UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
								return;
							}
							var resourceRef = obj as FResourceRef;
							var clip = resourceRef.Asset as AudioClip;
							_fightResourceRef = resourceRef;
							_fightSource.clip = clip;
						});
					}
					else
					{
						if (!_fightSource.isPlaying)
						{
							// Restores the clip from the kept resource if the source's clip was
							// cleared.
							if (_fightSource.clip == null && _fightResourceRef != null)
							{
								_fightSource.clip = _fightResourceRef.Asset as AudioClip;
							}
							_fightSource.mute = false;
							_fightSource.Play();
						}
					}
				}
				else
				{
					if (_fightSource != null)
					{
						_fightSource.mute = true;
						_fightSource.Pause();
					}
				}

			}
			else
			{
				if (_fightSource != null)
				{
					_fightSource.mute = true;
					_fightSource.Pause();
				}
			}
			

			if (!_bm.Pause && !_bm.IsPass && !_bm.Battle.IsEnd && !_bm.Battle.isDebug && _bm.Battle.State == EBattleState.Run)
			{
				if (_marchSource == null)
				{
					_marchSource = _bm.gameObject.AddComponent<AudioSource>();
					YKApplication.Instance.GetManager<AudioManager>().AddToSelfCrlAudioSource(_marchSource);
					YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Audio/Battle/TroopMarch", obj =>
					{
						if (obj == null)
						{
							return;
						}
						if (this == null)
						{
							UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
							return;
						}
						var resourceRef = obj as FResourceRef;
						var clip = resourceRef.Asset as AudioClip;
						_marchResourceRef = resourceRef;
						_marchSource.clip = clip;
					});
				}
				else
				{
					if (!_marchSource.isPlaying)
					{
						if (_marchSource.clip == null && _marchResourceRef != null)
						{
							_marchSource.clip = _marchResourceRef.Asset as AudioClip;
						}
						_marchSource.mute = false;
						_marchSource.Play();
					}
				}
			}
			else
			{
				if (_marchSource != null)
				{
					_marchSource.mute = true;
					_marchSource.Pause();
				}
			}
		}

		/// <summary>
		/// 刷新兵死亡
		/// </summary>
		private void RefreshTroops(ETroopDeath eTroopDeath = ETroopDeath.Attack)
		{
			// Only vanguard and middle roles manage soldiers, and nothing changes while the role
			// is in its RoundStart status.
			if (BattleRole.Data.PosType != ERolePosType.Vanguard && BattleRole.Data.PosType != ERolePosType.Middle)
			{
				return;
			}

			if (BattleRole.StatusCheck(EAvatarStatus.RoundStart))
			{
				return;
			}

			// Target soldier count is ceil(HP ratio × 12), or × 8 for ordnance. Examples: 550/1000
			// × 12 = 6.6 gives 7, any HP above zero keeps at least 1, and 0 HP gives 0.
			var updateTroopNum = Mathf.CeilToInt((float) (_battleRole.Data[ERoleProperty.Hp] / _battleRole.Data[ERoleProperty.MaxHp]) * (_battleRole.Data.ArmsType == EArmsType.Ordnance ? 8 : 12));
			// Revives the oldest dead soldiers near the mirror role. Dequeue throws if
			// _deathTroops holds fewer than the shortfall. Non-archers head near the mirror's AI
			// destination; archers take slot i behind the mirror.
			if (updateTroopNum > Troops.Count)
			{
				var reviveCount = updateTroopNum - Troops.Count;
				for (int i = 0; i < reviveCount; ++i)
				{
					var id = _deathTroops.Dequeue();
					_bm.ReBirthXiaoBing(id, MirrorRole.Position + PositionOffsetAdd(MirrorRole.Direction, new YKVector2d(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-3, -6))));
					if (BattleRole.Data.ArmsType != EArmsType.Archer)
					{
						(id.AI as BattleAI).SetDestination((MirrorRole.AI as BattleAI).Destination + PositionOffsetAdd(MirrorRole.Direction, new YKVector2d(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-3, -6))));
					}
					else
					{
						(id.AI as BattleAI).SetDestination(MirrorRole.Position + PositionOffsetAdd(MirrorRole.Direction.Inversed, _archerFightPoints[i]));
						(id.AI as BattleAI).OnAdvanceDecisionDone();
					}
					Troops.Enqueue(id);
				}
			}
			else if (updateTroopNum < Troops.Count)
			{
				// Kills the oldest soldiers first, zeroes their HP and tags their controllers with
				// the death style. They are then queued for later revival.
				var deathCount = Troops.Count - updateTroopNum;
				for (int i = 0; i < deathCount; ++i)
				{
					var id = Troops.Dequeue();
					id.Data[ERoleProperty.Hp] = 0;
					var xiaoBingLogic = _bm.GetXiaoBingView(id);
					var xiaoBingController = xiaoBingLogic.GetController<BattleRoleController>();
					xiaoBingController._troopDeath = eTroopDeath;
					_deathTroops.Enqueue(id);
				}
			}
		}

		/// <summary>
		/// 播放兵的死亡方式
		/// </summary>
		private void ApplyTroopDeath()
		{
			// Plays the death animation and sound 83–86. The style then sets the launch: Skill
			// gives vertical 5–12 and backward 2–8, while Ordnance and Attack give 7–19 and 5–14.
			View.PlayAnimtation(_roleView.Config.deathAnim, WrapMode.Once, 0.7f);
			GameAudioManager.Inst.PlaySoundWithConfigID(82+UnityEngine.Random.Range(1,5));
			switch (_troopDeath)
			{
				case ETroopDeath.Skill:
				{
					(View as RoleView).SetRunEffectVisible(false);
					_physics.SetVerticalSpeed(UnityEngine.Random.Range(5, 13));
					_physics.SetHorizontalSpeed(UnityEngine.Random.Range(2, 9), _battleRole.Direction.Inversed.ToVector2U());
					//控制转速
					_deathRotSpeed = UnityEngine.Random.Range(600f, 1500f) * Math.Sign(UnityEngine.Random.Range(-1f, 1f));
					break;
				}
				case ETroopDeath.Ordnance:
				{
					(View as RoleView).SetRunEffectVisible(false);
					_physics.SetVerticalSpeed(UnityEngine.Random.Range(7, 20));
					_physics.SetHorizontalSpeed(UnityEngine.Random.Range(5, 15), _battleRole.Direction.Inversed.ToVector2U());
					//控制转速
					_deathRotSpeed = UnityEngine.Random.Range(600f, 1500f) * Math.Sign(UnityEngine.Random.Range(-1f, 1f));
					break;
				}
				case ETroopDeath.Attack:
				{
					(View as RoleView).SetRunEffectVisible(false);
					_physics.SetVerticalSpeed(UnityEngine.Random.Range(7, 20));
					_physics.SetHorizontalSpeed(UnityEngine.Random.Range(5, 15), _battleRole.Direction.Inversed.ToVector2U());
					//控制转速
					_deathRotSpeed = UnityEngine.Random.Range(600f, 1500f) * Math.Sign(UnityEngine.Random.Range(-1f, 1f));
					break;
				}
			}
		}
	}
}

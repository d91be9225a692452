/*
 * Draws a battle Bullet in the Unity scene and keeps it in step with the bullet's logic. Create
 * builds a GameObject under a shared root and plays the start and looping effects. It also
 * subscribes the view to the bullet's Hit and BulletDispose events. Each frame Update copies the
 * bullet's position and direction onto the transform, adding a parabolic height for
 * IParabolicMotion bullets. Hits redraw chain-bullet lines and drive the caster's animations, and
 * dispose plays the end effect, releases the looping effect and destroys the object.
 */
using YoukiaUnity.Misc;
using YoukiaUnity.View;
using YoukiaUnity;
using YoukiaUnity.App;
using UnityEngine;
using BattleSystem;
using YoukiaCore;
using System;

namespace Demo.Role.View
{
	public class BulletView : ObjectView
	{
		/// <summary>
		/// Created lazily in Create and shared as the parent of every bullet object made there; it
		/// is not reset here.
		/// </summary>
		public static GameObject _bulletRoot;
		private Bullet _bullet;
		private GameObject _bulletEffect;
		private BattleRole _lastTarget;
		/// <summary>
		/// World y at spawn, which is TrackBullet Offset[1] or 0. It is the parabola's start height
		/// and the fixed height for bullets that don't use a parabola.
		/// </summary>
		private float _startHeight;

		private BattleManager _bm = null;

		/// <summary>
		/// Falls back to the bullet's Caster until the first hit sets a target, so the first chain
		/// segment starts at the caster.
		/// </summary>
		protected BattleRole LastTarget
		{
			get { return _lastTarget ?? _bullet.Caster; }
			set { _lastTarget = value; }
		}

		public Bullet Bullet
		{
			get { return _bullet; }
		}

		public static BulletView Create(Bullet bullet)
		{
			if (_bulletRoot == null)
			{
				_bulletRoot = new GameObject("BulletManager");
			}

			GameObject bulletObj = new GameObject();
			bulletObj.name = bullet.RootCaster.Name + "_Bullet";
			// A TrackBullet spawns at its Offset[1] height and every other bullet spawns at height
			// 0.
			bulletObj.transform.position = bullet.Position.ToVector3U(bullet is TrackBullet ? (bullet as TrackBullet).Offset[1] : 0f);
			bulletObj.transform.forward = bullet.Direction.ToVector3U(0f);
			BulletView bulletView = bulletObj.AddComponent<BulletView>();
			bulletView._bullet = bullet;
			bulletView._startHeight = bulletObj.transform.position.y;
			// The view is destroyed only by the BulletDispose handler registered below, so it
			// lives until the bullet raises that event.
			bullet.AddEvent(Bullet.EBulletEvent.Hit, bulletView._onBulletHit);
			bulletObj.transform.SetParent(_bulletRoot.transform, true);

			//开始特效
			if (!string.IsNullOrEmpty(bullet.StartEffect))
			{
				Transform effTrans = bulletView.PlayEffect(bullet.StartEffect, null).transform;
				effTrans.position = bulletObj.transform.position;
				effTrans.rotation = bulletObj.transform.rotation;
			}

			//连续特效
			if (!string.IsNullOrEmpty(bullet.ContinueEffect))
			{
				// The looping effect is parented with its world position kept, so it follows the
				// bullet as Update moves it, and it is kept inactive while it is reparented.
				bulletView._bulletEffect = bulletView.PlayEffect(bullet.ContinueEffect, null);
				bulletView._bulletEffect.gameObject.SetActive(false);
				bulletView._bulletEffect.transform.SetParent(bulletObj.transform, true);
				bulletView._bulletEffect.gameObject.SetActive(true);
				if (bullet is BattleSystem.ChainBullet)
				{
					LineRenderer[] lr = bulletView._bulletEffect.GetComponentsInChildren<LineRenderer>();
					if (lr != null)
					{
						for (int i = 0; i < lr.Length; i++)
						{
							// Both vertices at the origin draw no visible line until the first hit
							// sets real end points.
							lr[i].SetVertexCount(2);
							lr[i].SetPosition(0, Vector3.zero);
							lr[i].SetPosition(1, Vector3.zero);
						}
					}
				}
			}

			bullet.AddEvent(EBulletEvent.BulletDispose, bulletView._Destroy);
			bulletView._bm = YKApplication.Instance.GetManager<BattleManager>();

			//处理连锁攻击动作
			if (bullet is ChainBullet && (bullet as ChainBullet).IsFollow)
			{
				// A following chain bullet makes the root caster run at its Move speed divided by
				// 7, so Speed 7 plays at rate 1.0, from a random start time.
				bulletView._bm.GetRoleView(bullet.RootCaster).PlayAnimtation("run", WrapMode.Loop, ((float)(bullet.RootCaster.BattleBehaviors[EBehaviorType.Move] as MoveBehavior).Speed / 7f), UnityEngine.Random.Range(0f, 1f));
			}
			return bulletView;
		}

		private void _onBulletHit(object[] args)
		{
			// args[1] is the role that was hit, and args[0] is not used here.
			BattleRole target = (BattleRole)args[1];

			//处理连锁攻击动作
			if (_bullet is BattleSystem.ChainBullet)
			{
				if (_bulletEffect != null)
				{
					BattleSystem.ChainBullet chainBullet = (BattleSystem.ChainBullet)_bullet;
					LineRenderer[] lr = _bulletEffect.GetComponentsInChildren<LineRenderer>();
					if (lr != null)
					{
						for (int i = 0; i < lr.Length; i++)
						{
							// Draws from the previous target, or the caster, to LockedTarget.
							// After the first hit, for example, the line runs from the caster to
							// LockedTarget, and LastTarget then becomes the hit role for the next
							// segment.
							lr[i].SetPosition(0, LastTarget.Position.ToVector3U(2));
							lr[i].SetPosition(1, chainBullet.LockedTarget.Position.ToVector3U(2));
						}
					}
					LastTarget = target;
				}
				// skill2 plays once at 0.7 speed, and after JumpInterval seconds the timer puts
				// the caster back into its run loop.
				_bm.GetRoleView(_bullet.RootCaster).PlayAnimtation("skill2", WrapMode.Once, 0.7f);
				TimerManager.AddTimer((float)(_bullet as BattleSystem.ChainBullet).JumpInterval, () =>
				{
					_bm.GetRoleView(_bullet.RootCaster).PlayAnimtation("run", WrapMode.Loop, (float)( _bullet.RootCaster.BattleBehaviors[EBehaviorType.Move] as MoveBehavior).Speed / 7f, UnityEngine.Random.Range(0f, 1f));
				});
			}
		}

		private void _Destroy(object[] args)
		{

			// A wall caster's sound is picked by whether its config name contains one of two
			// localized strings, and a name that matches both plays both sounds.
			if (_bullet.RootCaster.Data.PosType == ERolePosType.Wall)
			{
				if (_bm.GetRoleView(_bullet.RootCaster).Config.name.Contains(Lang.get("OrdnanceView_1")))
				{
					GameAudioManager.Inst.PlaySoundWithConfigID(77L);
				}
				if (_bm.GetRoleView(_bullet.RootCaster).Config.name.Contains(Lang.get("OrdnanceView_2")))
				{
					GameAudioManager.Inst.PlaySoundWithConfigID(71L);
				}
			}


			//结束特效
			if (!string.IsNullOrEmpty(_bullet.EndEffect))
			{
				Transform effTrans = PlayEffect(_bullet.EndEffect, null).transform;
				effTrans.position = transform.position;
				effTrans.rotation = transform.rotation;
			}

			//去掉连续特效
			if (_bulletEffect != null)
			{
				// Detached first so that Destroy(gameObject) below does not also destroy it as a
				// child.
				_bulletEffect.transform.parent = null;
				DisposeEffect(_bulletEffect);
			}

			//处理连锁攻击动作
			if (_bullet is BattleSystem.ChainBullet && (_bullet as BattleSystem.ChainBullet).IsFollow)
			{

				// The following caster goes back to idle, and a Chief that isn't on the wall uses
				// idle_01 instead.
				_bm.GetRoleView(_bullet.RootCaster).PlayAnimtation(
					(_bullet.RootCaster.Data.BattleRoleType == EBattleRoleType.Chief && _bullet.RootCaster.Data.PosType != ERolePosType.Wall) ? "idle_01" : "idle",
					WrapMode.Loop, 0.5f, UnityEngine.Random.Range(0f, 1f));
			}


			Destroy(gameObject);
		}

		protected override void Update()
		{
			base.Update();


			// Once the battle ends the bullet is hidden and no longer moved, but it is not
			// destroyed here.
			if (_bm.Battle.IsEnd)
			{
				if (gameObject.activeInHierarchy)
					gameObject.SetActive(false);
				return;
			}
			float height = _startHeight;
			float pdown = 0;
			if (_bullet is IParabolicMotion)
			{
				IParabolicMotion ip = (IParabolicMotion)_bullet;
				if (ip.ParabolicEnable)
				{
					double tan = Math.Tan(ip.Angle * Math.PI / 180);
					// Progress runs from 0 to 1, and the start height is divided by Distance so
					// the curve works in units of distance.
					height = GetParabolicHeight(tan, ip.Progress, _startHeight / ip.Distance, ip.Distance);
					//得到抛物线公式的导数
					pdown = (float)(2 * (-tan - _startHeight / ip.Distance) * ip.Progress + tan);
				}
			}

			transform.position = _bullet.Position.ToVector3U(height);
			// The slope goes into the same argument slot that height uses for position, which
			// tilts forward along the arc; bullets without a parabola get 0.
			transform.forward = _bullet.Direction.ToVector3U(pdown);
		}

		/// <summary>
		/// 抛物线公式
		/// </summary>
		/// <param name="selta">抛物线弧度(TanX)</param>
		/// <param name="range">当前移动进度(0~1)</param>
		/// <param name="h0">出发点的高度</param>
		/// <param name="distance">距离</param>
		/// <returns></returns>
		public float GetParabolicHeight(double selta, double range, double h0, double distance)
		{
			// y = ((-s - h0)p² + s·p + h0)·distance, which gives h0·distance at p=0 and 0 at p=1.
			// For example, s=1, h0=0, distance=10 and p=0.5 give (-0.25 + 0.5)·10 = 2.5.
			return (float)((((-selta - h0) * range * range + selta * range + h0) * distance));
		}

		/// <summary>
		/// A bullet has no animations, so these return null and PlayAnimtation does nothing.
		/// </summary>
		public override string[] Animtations
		{
			get { return null; }
		}

		public override string CurrentAnimtation
		{
			get { return null; }
		}

		public override void PlayAnimtation(string anim, WrapMode wrap, float speed, float startTime)
		{
		}

		public static void ClearEffect()
		{
			// Disposes the children of the shared static _effectRoot, which can hold effects from
			// any view and not only from this bullet.
			if (_effectRoot.transform.childCount > 0)
			{
				for (int i = 0; i < _effectRoot.transform.childCount; i++)
				{
					DisposeEffect(_effectRoot.transform.GetChild(i).gameObject);
				}
			}
		}

		public override GameObject PlayEffect(string effect, CallBack<object> callBack)
		{
			// Wraps the callback so the effect's audio plays after the caller's callback when the
			// base reports the effect.
			return base.PlayEffect(effect, (obj) =>
			{
				if (callBack != null)
				{
					callBack(obj);
				}
				BattleEffectAudioConfig.PlayEffectAudio(effect);
			});
		}
	}
}

/*
 * A projectile that advances as a dummy role, checks for collisions each frame and runs configured
 * action events on hit, on a repeating timer and at its end. SetData fills the three event lists
 * and the flight parameters from a BulletConfig, and OnDummyRoleStart resets the hit bookkeeping.
 * OnDummyRoleUpdate advances time, hits each target at most once, fires timed triggers and returns
 * whether the bullet keeps going. OnDummyRoleEnd runs the end actions and then announces disposal
 * to listeners on the bullet and on the scene.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using BattleSystem;

namespace BattleSystem
{
	public abstract class Bullet : DummyRole , IReflectionCreatable, IConfigurable<BulletConfig>
	{
		/// <summary>
		/// 飞行中子弹对象命中的目标
		/// 碰撞判断范围;单位米，等于0时忽略碰撞判断
		/// </summary>
		public double CollisionRadius 
		{
			// The radius is stored squared, the form passed to the target filter; reading it back
			// takes a square root.
			get
			{
				return Math.Sqrt(collisionRadiusSquared);
			}
			set
			{
				collisionRadiusSquared = value * value;
			}
		}

        /// <summary>
        /// 这颗子弹已经命中的次数
        /// </summary>
        public uint HitCount 
		{
			get
			{
				return hitCount;
			}
		}

		public double DelayTime;
		public bool StopOnBuilding;
		public YKVector2d MoveDir;
		public string StartEffect;
		public string ContinueEffect;
		public string EndEffect;

        #region Added Start
        public Bullet()
        {
			Mask = 0;
			bulletSkills = new List<List<IActionEvent>> ();
			hitChecker = new HashSet<UInt64> ();
			targetCache = new List<SceneObject> ();
			// One list per EBulletEvent value before Count: Hit, Trigger and End.
			for(int i =0 ;i<(int)EBulletEvent.Count ; ++i)
			{
				bulletSkills.Add (new List<IActionEvent> ());
			}

		}
		public uint MaxHitCount;

		/// <summary>
		/// 子弹存活的最大时间（秒）
		/// </summary>
		public double TimeOut = 5.0;

		/// <summary>
		/// 子弹的飞行速度 米/秒
		/// </summary>
		public double Speed = 20;

		/// <summary>
		/// 子弹触发事件的间隔（秒）
		/// </summary>
		public double TriggerInterval;

		protected uint hitCount;

		/// <summary>
		/// 飞行中子弹对象可以命中的目标的阵营
		/// (如果是玩家控制的弹道,那么就是此值;
		/// 如果是被选中的对象释放的弹道,这个值自动置为Enemy,弹道发射器也会自动置为null)
		/// </summary>
		public ERoleRelationType TargetType = ERoleRelationType.Enemy;

		/// <summary>
		/// 飞行中子弹对象技能结算类型,由技能提供判断逻辑(各种范围)
		/// </summary>
		protected List<List<IActionEvent>> bulletSkills;

		/// <summary>
		/// 命中目标列表
		/// </summary>
		protected HashSet<UInt64> hitChecker;
		protected double collisionRadiusSquared = 0.7f * 0.7f;

		/// <summary>
		/// Starts with all bits set; SetData replaces it with a mask combined from the config.
		/// </summary>
		public uint PosLimitMask = 0xFFFFFFFF;

		public uint HitObjectMask = 0xFFFFFFFF;

		public enum EBulletEvent
		{
			Hit = 0,
			Trigger,
			End,
			Count,
		}
		public override void OnDummyRoleStart()
		{
			hitChecker.Clear();
			hitCount = 0;
			TimePassed = 0;
			// Starting one interval in the past makes the first update fire a trigger. For
			// example, with an interval of 0.5 and a frame of 0.033, floor((0.033+0.5)/0.5)=1.
			LastTriggerPassed = -TriggerInterval;
			Caster.Scene.DispatchEvent((System.Enum)BattleSystem.EBulletEvent.BulletAdd, this);
		}

		public override void OnDummyRoleEnd()
		{
			OnBulletEnd();
			base.OnDummyRoleEnd();
			base.DispatchEvent((System.Enum)BattleSystem.EBulletEvent.BulletDispose, this);
			Caster.Scene.DispatchEvent((System.Enum)BattleSystem.EBulletEvent.BulletDispose, this);
		}
		protected virtual void OnBulletHit(BattleRole HitTarget)
		{
			foreach (IActionEvent skill in bulletSkills[(int)EBulletEvent.Hit])
			{
				// A TargetLockSkill action is given the struck role before it runs.
				if (skill is TargetLockSkill)
				{
					(skill as TargetLockSkill).AddTarget(HitTarget);
				}
				skill.OnEvent(this, ProcessData);
				// Dispatched inside the loop, once per hit action and after that action runs.
				base.DispatchEvent((System.Enum)EBulletEvent.Hit, this, HitTarget);
			}
		}
		protected virtual void OnBulletTrigger()
		{
			foreach (IActionEvent skill in bulletSkills[(int)EBulletEvent.Trigger])
			{
				skill.OnEvent(this, ProcessData);
			}
		}

		protected virtual void OnBulletEnd()
		{
			foreach (IActionEvent skill in bulletSkills[(int)EBulletEvent.End])
			{
				skill.OnEvent(this, ProcessData);
			}
		}

        protected  double TimePassed;
		protected double LastTriggerPassed;
        List<SceneObject> targetCache;
        
        public void AddBulletSkills(EBulletEvent eventType, params IActionEvent[] skills)
        {
            bulletSkills[(int)eventType].AddRange(skills);
        }
        /// <summary>
        /// 子弹的高度以起始值和终点值做线性插值(暂未考虑非线性飞行)
        /// </summary>
        public double ForceStartHeight;

		/// <summary>
		/// 子弹的高度以起始值和终点值做线性插值(暂未考虑非线性飞行)
		/// </summary>
		public double ForceEndHeight;

        protected override bool OnDummyRoleUpdate()
        {
            TimePassed += BattleDefine.FRAME_DELTA;
            // Once TimeOut is passed the update returns false, before any collision or trigger
            // work that frame.
            if (TimePassed > TimeOut) return false;
            if (CollisionRadius > 0)
            {
                //注意,这里的TargetType是判断的事物类型,如果是自己释放的技能,那么我们需要获得我的敌方,如果是怪物或者盟友释放的技能,那么TargetType是根据发射器的数据得到的.
                List<SceneObject> CheckingObjects = Caster.GetInteractiveAvatars(TargetType, targetCache, true);
                BattleUtils.BattleTargetFliter(this, CheckingObjects, collisionRadiusSquared, PosLimitMask, HitObjectMask);
                foreach (BattleRole AvailableTarget in CheckingObjects)
                {
                    // A target is hit at most once per bullet, tracked by UUID, and only while the
                    // hit count is below MaxHitCount; 0 means no cap.
                    if (hitChecker.Contains(AvailableTarget.UUID) == false && (MaxHitCount == 0 || MaxHitCount > hitCount))
                    {
                        ++hitCount;
                        hitChecker.Add(AvailableTarget.UUID);
                        OnBulletHit(AvailableTarget);
                    }
                }
                targetCache.Clear();
            }
            if (TriggerInterval > 0)
            {
                // Several triggers can fire in one frame when the interval is shorter than the
                // frame. For example, an interval of 0.01 with 0.033 elapsed fires 3 triggers and
                // advances LastTriggerPassed by 0.03, carrying the remainder forward.
                uint CanTriggerTime = (uint)Math.Floor((TimePassed - LastTriggerPassed) / TriggerInterval);
                for (uint i = 0; i < CanTriggerTime; ++i)
                {
                    LastTriggerPassed += TriggerInterval;
                    OnBulletTrigger();
                }
            }
            //MaxHitCount为0则不限制
            return MaxHitCount == 0 || MaxHitCount > hitCount;
        }

        #endregion
	
		public override void Init(BattleRole caster, Dictionary<string, object> processData)
		{
			base.Init(caster, processData);
			// After base initialization, the bullet is moved 0.6 units forward along Direction.
			Position += Direction * 0.6f;
		}

        public virtual void SetData(params object[] args)
        {
            // args[0] must be a BulletConfig. Actions are appended to the event lists, so a second
            // call adds the config's actions again.
            BulletConfig config = (BulletConfig)args[0];
            IActionEvent[] HitArray = new IActionEvent[config.HitArray.Length];
            for (int i = 0; i < HitArray.Length; i++)
            {
                HitArray[i] = config.HitArray[i].GetObject();
            }

            AddBulletSkills(EBulletEvent.Hit, HitArray);
            IActionEvent[] TriggerArray = new IActionEvent[config.TriggerArray.Length];
            for (int i = 0; i < TriggerArray.Length; i++)
            {
                TriggerArray[i] = config.TriggerArray[i].GetObject();
            }

            AddBulletSkills(EBulletEvent.Trigger, TriggerArray);
            IActionEvent[] EndArray = new IActionEvent[config.EndArray.Length];
            for (int i = 0; i < EndArray.Length; i++)
            {
                EndArray[i] = config.EndArray[i].GetObject();
            }

            AddBulletSkills(EBulletEvent.End, EndArray);
            StartEffect = config.StartEffect;
            ContinueEffect = config.ContinueEffect;
            EndEffect = config.EndEffect;
            HitObjectMask = YKUtils.CombineMask<ESceneObjectMask>(config.HitObjectMask);
            TargetType = config.RelationType;
            PosLimitMask = YKUtils.CombineMask<ERolePosType>(config.TargetPosLimit);
            Speed = config.Speed;
            TimeOut = config.TimeOut;
            MaxHitCount = config.MaxHitCount;
            TriggerInterval = config.TriggerInterval;
            // Assigned through the property, so the config radius is stored squared. A radius of 0
            // turns collision checks off.
            CollisionRadius = config.CollisionRadius;
        }
        public BulletConfig Config { get; private set; }
        public void SetConfig(BulletConfig config)
        {
            this.Config = config;
        }
        public override YKRect OnRefreshBounds()
        {
            // The bounds are a circle of the collision radius around the current position.
            return BattleUtils.GetCircleBounds(Position, CollisionRadius);
        }

        /// <summary>
        /// Both factories build through reflection: this one passes raw arguments, the other a
        /// ReflectionData record.
        /// </summary>
        public static T CreateBullet<T>(params object[] args) where T : Bullet
        {
            return ReflectionUtils.Create<T>(args);
        }
        public static T CreateBullet<T>(ReflectionData<T> data) where T : IReflectionCreatable
        {
			return ReflectionUtils.Create<T>(data);
        }

		static Queue<IReflectionCreatable> bulletPool = new Queue<IReflectionCreatable>();
	}
}

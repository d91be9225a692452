/*
 * Picks the battle target for one role on each update. A living locked target wins outright;
 * otherwise every candidate inside the squared alert range and beyond any minimum range limit is
 * gathered and passed to BattleUtils to choose the highest aggro. Disabling it clears the target.
 * The candidate list is reused across updates and emptied at the end of each one.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class BattleAggro
    {
		public BattleRole Target { get; private set; }
        public double AlertRange
        {
            get
            {
                // Stored squared, so the default 36 reads back as 6.
                return Math.Sqrt(alertRangeSquared); 
            }
        }
		public double AggroValue;
        public double MinRangeLimit;//最小距离限制
        public BattleRole LockTarget{get;private set;}//锁定目标,优先级高于一切
        public bool Enable = true;
		public bool IgnorIsolation = true;
		public bool BuildingFirst = false;//建筑优先级
        public int CheckRoleFlagType = 1; //优先目标类型:1.玩家，2，随从，3，其它
        //警戒距离的平方
        double alertRangeSquared = 36;

        private BattleRole role;
        private List<BattleRole> disCache = new List<BattleRole>();

        private ulong queryHash = ulong.MaxValue;

        public BattleAggro(BattleRole role)
        {
            this.role = role;
        }

        public void SetAlertRange(double alertRange)
        {
            alertRangeSquared = alertRange * alertRange;
        }

        public virtual void SetLockTarget(BattleRole target)
        {
            LockTarget = target;
        }

        /// <summary>
        /// Negating the sign sorts higher AggroValue first.
        /// </summary>
        int aggroComparer(Avatar a1, Avatar a2)
        {
            BattleRole r1 = a1 as BattleRole;
            BattleRole r2 = a2 as BattleRole;
            double d1 = r1.Aggro.AggroValue;
            double d2 = r2.Aggro.AggroValue;
            int sign = Math.Sign(d1 - d2);
            sign = -sign;
            return sign;

        }
        /// <summary>
        /// Sorts roles nearer to the owning role first, by squared distance.
        /// </summary>
        int distanceComparer(Avatar a1, Avatar a2)
        {
            BattleRole r1 = a1 as BattleRole;
            BattleRole r2 = a2 as BattleRole;

            double distSq1 = role.Position.DistanceSquared(a1.Position);
            double distSq2 = role.Position.DistanceSquared(a2.Position);
            return Math.Sign(distSq1 - distSq2);

        }


        public void Update(List<SceneObject> avatarCache)
        {
            if (Enable == false)
            {
                Target = null;
                return;
            }

            if (LockTarget != null)
            {
                // A dead locked target is skipped for this update but stays locked, so normal
                // selection runs until it is replaced.
                if (!LockTarget.StatusCheck((uint)ERoleStatus.Death))
                {
                    Target = LockTarget;
                    return;
                }
            }

			for (int i = 0; i < avatarCache.Count; i++)
			{
				// Every entry is cast to BattleRole, so the cache must hold only battle roles.
				BattleRole target = (avatarCache[i] as BattleRole);
                double distanceSq = role.Position.DistanceSquared(target.Position);
                if (distanceSq < alertRangeSquared)
                {
                    // A limit of zero or less disables the minimum; otherwise candidates at or
                    // inside it are skipped, e.g. limit 2 drops squared distances up to 4.
                    if (MinRangeLimit <= 0 || distanceSq > MinRangeLimit * MinRangeLimit)
                        disCache.Add(target);
                }
            }

			if (disCache.Count > 0)
			{
				Target = BattleUtils.getHighestAggros<BattleRole>(role, disCache, BuildingFirst);
            }
            else
            {
                Target = null;
            }

            disCache.Clear();
        }
    }
}

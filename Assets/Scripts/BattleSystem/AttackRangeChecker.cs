/*
 * Answers yes/no questions about one battle role for the AI: how far its aggro target is against
 * an attack range band, whether it has reached a destination, whether an enemy is within alert
 * range, whether it is disabled, and whether an attack or skill is ready. Each checker keeps the
 * role it watches and reads its live state on every Check call. Distances are compared squared
 * throughout, so ranges are squared once when set.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class AttackRangeChecker : AI.IStatusChecker
    {
        /// <summary>
        /// Selects the comparison Check makes; InRange is inclusive at both ends, while OutMaxRange
        /// and lessMinRange are strict.
        /// </summary>
        public enum eCheckMode
        { 
            InRange,
            OutMaxRange,
            lessMinRange
        }
        private BattleRole role;
        /// <summary>
        /// x holds the squared minimum and y the squared maximum, matching the squared distance
        /// Check computes.
        /// </summary>
        private YKVector2d rangeSquared;
        private eCheckMode mode;

        public AttackRangeChecker(BattleRole role, double minRange, double maxRange, eCheckMode mode)
        {
            this.role = role;
            this.mode = mode;
            SetAttackRange(minRange, maxRange);
        }

        public void SetAttackRange(double minRange, double maxRange)
		{
			// For example, min 2 and max 4 are stored as (4, 16), so Check never needs a square
			// root.
			rangeSquared.Set(minRange * minRange, maxRange * maxRange);
		}

        public bool Check()
        {
            // With no target every mode returns false, so a missing target never counts as too far
            // or too near.
            if (this.role.Aggro.Target != null)
            {
                double dist = this.role.Position.DistanceSquared(role.Aggro.Target.Position);
                switch (mode)
                { 
                    case eCheckMode.InRange:
                        return dist >= this.rangeSquared.x && dist <= this.rangeSquared.y;
                    case eCheckMode.lessMinRange:
                        // Only chief roles use the configured minimum; any other role counts as
                        // too close only below squared distance 0.25, a radius of 0.5.
                        return dist < ((this.role.Data.BattleRoleType == EBattleRoleType.Chief) ? rangeSquared.x : 0.25);
                    case eCheckMode.OutMaxRange:
                        return dist > this.rangeSquared.y;
                }
            }

            return false;
        }
    }


    class DestinationArrivalChecker : AI.IStatusChecker
	{
		private BattleRole role;
		private YKVector2d destination;


		public DestinationArrivalChecker(BattleRole role, double destinationX, double destinationY)
		{
			this.role = role;
			SetDestination(destinationX, destinationY);
		}

		public void SetDestination(double destinationX, double destinationY)
		{
			destination.Set(destinationX, destinationY); ;
		}

		public bool Check()
		{
			double dist = role.Position.DistanceSquared(destination);
			// Squared distance below 2 is a radius of about 1.41 units.
			return dist < 2; //这边大概两个role的身体距离
		}
	}

    public class EnemyDetectedChecker : AI.IStatusChecker
    {
        private BattleRole role;
        /// <summary>
        /// Squared, so the default 36 is a radius of 6 until SetAlertRange replaces it.
        /// </summary>
        private double alertRangeSquared = 36;


        public EnemyDetectedChecker(BattleRole role)
        {
            this.role = role;
        }

        public bool Check()
        {
            return role.Aggro.Target != null && role.Position.DistanceSquared(role.Aggro.Target.Position) < alertRangeSquared;
        }

        public void SetAlertRange(double range)
        {
            alertRangeSquared = range * range; ;
        }
    }

    class RoleStatusChecker : AI.IStatusChecker
    {
        private BattleRole role;


        public RoleStatusChecker(BattleRole role)
        {
            this.role = role;
        }

        public bool Check()
        {
            return role.StatusCheck((uint)ERoleStatus.Stun)
                    || role.StatusCheck((uint)ERoleStatus.Freeze)
                    || role.StatusCheck((uint)ERoleStatus.Freeze)
                    || role.StatusCheck((uint)ERoleStatus.Stillness)
                    || role.CurrentBehavior is UncontrollableBehavior;
        }
    }

    class SkillUsableChecker : AI.IStatusChecker
    {
        public enum eSkillType
        {
            Attack,
            Skill,
            SuperSkill,
            OpenSkill //起手技能- 

		}

        private BattleRole role;
        private eSkillType type;


        public SkillUsableChecker(BattleRole role, eSkillType type)
        {
            this.role = role;
            this.type = type;
        }

        public bool Check()
        {
            bool isUsable = false;
            // Every case needs the behavior in the role's table; Attack and Skill also need its
            // cooldown at or below zero, Skill and SuperSkill need AutoFight, and SuperSkill needs
            // rage at or above max rage and the battle allowing skills. A type with no case yields
            // false.
            switch (type)
            {
				case eSkillType.Attack:
					{
						Behavior skill;
						isUsable = role.BattleBehaviors.TryGetValue(EBehaviorType.Attack, out skill) && skill != null && role.CdManager.GetCd((skill as BattleBehavior).ID) <= 0;
					}
					break;
                case eSkillType.Skill:
                    {
                        Behavior skill;
                        isUsable = role.BattleBehaviors.TryGetValue(EBehaviorType.Skill, out skill) && skill != null && role.CdManager.GetCd((skill as BattleBehavior).ID) <= 0 && role.AutoFight;
                    }
                    break;
                case eSkillType.SuperSkill:
                    {
                        Behavior skill;
                        isUsable = role.BattleBehaviors.TryGetValue(EBehaviorType.SuperSkill, out skill) && skill != null
							&& role.Data[ERoleProperty.Rage] >= role.Data[ERoleProperty.MaxRage]
							&& role.Battle.SkillUsable
							&& role.AutoFight;
					}
                    break;
            }
            return isUsable;
        }
    }
	
}

/*
 * Builds a rule-based decision set for one battle role on top of the AI base class. Named checkers
 * answer yes/no questions, each decision lists which statuses must be true or false, and a
 * listener per decision turns the chosen decision into a role behavior. Init must run first; it
 * links role and AI both ways and registers every checker, decision and listener, and the setters
 * later reconfigure those same checker instances. Far-position troops get a different rule set:
 * enemy detection does not block their advance, destination arrival joins their attack negatives,
 * and they get no get-close decision.
 */
using YoukiaCore;

namespace BattleSystem
{
	public class BattleAI : AI
	{
		public const string ABS_ENEMY_DETECTED = "ABS_EnemyDetected";
		public const string ABS_OUT_OF_MAX_RANGE = "ABS_OutOfMaxRange";
		public const string ABS_LESS_THAN_MIN_RANGE = "ABS_LessThanMinRange";
		public const string ABS_ATTACK_IN_CD = "ABS_AttackInCD";
		public const string ABS_SUPER_SKILL_CHARGED = "ABS_SuperSkillCharged";
		public const string ABS_ROLE_IN_CONTROLLED = "ABS_RoleInControlled";
		public const string ABS_DESTINATION_ARRIVAL = "ABS_DestinationArrival";

        //超杀技条件
        public const string ABS_SUPERSKILL_OUT_OF_MAX_RANGE = "ABS_SuperSkillOutOfMaxRange";
        public const string ABS_SUPERSKILL_OUT_OF_MIN_RANGE = "ABS_SuperSkillLessThanMinRange";

		public const string ABD_ADVANCE = "ABD_Advance";
		public const string ABD_ATTACK = "ABD_Attack";
		public const string ABD_SUPER_SKILL = "ABD_SuperSkill";
		public const string ABD_GET_CLOSE = "ABD_GetClose";
		public const string ABD_KEEP_AWAY = "ABD_KeepAway";

		BattleRole _role;

		DestinationArrivalChecker DAChecker;
		EnemyDetectedChecker EDChecker;
		AttackRangeChecker FARChecker;
		AttackRangeChecker NARChecker;

        //SuperSkill
        AttackRangeChecker FSuperSkillChecker;
        AttackRangeChecker NSuperSkillChecker;

		public double ReadySuperSkillTime;  // readySuperSkill时间计数（对方使用readySkill的时候，经过相应时间自动转移aggro到该role）。
		/// <summary>
		/// Set when an advance is issued and cleared when an attack is attempted.
		/// </summary>
		bool _dash;
		bool _duel;
		/// <summary>
		/// Counts only attacks the role accepted.
		/// </summary>
		int _attackCount;

		public BattleRole Role
		{
			get { return _role; }
		}

		public bool IsDestinationArrival
		{
			// Recomputed on each read from the role's current position.
			get { return DAChecker.Check(); }
		}

		public YKVector2d Destination
		{
			get;
			private set;
		}

		protected override double randomNum
		{
			// Draws from the battle's random source, so decisions use the same sequence as the
			// rest of the battle.
			get { return _role.Battle.Random.randomDouble(); }
		}

		public virtual void Init(BattleRole role)
		{
			_role = role;
			role.AI = this;

			EDChecker = new EnemyDetectedChecker(role);
			// The too-far and too-near checkers test one band from opposite sides; both start at 2
			// to 4 until SetAttackRange replaces it.
			FARChecker = new AttackRangeChecker(
											role,
											2,
											4,
											AttackRangeChecker.eCheckMode.OutMaxRange
										);
			NARChecker = new AttackRangeChecker(
											role,
											2,
											4,
											AttackRangeChecker.eCheckMode.lessMinRange
										);
			// The destination starts at the role's own position, so arrival reads true until
			// SetDestination moves it.
			DAChecker = new DestinationArrivalChecker(role, role.Position.x, role.Position.y);

            //SuperSkill 
            FSuperSkillChecker = new AttackRangeChecker(
                                            role,
                                            2,
                                            4,
                                            AttackRangeChecker.eCheckMode.OutMaxRange
                                        );
            NSuperSkillChecker = new AttackRangeChecker(
                                            role,
                                            2,
                                            4,
                                            AttackRangeChecker.eCheckMode.lessMinRange
                                        );

			SetStatusChecker(ABS_ENEMY_DETECTED, EDChecker, false);
			SetStatusChecker(ABS_OUT_OF_MAX_RANGE, FARChecker, false);
			SetStatusChecker(ABS_LESS_THAN_MIN_RANGE, NARChecker, false);
			// The only registration with true as the last argument; this checker itself returns
			// true when the attack exists and is off cooldown.
			SetStatusChecker(ABS_ATTACK_IN_CD, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.Attack), true);
			SetStatusChecker(ABS_SUPER_SKILL_CHARGED, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.SuperSkill), false);
			SetStatusChecker(ABS_ROLE_IN_CONTROLLED, new RoleStatusChecker(role), false);
			SetStatusChecker(ABS_DESTINATION_ARRIVAL, DAChecker, false);

            //SuperSkill Condition
            SetStatusChecker(ABS_SUPERSKILL_OUT_OF_MAX_RANGE, FSuperSkillChecker, false);
            SetStatusChecker(ABS_SUPERSKILL_OUT_OF_MIN_RANGE, NSuperSkillChecker, false);

			AI.AICondition advanceCondition = new AI.AICondition();
			// Far-position troops may advance with an enemy detected; every other role advances
			// only while none is in alert range.
			if (_role.Data.BattleRoleType != EBattleRoleType.Troop || _role.Data.PosType != ERolePosType.Far)
				advanceCondition.Negative.Add(ABS_ENEMY_DETECTED);
			advanceCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
			advanceCondition.Negative.Add(ABS_DESTINATION_ARRIVAL);
			AddDecisions(ABD_ADVANCE, 1, 0, advanceCondition);

			AI.AICondition attackCondition = new AI.AICondition();
			attackCondition.Positive.Add(ABS_ENEMY_DETECTED);
            if (_role.Data.BattleRoleType == EBattleRoleType.Troop && _role.Data.PosType == ERolePosType.Far)
                attackCondition.Negative.Add(ABS_DESTINATION_ARRIVAL);
			attackCondition.Negative.Add(ABS_OUT_OF_MAX_RANGE);
			attackCondition.Negative.Add(ABS_LESS_THAN_MIN_RANGE);
			attackCondition.Negative.Add(ABS_ATTACK_IN_CD);
			attackCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
			AddDecisions(ABD_ATTACK, 1, 0, attackCondition);

			AI.AICondition superSkillCondition = new AI.AICondition();
			superSkillCondition.Positive.Add(ABS_ENEMY_DETECTED);
            superSkillCondition.Negative.Add(ABS_SUPERSKILL_OUT_OF_MAX_RANGE);
            superSkillCondition.Negative.Add(ABS_SUPERSKILL_OUT_OF_MIN_RANGE);
			// The super skill uses its own range checkers, though SetAttackRange keeps them on the
			// same band as the attack checkers.
			superSkillCondition.Positive.Add(ABS_SUPER_SKILL_CHARGED); //超技能s
			superSkillCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
			AddDecisions(ABD_SUPER_SKILL, 10, 0, superSkillCondition);

			AI.AICondition getCloseCondition = new AI.AICondition();
			getCloseCondition.Positive.Add(ABS_ENEMY_DETECTED);
			getCloseCondition.Positive.Add(ABS_OUT_OF_MAX_RANGE);
			getCloseCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            // Far-position troops get no get-close decision registered.
            if (_role.Data.BattleRoleType != EBattleRoleType.Troop || _role.Data.PosType != ERolePosType.Far)
			    AddDecisions(ABD_GET_CLOSE, 1, 0, getCloseCondition);

			AI.AICondition keepAwayCondition = new AI.AICondition();
			keepAwayCondition.Positive.Add(ABS_ENEMY_DETECTED);
			keepAwayCondition.Positive.Add(ABS_LESS_THAN_MIN_RANGE);
			keepAwayCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
			AddDecisions(ABD_KEEP_AWAY, 1, 0, keepAwayCondition);

			AddDecisionListeners(AID_DEFAULT, OnIdleDecisionDone);
			AddDecisionListeners(ABD_ADVANCE, OnAdvanceDecisionDone);
			AddDecisionListeners(ABD_ATTACK, OnAttackDecisionDone);
			AddDecisionListeners(ABD_SUPER_SKILL, OnSuperSkillDecisionDone);
			AddDecisionListeners(ABD_GET_CLOSE, OnGetCloseDecisionDone);
			AddDecisionListeners(ABD_KEEP_AWAY, OnKeepAwayDecisionDone);

		}

		/// <summary>
		/// Updates both the stored destination used for move direction and the arrival checker,
		/// keeping them in step.
		/// </summary>
		public void SetDestination(YKVector2d v)
		{
			Destination = v;
			DAChecker.SetDestination(v.x, v.y);
		}

		/// <summary>
		/// Updates both the detection checker and the aggro search range, so the AI detects enemies
		/// in the same radius aggro searches.
		/// </summary>
		public void SetAlertRange(double v)
		{
			EDChecker.SetAlertRange(v);
            _role.Aggro.SetAlertRange(v);
		}

		/// <summary>
		/// All four range checkers take the same band; the super skill checkers have no separate
		/// setter.
		/// </summary>
		public void SetAttackRange(double min, double max)
		{
			FARChecker.SetAttackRange(min, max);
			NARChecker.SetAttackRange(min, max);

            FSuperSkillChecker.SetAttackRange(min, max);
            NSuperSkillChecker.SetAttackRange(min, max);
		}

		/// <summary>
		/// When idle the role turns to face its target; when the default decision wins during a
		/// move, the move is replaced by the default behavior.
		/// </summary>
		public void OnIdleDecisionDone()
		{
			if (_role.CurrentBehavior is IdleBehavior)
			{
				if (_role.Aggro.Target != null)
				{
					_role.Direction = (_role.Aggro.Target.Position - _role.Position).Normalized;
				}
			}
			else if (_role.CurrentBehavior is MoveBehavior)
			{
				_role.DoDefaultBehavior(false);
			}
		}

		public void OnAdvanceDecisionDone()
		{
			// A role with zero move speed cannot advance, so it falls back to its default behavior
			// instead of starting a move.
			if (_role.Data[ERoleProperty.MoveSpeed] == 0)
			{
				_role.DoDefaultBehavior(false);
			}
			else if (_role.CurrentBehavior is MoveBehavior)
			{
				MoveBehavior currBehavior = _role.CurrentBehavior as MoveBehavior;
				// A running move is redirected in place and resubmitted with false, while a new
				// move is submitted with true; both head toward Destination at the role's move
				// speed.
				currBehavior.Dir = (Destination - _role.Position).Normalized;
				currBehavior.Speed = (float)(Role.Data[ERoleProperty.MoveSpeed]);
				currBehavior.SpeedOverride = true;
				currBehavior.TurnRound = true;
				_role.DoBehavior(currBehavior, false);
			}
			else
			{
				MoveBehavior behavior = new MoveBehavior();
				behavior.Dir = (Destination - _role.Position).Normalized;
				behavior.Speed = (float)(Role.Data[ERoleProperty.MoveSpeed]);
				behavior.SpeedOverride = true;
				behavior.TurnRound = true;
				_role.DoBehavior(behavior, true);
			}
			_dash = true;
		}

		public virtual void OnAttackDecisionDone()
		{
			// The attack decision's conditions include the usability check, which requires this
			// entry to exist.
			Behavior behavior = _role.BattleBehaviors[EBehaviorType.Attack];
			
			// If the role refuses the attack it falls back to default and faces its target; only
			// accepted attacks are counted.
			if(!Role.DoBehavior(behavior, false))
			{
				Role.DoDefaultBehavior(false);
				if (_role.Aggro.Target != null)
				{
					_role.Direction = (_role.Aggro.Target.Position - _role.Position).Normalized;
				}
			}
			else
			{
				_attackCount++;
			}

			_dash = false;
		}

		public void OnSuperSkillDecisionDone()
		{
			Behavior behavior = Role.BattleBehaviors[EBehaviorType.SuperSkill];
			// Ready events go to the role and its scene before the skill starts, even if
			// DoBehavior then refuses it.
			Role.DispatchEvent(EAvatarEvent.BehaviorReady);
			Role.Scene.DispatchEvent(EAvatarEvent.BehaviorReady);
			if (!Role.DoBehavior(behavior, false))
			{
				Role.DoDefaultBehavior(false);
			}
		}

		public void OnGetCloseDecisionDone()
		{
			if (_role.Data[ERoleProperty.MoveSpeed] == 0)
			{
				_role.DoDefaultBehavior(false);
				return;
			}
			// Get-close requires a detected enemy, so Target is set; any running move is
			// redirected toward it and the role turned to match.
			if (_role.CurrentBehavior is MoveBehavior)
			{
				MoveBehavior currBehavior = _role.CurrentBehavior as MoveBehavior;
				currBehavior.Dir = (_role.Aggro.Target.Position - _role.Position).Normalized;
				currBehavior.Speed = (float)(Role.Data[ERoleProperty.MoveSpeed]);
				currBehavior.SpeedOverride = true;
				currBehavior.TurnRound = true;
				_role.Direction = currBehavior.Dir;
			}
			else
			{
				MoveBehavior behavior = new MoveBehavior();
				behavior.Dir = (_role.Aggro.Target.Position - _role.Position).Normalized;
				behavior.Speed = (float)(Role.Data[ERoleProperty.MoveSpeed]);
				behavior.SpeedOverride = true;
				behavior.TurnRound = true;
				_role.DoBehavior(behavior, false);
			}
		}

		public void OnKeepAwayDecisionDone()
		{
			if (Role.Data[ERoleProperty.MoveSpeed] != 0)
			{
				if (_role.CurrentBehavior is MoveBehavior)
				{
					MoveBehavior currBehavior = _role.CurrentBehavior as MoveBehavior;
					// The vector points from the target to the role, so the move heads away from
					// it.
					currBehavior.Dir = (_role.Position - _role.Aggro.Target.Position).Normalized;
					// Retreat runs at 1.2 times move speed, e.g. speed 5 becomes 6, outpacing a
					// pursuer of equal speed.
					currBehavior.Speed = (float)(Role.Data[ERoleProperty.MoveSpeed]) * 1.2f;
					currBehavior.SpeedOverride = true;
					currBehavior.TurnRound = true;
					_role.Direction = currBehavior.Dir;
				}
				else
				{
					MoveBehavior behavior = new MoveBehavior();
					behavior.Dir = (_role.Position - _role.Aggro.Target.Position).Normalized;
					behavior.Speed = (float)(Role.Data[ERoleProperty.MoveSpeed]) * 1.2f;
					behavior.SpeedOverride = true;
					behavior.TurnRound = true;
					_role.DoBehavior(behavior, false);
				}
			}
			else
			{
				_role.DoDefaultBehavior(false);
			}
		}

		public void OnOpenSkillDecisionDone()
		{
		}
	}
}

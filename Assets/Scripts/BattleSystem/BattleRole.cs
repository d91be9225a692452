/*
 * Simulates one combatant on top of Avatar. Each Update advances two timers and, on a throttle,
 * refreshes the nearby enemies (aggro) and colliding roles. It also runs AI decisions on a
 * throttle, ticks cooldowns, and derives death and loss-of-control behaviours from status flags.
 * Effects arrive through AddEffects, which applies filters, the caster's replacement configs and
 * this role's immunity mask before handing them to the base list. The immunity mask is rebuilt
 * lazily after RefreshInmunityMask. Scene queries use predicate methods bound to delegates in the
 * constructor, and Confuse swaps enemy and ally targeting. Once death is reached, _isDead turns
 * Update into a no-op until ReBirth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using YoukiaCore;

namespace BattleSystem
{
    public class BattleRole : Avatar 
    {
        public ThreeKingdomsBattle Battle;

        public string Name;

        public int Index;

        /// <summary>
        /// Camp 1 always fights automatically; other camps follow the battle-wide setting.
        /// </summary>
        public bool AutoFight
        {
            get
            {
                return Camp == 1 || Battle.AutoFight;
            } 
        }

        public BattleCollision Collision;

        public AI AI;

       
        /// <summary>
        /// DoDecision runs when the AI reports a status change or this is true; it starts true.
        /// </summary>
        protected bool AiUpdateNeeded = true;

        protected bool AiEnable = true;

        private List<ShieldEffect> _allShield;

        public List<ShieldEffect> Shields()
        {
            if(_allShield == null)
            {
                _allShield = new List<ShieldEffect>();
            }
            return _allShield;
        }

        /// <summary>
        /// Filled in the constructor. updateAutoStatus, SetAIEnable and SetRefreshPause index it
        /// directly, so every key they use must stay present.
        /// </summary>
        public Dictionary<EBehaviorType, Behavior> BattleBehaviors = new Dictionary<EBehaviorType, Behavior>();

        /// <summary>
        /// Keyed by effect ID and read on the caster side: when an effect cast by this role with a
        /// listed ID reaches any role's AddEffects, the target receives a new effect built from the
        /// config instead.
        /// </summary>
        public Dictionary<long, BattleEffectConfig> ReplaceEffectsConfigs
        {
            get { return _replaceEffectConfigs; }
        }

        private CdManager cdManager;

        public CdManager CdManager
        {
            get { return cdManager; }
        }

        public virtual BattleAggro Aggro { get; set; }

        /// <summary>
        /// Starts at double.MaxValue, so the first Update already passes the interval check and the
        /// AI runs at once.
        /// </summary>
        protected double AITriggerPassed = double.MaxValue;

        /// <summary>
        /// Measured in the same units as BattleDefine.FRAME_DELTA, which Update adds to the timer
        /// every frame.
        /// </summary>
        protected double AITriggerInterval = 0.2f;

        /// <summary>
        /// Starts at double.MaxValue, so aggro and collision are refreshed on the first Update.
        /// </summary>
        protected double AggroAndCollisionAggroTriggerPassed = double.MaxValue;

        protected double AggroAndCollisionTriggerInterval = 0.3f;

        /// <summary>
        /// Both caches are cleared and refilled on each refresh rather than reallocated; aggroCache
        /// feeds Aggro.Update and collisionCache feeds Collision.CollisionCheck.
        /// </summary>
        private List<SceneObject> aggroCache = new List<SceneObject>();

        private List<SceneObject> collisionCache = new List<SceneObject>();


        public bool IsCanDuel;

        /// <summary>
        /// This constructor leaves Aggro, the cooldown manager, the behaviour table and the query
        /// delegates unset.
        /// </summary>
        protected BattleRole() { }

        /// <summary>
        /// The OR of every current InmunityEffect's mask; AddEffects strips these bits from each
        /// incoming effect's status mask.
        /// </summary>
        protected uint InmunityStatusMask = 0u;

        private bool _inmunityMaskUpdateNeeded = false;

        private Dictionary<long, BattleEffectConfig> _replaceEffectConfigs = new Dictionary<long, BattleEffectConfig>();

        /// <summary>
        /// Every filter must return true for an effect to be kept; created on the first
        /// AddEffectFilter.
        /// </summary>
        private List<Func<Effect, bool>> _addEffectFilterFunc;

        public BattleRole(BattleScene scene)
            : base(scene)
        {
            // Binding the method groups once lets every Scene.Query call reuse one delegate
            // instead of creating a new one per call.
            _queryFilterAll = _QueryFuncAll;
            _queryFilterAllExceptSelf = _QueryFuncAllExceptSelf;
            _queryFilterAllies = _QueryFuncAllies;
            _queryFilterAlliesExceptSelf = _QueryFuncAlliesExceptSelf;
            _queryFilterEnemy = _QueryFuncEnemy;
            Aggro = new BattleAggro(this);
            cdManager = new CdManager();

            BattleBehaviors[EBehaviorType.Idle] = new IdleBehavior();
            BattleBehaviors[EBehaviorType.Move] = new MoveBehavior();
            BattleBehaviors[EBehaviorType.Stiff] = new StiffBehavior();
            BattleBehaviors[EBehaviorType.Death] = new DeathBehavior();
            BattleBehaviors[EBehaviorType.UncontrollableBehavior] = new UncontrollableBehavior();
        }

        public override void Init(Behavior defaultBehavior, BattleRoleData data)
        {
            base.Init(defaultBehavior, data);
            data.Role = this;
            // Collision only exists after Init, which is why Update checks it for null.
            Collision = new BattleCollision(this);
        }

        private BattleScene.QueryFilter _queryFilterEnemy;

        private BattleScene.QueryFilter _queryFilterAll;

        private BattleScene.QueryFilter _queryFilterAllExceptSelf;

        private BattleScene.QueryFilter _queryFilterAllies;

        private BattleScene.QueryFilter _queryFilterAlliesExceptSelf;

        /// <summary>
        /// While true, the AI timer is not reset and the AI neither updates nor decides.
        /// </summary>
        private bool _isCasterPauseRefreshSkill = false;

        /// <summary>
        /// When set, AddEffects drops every incoming effect.
        /// </summary>
        internal bool IsNoGetNewEffect;

        private bool _isDead = false;
        public override void Update()
        {
            // Set when death is applied and cleared only by ReBirth, so a dead role skips all
            // per-frame work, including its cooldowns.
            if (_isDead)
            {
                return;
            }
            base.Update();
            AITriggerPassed += BattleDefine.FRAME_DELTA;
            AggroAndCollisionAggroTriggerPassed += BattleDefine.FRAME_DELTA;
            if (Aggro.Enable && AggroAndCollisionAggroTriggerPassed > AggroAndCollisionTriggerInterval)
            {
                GetAggroOrCollisionAvatars();
                // Reset to one frame rather than zero, counting the current frame toward the next
                // interval.
                AggroAndCollisionAggroTriggerPassed = BattleDefine.FRAME_DELTA;
                Aggro.Update(aggroCache);
                if (Collision != null)
                {
                    Collision.CollisionCheck(collisionCache);
                }
                if (Data.BattleRoleType == EBattleRoleType.Troop)
                {
                    // Troops get a small random offset on the timer. For a draw of 0.3 the offset
                    // is 0.03 - 0.05 = -0.02, which moves the next refresh slightly later and
                    // spreads troop refreshes across frames.
                    AggroAndCollisionAggroTriggerPassed += Battle.Random.randomDouble() / 10 - 0.05;
                }
            }
            if (Collision != null)
            {
                // Runs every frame, unlike CollisionCheck, which follows the throttled refresh
                // above.
                Collision.update();
            }

            if (AI != null && AiEnable && AITriggerPassed > AITriggerInterval)
            {
                if(_isCasterPauseRefreshSkill == false)
                {
                    // Reset to zero, unlike the aggro timer, which restarts at one frame.
                    AITriggerPassed = 0;
                    // execute AI Logic
                    AI.Update();
                    // AI.Update runs on every interval, but a new decision is taken only when the
                    // current behaviour has no duration or is a stiff behaviour.
                    if (currentBehavior.Duration == 0 || currentBehavior is StiffBehavior)
                    {
                        if (AI.StatusChanged || AiUpdateNeeded)
                        {
                            AI.DoDecision();
                        }
                    }
                }
            }

            CdManager.Update();

            // Runs after the AI, so death and control statuses override any behaviour the AI chose
            // in the same frame.
            updateAutoStatus();

            // Repeated RefreshInmunityMask calls within a frame lead to a single rebuild at the
            // end of Update.
            if (_inmunityMaskUpdateNeeded)
            {
                _inmunityMaskUpdateNeeded = false;
                _refreshInmunityMask();
            }
        }

        public void RefreshInmunityMask()
        {
            _inmunityMaskUpdateNeeded = true;
        }

        /// <summary>
        /// Rebuilds from zero, so bits of effects no longer in the list drop out. The callback
        /// returns true for every key.
        /// </summary>
        public void _refreshInmunityMask()
        {
            InmunityStatusMask = 0u;
            effects.Foreach((key, list) =>
            {
                foreach (var effect in list)
                {
                    if (effect is InmunityEffect)
                    {
                        InmunityStatusMask |= ((InmunityEffect)effect).InmunityStatusMask;
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// Only sets Disperse; removing the effect is left to whatever reads that flag. With
        /// idDisper false, every effect is flagged only when both masks are zero, and none are
        /// flagged otherwise. With idDisper true, only BattleEffects whose status mask overlaps
        /// disperMask, or whose type mask overlaps disperEffectTypeMask, are flagged.
        /// </summary>
        public void ClearEffects(bool excludeDeath = true, bool idDisper = false, uint disperMask = 0, uint disperEffectTypeMask = 0)
        {
            foreach (var kv in effects)
            {
                foreach (var e in kv.Value)
                {
                    if (!idDisper)
                    {
                        //如果设置了驱散类型，则不为FALSE的清空效果
                        if (disperMask == 0 && disperEffectTypeMask == 0)
                        {
                            e.Disperse = true;
                            continue;
                        }
                    }
                    else
                    {
                        if (e is BattleEffect)
                        {
                            if (disperMask != 0)
                            {
                                if ((e.EffectStatusMask & disperMask) != 0)
                                {
                                    e.Disperse = true;
                                }
                            }
                            if (disperEffectTypeMask != 0)
                            {
                                if ((((BattleEffect)e).EffectTypeMask & disperEffectTypeMask) != 0)
                                {
                                    e.Disperse = true;
                                }
                            }
                        }
                    }              
                }
            }
        }

        /// <summary>
        /// Flags every effect with this ID, under any key.
        /// </summary>
        public void ClearEffect(long id)
        {
            foreach (var kv in effects)
            {
                foreach (var e in kv.Value)
                {
                    if (e.ID == id)
                    {
                        e.Disperse = true;
                    }
                }
            }
        }
        
        public void ClearDeathEffect()
        {
            foreach (var kv in effects)
            {
                foreach (var e in kv.Value)
                {
                }
            }
        }

        /// <summary>
        /// Sets behaviour by priority: death first, then freeze or stun, then confusion without a
        /// target; when none applies, a role left uncontrollable returns to idle.
        /// </summary>
        protected void updateAutoStatus()
        {
            // Example: HP -30 without the Death flag. With ShallowGrave, HP is set to 1 and the
            // role lives. Without it, effects are flagged and the death behaviour starts.
            if (!StatusCheck((uint)ERoleStatus.Death) && Data[ERoleProperty.Hp] <= 0)
            {
                if (!StatusCheck((uint)ERoleStatus.ShallowGrave))
                {
                    ClearEffects();
                    if (!(currentBehavior is DeathBehavior))
                    {
                        Battle.Scene.DispatchEvent(EBattleRoleEvent.RoleDead, this);
                        DoBehavior(BattleBehaviors[EBehaviorType.Death], true);
                        if(Data.BattleRoleType == EBattleRoleType.Chief)
                        {
                            // A chief gets an extra base Update in this frame, right after
                            // switching to the death behaviour.
                            base.Update();
                        }
                        // Setting the flag here means the check below finds the death behaviour
                        // already running and returns without a second RoleDead event.
                        statusMask |= (uint)ERoleStatus.Death;
                        _isDead = true;
                    }
                }
                else
                {
                    Data.Set(ERoleProperty.Hp, 1);
                }
            }

            // Covers a Death flag set elsewhere, for instance through AddStatusMask; the event and
            // behaviour switch happen only once, while the behaviour is not yet death.
            if (StatusCheck((uint)ERoleStatus.Death))
            {
                if (!(currentBehavior is DeathBehavior))
                {
                    Battle.Scene.DispatchEvent(EBattleRoleEvent.RoleDead, this);
                    DoBehavior(BattleBehaviors[EBehaviorType.Death], true);
                    _isDead = true;
                }
                return;
            }

            if (StatusCheck((uint)ERoleStatus.Freeze) || StatusCheck((uint)ERoleStatus.Stun))
            {
                if (!(currentBehavior is UncontrollableBehavior))
                {
                    // Switches only once; the behaviour is kept while either flag stays set.
                    DoBehavior(BattleBehaviors[EBehaviorType.UncontrollableBehavior], true);
                }
                return;
            }

            if (StatusCheck((uint)ERoleStatus.Confuse) && Aggro.Target == null)
            {
                // Unlike the freeze branch, this forces the uncontrollable behaviour again on
                // every frame while confused with no aggro target.
                DoBehavior(BattleBehaviors[EBehaviorType.UncontrollableBehavior], true);
                return;
            }

            if (currentBehavior is UncontrollableBehavior)
            {
                // Reached only when no death or control condition holds, letting the AI decide
                // again.
                DoBehavior(BattleBehaviors[EBehaviorType.Idle], true);
            }
        }

        public void SetAIEnable(bool enable)
        {
            AiEnable = enable;
            if (!enable)
            {
                // Switches to idle without the force flag that updateAutoStatus uses.
                DoBehavior(BattleBehaviors[EBehaviorType.Idle], false);
            }
        }

		public void SetRefreshPause(bool pause)
		{
			_isCasterPauseRefreshSkill = pause;

			// Pausing forces idle at once; resuming changes no behaviour and lets the AI run on
			// its next interval.
			if (pause)
			{
				DoBehavior(BattleBehaviors[EBehaviorType.Idle], true);
			}
		}

        private void GetAggroOrCollisionAvatars()
        {
            aggroCache.Clear();
            collisionCache.Clear();
            // While moving to attack or close in, one query fills both caches. The predicate adds
            // enemies to aggroCache (passed as userData) and returns true for every living
            // non-self role, so collisionCache receives all of them.
            if (Data[ERoleProperty.MoveSpeed] != 0 && AI != null && (AI.Decision == "ABD_Attack" || AI.Decision == "ABD_GetClose"))
            {
                if(StatusCheck((uint)ERoleStatus.Confuse))
                {
                    Scene.Query(collisionCache, _QueryAggroAndCollisionOnConfuse, aggroCache, 1, true);
                }
                else
                {
                    Scene.Query(collisionCache, _QueryAggroAndCollision, aggroCache, 1, true);
                }
            }
            else
            {
                // In every other case only aggroCache is filled, so CollisionCheck receives an
                // empty list.
                GetInteractiveAvatars(ERoleRelationType.Enemy, aggroCache);
            }
        }

        public virtual List<SceneObject> GetInteractiveAvatars(
            ERoleRelationType type, List<SceneObject> buffer = null, bool ignorDeath = true)
        {
            // Confusion remaps targets: Enemy becomes AlliesExceptSelf, while Allies and
            // AlliesExceptSelf become Enemy. Self, All and AllExceptSelf stay unchanged.
            if(StatusCheck((uint)ERoleStatus.Confuse))
            {
                if(type == ERoleRelationType.Enemy)
                {
                    type = ERoleRelationType.AlliesExceptSelf;
                }
                else if (type == ERoleRelationType.Allies)
                {
                    type = ERoleRelationType.Enemy;
                }
                else if(type == ERoleRelationType.AlliesExceptSelf)
                {
                    type = ERoleRelationType.Enemy;
                }
            }
            // A given buffer is appended to, not cleared; with none, a new list is returned.
            buffer = buffer ?? new List<SceneObject>();
            switch (type)
            {
                case ERoleRelationType.Self:
                    // ignorDeath only affects Self; the scene query predicates always drop dead
                    // roles.
                    if (ignorDeath || !StatusCheck((uint)ERoleStatus.Death))
                    {
                        buffer.Add(this);
                    }
                    break;
                case ERoleRelationType.Enemy:
                    Scene.Query(buffer, _queryFilterEnemy, null, 1, true);
                    break;
                case ERoleRelationType.All:
                    Scene.Query(buffer, _queryFilterAll, null, 1, true);
                    break;
                case ERoleRelationType.AllExceptSelf:
                    Scene.Query(buffer, _queryFilterAllExceptSelf, null, 1, true);
                    break;
                case ERoleRelationType.Allies:
                    Scene.Query(buffer, _queryFilterAllies, null, 1, true);
                    break;
                case ERoleRelationType.AlliesExceptSelf:
                    Scene.Query(buffer, _queryFilterAlliesExceptSelf, null, 1, true);
                    break;
            }
            
            return buffer;
        }

        /// <summary>
        /// Returning true puts the object into the query's main buffer; enemies also go into the
        /// list passed as userData.
        /// </summary>
        public bool _QueryAggroAndCollision(SceneObject obj, object userData)
        {
            if (!(obj is BattleRole))
            {
                return false;
            }
            var p = (BattleRole)obj;

            if (p.StatusCheck((uint)ERoleStatus.Death))
            {
                return false;
            }

            ERoleRelationType type = BattleUtils.CheckRelation(this, p);

            if (type == ERoleRelationType.Enemy)
            {
                var cache = (List<SceneObject>)userData;
                cache.Add(obj);
                return true;
            }

            if (type == ERoleRelationType.Self)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors _QueryAggroAndCollision, but while confused it adds allies other than self to
        /// the aggro list instead of enemies.
        /// </summary>
        public bool _QueryAggroAndCollisionOnConfuse(SceneObject obj, object userData)
        {
            if (!(obj is BattleRole))
            {
                return false;
            }
            var p = (BattleRole)obj;

            if (p.StatusCheck((uint)ERoleStatus.Death))
            {
                return false;
            }

            ERoleRelationType type = BattleUtils.CheckRelation(this, p);

            if (type == ERoleRelationType.AlliesExceptSelf)
            {
                var cache = (List<SceneObject>)userData;
                cache.Add(obj);
                return true;
            }

            if (type == ERoleRelationType.Self)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Includes this role itself as well as its allies.
        /// </summary>
        public bool _QueryFuncAllies(SceneObject obj, object userData)
        {
            if (!(obj is BattleRole))
            {
                return false;
            }
            var p = (BattleRole)obj;

            if (p.StatusCheck((uint)ERoleStatus.Death))
            {
                return false;
            }

            ERoleRelationType type = BattleUtils.CheckRelation(this, p);

            if (type != ERoleRelationType.AlliesExceptSelf &&
                type != ERoleRelationType.Self)
            {
                return false;
            }

            return true;
        }

        public bool _QueryFuncAlliesExceptSelf(SceneObject obj, object userData)
        {
            if (!(obj is BattleRole))
            {
                return false;
            }
            var p = (BattleRole)obj;

            if (p.StatusCheck((uint)ERoleStatus.Death))
            {
                return false;
            }

            ERoleRelationType type = BattleUtils.CheckRelation(this, p);

            if (type != ERoleRelationType.AlliesExceptSelf)
            {
                return false;
            }

            return true;
        }

        public bool _QueryFuncAll(SceneObject obj, object userData)
        {
            if (!(obj is BattleRole))
            {
                return false;
            }
            var p = (BattleRole)obj;

            if (p.StatusCheck((uint)ERoleStatus.Death))
            {
                return false;
            }

            return true;
        }

        public bool _QueryFuncAllExceptSelf(SceneObject obj, object userData)
        {
            if (!(obj is BattleRole))
            {
                return false;
            }
            var p = (BattleRole)obj;

            if (p.StatusCheck((uint)ERoleStatus.Death))
            {
                return false;
            }

            ERoleRelationType type = BattleUtils.CheckRelation(this, p);

            if (type == ERoleRelationType.Self)
            {
                return false;
            }

            return true;
        }

        public bool _QueryFuncEnemy(SceneObject obj, object userData)
        {
            if (!(obj is BattleRole))
            {
                return false;
            }
            var p = (BattleRole)obj;

            if (p.StatusCheck((uint)ERoleStatus.Death))
            {
                return false;
            }

            ERoleRelationType type = BattleUtils.CheckRelation(this, p);

            if (type != ERoleRelationType.Enemy)
            {
                return false;
            }

            return true;
        }

        internal void AddStatusMask(uint mask)
        {
            statusMask |= mask;
        }

        internal void RemoveStatusMask(uint mask)
        {
            statusMask &= ~mask;
        }

        public Effect GetEffectById(long id)
        {
            foreach (var kv in effects)
            {
                foreach (var e in kv.Value)
                {
                    if (e.ID == id)
                        return kv.Value.First.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Counts BattleEffects whose type mask shares a bit with mark. Example: mark 0b0101 counts
        /// an effect with mask 0b0100. A mark of 0 always gives count 0 and false.
        /// </summary>
        public bool CheckEffectMark(uint mark, out int count)
        {
            count = 0;
            foreach (var kv in effects)
            {
                foreach (var e in kv.Value)
                {
                    BattleEffect be = e as BattleEffect;
                    if (be != null)
                    {
                        if (mark != 0 && (be.EffectTypeMask & mark) != 0)
                        {
                            count++;
                        }
                    }
                }
            }
            return count > 0;
        }

        public bool CheckDeath()
        {
            // Also true for a role whose HP has fallen to 0 or below before updateAutoStatus sets
            // the flag, even one that ShallowGrave will hold at 1 HP.
            return StatusCheck((uint)ERoleStatus.Death) || Data[ERoleProperty.Hp] <= 0;
        }

        /// <summary>
        /// Sets the behaviour directly instead of through DoBehavior, and clears every status bit;
        /// effects and the immunity mask are left as they are.
        /// </summary>
        public void ReBirth()
        {
            Data[ERoleProperty.Hp] = Data[ERoleProperty.MaxHp];
            statusMask = 0;
            currentBehavior = BattleBehaviors[EBehaviorType.Idle];
            _isDead = false;
        }

        public override void AddEffects(params Effect[] effects)
        {
            if (IsNoGetNewEffect)
            {
                return;
            }
            // Each effect in turn goes through the filters, caster replacement, immunity
            // stripping, and then either extends existing effects or is added.
            for (int i = 0; i < effects.Length; ++i)
            {
                if (_addEffectFilterFunc != null)
                {
                    bool result = true;
                    for (int j = 0; j < _addEffectFilterFunc.Count; ++j)
                    {
                        // The &= runs every filter, even after one has already returned false.
                        result &= _addEffectFilterFunc[j].Invoke(effects[i]);
                    }
                    if (!result)
                    {
                        continue;
                    }
                }
                if (effects[i].Caster is BattleRole &&
                   ((BattleRole)effects[i].Caster)._replaceEffectConfigs.ContainsKey(effects[i].ID))
                {
                    var caster = ((BattleRole)effects[i].Caster);
                    var newEffect = Effect.CreateEffect<Effect>(caster._replaceEffectConfigs[effects[i].ID].GetObject());
                    newEffect.Init(effects[i].Caster, effects[i].ProcessData);
                    // Writes into the params array, so an array the caller passed explicitly sees
                    // the replacement effect.
                    effects[i] = newEffect;
                }
                // Example: immunity mask 0b0010 and effect mask 0b0110 leave 0b0100.
                effects[i].EffectStatusMask &= ~InmunityStatusMask;
                // An ExtandEffect that is also a BattleEffect is never added itself. It adds
                // Overtime to each existing effect that has a duration, is still running, and
                // shares a status bit with TargetStatus; a TargetStatus of 0 makes it do nothing.
                if (effects[i] is BattleEffect && (effects[i] is ExtandEffect))
                {
                    uint targetStatusMark = (effects[i] as ExtandEffect).TargetStatus;
                    double overtime = (effects[i] as ExtandEffect).Overtime;
                    if (targetStatusMark != 0)
                    {
                        this.effects.Foreach((key, item) =>
                        {
                            if (item != null)
                            {
                                foreach (Effect e in item)
                                {
                                    if (e.Duration != 0 && e.TimePassed < e.Duration && (targetStatusMark & e.EffectStatusMask) != 0)
                                        e.Duration += overtime;
                                }
                            }
                            return true; 
                        });
                    }
                }
                else
                {
                    base.AddEffects(effects[i]);
                }
            }
        }

        public bool GetAiEnable()
        {
            return AiEnable;
        }

        public void AddEffectFilter(Func<Effect, bool> func)
        {
            if(_addEffectFilterFunc == null)
            {
                _addEffectFilterFunc = new List<Func<Effect, bool>>();
            }
            _addEffectFilterFunc.Add(func);
        }

        public void RemoveEffectFilter(Func<Effect, bool> func)
        {
            if(_addEffectFilterFunc == null)
            {
                return;
            }
            _addEffectFilterFunc.Remove(func);
        }

        /// <summary>
        /// Produces "key(count)," for each non-empty effect list, ending with a trailing comma, or
        /// an empty builder when there are no effects.
        /// </summary>
        public System.Text.StringBuilder GetEffectIdStr()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var kv in effects)
            {
                if (kv.Value.Count != 0)
                {
                    sb.Append(kv.Key + "(" + kv.Value.Count + "),");
                }
            }

            return sb;
        }

        public override YKRect OnRefreshBounds()
        {
            // Bounds are a circle of the role's collision radius around its position.
            return BattleUtils.GetCircleBounds(Position, Data.CollisionRadius);
        }

		//角色收到攻击后的怒气计算，RageAdd是自己的怒气，beHitRage是对方的，如果自己怒气修改量存在不同倍数的情况，请在计算时乘上相应的倍数
        public void RageAddOnBeHit(BattleRole role, double beHitRage)
        {
            //有无敌屏蔽怒气增加的buff/被击者是无敌状态时
			if (!role.StatusCheck((uint)ERoleStatus.Calm))
            {
                // Raises the rage of the role passed in, not of this one; a Calm status blocks the
                // gain.
                role.Data[ERoleProperty.Rage] += beHitRage;
            }
        }

        public void RageAddOnAtckBeHit(BattleRole role, double AtcRage)
        {
            //有无敌屏蔽怒气增加的buff/被击者是无敌状态时
			if (!role.StatusCheck((uint)ERoleStatus.Calm))
            {
                // Same rule as on being hit: the given role gains the rage unless it is Calm.
                role.Data[ERoleProperty.Rage] += AtcRage;
            }
        }

		//RageAdd是自己，KillRage是对方的，如果自己怒气修改量存在不同倍数的情况，请在计算时乘上相应的倍数
        public void RageAddOnKillEnemy(BattleRole role, double KillRage)
        {
            //有无敌屏蔽怒气增加的buff/被击者是无敌状态时
			if (!role.StatusCheck((uint)ERoleStatus.Calm))
            {
                // Adds the kill rage to the given role unless that role is Calm.
                role.Data[ERoleProperty.Rage] += KillRage;
            }
        }
    }
}

/*
 * Flies a bullet from target to target, hitting each one and then locking onto a random unhit role
 * within jump distance, for up to MaxHitCount hits. Between hits it waits JumpInterval seconds.
 * After the last hit, or when no candidate remains, it ends, or, if IsBack was configured, flies
 * back to the point saved at start. When IsFollow is set, OnDummyRoleStart spawns a dummy role and
 * drags the root caster along each frame. OnBulletEnd removes the dummy and re-enables the caster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YoukiaCore;

namespace BattleSystem
{
    public class ChainBullet : Bullet, ITargetLock
    {
        BattleRole _lockedTarget;
        List<SceneObject> avatarCache = new List<SceneObject>();
        uint _chainCount = 0;
        double _jumpInterval;
        bool _isBack = false;
        /// <summary>
        /// Kept squared because it is passed straight to BattleTargetFliter; 64 matches a
        /// JumpDistance of 8.
        /// </summary>
        double _jumpDistanceSquared = 64;
        public double JumpInterval = 0.2f;

        public double JumpDistance
        {
            get{
                return System.Math.Sqrt(_jumpDistanceSquared);
            }
            set{
                _jumpDistanceSquared = value * value;
            }
        }

        public bool RepeatHit = false;

        public bool IsFollow = false;

        private BattleRole _dummyCaster;

        YKVector2d _startPos;

        public ChainBullet()
        {
            MaxHitCount = 5;            //  默认跳五次         
        }

        protected override bool OnDummyRoleUpdate()
        {
            TimePassed += BattleDefine.FRAME_DELTA;
            if (TimePassed > TimeOut)
            {
                return false;
            }

            // The wait only counts down after the first hit; while it runs, the bullet does not
            // move.
            if (_jumpInterval > 0 && _chainCount > 0)
            {
                _jumpInterval -= BattleDefine.FRAME_DELTA;
                return true;
            }

            // Stops after the last hit, or, when returning, once the return leg has pushed
            // _chainCount to MaxHitCount + 1.
            if (_chainCount >= MaxHitCount && _isBack == false || _chainCount > MaxHitCount && _isBack == true)
            {
                return false;
            }

            if (_chainCount < MaxHitCount)
            {
                YKVector2d dir = _lockedTarget.Position - Position;
                double distance = Position.Distance(_lockedTarget.Position);
                dir /= distance;

                if (dir != YKVector2d.Zero)
                {
                    Direction = dir;
                }

                // Snaps onto the target when it is within one frame of travel; for example, speed
                // 20 and a 0.05 delta give a 1-unit threshold.
                if (distance < Speed * BattleDefine.FRAME_DELTA)
                {
                    Position = _lockedTarget.Position;
                    _chainCount++;
                    _jumpInterval = JumpInterval;
                    OnBulletHit(_lockedTarget);
                    // With RepeatHit the hit set is cleared, so only the role just struck is
                    // excluded from the next pick.
                    if (RepeatHit)
                        hitChecker.Clear();

                    hitChecker.Add(_lockedTarget.UUID);

                    // Candidates are the roles the caster can interact with, filtered by jump
                    // distance and masks, shuffled, and stripped of roles already hit; the first
                    // one left becomes the next lock.
                    Caster.GetInteractiveAvatars(TargetType, avatarCache);
                    BattleUtils.BattleTargetFliter(this, avatarCache, _jumpDistanceSquared, PosLimitMask, HitObjectMask);
                    BattleUtils.BattleTargetSort(this, avatarCache, ESortStyleType.Random, ESortOrderType.HightToLow);
                    avatarCache.RemoveAll((avatar) =>
                    {
                        return hitChecker.Contains(avatar.UUID);
                    });
                    if (avatarCache.Count > 0)
                    {
                        _lockedTarget = (BattleRole)avatarCache[0];
                        // Tells the new target the travel time to it plus one second.
                        _lockedTarget.DispatchEvent(EBattleRoleEvent.RoleSkillHit, (float)(Position.Distance(_lockedTarget.Position) / Speed + 1f));
                    }
                    else
                    {
                        // No candidate is left, so jumping ends: the bullet either finishes or
                        // starts the return leg.
                        _chainCount = (uint)MaxHitCount;
                    }
                }
                else
                {
                    Position += dir * Speed * BattleDefine.FRAME_DELTA;

                }
                avatarCache.Clear();
            }
            else if (_chainCount == MaxHitCount)
            {
                // On the return leg, reaching the start point bumps _chainCount past MaxHitCount,
                // so the final return expression yields false.
                YKVector2d dir = _startPos - Position;
                double distance = Position.Distance(_startPos);
                dir /= distance;

                Direction = dir;

                if (distance < Speed * BattleDefine.FRAME_DELTA)
                {
                    _chainCount++;
                }
                else
                {
                    Position += dir * Speed * BattleDefine.FRAME_DELTA;

                }
            }

            if (IsFollow)
            {
                RootCaster.Position = Position;
                RootCaster.Direction = Direction;
            }

            // A pending interval keeps the bullet alive even when the chain count alone would end
            // it.
            if (_jumpInterval > 0)
                return true;
            return _chainCount < MaxHitCount || _isBack && _chainCount <= MaxHitCount;
        }

        public override void OnDummyRoleStart()
        {
            MaxHitCount = System.Math.Max(MaxHitCount, 1);
            _chainCount = 0;
            if(_isBack)
            {
                // The return point is captured only when IsBack is set, so SetData must run before
                // this.
                _startPos = RootCaster.Position;
            }
            if(IsFollow)
            {
                // Builds a dummy role with 1 HP, an idle behavior, and the root caster's camp,
                // position, direction and aggro value, then disables Caster until OnBulletEnd.
                _dummyCaster = new BattleRole(RootCaster.Scene);
                _dummyCaster.Camp = RootCaster.Camp;
                _dummyCaster.Mask = 1;
                var tableData = new BattleRoleData();
                tableData.Sid = -1;
                tableData[ERoleProperty.Hp] = 1;
                tableData[ERoleProperty.MaxHp] = 1;
                RootCaster.Scene.AddObject(_dummyCaster);
                _dummyCaster.Init(_dummyCaster.BattleBehaviors[EBehaviorType.Idle], tableData);
                _dummyCaster.IsNoGetNewEffect = true;
                _dummyCaster.Position = RootCaster.Position;
                _dummyCaster.Direction = RootCaster.Direction;
                _dummyCaster.Aggro.AggroValue = RootCaster.Aggro.AggroValue;
                _dummyCaster.Aggro.Enable = false;
                Caster.Enable = false;
            }
            base.OnDummyRoleStart();
        }

        protected override void OnBulletEnd()
        {
			_lockedTarget = null;
            if(IsFollow)
            {
                RootCaster.Scene.RemoveObject(_dummyCaster);
                Caster.Enable = true;
            }
            
            // 击中位置可能离释放者有距离，返回时需要重置位置
            if (_isBack && IsFollow)
            {
                RootCaster.Position = _startPos;
            }
            base.OnBulletEnd();
        }

        #region ITargetLock 成员

        public BattleRole LockedTarget
        {
            get
            {
                return _lockedTarget;
            }
            set
            {
                _lockedTarget = value;
            }
        }

        #endregion

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            ChainBulletConfig config = (ChainBulletConfig)args[0];
            JumpDistance = config.JumpDistance;
            JumpInterval = config.JumpInterval;
            _jumpInterval = JumpInterval;
            _isBack = config.IsBack;
            IsFollow = config.IsFollow;
        }
    }
}

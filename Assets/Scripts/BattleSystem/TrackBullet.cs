/*
 * Bullet that flies from its root caster toward LockedTarget, either stepping at Speed or
 * interpolating over TimeOut, and can refresh the target position on each update. OnDummyRoleStart
 * places it at an offset from the root caster and records the start and target positions that
 * Distance and Progress use. On ending, it hands LockedTarget to any TargetLockSkill among the End
 * skills, fires them all and clears the lock. LockedTarget must be set before the bullet starts.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    //追踪目标的子弹
    public class TrackBullet : Bullet, ITargetLock, IParabolicMotion
    {
        private BattleRole _lockedTarget;
        private YKVector2d _startPos;
        private YKVector2d _targetPos;
        public bool IsTrack = true;

        //是否开启抛物线弹道
        public bool ParabolicEnable { get; set; }

        //抛物线倾斜角度
        public double Angle { get; set; }

        //飞行距离
        public double Distance
        {
            get { return _startPos.Distance(_targetPos); }
        }

        //按超时时间插值飞行到目标
        public bool IsFlyByTimeout;
        private double[] _offsetPos;

        public double[] Offset { get { return _offsetPos; } }

        public TrackBullet()
        {
        }

        public override void OnDummyRoleStart()
        {
            //临时处理：特定角色的子弹按等级设置位置偏移
            if (RootCaster.Data.Sid == 23101)
            {
                var lev = (int)RootCaster.Data[ERoleProperty.Level] / 10;
                // Level divided by 10 picks the offset: level 25 gives bracket 2 and offset {0,
                // 13, -1.6}, while level 40 and above keep the configured offset.
                switch (lev)
                {
                    case 0:
                        _offsetPos = new double[]{0, 9, 0};
                        break;
                    case 1:
                        _offsetPos = new double[] { 0, 11, -1.2 };
                        break;
                    case 2:
                        _offsetPos = new double[] { 0, 13, -1.6 };
                        break;
                    case 3:
                        _offsetPos = new double[] { 0, 14, -2 };
                        break;
                }
            }
            // Only elements 0 and 2 are used, combined with the root caster's facing by
            // BattleUtils.PositionOffsetAdd, so the offset array needs at least three elements.
            Position = RootCaster.Position + BattleUtils.PositionOffsetAdd(RootCaster.Direction, new YKVector2d(_offsetPos[0], _offsetPos[2]));
            base.OnDummyRoleStart();
            _startPos = Position;
            _targetPos = LockedTarget.Position;
        }

        protected override bool OnDummyRoleUpdate()
        {
            if (IsTrack)
            {
                _targetPos = LockedTarget.Position;
            }
            var ret = false;
            if (IsFlyByTimeout)
            {
                // TimeOut 2 and TimePassed 0.5 put the bullet a quarter of the way; it finishes
                // once TimePassed reaches TimeOut.
                Position = YKVector2d.Lerp(_startPos, _targetPos, TimePassed / TimeOut);
                ret = TimePassed < TimeOut;
            }
            else
            {
                var dir = _targetPos - Position;
                var dis = Position.Distance(_targetPos);
                dir = dir / dis;
                Direction = dir;
                // Speed 10 with an interval of 0.1 steps 1 unit, so a remaining distance of 0.8
                // snaps onto the target and ends the flight.
                if (dis < Speed * LateUpdateManager.UpdateInterval)
                {
                    Position = _targetPos;
                    ret = false;
                }
                else
                {
                    Position = Position + dir * Speed * LateUpdateManager.UpdateInterval;
                    ret = true;
                }
            }
            // The non-short-circuit & runs the base update every time, and flight continues only
            // while both report true.
            return ret & base.OnDummyRoleUpdate();
        }

        protected override void OnBulletEnd()
        {
            foreach (var effect in this.bulletSkills[(int)EBulletEvent.End])
            {
                if (effect is TargetLockSkill)
                    ((TargetLockSkill)effect).AddTarget(new BattleRole[1] { LockedTarget });
                effect.OnEvent(this, ProcessData);
            }
            LockedTarget = null;
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            TrackBulletConfig bulletConfig = (TrackBulletConfig)args[0];
            ParabolicEnable = bulletConfig.ParabolicEnable;
            Angle = bulletConfig.Angle;
            IsTrack=bulletConfig.IsTrack;
            _offsetPos = bulletConfig.Offset;
            IsFlyByTimeout=bulletConfig.IsFlyByTimeout;
            if (_offsetPos.Length != 3)
            {
                // The error is only logged; the offset is kept and still used at start.
                Log.Error("TrackBullet 子弹位置偏移量格式有误! id :"+bulletConfig.id);
            }
        }

        public BattleRole LockedTarget
        {
            get { return _lockedTarget; }
            set
            {
                _lockedTarget = value;
            }
        }

        //子弹飞行距离/目标与子弹生成点间的距离
        public double Progress
        {
            get
            {
                var leftDis = _startPos.Distance(Position);
                var dis = _startPos.Distance(_targetPos);
                // 0 at spawn and 1 on reaching the target position; a tracked target that moves
                // closer can push it past 1.
                return leftDis / dis;
            }
        }

    }
}

/*
 * Bullet that travels straight along MoveDir while spinning its facing, and on ending fires its
 * sub-bullet skill in ExplosionCount evenly spaced directions. Setting SubBullet makes it the only
 * bullet of the internal BulletSkill. Init registers that one skill for both the Trigger and End
 * events before the base Init runs.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 冰球子弹
    /// </summary>
    public class FrozenOrbBullet : Bullet
    {
        private ReflectionData<Bullet> _subBullet;

        //子弹自转速度
        public double RotationSpeed = 0;
        public ReflectionData<Bullet> SubBullet
        {
            get { return _subBullet; }
            set
            { 
                _subBullet = value;
                Skill.Bullets.Clear();
                Skill.Bullets.Add(_subBullet);
            }
        }

        //子弹爆炸个数
        public int ExplosionCount = 10;

        protected BulletSkill Skill;
        public FrozenOrbBullet()
        {
            Skill = new BulletSkill();
            TriggerInterval = 0.1f;
            Speed = 10;
            TimeOut = 2;
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            FrozenOrbBulletConfig config = (FrozenOrbBulletConfig)args[0];
            SubBullet = config.SubBullet.GetObject();
        }

        public override void Init(BattleRole caster, Dictionary<string, object> processData)
        {
            AddBulletSkills(EBulletEvent.Trigger, Skill);
            AddBulletSkills(EBulletEvent.End, Skill);
            base.Init(caster, processData);
        }

        protected override bool OnDummyRoleUpdate()
        {
            Position += MoveDir * Speed * LateUpdateManager.UpdateInterval;
            // RotationSpeed 0 picks a random angle on each update; otherwise the angle grows with
            // elapsed time.
            float rot = (RotationSpeed == 0) ? Battle.Random.randomValue(0f, (float)Math.PI * 2) : (float)(TimePassed * RotationSpeed);
            Direction.Set((float)Math.Cos(rot), (float)Math.Sin(rot));
            return base.OnDummyRoleUpdate();
        }

        protected override void OnBulletEnd()
        {
            //按等分角度依次朝各方向触发结束事件
            if (ExplosionCount > 0)
            {
                // ExplosionCount 10 gives steps of about 0.63 rad, fired 0.02 s apart, so all ten
                // go off within 0.2 s. A count of zero or less fires nothing.
                float dRot = ((float)Math.PI * 2) / ExplosionCount;
                for (int i = 0; i < ExplosionCount; i++)
                {
                    // Copied on each iteration so every timer callback sees its own index rather
                    // than the shared loop variable.
                    int index = i;
                    TimerManager.AddTimer(0.2f / ExplosionCount * i, () =>
                        {
                            Direction.Set((float)Math.Cos(dRot * index), (float)Math.Sin(dRot * index));
                            foreach (var effect in this.bulletSkills[(int)EBulletEvent.End])
                            {
                                effect.OnEvent(this, ProcessData);
                            }
                        }, true, false, 0);
                }
            }
        }
    }
}

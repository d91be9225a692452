/*
 * A BattleRole that stands in for its caster. Data, Aggro, Scene and the search for interactive
 * avatars all come from Caster, and writes to Scene or Aggro are ignored. Init must run before any
 * of those members is read; it copies the caster's position, direction and battle and keeps the
 * shared ProcessData. Update runs OnDummyRoleStart once, then OnDummyRoleUpdate on every call.
 * Whenever that returns false it calls OnDummyRoleEnd, which removes the object from the caster's
 * scene. Subclasses such as bullets override these hooks.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    // 代理角色，用于创建一些持续时间较长的虚拟的角色，
    // 如子弹，持续性地形，龙珠等。
    //
    // 用作实现具有复杂行为的Effect，如实现追踪弹道，
    // 龙珠效果等
    //
    public class DummyRole : BattleRole
    {
        public BattleRole Caster;
        private bool _isStart;
        protected Dictionary<string, object> ProcessData;

        public DummyRole()
        {
            Mask = 0;  
        }

        public override BattleScene Scene
        {
            get
            {
                return Caster.Scene;
            }
            set
            { }
        }

        public virtual void Init(BattleRole caster, Dictionary<string, object> processData)
        {
            Caster = caster;
            Position = caster.Position;
            Direction = caster.Direction;
            ProcessData = processData;
            Battle = caster.Battle;
        }

        public override BattleRoleData Data
        {
            get
            {
                return Caster.Data;
            }
        }

        public override BattleAggro Aggro
        {
            get
            {
                return Caster.Aggro;
            }
            set
            { }
        }

        public override void AddEffects(params Effect[] effects)
        {
            base.AddEffects(effects);
            for (int i = 0; i < effects.Length; i++)
            {
                if (RootCaster != null)
                {
                    RootCaster.DispatchEvent(EAvatarEvent.EffectAdd, this, effects[i]);
                }
            }
        }

        /// <summary>
        /// Follows Caster links through nested dummies to the first non-dummy role, so a bullet
        /// spawned by a bullet still reports to the role that fired the first one.
        /// </summary>
        public BattleRole RootCaster
        {
            get
            {
                if (Caster is DummyRole)
                {
                    return (Caster as DummyRole).RootCaster;
                }
                else
                {
                    return Caster;
                }
            }
        }

        public override List<SceneObject> GetInteractiveAvatars(ERoleRelationType type, List<SceneObject> buffer = null, bool ignorDeath = true)
        {
            return Caster.GetInteractiveAvatars(type, buffer, ignorDeath);
        }

        public override void Update()
        {
            if (!_isStart)
            {
                OnDummyRoleStart();
                _isStart = true;
            }

            if (!OnDummyRoleUpdate())
            {
                OnDummyRoleEnd();
            }
        }

        protected virtual bool OnDummyRoleUpdate()
        {
            // Returning false ends a plain DummyRole on its first update.
            return false;
        }

        public virtual void OnDummyRoleStart()
        {

        }

        public virtual void OnDummyRoleEnd()
        {
            Scene.RemoveObject(this);
        }
    }
}

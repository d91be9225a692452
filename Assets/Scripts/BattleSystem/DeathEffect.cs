/*
 * Marks a role as dead: the effect reports the Death status and covering behaviour, has zero
 * duration and no configuration, and sets the target's HP to 0 when it starts.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class DeathEffect : Effect
    {
        public DeathEffect() : base(0) 
        {
            Duration = 0;
        }

        public override bool Cover
        {
            get
            {
                return true;
            }
        }

        public override uint EffectStatusMask
        {
            get
            {
                return (uint)ERoleStatus.Death;
            }
        }

        public override void SetData(params object[] args)
        {
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            target.Data[ERoleProperty.Hp] = 0;
        }
    }
}

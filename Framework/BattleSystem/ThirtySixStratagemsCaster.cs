using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// A side's thirty-six stratagems and the unseen role "ThirtySixCaster" that casts them from the side's centre.
    /// Each stratagem is ready after its cooldown and is cast once a battle.
    /// </summary>
    public class ThirtySixStratagemsCaster
    {
        public readonly BattleRole Caster;
        public bool Enable = true;
        public ThirtySixStratagemsInfo[] Infos = new ThirtySixStratagemsInfo[0];

        readonly ThreeKingdomsBattle _battle;
        readonly int _camp;

        public ThirtySixStratagemsCaster(ThreeKingdomsBattle battle, int camp, YKVector2d position)
        {
            _battle = battle;
            _camp = camp;
            Caster = new BattleRole(battle.Scene);
            Caster.Name = "ThirtySixCaster";
            Caster.Battle = battle;
            Caster.Camp = camp;
            Caster.Mask = 0;
            Caster.Position = position;
            BattleRoleData data = new BattleRoleData();
            data[ERoleProperty.Hp] = data[ERoleProperty.MaxHp] = 1;
            Caster.Init(Caster.BattleBehaviors[EBehaviorType.Idle], data);
            Caster.Aggro.Enable = false;
            battle.Scene.AddObject(Caster);
        }

        public void AddStrategems(ThirtySixStratagemsInfo info)
        {
            ThirtySixStratagemsInfo[] infos = new ThirtySixStratagemsInfo[Infos.Length + 1];
            Infos.CopyTo(infos, 0);
            infos[Infos.Length] = info;
            Infos = infos;
            Caster.CdManager.SetCd(info.Behavior.ID, info.Behavior.Cd);
        }

        /// <summary>Casts stratagem number index if it is ready; true if it was cast.</summary>
        public bool Cast(int index)
        {
            if (!Enable || index < 0 || index >= Infos.Length || !Infos[index].IsCanCast)
                return false;
            if (!Caster.DoBehavior(Infos[index].Behavior, true))
                return false;
            Infos[index].CastCount++;
            _battle.Scene.DispatchEvent(EBattleEvent.ThirtySixSkillCast, index, _camp);
            return true;
        }

        /// <summary>The side's own choice: the first ready stratagem.</summary>
        internal void AutoCast()
        {
            for (int i = 0; i < Infos.Length; i++)
            {
                if (Infos[i].IsCanCast && Caster.CdManager.GetCd(Infos[i].Behavior.ID) == 0 && Cast(i))
                    return;
            }
        }
    }
}

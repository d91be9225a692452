// The two sides of a battle as BattleRole.Camp numbers them (0 attacks, 1 defends).
public enum EBattleCamp
{
    BATTLE_CAMP_ATTACKER = 0,
    BATTLE_CAMP_DEFENDER = 1
}

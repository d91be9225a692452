/// <summary>
/// Properties take 0 to 9 in declaration order; end takes 10.
/// </summary>
public enum PropType
{
    Force,
    Intelligence,
    CommanderValue,
    RoleAttack,
    RoleDefence,
    MaxSoldierCount,
    Crit,
    Tenacity,
    AttackSpeed,
    MoveSpeed,
    end
}

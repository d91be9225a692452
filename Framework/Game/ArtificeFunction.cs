/// <summary>
/// Five functions, RoleRebirth 0 through TreasureResolveBluePrint 4, in declaration order.
/// </summary>
public enum ArtificeFunction
{
    RoleRebirth,
    RoleResolve,
    EquipmentResolve,
    TreasureResolve,
    TreasureResolveBluePrint
}

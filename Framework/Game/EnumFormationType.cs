// Formation indices (FormationManager.FormationDic keys start at 1): 0 is the index the PVE pages use when no formation
// is picked, 1 the first formation, which also defends the city.
public enum EnumFormationType
{
    /// <summary>
    /// Explicit values keep these indices fixed if members are added.
    /// </summary>
    PVE = 0,
    Defence = 1
}

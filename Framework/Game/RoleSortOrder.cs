/// <summary>
/// Quality 0 through Aptitude 4; end takes 5, one past them.
/// </summary>
public enum RoleSortOrder
{
    Quality,
    Level,
    SoldierType,
    Cost,
    Aptitude,
    end
}

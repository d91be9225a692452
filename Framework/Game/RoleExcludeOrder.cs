/// <summary>
/// InFormation 0, Assgined 1, Dispatch 2; InFormation is the default.
/// </summary>
public enum RoleExcludeOrder
{
    InFormation,
    Assgined,
    Dispatch
}

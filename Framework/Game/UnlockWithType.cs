/// <summary>
/// Has no members, so its default value 0 has no name.
/// </summary>
public enum UnlockWithType
{
}

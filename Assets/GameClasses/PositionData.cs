/// <summary>
/// 阵型上一个位置：State -1 未解锁，0 空，1 有武将
/// </summary>
public class PositionData
{
    public RoleData roleData;

    /// <summary>
    /// -1 locked, 0 empty, 1 holds a role.
    /// </summary>
    public int State;

    public int Index;
}

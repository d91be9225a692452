/// <summary>
/// Near is 0, so it is the default; Far is 1.
/// </summary>
public enum AttackDistance
{
    Near,
    Far
}

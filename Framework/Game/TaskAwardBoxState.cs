/// <summary>
/// HasGetAward 0, CanGetAward 1, CanTGetAward 2; HasGetAward is the default.
/// </summary>
public enum TaskAwardBoxState
{
    HasGetAward,
    CanGetAward,
    CanTGetAward
}

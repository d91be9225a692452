/// <summary>
/// Task progress runs from 0 to 2; Null is -1, outside that range.
/// </summary>
public enum TaskState
{
    UnFinish = 0,
    FinishButNotAward = 1,
    FinishAndGetAward = 2,
    Null = -1
}

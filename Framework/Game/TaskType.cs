/// <summary>
/// Four task types, MapTownTask 0 through ActiveTask 3.
/// </summary>
public enum TaskType
{
    MapTownTask,
    SociatyTask,
    MainTask,
    ActiveTask
}

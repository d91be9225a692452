// Where a task's "go" button leads: TaskSystemConfig.TaskGoTo[0]; the rest of the array holds the target's arguments.
public enum TaskGoToType
{
    Null = 0,
    Building,
    BuildingUpgrade,
    BuildingFunction,
    Duplicate,
    AssignDuplicate,
    Hero,
    VIP,
    SociatyTech,
    SociatyShop,
    AnyResBuildingLVLessThan,
    AnyResBuildingCanUnlock,
    AnyBuildingCanUpgrade,
    MapView,
    MainRoadMid,
    CurrentDuplicate,
    MapViewMonster,
    MapGroupOccupyTown,
    MapViewResByLV,
    MapViewResByResType
}

/// <summary>
/// Building area states, numbered 0 (UnOpen) through 3 (Lock).
/// </summary>
public enum BuildingAreaState
{
    UnOpen,
    IsInUnLocking,
    Unlock,
    Lock
}

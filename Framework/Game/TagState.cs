/// <summary>
/// UnSelect is 0, so an unset TagState reads as UnSelect.
/// </summary>
public enum TagState
{
    UnSelect,
    Select
}

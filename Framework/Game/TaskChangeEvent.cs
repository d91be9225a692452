// Global event keys.
public enum TaskChangeEvent
{
    /// <summary>
    /// Order fixes the key values: RefreshTaskModel 0 and RefreshView 1.
    /// </summary>
    RefreshTaskModel,
    RefreshView
}

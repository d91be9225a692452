// ActivityConfig ids that a view shows: 3 is the troops-reward activity with its meal-time windows (ActivityModel
// reads id 3 for it), which SLGLocalNotification's meal-time pushes are about.
public enum ShowType
{
    /// <summary>
    /// Explicit 3 must stay equal to the ActivityConfig id.
    /// </summary>
    FightActivity = 3
}

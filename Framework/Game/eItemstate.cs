/// <summary>
/// ALREADY 0, CANNOT 1, CAN 2; the two aliases add no values.
/// </summary>
public enum eItemstate
{
    ALREADY,
    CANNOT,
    CAN,
    // 时间签到的数据（TimeSignInActivityData）对同两种状态的写法，它的格子（TimeSignInActivityItem）按 CAN、CANNOT 显示
    CANCLICK = CAN,
    NOTYET = CANNOT
}

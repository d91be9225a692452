// Global event keys raised by the SDK handler.
public enum eSDKEvent
{
    /// <summary>
    /// Values run 0 to 17 in declaration order, so inserting or reordering members renumbers every
    /// later key.
    /// </summary>
    GetMemory,
    pay_success,
    pay_failed,
    GetTencentQSuccess,
    LoginUserSuccess,
    LoginServerFailed,
    GetServerListSuccess,
    GetServerListFailed,
    LoginServerSuccess,
    GetMaintainNoticeSuccess,
    ShareSuccess,
    ShareFail,
    BuyTencentQSuccess,
    GetGoodListSuccess,
    GetLimitTimeGoodsSuccess,
    GetLimitTimeHelpGoodsSuccess,
    GetBatteryPower,
    ResumeGame
}

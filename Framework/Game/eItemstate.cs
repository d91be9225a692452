public enum eItemstate
{
    ALREADY,
    CANNOT,
    CAN,
    CANCLICK,
    NOTYET
}

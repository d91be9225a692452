/// <summary>
/// None is 0, so an unset SearchUserOp reads as None.
/// </summary>
public enum SearchUserOp
{
    None,
    CallBackUserData,
    ShowUserData
}

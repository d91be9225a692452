public enum SearchUserOp
{
    None,
    CallBackUserData,
    OpenUserInfoWindow,
    ShowUserData
}

public enum ResSkinUnclockType
{
    Prop,
    Cost,
    Other,
    Default,
    VipLv,
    UserLv
}

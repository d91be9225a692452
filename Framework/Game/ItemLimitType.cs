// Award formats of PlayerModel.ParseAward.
public static class ItemLimitType
{
    public const int LimitType_Mail = 1;
}

// Award formats of PlayerModel.ParseAward.
public static class ItemLimitType
{
    /// <summary>
    /// A taken mail attachment: format 2, whose goods and resources ParseAward adds to the bag and the role (format 1 only lists them)
    /// </summary>
    public const int LimitType_Mail = 2;
}

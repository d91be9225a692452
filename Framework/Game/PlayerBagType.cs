// Award formats of PlayerModel.ParseAward.
public static class PlayerBagType
{
    /// <summary>
    /// Format 1 only lists the award. LimitType_Mail 2 also adds it.
    /// </summary>
    public const int Object = 1;
}

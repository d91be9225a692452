// Award formats of PlayerModel.ParseAward.
public static class BattleType
{
    public const int Levle0 = 1;
    public const int PVP = 2;
}

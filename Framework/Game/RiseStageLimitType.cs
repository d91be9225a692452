/// <summary>
/// None 0 through Card 6; end takes 7, one past the last.
/// </summary>
public enum RiseStageLimitType
{
    None,
    Material,
    HeroLevel,
    MaxLevel,
    PlayerLevel,
    StageCell,
    Card,
    end
}

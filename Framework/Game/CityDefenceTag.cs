/// <summary>
/// Garrison 0, CityDefenceUpgrade 1, Team 2; Garrison is the default.
/// </summary>
public enum CityDefenceTag
{
    Garrison,
    CityDefenceUpgrade,
    Team
}

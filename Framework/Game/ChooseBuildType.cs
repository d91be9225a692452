/// <summary>
/// Build choice kinds, numbered 0 (None) to 3 (City).
/// </summary>
public enum ChooseBuildType
{
    None,
    personal,
    armygroup,
    City
}

/// <summary>
/// Female is 0, so an unset PlayerSex reads as Female.
/// </summary>
public enum PlayerSex
{
    Female,
    Male
}

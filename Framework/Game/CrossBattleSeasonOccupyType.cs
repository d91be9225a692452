/*
 * Declares one enum whose City is 0 and Resource is 1.
 */
namespace Engine
{
    public enum CrossBattleSeasonOccupyType
    {
        City,
        Resource
    }
}

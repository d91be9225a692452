/*
 * Declares an enum of five queue kinds, Building 0 through MapRes 4.
 */
namespace Games.GlobeDefine
{
    public enum QuickQueueType
    {
        Building,
        Formation,
        Military,
        Spy,
        MapRes
    }
}

/*
 * Seven map layer kinds, numbered zero to six in the order they are declared.
 */
using UnityEngine;

/// <summary>
/// 在地图模式下，否是开启了夜晚
/// </summary>
public enum MapNightGrayLevel
{
    BackGround = 0,
    PlayerCity,
    MapCity,
    MapBuilding,
    MapRes,
    MapMonster,
    BirdAndCloud,

}

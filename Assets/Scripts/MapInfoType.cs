using System;

public enum MapInfoType
{
    None=0,
    //玩家城池
    role_show=1,
    //资源 forage 粮草 mineral 矿产 wood 木材 iron 铁矿 跨服为 att+定义id
    resource=2,
    //野怪
    monster=3,
    //地图城池
    mapcity=4,
    //探索城池
    [Obsolete("废弃 并入地图城池")]
    city_explore=5,
    resource2=6,
    monster2=7,
    RoleStation = 8,//个人战
    SociatyBuilding = 9,
    TownBuilding = 10,//市集
    RoleResBuilding = 11,//派驻
    CrossServerYuanshaoStation = 12,//塘关
    SpyStation = 13,//侦察站
    MapGranary = 14,//粮仓
    /// <summary>
    /// PublicBuilding shares the value 9 with SociatyBuilding, so the two compare equal and either
    /// name may be printed.
    /// </summary>
    PublicBuilding = SociatyBuilding,//不在本方城池里的建筑（空地上）：军团建筑
}

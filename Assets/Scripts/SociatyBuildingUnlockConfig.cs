/*
 * Row with building unlock data for normal and cross-server use, held as long grids.
 */
using YoukiaCore;

public class SociatyBuildingUnlockConfig:Config {
    [ConfigCommentAttribute("解锁建筑及数量")]
    public readonly long[][] unlockBuilding;

    [ConfigCommentAttribute("跨服解锁建筑及数量")]
    public readonly long[][] crossServerUnlockBuilding;
} // SociatyBuildingUnlockConfig

/*
 * Holds one building area row: its opening condition, whether it must be built, a building SID,
 * the allowed build types, a scene mode path and the parameters used when the empty plot is
 * clicked.
 */
using UnityEngine;

using YoukiaCore;

public class BuildingAreaConfig : Config
{
    [ConfigCommentAttribute("开放条件")]
    public readonly int Precondition;
    [ConfigCommentAttribute("是否需要修建")]
    public readonly bool IsNeedBuild;
    [ConfigCommentAttribute("建筑SID，也可以用于判断是否走自由修筑")]
    public readonly long BuildingSID;
    [ConfigCommentAttribute("可修建的类型")]
    public readonly int[] BuildType;
    [ConfigCommentAttribute("可修建的类型")]
    public readonly string SceneModePath;
    [ConfigCommentAttribute("空地点击参数")]
    public readonly string[] param;
}

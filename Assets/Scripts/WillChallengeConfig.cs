/*
 * Challenge record with five checkpoint id arrays and five award arrays, one pair for each star
 * rating from 1 to 5, kept as separate numbered fields rather than a nested array.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员甲", false)]
public class WillChallengeConfig : Config
{
    public readonly Int32[] CheckPointId1;       //1星关卡Id
    public readonly Int32[] CheckPointId2;       //2星关卡Id
    public readonly Int32[] CheckPointId3;       //3星关卡Id
    public readonly Int32[] CheckPointId4;       //4星关卡Id
    public readonly Int32[] CheckPointId5;       //5星关卡Id
    public readonly Int32[] Award1;              //1星奖励
    public readonly Int32[] Award2;              //2星奖励
    public readonly Int32[] Award3;              //3星奖励
    public readonly Int32[] Award4;              //4星奖励
    public readonly Int32[] Award5;              //5星奖励
}

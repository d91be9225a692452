/*
 * Sign-in reward record with item ids and their counts, a VIP level, a daily sign-in limit and a
 * flag for dependence on faction.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false)]
public class SignInConfig : Config
{
    public readonly Int64[] propId;
    public readonly Int32[] Count;
    public readonly int VipLevel;
    public readonly int Times;//每天签到次数限制

    [ConfigComment("是否与阵营类型相关")]
    public readonly Boolean IsRelatedToCountry;

}

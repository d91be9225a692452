/*
 * Hero collection config row with a description, an icon and a single Int64 attribute bonus that
 * its label ties to activation.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH)]
public class HeroCollectConfig : Config
{
    [ConfigComment("描述")]
    public readonly string Desc;

    [ConfigComment("图标")]
    public readonly string Icon;

    [ConfigComment("激活增益")]
    public readonly Int64 Attrs;
}

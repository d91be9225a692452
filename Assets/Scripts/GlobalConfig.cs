/*
 * Read-only config record pairing a string value with its description text.
 */
using YoukiaCore;

[Config( ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false)]
public class GlobalConfig : Config
{
    [ConfigComment("值")]
    public readonly string value;
    [ConfigComment("描述")]
    public readonly string desc;
}

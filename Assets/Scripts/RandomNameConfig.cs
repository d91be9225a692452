/*
 * Record holding one array of candidate names used for random naming.
 */
using YoukiaCore;

//随机名称
[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员乙", false)]
public class RandomNameConfig : Config
{
    [ConfigComment("姓名")]
    public readonly string[] name;               //姓名
}

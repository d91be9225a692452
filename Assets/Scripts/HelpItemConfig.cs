/*
 * Help item config row holding a title, an icon and two description strings.
 */
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员壬", false)]
public class HelpItemConfig : Config
{		
	public readonly string Title;
	public readonly string Icon;
	public readonly string Desc1;
	public readonly string Desc2;
}

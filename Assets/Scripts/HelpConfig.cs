/*
 * Help entry config row with a title, an icon, related Int64 item ids and a show flag stored as a
 * string.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员壬", false)]
public class HelpConfig : Config
{		
	public readonly string Title;
	public readonly string Icon;
	public readonly Int64 []Items;
	public readonly string IsShow;
}

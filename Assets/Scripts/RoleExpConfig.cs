/*
 * Level experience record that answers string lookups: the key "Exp" returns Exp as text, and
 * every other key is passed on to the base Get.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员甲")]
public class RoleExpConfig : Config, IStringDataSource
{
    public readonly Int64 Exp;            //需要经验

    public string Get(string str)
    {
        if (str.Equals("Exp")) return Exp.ToString();

        return base.Get(str);
    }
}

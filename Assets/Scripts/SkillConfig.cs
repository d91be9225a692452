/*
 * Skill record holding a name, a description, an icon path and rows of parameters.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员戊", false)]
public class SkillConfig : Config
{
    #region 配置格式
    public readonly string name;                                                            //配将名
    public readonly string desc;                                                            //描述
    public readonly string icon;                                                            //图标路径
    /// <summary>
    /// A jagged string array, so each inner array is one row of parameter values rather than a
    /// single count.
    /// </summary>
    public readonly String[][] ParameterArray;                                              //参数数量
    #endregion

}

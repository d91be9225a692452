/*
 * Attribute record pairing a display name with a double coefficient.
 */
using YoukiaCore;
public class RoleAttributeConfig : Config
{
    #region 配置规则
    public readonly string name;                        //属性名词

    public readonly double coefficient;                 //系数
    #endregion
}

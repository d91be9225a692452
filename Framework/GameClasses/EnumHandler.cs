/*
 * Reads the EnumDescription attribute on an enum value's field, using reflection.
 */
using System;
using System.Reflection;

/// <summary>
/// 枚举工具
/// </summary>
public static class EnumHandler
{
    /// <summary>
    /// 枚举值上 [EnumDescription] 的描述；没有时返回空串
    /// </summary>
    public static string GetDescription(Enum value)
    {
        // A value with no named field of its own, such as an undefined number, yields null here
        // and so an empty result.
        FieldInfo field = value.GetType().GetField(value.ToString());
        EnumDescriptionAttribute attr = field == null ? null : (EnumDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(EnumDescriptionAttribute));
        return attr == null ? string.Empty : attr.Description;
    }
}

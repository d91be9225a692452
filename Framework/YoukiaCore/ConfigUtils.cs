/*
 * Helpers that change configs at run time: a copy that also clones arrays and lists, reading and
 * writing a public field by name with type conversion, and combining an old field value with a
 * change by adding, multiplying or replacing.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace YoukiaCore
{
    /// <summary>
    /// 运行时改写配置的字段
    /// </summary>
    public static class ConfigUtils
    {
        /// <summary>
        /// 改写运算：Add 加上、Multiply 乘以、Replace 换成；
        /// Wave 为随技能等级浮动的加值（其值按释放技能的等级扩展解析）
        /// </summary>
        public enum OperatorCode
        {
            Add,
            Multiply,
            Replace,
            Wave
        }

        /// <summary>
        /// 配置的副本：数组与 List 也复制一份（所引用的配置不复制）
        /// </summary>
        public static T DeepCopy<T>(T config) where T : Config
        {
            T copy = (T)config.Copy();
            for (Type type = copy.GetType(); type != typeof(object); type = type.BaseType)
            {
                // Each class level is read with DeclaredOnly, because private fields of base
                // classes do not appear in the derived type's field list.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    if (value is Array)
                    {
                        // Array.Clone is shallow: the inner arrays of a jagged array and any
                        // referenced configs stay shared.
                        field.SetValue(copy, ((Array)value).Clone());
                    }
                    else if (value is IList)
                    {
                        field.SetValue(copy, Activator.CreateInstance(value.GetType(), value));
                    }
                }
            }
            return copy;
        }

        public static object GetConfigValue(Config config, string fieldName)
        {
            return config.GetType().GetField(fieldName).GetValue(config);
        }

        public static void SetConfigValue(Config config, string fieldName, object value)
        {
            FieldInfo field = config.GetType().GetField(fieldName);
            // Convertible values are converted to the field type first, so 1.5 written into an int
            // field becomes 2; an unknown field name throws NullReferenceException.
            if (value is IConvertible && !field.FieldType.IsInstanceOfType(value))
            {
                value = Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture);
            }
            field.SetValue(config, value);
        }

        public static object ConfigOperator(object origin, object change, OperatorCode code)
        {
            if (code == OperatorCode.Replace)
            {
                return change;
            }
            double a = Convert.ToDouble(origin, CultureInfo.InvariantCulture);
            double b = Convert.ToDouble(change, CultureInfo.InvariantCulture);
            // Any code other than Multiply or Replace adds, so Wave behaves like Add here. The
            // result is converted back to origin's type: int 10 with Add 1.5 gives 11.5, rounded
            // to the even 12.
            return Convert.ChangeType(code == OperatorCode.Multiply ? a * b : a + b, origin.GetType(), CultureInfo.InvariantCulture);
        }
    }
}

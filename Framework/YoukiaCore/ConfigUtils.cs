using System;
using System.Globalization;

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
        /// 配置的副本（配置的字段只整体替换，不就地修改，逐字段复制即可）
        /// </summary>
        public static T DeepCopy<T>(T config) where T : Config
        {
            return (T)config.Copy();
        }

        public static object GetConfigValue(Config config, string fieldName)
        {
            return config.GetType().GetField(fieldName).GetValue(config);
        }

        public static void SetConfigValue(Config config, string fieldName, object value)
        {
            var field = config.GetType().GetField(fieldName);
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
            return Convert.ChangeType(code == OperatorCode.Multiply ? a * b : a + b, origin.GetType(), CultureInfo.InvariantCulture);
        }
    }
}

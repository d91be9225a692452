/*
 * Extension methods that parse numbers and flags from strings and measure text display width.
 */
namespace YoukiaCore
{
    /// <summary>
    /// 字符串取值
    /// </summary>
    public static class StringExtension
    {
        public static int Str2Int(this string str)
        {
            // int.Parse throws for empty, non-numeric or out-of-range text.
            return int.Parse(str);
        }

        public static long Str2Long(this string str)
        {
            return long.Parse(str);
        }

        /// <summary>
        /// "0" 与 "false" 为 false
        /// </summary>
        public static bool Str2Bool(this string str)
        {
            // Every other text is true, including an empty string. "False" and "FALSE" are also
            // false because of ToLower.
            return str != "0" && str.ToLower() != "false";
        }

        /// <summary>
        /// 显示宽度：ASCII 字符算 1，其余算 2
        /// </summary>
        public static int GetUWidthLength(this string str)
        {
            int len = 0;
            foreach (char c in str)
            {
                // Counts UTF-16 code units, so "ab中" gives 1 + 1 + 2 = 4.
                len += c < 128 ? 1 : 2;
            }
            return len;
        }
    }
}

/*
 * Loads two key-value string tables from config text, one for interface text and one for language
 * strings, and looks keys up with optional string.Format arguments. Each Init method fills its
 * table through ConfigManager.ReadRows. Reloading overwrites keys that appear again and keeps the
 * others. A lookup of a missing key returns the key itself.
 */
using System.Collections.Generic;
using YoukiaCore;

/// <summary>
/// 多语言：Game/LanguagePackage（界面文字，get）与 Game/Language（getLang）两张表，
/// 表格式同配置表（四行表头后每行 键\t值，值中的 \n 为换行）
/// </summary>
public static class Lang
{
    private static readonly Dictionary<string, string> _language = new Dictionary<string, string>();

    private static readonly Dictionary<string, string> _languagePackage = new Dictionary<string, string>();

    public static void InitLanguage(string text)
    {
        Read(text, _language);
    }

    public static void InitLanguagePackage(string text)
    {
        Read(text, _languagePackage);
    }

    /// <summary>
    /// 语言包文字，有参数时按 {0} {1} ... 填入；没有该键时返回键本身
    /// </summary>
    public static string get(string key, params object[] args)
    {
        return Format(_languagePackage, key, args);
    }

    public static string Get(string key, params object[] args)
    {
        // Capitalised alias of get; it uses the same table and the same fallback.
        return get(key, args);
    }

    public static string getLang(string key, params object[] args)
    {
        return Format(_language, key, args);
    }

    /// <summary>
    /// 配置表中 @key 单元格的文字（语言包）
    /// </summary>
    public static string getLangValue(string key)
    {
        string value;
        return _languagePackage.TryGetValue(key, out value) ? value : key;
    }

    public static bool IsExistLanguageKey(string key)
    {
        return key != null && _language.ContainsKey(key);
    }

    public static bool IsExistLanguagePackageKey(string key)
    {
        return key != null && _languagePackage.ContainsKey(key);
    }

    private static string Format(Dictionary<string, string> table, string key, object[] args)
    {
        string value;
        if (key == null || !table.TryGetValue(key, out value))
        {
            return key;
        }
        // With no args the value comes back untouched, so braces in it are not parsed. With args,
        // "Lv {0}" and 5 gives "Lv 5".
        return args == null || args.Length == 0 ? value : string.Format(value, args);
    }

    private static void Read(string text, Dictionary<string, string> table)
    {
        foreach (string[] row in ConfigManager.ReadRows(text))
        {
            // row[0] is the key, and a later row with the same key overwrites an earlier one. A
            // row holding only a key stores an empty string. The two characters backslash and n in
            // the text become a real line break.
            table[row[0]] = row.Length > 1 ? row[1].Replace("\\n", "\n") : "";
        }
    }
}

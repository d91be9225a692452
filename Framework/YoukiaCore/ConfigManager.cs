/*
 * Loads tab-separated config tables into per-type dictionaries keyed by id and hands out typed
 * configs. Import parses each row's plain cells at once and sets aside cells that reference other
 * configs or level variables. Take parses those late cells on first access: in place when no
 * VaryingExtension is given, and into a fresh copy when one is. ParseConfigField does the per-cell
 * conversion and recurses through Take for references, so the tables a config points to must be
 * imported before that config is first fetched, whatever order they are imported in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace YoukiaCore
{
    /// <summary>
    /// 导入时逐个单元格调用，可改写单元格的文字
    /// </summary>
    public delegate void ConfigCellHandler(long id, string fieldname, ref string data);

    /// <summary>
    /// 配置表。一张表一个文本文件，单元格以 \t 分隔：
    /// 前四行为表头（字段名、类型、保护标记、说明），此后一行一条配置，字段名为 id 的列是编号。
    /// 单元格按字段的类型解析：数值、bool（1/0/true/false）、字符串、枚举（名字或数值）；
    /// 数组与 List 的各项以 + 分隔，二维数组的各行以 | 分隔；
    /// 配置类型的字段写所引用配置的编号（在该类型或其基类的表中查找）；
    /// 数值写 $编号 时取 ConfigLevelVar 表中该编号按等级变化的数值。
    /// 空单元格保留字段的初始值（没有初始值的字符串为空串，数组为空数组：客户端不加检查地读它们）。有单元格解析不了的行报错并跳过。
    /// </summary>
    public class ConfigManager
    {
        private static ConfigManager _instance;

        public static ConfigManager Instance
        {
            get { return _instance ?? (_instance = new ConfigManager()); }
        }

        /// <summary>
        /// 为真时取不到配置会报警告
        /// </summary>
        public static bool IsDebug = true;

        /// <summary>
        /// Lines that ReadRows skips before data begins; Import reads field names from the first of
        /// them only.
        /// </summary>
        private const int HeaderRows = 4;

        /// <summary>
        /// Tables are keyed by the base type passed to Import, so subclasses imported into one base
        /// share a single id space, and a later row with the same id replaces the earlier one.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<long, Config>> _dics = new Dictionary<Type, Dictionary<long, Config>>();

        /// <summary>
        /// 正在按扩展复制的配置（引用成环时复用）
        /// </summary>
        private readonly Dictionary<Config, Config> _copying = new Dictionary<Config, Config>();

        public void ImportStrInfo<T>(string text, ConfigCellHandler handler = null) where T : Config
        {
            Import(typeof(T), typeof(T), text, handler);
        }

        /// <summary>
        /// 子类的表导入到基类的表中
        /// </summary>
        public void ImportStrInfo<T1, T2>(string text, ConfigCellHandler handler = null) where T1 : Config where T2 : T1
        {
            // Rows are created as T2 but stored in T1's table; fetching by T2 still reaches them
            // because Take walks up the base types.
            Import(typeof(T1), typeof(T2), text, handler);
        }

        /// <summary>
        /// 二进制形式即表文本的 UTF-8 字节
        /// </summary>
        public void ImportBinaryInfo<T>(byte[] bytes) where T : Config
        {
            ImportStrInfo<T>(Encoding.UTF8.GetString(bytes));
        }

        public void ImportBinaryInfo<T1, T2>(byte[] bytes) where T1 : Config where T2 : T1
        {
            ImportStrInfo<T1, T2>(Encoding.UTF8.GetString(bytes));
        }

        public T GetConfigFromDic<T>(long id, VaryingExtension ex = null) where T : Config
        {
            Config config = Take(typeof(T), id, ex);
            if (config == null && IsDebug)
            {
                Log.Warning(typeof(T).Name + " has no config " + id);
            }
            // Null when no table up the type chain has this id; a row of a different subclass in a
            // shared base table makes this cast throw InvalidCastException.
            return (T)config;
        }

        /// <summary>
        /// 表中全部配置，按导入顺序
        /// </summary>
        public T[] GetConfigDic<T>() where T : Config
        {
            Dictionary<long, Config> dic;
            if (!_dics.TryGetValue(typeof(T), out dic))
            {
                // A type with no table of its own gets an empty array; unlike Take, this lookup
                // does not walk base types.
                return new T[0];
            }
            T[] configs = new T[dic.Count];
            int i = 0;
            foreach (long id in new List<long>(dic.Keys))
            {
                // Each row goes through Take without an extension, so its late cells are resolved
                // in place before it is returned.
                configs[i++] = (T)Take(typeof(T), id, null);
            }
            return configs;
        }

        public bool IsExistConfigFromDic<T>(long id) where T : Config
        {
            Dictionary<long, Config> dic;
            // Exact type only: for a T2 whose rows were imported into T1's table, this is false
            // even though GetConfigFromDic<T2> finds the row.
            return _dics.TryGetValue(typeof(T), out dic) && dic.ContainsKey(id);
        }

        public bool Contains<T>(long id) where T : Config
        {
            bool exist = IsExistConfigFromDic<T>(id);
            if (!exist && IsDebug)
            {
                Log.Warning(typeof(T).Name + " has no config " + id);
            }
            return exist;
        }

        public bool IsExistDic<T>() where T : Config
        {
            return _dics.ContainsKey(typeof(T));
        }

        /// <summary>
        /// 按字段类型解析一个单元格；引用到的配置记入 config 的 ConfigRef
        /// </summary>
        public static object ParseConfigField(Config config, string value, Type type, VaryingExtension ex)
        {
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                // Nested arrays split rows on | and items on +, so for int[][] the text 1+2|3
                // gives [[1, 2], [3]]; empty text gives a zero-length array.
                string[] items = Split(value, elementType.IsArray ? '|' : '+');
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(ParseConfigField(config, items[i], elementType, ex), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (string item in Split(value, '+'))
                {
                    list.Add(ParseConfigField(config, item, type.GetGenericArguments()[0], ex));
                }
                return list;
            }
            if (typeof(Config).IsAssignableFrom(type))
            {
                long id = long.Parse(value, CultureInfo.InvariantCulture);
                // References are fetched with the same extension, so a level-specific config gets
                // level-specific copies of the configs it points to.
                Config target = Instance.Take(type, id, ex);
                if (target == null)
                {
                    throw new KeyNotFoundException(type.Name + " " + id + " does not exist");
                }
                AddRef(config as IConfigRef, target);
                return target;
            }
            // String fields keep a leading $ as text; any other type reads a level variable, so
            // $12 means the ConfigLevelVar row with id 12.
            if (value.StartsWith("$") && type != typeof(string))
            {
                ConfigLevelVar levelVar = (ConfigLevelVar)Instance.Take(typeof(ConfigLevelVar), long.Parse(value.Substring(1), CultureInfo.InvariantCulture), null);
                if (levelVar == null)
                {
                    throw new KeyNotFoundException("ConfigLevelVar " + value.Substring(1) + " does not exist");
                }
                // Without an extension the first level's value is used; for integral fields
                // ChangeType then rounds to the nearest even integer, so 2.5 becomes 2.
                double level = ex != null ? ex.GetValue(levelVar) : levelVar.Values[0];
                return Convert.ChangeType(level, type, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            if (type == typeof(bool))
            {
                // 1 and 0 are read directly; other text goes to bool.Parse, which accepts true or
                // false in any letter case and throws otherwise.
                return value == "1" || (value != "0" && bool.Parse(value));
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 表的数据行（跳过表头与空行），各行按 \t 分开
        /// </summary>
        internal static List<string[]> ReadRows(string text)
        {
            List<string[]> rows = new List<string[]>();
            string[] lines = text.Split('\n');
            for (int i = HeaderRows; i < lines.Length; i++)
            {
                // Removing the trailing carriage return lets files with CRLF line ends split the
                // same way as LF files.
                string line = lines[i].TrimEnd('\r');
                if (line.Length > 0)
                {
                    rows.Add(line.Split('\t'));
                }
            }
            return rows;
        }

        private static string[] Split(string value, char separator)
        {
            // An empty cell must give no items, not one empty item that the element parser would
            // reject.
            return value.Length == 0 ? new string[0] : value.Split(separator);
        }

        private static void AddRef(IConfigRef owner, Config target)
        {
            if (owner == null || owner == target)
            {
                return;
            }
            if (!owner.ConfigRef.Contains(target))
            {
                owner.ConfigRef.Add(target);
            }
            // The target's own references are copied too, so ConfigRef ends up holding indirect
            // references without further recursion; the owner is never added to its own list.
            IConfigRef targetRef = target as IConfigRef;
            if (targetRef != null)
            {
                foreach (Config config in targetRef.ConfigRef)
                {
                    if (config != owner && !owner.ConfigRef.Contains(config))
                    {
                        owner.ConfigRef.Add(config);
                    }
                }
            }
        }

        private static bool IsLate(Type type, string value)
        {
            while (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                type = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            }
            // Late when the cell needs another table (a config reference) or a level variable; for
            // example an int[] cell 1+$5 is late, because a $ anywhere counts, not only a leading
            // one.
            return typeof(Config).IsAssignableFrom(type) || type != typeof(string) && value.Contains("$");
        }

        private void Import(Type baseType, Type type, string text, ConfigCellHandler handler)
        {
            // Field names come from the first line only; if the header lacks an id column, every
            // row fails at the id and is logged against id.
            string[] names = text.Substring(0, Math.Max(0, text.IndexOf('\n'))).TrimEnd('\r').Split('\t');
            int idColumn = Array.IndexOf(names, "id");
            FieldInfo[] fields = new FieldInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                fields[i] = type.GetField(names[i], BindingFlags.Public | BindingFlags.Instance);
            }
            Dictionary<long, Config> dic;
            if (!_dics.TryGetValue(baseType, out dic))
            {
                dic = new Dictionary<long, Config>();
                _dics.Add(baseType, dic);
            }
            List<string[]> rows = ReadRows(text);
            for (int r = 0; r < rows.Count; r++)
            {
                string[] row = rows[r];
                int column = idColumn;
                try
                {
                    long id = long.Parse(row[idColumn], CultureInfo.InvariantCulture);
                    // Each row is a new instance from the parameterless constructor, so field
                    // initializers supply the values that empty cells keep.
                    Config config = (Config)Activator.CreateInstance(type);
                    config.LateCells = new Dictionary<FieldInfo, string>();
                    for (column = 0; column < names.Length; column++)
                    {
                        if (fields[column] == null)
                        {
                            continue;
                        }
                        string cell = column < row.Length ? row[column] : "";
                        if (handler != null)
                        {
                            // The handler sees each cell before the empty check, so it can fill in
                            // or clear a value.
                            handler(id, names[column], ref cell);
                        }
                        // Empty cells are skipped and keep the initial value, with two exceptions:
                        // arrays become empty arrays, and string fields that are still null become
                        // empty strings. List fields with an empty cell keep their initializer.
                        if (cell.Length == 0 && !fields[column].FieldType.IsArray && !(fields[column].FieldType == typeof(string) && fields[column].GetValue(config) == null))
                        {
                            continue;
                        }
                        if (IsLate(fields[column].FieldType, cell))
                        {
                            config.LateCells[fields[column]] = cell;
                        }
                        else
                        {
                            fields[column].SetValue(config, ParseConfigField(config, cell, fields[column].FieldType, null));
                        }
                    }
                    // Reached only when every cell parsed, so a failing row is not stored; an
                    // earlier row with the same id is replaced here.
                    dic[id] = config;
                }
                catch (Exception e)
                {
                    // Row numbers count data rows after blank lines are dropped, not file lines;
                    // the column shows as id when the header has no id column.
                    Log.Error(type.Name + " row " + (r + 1) + ", column " + (column < 0 ? "id" : names[column]) + ": " + e.Message);
                }
            }
        }

        /// <summary>
        /// 取出配置：不带扩展时就地解析其余单元格；带扩展时按扩展解析出一份副本
        /// </summary>
        private Config Take(Type type, long id, VaryingExtension ex)
        {
            Dictionary<long, Config> dic = null;
            // Walks from the requested type up its base types to the first one with a table; if no
            // type has one, the result is null.
            while (type != typeof(object) && !_dics.TryGetValue(type, out dic))
            {
                type = type.BaseType;
            }
            Config config;
            if (dic == null || !dic.TryGetValue(id, out config))
            {
                return null;
            }
            if (ex == null)
            {
                if (!config.Resolved)
                {
                    // Marked before resolving so that a reference cycle coming back to this config
                    // returns it as is instead of recursing. If Resolve throws, the flag stays set
                    // and later calls do not retry.
                    config.Resolved = true;
                    Resolve(config, config, null);
                }
                return config;
            }
            Config copy;
            if (_copying.TryGetValue(config, out copy))
            {
                return copy;
            }
            // Public instance fields are copied one by one, so arrays and lists stay shared with
            // the stored config; LateCells is not public and stays null on the copy.
            copy = (Config)Activator.CreateInstance(config.GetType());
            foreach (FieldInfo field in config.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                field.SetValue(copy, field.GetValue(config));
            }
            copy.Resolved = true;
            IVaryingExtensionRef varying = copy as IVaryingExtensionRef;
            if (varying != null)
            {
                varying.VaryingExtension = ex;
            }
            _copying.Add(config, copy);
            try
            {
                // The late cells are read from the stored config, because the copy has none, and
                // are written into the copy; every call with an extension builds a new copy.
                Resolve(config, copy, ex);
            }
            finally
            {
                // Removed in finally so that a failed resolution leaves no half-built copy for
                // later calls to reuse.
                _copying.Remove(config);
            }
            return copy;
        }

        private static void Resolve(Config source, Config config, VaryingExtension ex)
        {
            if (source.LateCells == null)
            {
                return;
            }
            foreach (KeyValuePair<FieldInfo, string> cell in source.LateCells)
            {
                try
                {
                    cell.Key.SetValue(config, ParseConfigField(config, cell.Value, cell.Key.FieldType, ex));
                }
                catch (Exception e)
                {
                    // The wrapped message names the table type, row id, field and raw cell text,
                    // and it propagates out of Take to the caller.
                    throw new FormatException(source.GetType().Name + " " + source.id + ", " + cell.Key.Name + " '" + cell.Value + "': " + e.Message, e);
                }
            }
        }
    }
}

// Stand-in for Unity: PlayerPrefs, kept in a text file under the user's local application data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unity keeps prefs per company and product in each platform's own store, such as the registry
    /// on Windows; this stub keeps one fixed text file shared by every program that uses it.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        /// <summary>One line per key: type letter (i, f, s), tab, key, tab, value; keys and values with \ escapes.</summary>
        static string FilePath
        {
            get
            {
                string dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.GetTempPath();
                }
                return Path.Combine(dir, "Lorbebex", "PlayerPrefs.txt");
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string key = Unescape(parts[1]);
                            string value = Unescape(parts[2]);
                            if (parts[0] == "i")
                            {
                                s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                            }
                            else if (parts[0] == "f")
                            {
                                s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                s_Values[key] = value;
                            }
                        }
                    }
                }
                return s_Values;
            }
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>
        /// Unity also writes prefs to disk when the application quits; in this class only Save
        /// writes the file, so Set and Delete calls made after the last Save are lost when the
        /// process ends.
        /// </summary>
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }
    }
}

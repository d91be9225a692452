using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>The battle's texts: BattleLanguagePackage holds one "key=text" a line.</summary>
    public static class BattleLang
    {
        static readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static void InitLanguagePackage(string text)
        {
            _texts.Clear();
            foreach (string line in text.Split('\n'))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                    _texts[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r');
            }
        }

        /// <summary>The text of key, or key itself if the package has none.</summary>
        public static string get(string key)
        {
            string text;
            return _texts.TryGetValue(key, out text) ? text : key;
        }
    }
}

// Stand-in for the game's server: reads the rows of the client's tables (Resources/Config, tab cells under 4 header rows).
using System;
using System.Collections.Generic;
using System.IO;

public static class Tables
{
    static readonly Dictionary<string, List<Dictionary<string, string>>> loaded = new Dictionary<string, List<Dictionary<string, string>>>();

    /// <summary>
    /// The rows of a table, e.g. "Game/DuplicateConfig", each as column name -> cell
    /// </summary>
    public static List<Dictionary<string, string>> Rows(string table)
    {
        lock (loaded)
        {
            List<Dictionary<string, string>> rows;
            if (!loaded.TryGetValue(table, out rows))
            {
                rows = new List<Dictionary<string, string>>();
                string[] lines = File.ReadAllLines(Path.Combine(Root(), "Config", table + ".txt"));
                string[] names = lines[0].Split('\t');
                for (int i = 4; i < lines.Length; i++)
                {
                    string[] cells = lines[i].Split('\t');
                    if (cells[0].Trim().Length == 0)
                    {
                        continue;
                    }
                    Dictionary<string, string> row = new Dictionary<string, string>();
                    for (int c = 0; c < names.Length && c < cells.Length; c++)
                    {
                        row[names[c].Trim()] = cells[c].Trim();
                    }
                    rows.Add(row);
                }
                loaded.Add(table, rows);
            }
            return rows;
        }
    }

    /// <summary>
    /// The row whose id column holds the id, or null
    /// </summary>
    public static Dictionary<string, string> Row(string table, string id)
    {
        foreach (Dictionary<string, string> row in Rows(table))
        {
            if (row["id"] == id)
            {
                return row;
            }
        }
        return null;
    }

    internal static string Root()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            if (File.Exists(Path.Combine(d.FullName, "Lorbebex.sln")))
            {
                return Path.Combine(d.FullName, "Resources");
            }
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
    }
}

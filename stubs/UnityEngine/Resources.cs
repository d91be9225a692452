// Stand-in for Unity: Resources, loading assets from the repository's Resources/ folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static string s_Root;

        /// <summary>The Resources folder: by default the nearest one beside a Lorbebex.sln above the current directory, else above the program.</summary>
        public static string Root
        {
            get { return s_Root ?? (s_Root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? Path.Combine(Directory.GetCurrentDirectory(), "Resources")); }
            set { s_Root = value; }
        }

        static string FindRoot(string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string res = Path.Combine(d.FullName, "Resources");
                if (Directory.Exists(res) && File.Exists(Path.Combine(d.FullName, "Lorbebex.sln")))
                {
                    return res;
                }
            }
            return null;
        }
    }
}

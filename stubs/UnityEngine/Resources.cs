// Stand-in for Unity: Resources, loading assets from the repository's Resources/ folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Resources/&lt;path&gt;.prefab is a view (see ViewLoader); .txt/.bytes/.json/.csv/.xml is a TextAsset.
    /// Art that is not here (Sprite, Texture, Material, Font, AudioClip, AnimationClip ...) loads as a blank
    /// placeholder named after the path; a missing view or text gives null, like Unity. Loaded with no type, a blank
    /// sound file (.ogg) here loads as a placeholder AudioClip, a blank animation file (.anim) as a placeholder AnimationClip,
    /// a blank animator controller (.controller) as a placeholder RuntimeAnimatorController.
    /// </summary>
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".json", ".csv", ".xml" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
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

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (!s_Loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = Find(path, systemTypeInstance);
                if (asset != null)
                {
                    s_Loaded[key] = asset;
                }
            }
            return asset;
        }

        /// <summary>The assets of type T in the folder at path: views, texts, or (for art) any other file as a placeholder.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> all = new List<T>();
            string dir = Locate(path.TrimEnd('/'), true);
            if (dir == null)
            {
                return all.ToArray();
            }
            List<string> files = new List<string>(Directory.GetFiles(dir));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                bool view = ext == ".prefab", text = Array.IndexOf(s_TextExtensions, ext) >= 0;
                bool art = !view && !text && !typeof(TextAsset).IsAssignableFrom(typeof(T)) && typeof(T) != typeof(GameObject) && !typeof(Component).IsAssignableFrom(typeof(T));
                if (view || text || art)
                {
                    T asset = Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file), typeof(T)) as T;
                    if (asset != null)
                    {
                        all.Add(asset);
                    }
                }
            }
            return all.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            s_Loaded.Clear();
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static Object Find(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            bool any = type == typeof(Object);
            if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string file = Locate(path + ".prefab");
                if (file != null)
                {
                    GameObject view = ViewLoader.Load(file, name);
                    return typeof(Component).IsAssignableFrom(type) ? view.GetComponent(type) : view;
                }
                if (!any)
                {
                    return null;
                }
            }
            if (any || typeof(TextAsset).IsAssignableFrom(type))
            {
                foreach (string ext in s_TextExtensions)
                {
                    string file = Locate(path + ext);
                    if (file != null)
                    {
                        return new TextAsset(File.ReadAllBytes(file)) { name = name };
                    }
                }
                if (any && Locate(path + ".ogg") != null)
                {
                    return Placeholder(typeof(AudioClip), name);
                }
                if (any && Locate(path + ".anim") != null)
                {
                    return Placeholder(typeof(AnimationClip), name);
                }
                if (any && Locate(path + ".controller") != null)
                {
                    return Placeholder(typeof(RuntimeAnimatorController), name);
                }
                return null;
            }
            return Placeholder(type, name);
        }

        /// <summary>A blank asset of the asked type, named after the path.</summary>
        static Object Placeholder(Type type, string name)
        {
            Object asset;
            if (type == typeof(Sprite))
            {
                Texture2D texture = new Texture2D(100, 100) { name = name };
                asset = Sprite.Create(texture, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                asset = new Texture2D(100, 100);
            }
            else if (type == typeof(Material))
            {
                asset = new Material((Shader)null);
            }
            else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type);
            }
            asset.name = name;
            return asset;
        }

        /// <summary>The file (or folder) under Root for a relative path, matching names without regard to case like Unity.</summary>
        static string Locate(string relative, bool directory = false)
        {
            string exact = Path.Combine(Root, relative);
            if (directory ? Directory.Exists(exact) : File.Exists(exact))
            {
                return exact;
            }
            string dir = Root;
            string[] parts = relative.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                string match = null;
                IEnumerable<string> entries = i == parts.Length - 1 && !directory ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        match = entry;
                        break;
                    }
                }
                if (match == null)
                {
                    return null;
                }
                dir = match;
            }
            return dir;
        }
    }

}

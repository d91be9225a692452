/*
 * Pairs a loaded scene's path, which SceneManager uses as its cache key, with the root GameObject
 * that gets shown, hidden or destroyed.
 */
using UnityEngine;

namespace YoukiaUnity.Scene
{
    /// <summary>
    /// 已加载的场景：其根对象
    /// </summary>
    public class YoukiaScene
    {
        public readonly string Path;
        public readonly GameObject SceneRoot;

        public YoukiaScene(string path, GameObject root)
        {
            Path = path;
            SceneRoot = root;
        }
    }
}

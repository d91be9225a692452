// Stand-in for Unity: SceneManager as a plain record of the active scene; loading one destroys every root not kept by DontDestroyOnLoad.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }

        public bool IsValid()
        {
            return name != null;
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene { name = "Main", buildIndex = 0 };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // The scene is swapped and sceneLoaded raised at once, during this call, for any name,
            // with buildIndex -1; Unity loads it in the next frame.
            Load(new Scene { name = sceneName, buildIndex = -1 }, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Load(new Scene { name = sceneName, buildIndex = -1 }, LoadSceneMode.Single);
            AsyncOperation op = new AsyncOperation();
            // Completed before it is returned, while Unity's operation finishes over later frames.
            op.Complete();
            return op;
        }

        static void Load(Scene scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.UnloadScene();
                s_Active = scene;
            }
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}

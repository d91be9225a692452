/*
 * Loads scene prefabs through the resources manager and caches each loaded scene by its path. A
 * later enter with the same path reuses the cached scene instead of loading it again. The scene
 * entered most recently is kept as LastScene, and objects loaded without a named scene are put
 * under its root. Destroying a scene drops it from the cache, while hiding it keeps it cached for
 * a later enter. SetSceneObjLightMap does nothing.
 */
using System.Collections.Generic;
using FrameWork;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

namespace YoukiaUnity.Scene
{
    /// <summary>
    /// 场景管理器：按路径加载场景预制体，记录已进入的场景
    /// </summary>
    public class SceneManager
    {
        public readonly Dictionary<string, YoukiaScene> Scenes = new Dictionary<string, YoukiaScene>();

        /// <summary>
        /// 最后进入的场景
        /// </summary>
        public YoukiaScene LastScene { get; private set; }

        /// <param name="active">进入后是否显示</param>
        public void EnterScene(string path, CallBack<YoukiaScene> finish, bool active = true)
        {
            YoukiaScene scene;
            // A cached scene is only shown or hidden again and handed back, and finish runs before
            // EnterScene returns.
            if (Scenes.TryGetValue(path, out scene))
            {
                scene.SceneRoot.SetActive(active);
                LastScene = scene;
                finish(scene);
                return;
            }
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, obj =>
            {
                FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                // A load that yields anything other than an FResourceRefKeeper, null included,
                // reports null and caches nothing, so the next call with this path tries to load
                // again.
                if (keeper == null)
                {
                    finish(null);
                    return;
                }
                scene = new YoukiaScene(path, keeper.gameObject);
                scene.SceneRoot.SetActive(active);
                // The indexer is used rather than Add, so a second result for the same path
                // replaces the stored one instead of throwing.
                Scenes[path] = scene;
                LastScene = scene;
                finish(scene);
            });
        }

        /// <param name="destroy">是否销毁场景对象（否则只隐藏）</param>
        public void RemoveScene(YoukiaScene scene, bool destroy = true)
        {
            if (scene == null)
            {
                return;
            }
            // Clearing LastScene means a later AddGameObject with a null scene leaves the loaded
            // object unparented.
            if (LastScene == scene)
            {
                LastScene = null;
            }
            if (destroy)
            {
                // Only a destroyed scene leaves Scenes; a hidden one is still found by EnterScene,
                // which shows it again when active is true.
                Scenes.Remove(scene.Path);
                Object.Destroy(scene.SceneRoot);
            }
            else
            {
                scene.SceneRoot.SetActive(false);
            }
        }

        /// <summary>
        /// 加载对象放进场景（scene为null时放进最后进入的场景）
        /// </summary>
        public void AddGameObject(YoukiaScene scene, string path, CallBack<GameObject> finish)
        {
            // The target is fixed when the call is made, not when the load finishes, so a scene
            // entered in between does not receive this object.
            YoukiaScene target = scene ?? LastScene;
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, obj =>
            {
                FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                // A failed load returns without calling finish, whereas EnterScene reports null in
                // that case.
                if (keeper == null)
                {
                    return;
                }
                // With neither a given scene nor a LastScene, the object stays where the loader
                // put it. SetParent with false keeps its local position, rotation and scale, which
                // then count relative to the scene root.
                if (target != null)
                {
                    keeper.transform.SetParent(target.SceneRoot.transform, false);
                }
                finish(keeper.gameObject);
            });
        }

        /// <summary>
        /// 让后加入场景的对象使用场景烘焙的光照贴图；这里的场景不带烘焙光照，对象保持自身的光照
        /// </summary>
        public void SetSceneObjLightMap(GameObject obj)
        {
        }
    }
}

/*
 * Loads assets synchronously from Resources and wraps them in one form that callers and
 * PoolManager share: a keeper on each prefab instance carries the FResourceRef with its path.
 * PoolMg builds the pool on first use, bound to this manager, and the pool uses this LoadObject to
 * refill.
 */
using System;
using FrameWork;
using UnityEngine;
using YoukiaCore;

namespace YoukiaUnity.Resource
{
    /// <summary>
    /// 资源管理器：从Resources加载资源，预制体实例化后回调其FResourceRefKeeper，其他资源回调FResourceRef，找不到时回调null
    /// </summary>
    public class ResourcesManager : MonoBehaviour
    {
        /// <summary>
        /// 热更新资源根目录（空：只用包内资源）
        /// </summary>
        public static string RESROOT = "";

        PoolManager _poolMg;

        public PoolManager PoolMg
        {
            get
            {
                if (_poolMg == null)
                {
                    _poolMg = new PoolManager(this);
                }
                return _poolMg;
            }
        }

        /// <summary>
        /// 只加载资源，不实例化
        /// </summary>
        public void CacheObject(string path, Type type, CallBack<object> callBack, bool isAsync = true)
        {
            // Loads at once whatever isAsync says, so the callback runs before this returns.
            UnityEngine.Object asset = Resources.Load(path, type);
            callBack(asset == null ? null : new FResourceRef(path, asset));
        }

        /// <summary>
        /// 加载资源，预制体则实例化；异步加载(默认)在下一帧回调；没有路径（表里空着的模型）即没有资源
        /// </summary>
        public void LoadObject(string path, CallBack<object> callBack, bool isAsync = true)
        {
            if (isAsync)
            {
                // The deferred call re-enters with isAsync false, so the load itself is done in
                // one go later.
                TimerManager.AddTimer(0f, () => LoadObject(path, callBack, false), true);
                return;
            }
            // A null path never reaches Resources; it ends in a warning and a null callback.
            UnityEngine.Object asset = path == null ? null : Resources.Load(path);
            if (asset == null)
            {
                Log.Warning("ResourcesManager: no resource " + path);
                callBack(null);
                return;
            }
            FResourceRef resRef = new FResourceRef(path, asset);
            GameObject prefab = asset as GameObject;
            // Non-prefab assets are handed over without being instantiated.
            if (prefab == null)
            {
                callBack(resRef);
                return;
            }
            GameObject go = Instantiate(prefab);
            // a path "bundle$asset" names the asset after the $ (Scenes/zhucheng02$zhucheng_scene_Combined: zhucheng_scene_Combined)
            go.name = prefab.name.Substring(prefab.name.LastIndexOf('$') + 1);
            // The keeper's Ref gives PoolManager the path to file this instance under.
            FResourceRefKeeper keeper = go.AddComponent<FResourceRefKeeper>();
            keeper.Ref = resRef;
            callBack(keeper);
        }
    }
}

/*
 * Reuses instances loaded by ResourcesManager, kept in named pools; each pool maps a resource path
 * to a stack of idle, deactivated keepers. LoadObjectFromPool pops the latest keeper and
 * reactivates it, or loads a new instance when none is left. PutInPool deactivates a keeper and
 * files it under its Ref.Path, the path it was loaded from. CacheObjToPool preloads one instance
 * into the default pool, and CleanPool destroys idle ones.
 */
using System.Collections.Generic;
using FrameWork;
using UnityEngine;
using YoukiaCore;

namespace YoukiaUnity.Resource
{
    /// <summary>
    /// 对象池：按池名与资源路径保存闲置的实例
    /// </summary>
    public class PoolManager
    {
        const string DefaultPool = "defaultPool";

        readonly ResourcesManager _resMg;
        readonly Dictionary<string, Dictionary<string, Stack<FResourceRefKeeper>>> _pools = new Dictionary<string, Dictionary<string, Stack<FResourceRefKeeper>>>();

        public PoolManager(ResourcesManager resMg)
        {
            _resMg = resMg;
        }

        public void CreatePool(string poolName)
        {
            GetPool(poolName);
        }

        /// <summary>
        /// Missing pools are made on demand, so any pool name works without CreatePool.
        /// </summary>
        Dictionary<string, Stack<FResourceRefKeeper>> GetPool(string poolName)
        {
            Dictionary<string, Stack<FResourceRefKeeper>> pool;
            if (!_pools.TryGetValue(poolName, out pool))
            {
                pool = new Dictionary<string, Stack<FResourceRefKeeper>>();
                _pools.Add(poolName, pool);
            }
            return pool;
        }

        /// <summary>
        /// 预先加载一个实例放入默认池
        /// </summary>
        public void CacheObjToPool(string path, CallBack<object> callBack = null, bool isAsync = true)
        {
            // Assets that are not prefabs come back as a plain FResourceRef; the cast gives null
            // and PutInPool ignores it.
            _resMg.LoadObject(path, obj =>
            {
                if (obj != null)
                {
                    PutInPool(obj as FResourceRefKeeper);
                }
                if (callBack != null)
                {
                    callBack(obj);
                }
            }, isAsync);
        }

        /// <summary>
        /// 从池中取出实例（激活），池空时加载新实例
        /// </summary>
        public void LoadObjectFromPool(string path, CallBack<object> callBack, string poolName = DefaultPool)
        {
            Stack<FResourceRefKeeper> stack;
            // Keepers whose objects were destroyed while pooled compare equal to null, so they are
            // popped and skipped.
            while (GetPool(poolName).TryGetValue(path, out stack) && stack.Count > 0)
            {
                FResourceRefKeeper keeper = stack.Pop();
                if (keeper != null)
                {
                    keeper.gameObject.SetActive(true);
                    // From the pool the callback runs at once; a fresh load below calls back later
                    // (async by default) and may pass null.
                    callBack(keeper);
                    return;
                }
            }
            _resMg.LoadObject(path, callBack);
        }

        /// <summary>
        /// 回收实例（隐藏）
        /// </summary>
        public void PutInPool(FResourceRefKeeper keeper, string poolName = DefaultPool, bool isAsync = false)
        {
            if (keeper == null)
            {
                return;
            }
            Dictionary<string, Stack<FResourceRefKeeper>> pool = GetPool(poolName);
            Stack<FResourceRefKeeper> stack;
            if (!pool.TryGetValue(keeper.Ref.Path, out stack))
            {
                stack = new Stack<FResourceRefKeeper>();
                pool.Add(keeper.Ref.Path, stack);
            }
            // Putting back a keeper already in this stack does nothing, so it is never handed out
            // twice.
            if (!stack.Contains(keeper))
            {
                keeper.gameObject.SetActive(false);
                stack.Push(keeper);
            }
        }

        /// <summary>
        /// 把实例移出池（不再被取出复用）
        /// </summary>
        public void RemoveFromPool(FResourceRefKeeper keeper, string poolName = DefaultPool)
        {
            Stack<FResourceRefKeeper> stack;
            if (keeper != null && GetPool(poolName).TryGetValue(keeper.Ref.Path, out stack))
            {
                // Copying a stack lists it top first, so reversing before rebuilding keeps the
                // order: top C, B, A without B becomes C, A, reversed to A, C, and pushed back
                // with C on top again.
                List<FResourceRefKeeper> rest = new List<FResourceRefKeeper>(stack);
                rest.Remove(keeper);
                rest.Reverse();
                // The removed object is neither reactivated nor destroyed here.
                GetPool(poolName)[keeper.Ref.Path] = new Stack<FResourceRefKeeper>(rest);
            }
        }

        /// <summary>
        /// 销毁池中所有闲置实例（不指定池名时清空所有池）
        /// </summary>
        public void CleanPool(string poolName = null)
        {
            foreach (KeyValuePair<string, Dictionary<string, Stack<FResourceRefKeeper>>> pool in _pools)
            {
                // A null poolName matches every pool; the pools are emptied but stay registered.
                if (poolName != null && pool.Key != poolName)
                {
                    continue;
                }
                foreach (Stack<FResourceRefKeeper> stack in pool.Value.Values)
                {
                    foreach (FResourceRefKeeper keeper in stack)
                    {
                        if (keeper != null)
                        {
                            Object.Destroy(keeper.gameObject);
                        }
                    }
                    stack.Clear();
                }
            }
        }
    }
}

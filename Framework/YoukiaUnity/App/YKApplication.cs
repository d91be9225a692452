/*
 * Root component of the first scene. Awake publishes it as the static Instance. Start then sets
 * the resource root and builds the framework managers in a fixed order. Other code afterwards
 * fetches each manager by type through GetManager. The component also owns the global YKEvent and
 * exposes Unity's time scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using YoukiaCore;
using YoukiaUnity.Audio;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Graphics;
using YoukiaUnity.Resource;
using YoukiaUnity.Scene;

namespace YoukiaUnity.App
{
    /// <summary>
    /// 应用入口：首个场景里的组件，持有各管理器与全局事件
    /// </summary>
    public class YKApplication : MonoBehaviour
    {
        public static YKApplication Instance;

        /// <summary>
        /// 资源是否来自AssetBundle（否则从Resources读取文本配置）
        /// </summary>
        public bool UsedAssetBundle;

        public YKEvent GlobalEvent = new YKEvent();

        readonly List<object> _managers = new List<object>();

        public float TimeScale
        {
            get { return Time.timeScale; }
            // This changes Time.timeScale for the whole game, which timers on scaled time follow.
            set { Time.timeScale = value; }
        }

        void Awake()
        {
            // Set in Awake so that other components can reach it from their Start. If two
            // instances exist, the last one to wake wins.
            Instance = this;
        }

        void Start()
        {
            // InitResRoot runs first so that the resource root is set before ResourcesManager is
            // created.
            InitResRoot();
            Init();
        }

        /// <summary>
        /// 设置资源根目录（热更新目录），在管理器创建前调用
        /// </summary>
        protected virtual void InitResRoot()
        {
        }

        /// <summary>
        /// 创建框架管理器与界面的输入（EventSystem）
        /// </summary>
        public virtual void Init()
        {
            AddManager(gameObject.AddComponent<ResourcesManager>());
            AddManager(new GameObject("AorUIManager").AddComponent<AorUIManager>());
            // The EventSystem is created for UI input but is not registered as a manager.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            AddManager(new GraphicsManager());
            AddManager(gameObject.AddComponent<AudioManager>());
            AddManager(new SceneManager());
            SetupDrawCard();
        }

        /// <summary>
        /// 设置画面后处理
        /// </summary>
        protected virtual void SetupDrawCard()
        {
        }

        public void AddManager(object manager)
        {
            _managers.Add(manager);
        }

        public T GetManager<T>() where T : class
        {
            for (int i = 0; i < _managers.Count; i++)
            {
                // The search returns the first added manager assignable to T, so asking for a base
                // type or interface returns the earliest match.
                T manager = _managers[i] as T;
                if (manager != null)
                {
                    return manager;
                }
            }
            return null;
        }

        /// <summary>
        /// 配置表在资源目录下的路径
        /// </summary>
        public string GetConfigPath(string name)
        {
            // Example: "Item" gives "Config/Item".
            return "Config/" + name;
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// 退出登录，释放游戏数据（由游戏重写）
        /// </summary>
        public virtual void ReleaseGame()
        {
        }
    }
}

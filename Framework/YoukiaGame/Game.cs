/*
 * Abstract base for a game. Subclasses supply the root UI node and the Start and Update steps. The
 * base holds the GUI stack manager and an argument array per UI name for passing data between
 * screens.
 */
using System.Collections.Generic;

namespace YoukiaGame
{
    /// <summary>
    /// 游戏基类：持有界面树导航与界面间传递的数据
    /// </summary>
    public abstract class Game
    {
        protected GUIStackManager _guiManager;
        readonly Dictionary<string, object[]> _passData = new Dictionary<string, object[]>();

        public GUIStackManager GuiManager
        {
            get { return _guiManager; }
        }

        /// <summary>
        /// 界面树的根节点
        /// </summary>
        public abstract GUITreeComponent RootComponent { get; }

        public abstract void Start();

        public abstract void Update();

        /// <summary>
        /// 保存要传给某个界面的数据
        /// </summary>
        public void SavePassData(string componentName, params object[] args)
        {
            // A second save for the same name replaces the first, and data stays until it is
            // replaced.
            _passData[componentName] = args;
        }

        public object[] GetPassData(string componentName)
        {
            object[] args;
            // An unknown name gives null, and reading does not remove the entry.
            _passData.TryGetValue(componentName, out args);
            return args;
        }
    }
}

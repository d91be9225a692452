/*
 * Tracks the current node of a GUITreeComponent tree as a slash-separated path from the root. Goto
 * resolves a path through GetChild and builds a list of (node, active) pairs. It then updates the
 * current node, the path and the last name, and can send both events with that list. GotoChild
 * goes through Goto, and ResetRoot moves the current path onto a new root.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace YoukiaGame
{
    /// <summary>
    /// 界面树的栈式导航：当前节点由根出发的路径（"A/B/C"）表示；
    /// 切换时先派发 GameTreeNodeChanged 再派发 UpdateUIHierarchal（打开舞台），参数为 (节点, 是否激活) 列表
    /// </summary>
    public class GUIStackManager : YKEvent
    {
        GUITreeComponent _root;
        string _lastComponent;

        public GUIStackManager(GUITreeComponent root)
        {
            _root = root;
            CurrentComponent = root;
            CurrentPath = root.Name;
        }

        public GUITreeComponent CurrentComponent { get; private set; }

        public string CurrentPath { get; private set; }

        /// <summary>
        /// 上一个当前节点的名字
        /// </summary>
        public string GetLastComponent()
        {
            return _lastComponent;
        }

        /// <summary>
        /// 切换到由根出发的路径所指的节点；路径不存在时返回null
        /// </summary>
        /// <param name="leaving">离开的节点（要关闭的子界面）</param>
        public GUITreeComponent Goto(string path, List<GUITreeComponent> leaving, bool sendMsg)
        {
            string[] names = path.Split('/');
            // For "Main/Hero/Info", Main must equal the root's Name, and each later name is looked
            // up one level under the one before.
            if (names[0] != _root.Name)
            {
                return null;
            }
            GUITreeComponent target = _root;
            // The loop stops once a lookup gives null. Goto then returns null before any state
            // changes, so a bad path sends no event.
            for (int i = 1; i < names.Length && target != null; i++)
            {
                target = target.GetChild(names[i]);
            }
            if (target == null)
            {
                return null;
            }

            // The order is the leaving nodes, then the previous current node, then the target last
            // as the only entry marked true.
            List<KeyValuePair<GUITreeComponent, bool>> list = new List<KeyValuePair<GUITreeComponent, bool>>();
            if (leaving != null)
            {
                foreach (GUITreeComponent c in leaving)
                {
                    // The target is skipped so that it is not closed and opened in the same
                    // switch.
                    if (c != target)
                    {
                        list.Add(new KeyValuePair<GUITreeComponent, bool>(c, false));
                    }
                }
            }
            // The previous node is added unless it is the target or already among leaving, so it
            // is not listed twice.
            if (CurrentComponent != target && (leaving == null || !leaving.Contains(CurrentComponent)))
            {
                list.Add(new KeyValuePair<GUITreeComponent, bool>(CurrentComponent, false));
            }
            list.Add(new KeyValuePair<GUITreeComponent, bool>(target, true));

            // Going to the node that is already current keeps _lastComponent, so GetLastComponent
            // still names the node before it.
            if (CurrentComponent != target)
            {
                _lastComponent = CurrentComponent.Name;
            }
            CurrentComponent = target;
            CurrentPath = path;
            // With sendMsg false, the node and path still change but no listener hears of it. Both
            // events get the same list object.
            if (sendMsg)
            {
                DispatchEvent(GameEvent.GameTreeNodeChanged, list);
                DispatchEvent(GameEvent.UpdateUIHierarchal, list);
            }
            return target;
        }

        /// <summary>
        /// 切换到当前节点下的子节点
        /// </summary>
        public GUITreeComponent GotoChild(string name, bool sendMsg)
        {
            return Goto(CurrentPath + "/" + name, null, sendMsg);
        }

        /// <summary>
        /// 以该节点为新的根（断开与父节点的联系）
        /// </summary>
        public void ResetRoot(GUITreeComponent root)
        {
            // If the new root lies on the current path, the path is cut to start at it: "A/B/C"
            // with new root B gives "B/C". Otherwise CurrentPath stays as it was. CurrentComponent
            // is never changed here.
            string[] names = CurrentPath.Split('/');
            GUITreeComponent node = _root;
            for (int i = 0; i < names.Length && node != null; i++)
            {
                if (i > 0)
                {
                    node = node.GetChild(names[i]);
                }
                if (node == root)
                {
                    CurrentPath = string.Join("/", names, i, names.Length - i);
                    break;
                }
            }
            root.DetachFromParent();
            _root = root;
        }

        /// <summary>
        /// 在树中按名字查找节点
        /// </summary>
        public GUITreeComponent GetNode(string name)
        {
            return Find(_root, name);
        }

        /// <summary>
        /// Searches depth-first with each parent before its children, so the first node with that
        /// name wins. It returns null when there is none.
        /// </summary>
        static GUITreeComponent Find(GUITreeComponent node, string name)
        {
            if (node.Name == name)
            {
                return node;
            }
            foreach (GUITreeComponent child in node.Children)
            {
                GUITreeComponent found = Find(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 收集该节点下的全部子孙节点
        /// </summary>
        public void GetChildNodeLoop(ref List<GUITreeComponent> list, GUITreeComponent node)
        {
            // Appends every descendant, each before its own children, without clearing the list.
            // The node passed in is not added.
            foreach (GUITreeComponent child in node.Children)
            {
                list.Add(child);
                GetChildNodeLoop(ref list, child);
            }
        }
    }
}

/*
 * A node of a named UI tree. Each node keeps a list of children and a link to its parent.
 * AttachChild, DetachChildren and DetachFromParent update both sides together, so a node sits in
 * at most one parent's list.
 */
using System.Collections.Generic;

namespace YoukiaGame
{
    /// <summary>
    /// 界面树的节点，一个节点对应一个界面（舞台）
    /// </summary>
    public class GUITreeComponent
    {
        protected string _name;
        protected GUIStackManager _manager;
        readonly List<GUITreeComponent> _children = new List<GUITreeComponent>();

        public GUITreeComponent(GUIStackManager manager, string name)
        {
            _manager = manager;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public GUITreeComponent CurrentParent { get; private set; }

        /// <summary>
        /// This is the live list, so changing it directly does not update the children's
        /// CurrentParent.
        /// </summary>
        public List<GUITreeComponent> Children
        {
            get { return _children; }
        }

        public void AttachChild(GUITreeComponent child)
        {
            // A child that already has a parent is taken out of that parent's list first.
            // Reattaching it to the same parent moves it to the end.
            if (child.CurrentParent != null)
            {
                child.CurrentParent._children.Remove(child);
            }
            child.CurrentParent = this;
            _children.Add(child);
        }

        public void DetachChildren()
        {
            foreach (GUITreeComponent child in _children)
            {
                child.CurrentParent = null;
            }
            _children.Clear();
        }

        internal void DetachFromParent()
        {
            if (CurrentParent != null)
            {
                CurrentParent._children.Remove(this);
                CurrentParent = null;
            }
        }

        public GUITreeComponent GetChild(string name)
        {
            // Searches only direct children and returns the first match by name, or null.
            return _children.Find(c => c._name == name);
        }

        public override string ToString()
        {
            return _name;
        }
    }
}

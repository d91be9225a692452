/*
 * A quadtree that indexes SceneObjects by their rectangle bounds, together with the rectangle
 * struct it uses. Each tree node keeps its items in a doubly linked list that starts at a sentinel
 * NodeData. A node splits into four children once its own list holds more than MAX_COUNT items. An
 * item moves down only when one child fully contains its bounds, so items that straddle the split
 * lines stay higher up. AddNode places wrapped objects, Update re-places objects that moved,
 * RefreshNode folds sparse subtrees back into their parent, and Query gathers candidate objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BattleSystem
{
    /// <summary>
    /// xMax and yMax are cached sums. Set fields through the constructor or Set, because assigning
    /// x, y, width or height directly leaves the cached edges stale.
    /// </summary>
    public struct YKRect
    {
        public double x;
        public double y;
        public double xMax;
        public double yMax;
        public double width;
        public double height;

        public YKRect(double left, double down, double width, double height)
        {
            this.x = left;
            this.y = down;
            this.width = width;
            this.height = height;
            this.xMax = this.x + this.width;
            this.yMax = this.y + this.height;
        }

        public void Set(double left, double down, double width, double height)
        {
            this.x = left;
            this.y = down;
            this.width = width;
            this.height = height;
            this.xMax = this.x + this.width;
            this.yMax = this.y + this.height;
        }

        /// <summary>
        /// Both equality operators compare x, y, width and height exactly as doubles, and ignore
        /// the cached xMax and yMax.
        /// </summary>
        public static bool operator !=(YKRect r1, YKRect r2)
        {
            return r1.x != r2.x
                || r1.y != r2.y
                || r1.width != r2.width
                || r1.height != r2.height;
        }

        public static bool operator ==(YKRect r1, YKRect r2)
        {
            return r1.x == r2.x
                && r1.y == r2.y
                && r1.width == r2.width
                && r1.height == r2.height;
        }

        /// <summary>
        /// QuadTree's intersection routine returns Zero to mean "no overlap". A real overlap always
        /// has positive width, so it can never equal Zero.
        /// </summary>
        public static readonly YKRect Zero = new YKRect(0, 0, 0, 0);
    }

    /// <summary>
    /// A list cell that is either a tree's sentinel (Obj null) or a wrapped SceneObject. Owner is
    /// the tree whose list holds the cell, or null when the cell is in no list.
    /// </summary>
    public class NodeData
    {
        public YKRect Bounds;
        public QuadTree Owner;
        public SceneObject Obj;
        public NodeData prior;
        public NodeData next;

        public NodeData(YKRect bounds)
        {
            Bounds = bounds;
            Owner = null;
            prior = next = null;
        }

        /// <summary>
        /// Bounds are taken once here; afterwards only QuadTree.Update refreshes them, from the
        /// object.
        /// </summary>
        public NodeData(SceneObject t)
        {
            Bounds = t.OnRefreshBounds();
            Owner = null;
            prior = next = null;
            Obj = t;
        }
    }

    public class QuadTree
    {
        /// <summary>
        /// A node splits when its own list passes 10 items, but only while its level is below 6.
        /// Nodes at level 6 let their lists grow without limit.
        /// </summary>
        public const int MAX_COUNT = 10;
        public const int MAX_LEVEL = 6;
        public int level;
        /// <summary>
        /// The sentinel head of this node's item list. Real items start at root.next.
        /// </summary>
        public NodeData root;
        public QuadTree[] nodes;
        public QuadTree parent;
        public YKRect bounds;
        /// <summary>
        /// This node's slot in its parent's nodes array. The root tree uses 0.
        /// </summary>
        public int index;

        private bool isSplit;
        /// <summary>
        /// nodeNum counts the items in this node's own list. allNodeNum counts those items plus the
        /// items of every descendant. AddItem and RemoveItem keep both counts in step up the parent
        /// chain.
        /// </summary>
        private int nodeNum;
        private int allNodeNum;

        private QuadTree(int Level, YKRect Bounds, QuadTree Parent, int Index)
        {
            this.level = Level;
            this.bounds = Bounds;
            this.parent = Parent;
            this.index = Index;
            this.isSplit = false;
            this.root = new NodeData(Bounds);
            this.nodes = new QuadTree[4];
            this.nodeNum = 0;
            this.allNodeNum = 0;
        }

        public QuadTree(YKRect Bounds)
        {
            this.level = 0;
            this.bounds = Bounds;
            this.parent = null;
            this.index = 0;
            this.isSplit = false;
            this.root = new NodeData(Bounds);
            this.nodes = new QuadTree[4];
            this.nodeNum = 0;
            this.allNodeNum = 0;
        }

        /// <summary>
        /// Creates the four equal quadrants and moves down every existing item that one quadrant
        /// fully contains. Slot 0 is (x+w, y+h), slot 1 is (x, y+h), slot 2 is (x, y) and slot 3 is
        /// (x+w, y). Setting isSplit first stops AddItem from splitting again during this call.
        /// </summary>
        private void Split()
        {
            this.isSplit = true;
            double width = this.bounds.width * 0.5f;
            double height = this.bounds.height * 0.5f;

            this.nodes[0] = new QuadTree(this.level + 1, new YKRect(this.bounds.x + width, this.bounds.y + height, width, height), this, 0);
            this.nodes[1] = new QuadTree(this.level + 1, new YKRect(this.bounds.x, this.bounds.y + height, width, height), this, 1);
            this.nodes[2] = new QuadTree(this.level + 1, new YKRect(this.bounds.x, this.bounds.y, width, height), this, 2);
            this.nodes[3] = new QuadTree(this.level + 1, new YKRect(this.bounds.x + width, this.bounds.y, width, height), this, 3);

            NodeData r = this.root;
            while (r.next != null)
            {
                r = r.next;
                NodeData t;
                switch (this.GetIndex(r.Bounds))
                {
                    case 1:
                        t = r;
                        // Stepping back to prior before unlinking t lets the next r.next continue
                        // at the item that followed t.
                        r = t.prior;
                        this.RemoveItem(t);
                        nodes[0].AddItem(t);
                        break;
                    case 2:
                        t = r;
                        r = t.prior;
                        this.RemoveItem(t);
                        nodes[1].AddItem(t);
                        break;
                    case 4:
                        t = r;
                        r = t.prior;
                        this.RemoveItem(t);
                        nodes[2].AddItem(t);
                        break;
                    case 8:
                        t = r;
                        r = t.prior;
                        this.RemoveItem(t);
                        nodes[3].AddItem(t);
                        break;
                    // A result with several bits set, such as 3, means the item overlaps more than
                    // one quadrant, so it stays in this node.
                    case 3:
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns 1 &lt;&lt; i for the first child that fully contains rect; otherwise it returns
        /// the OR of the bits of every child that overlaps rect. Example: with bounds (0,0,100,100)
        /// and rect (40,60,20,10), no child contains rect, and the rect overlaps child 0 and child
        /// 1, so the result is 3. Call this only when the node is split, because nodes[i] is null
        /// otherwise.
        /// </summary>
        public int GetIndex(YKRect rect)
        {
            int res = 0;
            for(int i = 0; i < 4; i++)
            {
                if (nodes[i].IsContain(rect))
                {
                    return 1 << i;
                }
                if (nodes[i].GetIntsect(rect) != YKRect.Zero)
                {
                    res |= 1 << i;
                }
            }
            return res;
        }

        private YKRect GetIntsect(YKRect rect)
        {
            double xMin = Math.Max(bounds.x, rect.x);
            double yMin = Math.Max(bounds.y, rect.y);
            double xMax = Math.Min(this.bounds.xMax, rect.xMax);
            double yMax = Math.Min(this.bounds.yMax, rect.yMax);

            // The comparison is strict, so rectangles that only touch along an edge count as not
            // overlapping.
            if (xMin < xMax && yMin < yMax)
            {
                return new YKRect(xMin, yMin, xMax - xMin, yMax - yMin);
            }
            return YKRect.Zero;
        }

        /// <summary>
        /// True only when the two rectangles overlap with positive area; a shared edge or corner
        /// gives false.
        /// </summary>
        private static bool CheckIntsect(YKRect rect1, YKRect rect2)
        {
            double xMin = Math.Max(rect1.x, rect2.x);
            double yMin = Math.Max(rect1.y, rect2.y);

            double xMax = Math.Min(rect1.xMax, rect2.xMax);
            double yMax = Math.Min(rect1.yMax, rect2.yMax);

            return xMin < xMax && yMin < yMax;
        }

        /// <summary>
        /// The test includes the edges, so a rect lying exactly on this node's border still counts
        /// as inside.
        /// </summary>
        private bool IsContain(YKRect rect)
        {
            return this.bounds.x <= rect.x
                && this.bounds.y <= rect.y
                && this.bounds.xMax >= rect.xMax
                && this.bounds.yMax >= rect.yMax;
        }

        /// <summary>
        /// Descends through split nodes while a single child fully contains the item. An item that
        /// straddles children stops at the node where it first straddles.
        /// </summary>
        private void Insert(NodeData node)
        {
            if (this.isSplit)
            {
                switch (this.GetIndex(node.Bounds))
                {
                    case 0:
                        break;
                    case 1:
                        this.nodes[0].Insert(node);
                        break;
                    case 2:
                        this.nodes[1].Insert(node);
                        break;
                    case 4:
                        this.nodes[2].Insert(node);
                        break;
                    case 8:
                        this.nodes[3].Insert(node);
                        break;
                    default:
                        this.AddItem(node);
                        break;
                }
                return;
            }
            AddItem(node);
        }

        /// <summary>
        /// Climbs toward the root until a node contains the bounds, then inserts downward from
        /// there. The top tree accepts items even outside its own bounds, so no item is lost.
        /// </summary>
        public void AddNode(NodeData node)
        {
            if (IsContain(node.Bounds))
            {
                Insert(node);
            }
            else
            {
                if (parent != null)
                {
                    parent.AddNode(node);
                }
                else
                {
                    AddItem(node);
                }
            }
        }

        /// <summary>
        /// Removes the node through node.Owner, so any tree instance can remove any cell. A cell
        /// whose Owner is null is not in any list, so this call does nothing for it, and removing
        /// twice is harmless.
        /// </summary>
        public void Remove(NodeData node)
        {
            if(node.Owner != null)
            {
                node.Owner.RemoveItem(node);
            }
        }

        /// <summary>
        /// Visits the children first, then this node's own list. Every listed cell must wrap an
        /// object, because Obj is read directly. Disabled objects keep their old bounds.
        /// </summary>
        public void Update()
        {
            if (isSplit)
            {
                for (int i = 0; i < 4; i++)
                {
                    nodes[i].Update();
                }
            }

            NodeData r = root;
            while (r.next != null)
            {
                r = r.next;
                if (r.Obj.Enable)
                {
                    var bounds = r.Obj.OnRefreshBounds();
                    if (bounds != r.Bounds)
                    {
                        r.Bounds = bounds;
                        // An item whose new bounds still fit this node stays in this list. Only an
                        // item that left the node is unlinked and re-placed through AddNode, which
                        // can move it into an ancestor or its subtree.
                        if (!this.IsContain(bounds))
                        {
                            NodeData t = r;
                            r = t.prior;
                            this.RemoveItem(t);
                            AddNode(t);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the nearest node, starting here and moving up, whose bounds contain rect, then
        /// returns every object in that subtree. If no node contains rect, it uses the top tree.
        /// The results are candidates and are not tested against rect, so callers that need true
        /// overlap must check it themselves.
        /// </summary>
        public void Query(YKRect rect, List<SceneObject> trees, Predicate<SceneObject> filter = null)
        {
            if (IsContain(rect))
            {
                Query(trees, filter);
            }
            else
            {
                QuadTree rightNode = this;
                while (rightNode.parent != null)
                {
                    rightNode = rightNode.parent;
                    if (rightNode.IsContain(rect))
                    {
                        rightNode.Query(trees, filter);
                        return;
                    }
                }
                rightNode.Query(trees, filter);
            }
        }

        /// <summary>
        /// Walks this subtree breadth-first and appends each object that passes filter, or every
        /// object when filter is null. Objects are appended to the list and nothing is cleared
        /// first.
        /// </summary>
        public void Query(List<SceneObject> trees, Predicate<SceneObject> filter = null)
        {
            trees = trees ?? new List<SceneObject>();
            Queue<QuadTree> SQuadTree = new Queue<QuadTree>();
            SQuadTree.Enqueue(this);
            while (SQuadTree.Count > 0)
            {
                QuadTree t = SQuadTree.Dequeue();
                var r = t.root;
                while (r.next != null)
                {
                    r = r.next;
                    if (filter == null || filter.Invoke(r.Obj))
                    {
                        trees.Add(r.Obj);
                    }
                }
                if (t.isSplit)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        SQuadTree.Enqueue(t.nodes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Folds subtrees back together from the bottom up. Children are processed first, so when
        /// this node holds at most 10 items in total, each child has already absorbed its own
        /// children, and only the children's own lists remain to move.
        /// </summary>
        public void RefreshNode()
        {
            if (isSplit)
            {
                for (int i = 0; i < 4; i++)
                {
                    nodes[i].RefreshNode();
                }

                if (allNodeNum <= MAX_COUNT)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        while (nodes[i].root.next != null)
                        {
                            var node = nodes[i].root.next;
                            nodes[i].RemoveItem(node);
                            // isSplit is still true here, so AddItem cannot trigger a split while
                            // items are being merged. The ancestor totals are unchanged, because
                            // the RemoveItem and AddItem calls cancel out.
                            AddItem(node);
                        }
                        nodes[i] = null;
                    }
                    isSplit = false;
                }
            }
        }

        /// <summary>
        /// Pushes the item right after the sentinel, so the newest item comes first. It then raises
        /// the counts on this node and every ancestor. An 11th item at a level below 6 triggers
        /// Split, which can cascade, because AddItem on a child may split that child too.
        /// </summary>
        private void AddItem(NodeData item)
        {
            if (root.next != null)
            {
                root.next.prior = item;
            }
            item.next = root.next;
            item.prior = root;
            item.Owner = this;
            root.next = item;

            this.nodeNum++;
            this.allNodeNum++;

            QuadTree t = this.parent;
            while (t != null)
            {
                t.allNodeNum++;
                t = t.parent;
            }

            if (!this.isSplit && this.nodeNum > QuadTree.MAX_COUNT && this.level < QuadTree.MAX_LEVEL)
            {
                this.Split();
            }
        }

        /// <summary>
        /// node.prior is never null, because the sentinel precedes every item. Clearing Owner is
        /// what lets a later Remove call on the same node do nothing.
        /// </summary>
        private void RemoveItem(NodeData node)
        {
            node.prior.next = node.next;
            if (node.next != null)
            {
                node.next.prior = node.prior;
            }
            
            node.Owner.nodeNum--;
            node.Owner.allNodeNum--;
            QuadTree t = node.Owner.parent;
            while(t != null)
            {
                t.allNodeNum--;
                t = t.parent;
            }
            node.Owner = null;
        }
    }
}

/*
 * Generic tree in which each TreeNode holds an item, a list of child nodes and a link to its
 * parent. CreateNode only sets the parent link; it does not add the node to the parent's Nodes, so
 * callers must do that.
 */
using System.Collections.Generic;

namespace Pass.BamlParser
{
    class Tree<T>
    {
        public TreeNode<T> RootNode { get; set; }

        public TreeNode<T> CreateNode(T item, TreeNode<T> parent)
        {
            return new TreeNode<T>(item, parent);
        }
    }

    class TreeNodeCollection<T> : List<TreeNode<T>>
    {
    }

    class TreeNode<T>
    {
        /// <summary>
        /// Used for a root: Parent stays null.
        /// </summary>
        public TreeNode(T item)
        {
            this.Nodes = new TreeNodeCollection<T>();
            this.Item = item;
        }

        public TreeNode(T item, TreeNode<T> parent)
        {
            this.Nodes = new TreeNodeCollection<T>();
            this.Item = item;
            this.Parent = parent;
        }

        public TreeNodeCollection<T> Nodes { get; set; }

        public T Item { get; private set; }

        public TreeNode<T> Parent { get; private set; }
    }
}

/*
 * Records visuals as a tree while they are built. Each AddVisualToTree places the item under the
 * current node and makes it current, and CloseVisualScope steps back to its parent, so calls must
 * be paired like opening and closing tags.
 */
using System.Windows.Media;

namespace Pass.BamlParser
{
    internal class VisualTreeBuilder
    {
        private TreeNode<VisualHierarchyItem> _currentNode;

        public Tree<VisualHierarchyItem> Tree { get; private set; }

        public VisualTreeBuilder()
        {
            Tree = new Tree<VisualHierarchyItem>();
        }

        public void AddVisualToTree(Visual visual, string text)
        {
            VisualHierarchyItem item = new VisualHierarchyItem();
            item.Visual = visual;
            item.Text = text;

            // With no current node, the item becomes the tree's root and replaces any earlier
            // root.
            if (_currentNode == null)
            {
                Tree.RootNode = new TreeNode<VisualHierarchyItem>(item);
                _currentNode = Tree.RootNode;
            }
            else
            {
                TreeNode<VisualHierarchyItem> node = new TreeNode<VisualHierarchyItem>(item, _currentNode);
                _currentNode.Nodes.Add(node);
                _currentNode = node;
            }
        }

		// This method should be called when a DependencyObject builds completed.
        public void CloseVisualScope()
        {
            if (_currentNode != null)
                _currentNode = _currentNode.Parent;
        }
    }
}

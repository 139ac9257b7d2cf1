/*
 * Shows a tree of visual hierarchy items in a WPF TreeView and raises VisualItemSelected with the
 * chosen item. LoadFromVisualTree mirrors the given tree recursively, one TreeViewItem per node.
 * Each TreeViewItem is tagged with its item so a selection maps back to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pass.BamlParser
{
	internal class ObjectBrowser : UserControl
	{
		private TreeView _treeView;

		public event EventHandler<ObjectBrowserItemSelectedEventArgs> VisualItemSelected;

		public ObjectBrowser()
		{
			this._treeView = new TreeView();
			this._treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(_treeView_SelectedItemChanged);
			Content = _treeView;
		}

		private void _treeView_SelectedItemChanged(Object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Reads back the tag that PopulateTreeView set; a tag that is not a
			// VisualHierarchyItem gives a null SelectedItem.
			VisualHierarchyItem item = (_treeView.SelectedItem as TreeViewItem).Tag as VisualHierarchyItem;
			OnVisualItemSelected(this, new ObjectBrowserItemSelectedEventArgs(item));
		}

		public void LoadFromVisualTree(Tree<VisualHierarchyItem> tree)
		{
			TreeViewItem rootNode = new TreeViewItem();
			// Earlier roots are not cleared, so repeated loads stack up as sibling roots.
			_treeView.Items.Add(rootNode);
			PopulateTreeView(rootNode, tree.RootNode);
		}

		protected virtual void OnVisualItemSelected(object sender, ObjectBrowserItemSelectedEventArgs e)
		{
			VisualItemSelected?.Invoke(sender, e);
		}

		private void PopulateTreeView(TreeViewItem treeNode, TreeNode<VisualHierarchyItem> hierarchyNode)
		{
			treeNode.Header = hierarchyNode.Item.Text;
			treeNode.Tag = hierarchyNode.Item;
			treeNode.IsExpanded = true;

			foreach (TreeNode<VisualHierarchyItem> childNode in hierarchyNode.Nodes)
			{
				TreeViewItem childTreeNode = new TreeViewItem();
				treeNode.Items.Add(childTreeNode);
				PopulateTreeView(childTreeNode, childNode);
			}
		}
	}

	internal class ObjectBrowserItemSelectedEventArgs : EventArgs
	{
		public ObjectBrowserItemSelectedEventArgs(VisualHierarchyItem item)
		{
			this.SelectedItem = item;
		}

		public VisualHierarchyItem SelectedItem { get; private set; }

	}
}

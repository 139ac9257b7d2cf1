using System.Collections;
using System.Windows.Forms;

namespace DrameLio
{
	/// <summary>
	/// Implements the manual sorting of items by columns.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{

		/// <summary>
		/// Specifies the column to be sorted
		/// </summary>
		public ListViewColumnSorter()
		{
			// Initialize the column to '-1' (no column)
			ColumnToSort = -1;

			// Initialize the sort order to 'ascending'
			OrderOfSort = SortOrder.Ascending;

			// Initialize the CaseInsensitiveComparer object
			ObjectCompare = new CaseInsensitiveComparer();
		}

		/// <summary>
		/// Data object used for comparison.
		/// </summary>
		private CaseInsensitiveComparer ObjectCompare;

		/// <summary>
		/// Column item needs to be sorted by
		/// </summary>
		private int ColumnToSort;

		/// <summary>
		/// Order of sorting to apply (none, ascending or descending).
		/// </summary>
		private SortOrder OrderOfSort;

		/// <summary>
		/// This method is inherited from the IComparer interface.  
		/// It compares the two objects passed using a case insensitive comparison.
		/// </summary>
		/// <param name="x">First object to be compared</param>
		/// <param name="y">Second object to be compared</param>
		/// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y', otherwise positive</returns>
		public int Compare(object x, object y)
		{
			int compareResult;
			ListViewItem itemX, itemY;			

			// Cast the objects to be compared to ListViewItem objects
			itemX = (ListViewItem)x;
			itemY = (ListViewItem)y;
			// ColumnToSort must be a valid sub-item index when this is called. Its initial value
			// of -1 would throw here.
			string strCompare1 = itemX.SubItems[ColumnToSort].Text;
			string strCompare2 = itemY.SubItems[ColumnToSort].Text;
			
			int lTrans1;
			int lTrans2;
			if(int.TryParse(strCompare1, out lTrans1) && int.TryParse(strCompare2, out lTrans2))
			{
				// Both cells are compared as numbers only when both parse as int, so "10" sorts
				// after "9". The subtraction can overflow for operands far apart in sign, for
				// example int.MaxValue - (-1).
				compareResult = lTrans1 - lTrans2;
			}else
			{
				// Compare the two items
				compareResult = ObjectCompare.Compare(strCompare1, strCompare2);
			}
			// Calculate correct return value based on object comparison
			if (OrderOfSort == SortOrder.Descending)
			{
				// Descending sort is selected, return negative result of compare operation
				return (-compareResult);
			}
			else
			{
				// Return result of compare operation
				return (compareResult);
			}
		}


		internal void Sort(ListView lv, int column)
		{
			if (ColumnToSort != column)
			{
				// New column
				ColumnToSort = column;
				OrderOfSort = SortOrder.Ascending;
			}
			else
			{
				// Sorting the same column again flips the direction; a new column always starts
				// ascending.
				OrderOfSort = (OrderOfSort == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
			}

			// Assigning the sorter makes the ListView sort once. Clearing it right away stops the
			// list from re-sorting automatically when items are added later.
			lv.ListViewItemSorter = this;
			lv.ListViewItemSorter = null;
		}
	}
}

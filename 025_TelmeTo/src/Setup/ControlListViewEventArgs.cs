/*
 * Event data passed between ControlListView and its handlers. Every cell event carries the row and
 * column, plus the item and header when those indices exist. Each subclass adds the value a
 * handler reads or sets.
 */
using System;
using System.Windows.Forms;

namespace TelmeTo.Setup
{
   internal class CellEventArgs : EventArgs
   {
      public ListViewItem Item { get; set; }
      public int ItemIndex { get; set; }
      public int ColumnIndex { get; set; }
      public ColumnHeader Header { get; set; }
   }


   internal class NeedCellDefinitionEventArgs : CellEventArgs
   {
      public ControlListViewDefinition Definition { get; set; }
   }


   internal class CellDataEventArgs : CellEventArgs
   {
      public object Data { get; set; }
   }


   internal class CellStateEventArgs : CellEventArgs
   {
      public bool Enabled { get; set; }
   }
}

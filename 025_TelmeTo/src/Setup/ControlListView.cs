/*
 * Extends ListView with owner drawing so cells can show a checkbox, radio button or number instead
 * of text. Each cell query (definition, data, enabled state) fills a CellEventArgs and goes to a
 * subscribed event first. Without a subscriber it falls back to per-column definitions, and to the
 * sub-item's Tag as storage. A left click flips boolean cells, or overlays a NumericUpDown on
 * number cells. That editor writes back on losing focus, on Enter or on the next mouse down, while
 * Escape discards it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace TelmeTo.Setup
{
   internal class ControlListView : ListView
   {
      /// <summary>
      /// The open NumericUpDown, or null; _CurrentEditRow and _CurrentEditCol give its cell and are
      /// -1 when none is open.
      /// </summary>
      private Control _CurrentEditControl = null;
      private Dictionary<ColumnHeader, ControlListViewDefinition> _Definitions = new Dictionary<ColumnHeader, ControlListViewDefinition>();
      /// <summary>
      /// Returned for columns without an entry; its Normal type makes such cells draw as plain
      /// text.
      /// </summary>
      private ControlListViewDefinition _DefaultDefinition = new ControlListViewDefinition();
      private int _CurrentEditRow = -1;
      private int _CurrentEditCol = -1;


      public ControlListView() : base()
      {
         InitializeComponent();
      }


      public void InitializeComponent()
      {
         OwnerDraw = true;
         View = View.Details;
      }


      // Column Definitions
      public void SetColumnDefinition(ColumnHeader header, ControlListViewDefinition def)
      {
         // A later call for the same header replaces the earlier definition.
         _Definitions[header] = def;
      }


      // Re Definitions
      private void FillEventArgs(CellEventArgs e, int row, int col)
      {
         // Indices are copied as given; Header and Item stay null when the index lies outside the
         // columns or items.
         e.ColumnIndex = col;
         e.ItemIndex = row;
         if ((col >= 0) && (col < Columns.Count))
         {
            e.Header = Columns[col];
         }
         if ((row >= 0) && (row < Items.Count))
         {
            e.Item = Items[row];
         }
      }


      public ControlListViewDefinition GetCellDefinition(int row, int col)
      {
         NeedCellDefinitionEventArgs e = new NeedCellDefinitionEventArgs();
         FillEventArgs(e, row, col);
         OnNeedCellDefinition(e);
         return e.Definition;
      }


      public virtual void OnNeedCellDefinition(NeedCellDefinitionEventArgs e)
      {
         // When NeedCellDefinition has subscribers they alone decide and the column dictionary is
         // not consulted; otherwise the header's entry is used if present.
         e.Definition = _DefaultDefinition;
         if (NeedCellDefinition != null)
         {
            NeedCellDefinition(this, e);
         }
         else
         {
            ControlListViewDefinition def;
            if (_Definitions.TryGetValue(e.Header, out def))
            {
               e.Definition = def;
            }
         }
      }
      public delegate void NeedCellDefinitionHandler(object sender, NeedCellDefinitionEventArgs e);
      public event NeedCellDefinitionHandler NeedCellDefinition;


      // Data
      private object DoGetCellData(int row, int col)
      {
         CellDataEventArgs e = new CellDataEventArgs();
         FillEventArgs(e, row, col);
         OnGetCellData(e);
         return e.Data;
      }


      public virtual void OnGetCellData(CellDataEventArgs e)
      {
         if (GetCellData != null)
         {
            GetCellData(this, e);
         }
         else
         {
            // Default storage is the Tag of the sub-item at the column index, so a row without a
            // sub-item for that column reads as null.
            if ((e.Item == null) || (e.ColumnIndex < 0) || (e.ColumnIndex >= e.Item.SubItems.Count))
            {
               return;
            }
            e.Data = e.Item.SubItems[e.ColumnIndex].Tag;
         }
      }
      public delegate void GetCellDataHandler(object sender, CellDataEventArgs e);
      public event GetCellDataHandler GetCellData;

      public void DoSetCellData(int row, int col, object data)
      {
         CellDataEventArgs e = new CellDataEventArgs();
         FillEventArgs(e, row, col);
         e.Data = data;
         OnSetCellData(e);
      }


      public virtual void OnSetCellData(CellDataEventArgs e)
      {
         if (SetCellData != null)
         {
            SetCellData(this, e);
         }
         else
         {
            // Without a sub-item for the column, the value is dropped.
            if ((e.Item == null) || (e.ColumnIndex < 0) || (e.ColumnIndex >= e.Item.SubItems.Count))
            {
               return;
            }
            e.Item.SubItems[e.ColumnIndex].Tag = e.Data;
         }
      }
      public delegate void SetCellDataHandler(object sender, CellDataEventArgs e);
      public event SetCellDataHandler SetCellData;


      // Status
      public bool IsCellEnabled(int row, int col)
      {
         CellStateEventArgs e = new CellStateEventArgs();
         FillEventArgs(e, row, col);
         // Cells count as enabled unless a GetCellState handler clears this flag.
         e.Enabled = true;
         OnGetCellState(e);
         return e.Enabled;
      }


      public virtual void OnGetCellState(CellStateEventArgs e)
      {
         if (GetCellState != null)
         {
            GetCellState(this, e);
         }
         else
         {
            e.Enabled = true;
         }
      }
      public delegate void GetCellStateHandler(object sender, CellStateEventArgs e);
      public event GetCellStateHandler GetCellState;


      // Drawing
      protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
      {
         ControlListViewDefinition def = GetCellDefinition(e.ItemIndex, e.ColumnIndex);
         // Normal and undefined cells use the standard drawing.
         if ((def == null) || (def.ControlType == ControlListViewType.Normal))
         {
            e.DrawDefault = true;
            return;
         }

         Graphics gDc = e.Graphics;

         int row = e.ItemIndex;
         int col = e.ColumnIndex;

         object data = DoGetCellData(row, col);
         bool bEnabled = IsCellEnabled(row, col);

         switch (def.ControlType)
         {

            case ControlListViewType.CheckBox:
               bool bChecked = false;
               // Non-boolean data, including null, draws unchecked.
               if ((data != null) && (data is bool))
               {
                  bChecked = (bool)data;
               }

               CheckBoxState cbState;
               if (bChecked) cbState = bEnabled ? CheckBoxState.CheckedNormal : CheckBoxState.CheckedDisabled;
               else cbState = bEnabled ? CheckBoxState.UncheckedNormal : CheckBoxState.UncheckedDisabled;

               Size cbGlyphSize = CheckBoxRenderer.GetGlyphSize(gDc, cbState);
               // Centres the glyph: for a cell at left 100 and width 60 with a 13-pixel glyph, x
               // is 100 + (60 - 13) / 2 = 123, the integer division dropping the half pixel.
               Point cbPoint = new Point(e.Bounds.Left + (e.Bounds.Width - cbGlyphSize.Width) / 2, e.Bounds.Top + (e.Bounds.Height - cbGlyphSize.Height) / 2);
               CheckBoxRenderer.DrawCheckBox(gDc, cbPoint, cbState);
               break;

            case ControlListViewType.RadioButton:
               bool rbChecked = false;
               if ((data != null) && (data is bool))
               {
                  rbChecked = (bool)data;
               }

               RadioButtonState rbState;
               if (rbChecked) rbState = bEnabled ? RadioButtonState.CheckedNormal : RadioButtonState.CheckedDisabled;
               else rbState = bEnabled ? RadioButtonState.UncheckedNormal : RadioButtonState.UncheckedDisabled;

               Size rbGlyphSize = RadioButtonRenderer.GetGlyphSize(gDc, rbState);
               Point rbPoint = new Point(e.Bounds.Left + (e.Bounds.Width - rbGlyphSize.Width) / 2, e.Bounds.Top + (e.Bounds.Height - rbGlyphSize.Height) / 2);
               RadioButtonRenderer.DrawRadioButton(gDc, rbPoint, rbState);
               break;

            case ControlListViewType.NumericUpDown:
               int number = 0;
               if ((data != null) && (data is int))
               {
                  number = (int)data;
               }
               // Non-int data shows as 0; the text starts 20 pixels right of the cell's left edge,
               // and disabled cells are drawn light grey.
               TextRenderer.DrawText(gDc, number.ToString(), Font, new Point(e.Bounds.X + 20, e.Bounds.Y), bEnabled ? Color.Black : Color.LightGray);
               break;
         }
      }
      protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
      {
         e.DrawDefault = true;
      }


      // Edit
      protected override void OnMouseClick(MouseEventArgs e)
      {
         // only left button
         if (e.Button != MouseButtons.Left)
         {
            base.OnMouseClick(e);
            return;
         }

         // info
         ListViewHitTestInfo hit = this.HitTest(e.X, e.Y);
         // Clicks that hit no sub-item are ignored.
         if (hit == null || hit.SubItem == null)
         {
            return;
         }

         // indices
         int row = hit.Item.Index;
         // The column is the sub-item's position in its row, the same index the definition and
         // data lookups use.
         int col = hit.Item.SubItems.IndexOf(hit.SubItem);
         if ((row < 0) || (col < 0))
         {
            return;
         }

         // Enabled
         bool bEnabled = IsCellEnabled(row, col);
         if (!bEnabled)
         {
            return;
         }

         // Get Definition
         ControlListViewDefinition def = GetCellDefinition(row, col);
         if (def == null)
         {
            return;
         }
         // Both types flip only the clicked cell's boolean through DoSetCellData and repaint that
         // row, so a radio cell does not clear other cells.
         if (def.ControlType == ControlListViewType.CheckBox || def.ControlType == ControlListViewType.RadioButton)
         {
            // Get cell state
            bool bState = false;
            object data = DoGetCellData(row, col);
            if ((data != null) && (data is bool))
            {
               bState = (bool)data;
            }

            // Update
            DoSetCellData(row, col, !bState);
            RedrawItems(row, row, true);
         }
         else if (def.ControlType == ControlListViewType.NumericUpDown)
         {
            // Add edit
            NumericUpDown num = CreateNumericUpDown(row, col);

            int number = 0;
            object data = DoGetCellData(row, col);
            if ((data != null) && (data is int))
            {
               number = (int)data;
            }
            // Minimum and Maximum are set before Value so the value is checked against this cell's
            // range; the default definition's range is 0 to 0.
            num.Minimum = def.MinValue;
            num.Maximum = def.MaxValue;
            num.Value = number;
         }
      }
      protected override void OnMouseDown(MouseEventArgs e)
      {
         // Mouse down comes before the click, so clicking anywhere, including another number cell,
         // first commits and removes the open editor.
         DestroyCurrentEditControl();
         base.OnMouseDown(e);
      }


      private void DestroyCurrentEditControl(bool bCancel = false)
      {
         if (_CurrentEditControl == null) return;

         // Value is a decimal and is cast to int when stored.
         if (!bCancel && (_CurrentEditControl is NumericUpDown))
         {
            NumericUpDown num = (NumericUpDown)_CurrentEditControl;
            DoSetCellData(_CurrentEditRow, _CurrentEditCol, (int)num.Value);
         }

         Control editControl = _CurrentEditControl;
         // The field is cleared before the removal, so a Leave raised while removing the focused
         // editor re-enters this method and returns at the null check instead of committing again.
         _CurrentEditControl = null;
         Controls.Remove(editControl);

         _CurrentEditRow = -1;
         _CurrentEditCol = -1;
      }


      private NumericUpDown CreateNumericUpDown(int row, int col)
      {
         // Closing any previous editor first keeps at most one editor open.
         DestroyCurrentEditControl();
         // The editor covers exactly the cell's current bounds.
         Rectangle cellBounds = Items[row].SubItems[col].Bounds;

         NumericUpDown num = new NumericUpDown();
         num.Bounds = cellBounds;
         num.Visible = true;

         num.Leave += new EventHandler(OnLeaveEditControl);
         num.KeyDown += new KeyEventHandler(OnKeyDownEditControl);

         Controls.Add(num);

         _CurrentEditControl = num;
         _CurrentEditRow = row;
         _CurrentEditCol = col;

         // Taking focus lets Leave fire when the user moves elsewhere, which commits the value.
         _CurrentEditControl.Focus();
         return num;
      }

      private void OnLeaveEditControl(object sender, EventArgs e)
      {
         DestroyCurrentEditControl();
      }

      private void OnKeyDownEditControl(object sender, KeyEventArgs e)
      {
         if (e.KeyCode == Keys.Return)
         {
            // Enter commits the value; Escape skips the write, so the cell keeps its old data.
            DestroyCurrentEditControl();
            e.Handled = true;
         }
         else if (e.KeyCode == Keys.Escape)
         {
            DestroyCurrentEditControl(true);
            e.Handled = true;
         }
      }
   }
}

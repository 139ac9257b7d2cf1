/*
 * An owner-drawn drop-down list that mixes ordinary items with separators and command entries.
 * Choosing a separator or command clears the selection at once. A chosen command is held in
 * selectedCommand, and its URL is started through Process.Start when the list closes. Separators,
 * commands and LCProjectTemplate items draw themselves. Other items get plain text, and LCLocation
 * items are indented by their level.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Drawing.Text;
using System.Windows.Forms;
using DnCloudExportTool.Api;

namespace DnCloudExportTool.UI
{
    class CustomComboBox : ComboBox
    {
        public CustomComboBox()
        {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            // OwnerDrawVariable makes OnMeasureItem run for each item, so separators can get their
            // own height.
            this.DrawMode = DrawMode.OwnerDrawVariable;

            this.SelectedIndexChanged += CustomComboBox_SelectedIndexChanged;
            this.DropDownClosed += CustomComboBox_DropDownClosed;
            // Clearing on open means a command stored before this open is never started when the
            // list closes.
            this.DropDown += (s, e) => selectedCommand = null;
        }

        /// <summary>
        /// Command picked while the list is open; set by selection handling and consumed at close.
        /// </summary>
        private CustomComboCommand selectedCommand;

        private void CustomComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Runs after selection handling, which clears SelectedIndex, so the command picked
            // there is remembered in selectedCommand.
            var command = selectedCommand ?? GetItem(SelectedIndex) as CustomComboCommand;
            // Cleared before launching so the same command cannot be started a second time.
            selectedCommand = null;
            if (command != null)
            {
                Process.Start(command.URL);
            }
        }

        private void CustomComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((GetItem(SelectedIndex) is CustomComboSeparator) ||
                (GetItem(SelectedIndex) is CustomComboCommand))
            {
                selectedCommand = GetItem(SelectedIndex) as CustomComboCommand;
                // Setting -1 raises SelectedIndexChanged again, but GetItem(-1) returns null, so
                // that second pass does nothing. For a separator, the cast leaves selectedCommand
                // null.
                this.SelectedIndex = -1;
            }
        }
        
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            
            var item = GetItem(e.Index);
            if (item is CustomComboSeparator)
            {
                // Separators are 5 pixels tall; other items keep the height chosen by the base
                // class.
                e.ItemHeight = 5;
            }
        }

        /// <summary>
        /// Returns null for any out-of-range index, including -1 when nothing is selected, so
        /// callers can rely on type tests alone.
        /// </summary>
        private object GetItem(int index)
        {
            if (index < 0 || index >= this.Items.Count)
            {
                return null;
            }

            return this.Items[index];
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            var item = GetItem(e.Index);
            if (item is CustomComboSeparator)
            {
                (item as CustomComboSeparator).Draw(e);
                return;
            }

            // Background and focus are drawn even when item is null, such as the edit area with no
            // selection.
            e.DrawBackground();
            if ((e.State & DrawItemState.Focus) != 0)
            {
                e.DrawFocusRectangle();
            }

            if (item == null)
            {
                return;
            }

            if (item is CustomComboCommand)
            {
                (item as CustomComboCommand).Draw(e);
                return;
            }

            Color cTextColor = e.ForeColor;
            if (!this.Enabled)
            {
                cTextColor = SystemColors.GrayText;
            }

            if (item is LCProjectTemplate)
            {
                (item as LCProjectTemplate).Draw(e, cTextColor);
                return;
            }

            string sData = GetItemTextData(item);
            Rectangle itemRect = GetItemRect(e, item);
            using (SolidBrush bTextFore = new SolidBrush(cTextColor))
            {
                 e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                 e.Graphics.DrawString(sData, e.Font, bTextFore, itemRect);
            }
        }

        private string GetItemTextData(object item)
        {
            if (item is CustomComboCommand)
            {
                return (item as CustomComboCommand).Text;
            }
            else if (item is LCSimpleIdentifier)
            {
                return (item as LCSimpleIdentifier).name;
            }

            // Items that are neither commands nor LCSimpleIdentifier show this placeholder.
            return "??";
        }

        private Rectangle GetItemRect(System.Windows.Forms.DrawItemEventArgs e, object item)
        {
            Rectangle r = new Rectangle(e.Bounds.Location, e.Bounds.Size);

            // Indents only rows in the open list, not the edit portion; for example, level 2
            // shifts the text 40 pixels right.
            if ((e.State & DrawItemState.ComboBoxEdit) == 0)
            {
                if (item is LCLocation)
                {
                    r.X += 20 * (item as LCLocation).level;
                }
            }

            return r;
        }

        internal void FixDropDownHeight(int newCount)
        {
            int displayCount = newCount;
            if (displayCount > 20)
            {
                displayCount = 20;
            }
            // Caps the list at 20 rows. With 30 items and ItemHeight 15, this gives 15*20+2 = 302
            // pixels.
            int newHeight = (ItemHeight * displayCount) + 2;
            if (newCount > 1)
            {
                // Swaps one full row for a 5-pixel separator, so 302 becomes 292.
                newHeight += (5 - ItemHeight);
            }

            this.DropDownHeight = newHeight;
        }
    }
}

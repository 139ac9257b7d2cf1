/*
 * Lets the user edit a value for each field of the translation memory the collection reports for
 * update, and pick the update user type. SetAdditionalSetup must supply the memory collection
 * before SetData, which syncs the stored field values with that memory's fields and lists one row
 * per value; GetData later copies rows back. A mouse-up in a row's value cell lays an editor
 * matching the field's value type over the cell. Each editor's leave, close or selection handler
 * writes its text both to the cell and to the stored value at the row's index, then hides itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.Resources;
using DrameLio.Tools;

namespace DrameLio.Forms
{
    public partial class UpdateSubForm : BaseSubForm
    {
        #region other members

        /// <summary>
        /// Supplied by SetAdditionalSetup, and SetData returns false while it is null.
        /// </summary>
        private ISetupTranslationMemories _TranslationMemories;
        private ISetupUpdate _SetupUpdate;
        /// <summary>
        /// The row whose value cell the visible editor covers, set on each mouse-up. The editor
        /// handlers write back to this row and to the stored value at its index.
        /// </summary>
        private ListViewItem _SelectedItem;
        /// <summary>
        /// Set by a successful SetData and cleared by GetData, so GetData copies rows back only
        /// once per SetData.
        /// </summary>
        private bool _Symetric;
        /// <summary>
        /// Index 1 is the value sub-item; index 0 is the field name shown as the item text.
        /// </summary>
        private int _ColumnNumber = 1; // the column in which the current value is located

        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateSubForm()
        {
            InitializeComponent();
            // The picker shows and returns text in this custom format, and the mouse-up handler
            // parses stored values with the same format, so the two must stay alike.
            this.dateTimePickerValue.Format = DateTimePickerFormat.Custom;
            this.dateTimePickerValue.CustomFormat = "dd.MM.yyyy  HH:mm";
            this.dateTimePickerValue.Value = DateTime.Now;
            
			// Item order matters: SetData and GetData treat the selected index as a PEUserType
			// number, so these two entries must sit at the positions of their enum values.
			this.comboBoxUpdateUser.Items.Add(TSStringTable.STR_PASSOLO_USER);
			this.comboBoxUpdateUser.Items.Add(TSStringTable.STR_WINDOWS_LOGON_USER);

		}

        #endregion

        #region IBaseForm

        /// <summary>
        /// Initialize the user interface using data objects
        /// </summary>
        /// <param name="obj">An ISetupUpdate object</param>
        /// <returns></returns>
        public override bool SetData(object obj)
        {
            _SetupUpdate = obj as ISetupUpdate;
            if (_SetupUpdate == null || _TranslationMemories == null)
            {
                return false;
            }
            _Symetric = true;
            // Throws if the stored type's number is outside the two items, since SelectedIndex
            // accepts only -1 up to the item count minus one.
            this.comboBoxUpdateUser.SelectedIndex = (int)_SetupUpdate.UpdateUserType;
            // lookup the active translation memory
            ISetupTranslationMemory setupTM = _TranslationMemories.IsAnyTranslationMemoryForUpdate();
            // With no update memory, or one without fields, the list and the stored values are
            // emptied and the call still succeeds.
            if (setupTM == null || setupTM.Fields.Count == 0)
            {
                this.listViewUpdate.Items.Clear();
                _SetupUpdate.ClearFieldValues();
                return true;
            }
            // A different memory URI means the stored values belong to other fields, so they are
            // rebuilt as one empty value per field of the new memory, in the memory's field order.
            if (_SetupUpdate.UpdateTMUri != setupTM.Uri)
            {
                _SetupUpdate.ClearFieldValues();  // UPDATE TM has been changed
                _SetupUpdate.UpdateTMUri = setupTM.Uri;
                foreach (PField field in setupTM.Fields)
                {
                    // SetupUpdateFieldValue : empty value
                    ISetupUpdateFieldValue field2 = new SetupUpdateFieldValue(field, string.Empty);
                    _SetupUpdate.AddFieldValue(field2);
                }
            }
            else
            {
                // update field values
                foreach (ISetupUpdateFieldValue fieldValue in _SetupUpdate)
                {
                    // For the same memory, each value's field definition is refreshed by ID so
                    // changed value types or picklists take effect. Values whose ID the memory no
                    // longer has keep their old definition.
                    if (setupTM.Fields.Contains(fieldValue.ID))
                    {
                        fieldValue.Field = setupTM.Fields.Lookup(fieldValue.ID);
                    }
                }
            }
            // initialize the list view
            this.listViewUpdate.Items.Clear();
            // Rows follow the enumeration order of the stored values, and GetData and the edit
            // handlers rely on this when they address values by row index.
            foreach (ISetupUpdateFieldValue fieldValue in _SetupUpdate)
            {
                ListViewItem listViewItem = new ListViewItem();
                listViewItem.Tag = fieldValue;
                listViewItem.Text = fieldValue.Field.Name;
                ListViewItem.ListViewSubItem listViewItem2 = new ListViewItem.ListViewSubItem();
                listViewItem2.Text = fieldValue.Value;
                listViewItem.SubItems.Add(listViewItem2);
                this.listViewUpdate.Items.Add(listViewItem);
            }
            return true;
        }

		/// <summary>
		/// Set additional data items required to initialize the user interface
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool SetAdditionalSetup(object obj)
		{
			_TranslationMemories = obj as ISetupTranslationMemories;
			return true;
		}

        /// <summary>
        /// Update data objects when leaving the current tab
        /// </summary>
        public override bool GetData()
        {
            // Returns false without changes when nothing was loaded or when this data was already
            // taken since the last SetData.
            if (_SetupUpdate == null || !_Symetric)
            {
                return false;
            }
            _Symetric = false;
            for (int i = 0; i < this.listViewUpdate.Items.Count; i++)
            {
                ISetupUpdateFieldValue setupUpdateFieldValue = _SetupUpdate.GetFieldValue(i);
                // Row i is paired with stored value i by position, and the ID is overwritten with
                // the row's field-name text.
                setupUpdateFieldValue.ID = this.listViewUpdate.Items[i].Text;
                setupUpdateFieldValue.Value = this.listViewUpdate.Items[i].SubItems[1].Text;
            }
            _SetupUpdate.UpdateUserType = (PEUserType)Enum.ToObject(typeof(PEUserType), this.comboBoxUpdateUser.SelectedIndex);
            return true;
        }

        #endregion

        #region private members

        private void HideControls()
        {
            this.textBoxStrValue.Visible = false;
            this.textBoxIntValue.Visible = false;
            this.comboBoxValue.Visible = false;
            this.comboBoxMValue.Visible = false;
            this.dateTimePickerValue.Visible = false;
        }

        /// <summary>
        /// A click with no selection, outside a row or on the field-name column hides every editor.
        /// A click in the value cell picks the editor by value type. The cell bounds are relative
        /// to the list view, so the list's Left and Top plus a small inset move the editor onto the
        /// cell within the group box. Value types other than the five handled here leave all
        /// editors hidden.
        /// </summary>
        private void listViewUpdate_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.listViewUpdate.SelectedIndices.Count == 0)
            {
                HideControls();
                return;
            }
            _SelectedItem = this.listViewUpdate.GetItemAt(e.X, e.Y);
            if (_SelectedItem != null)
            {
                HideControls();
                Rectangle rectangle = _SelectedItem.SubItems[_ColumnNumber].Bounds;
                Point p = new Point(e.X, e.Y);
                if (rectangle.Contains(p))
                {
                    ISetupUpdateFieldValue setupUpdateFieldValue = _SelectedItem.Tag as ISetupUpdateFieldValue;
                    // Single and multiple string values share the same plain text box.
                    if (setupUpdateFieldValue.Field.ValueType == PEFieldValueType.SingleString || setupUpdateFieldValue.Field.ValueType == PEFieldValueType.MultipleString)
                    {
                        rectangle.X += this.listViewUpdate.Left + 5;
                        rectangle.Y += this.listViewUpdate.Top + 3;
                        this.textBoxStrValue.Bounds = rectangle;
                        this.textBoxStrValue.Text = setupUpdateFieldValue.Value;
                        this.textBoxStrValue.Visible = true;
                        this.textBoxStrValue.BringToFront();
                        this.textBoxStrValue.Focus();
                        return;
                    }
                    if (setupUpdateFieldValue.Field.ValueType == PEFieldValueType.DateTime)
                    {
                        rectangle.X += this.listViewUpdate.Left + 2;
                        rectangle.Y += this.listViewUpdate.Top + 1;
                        this.dateTimePickerValue.Bounds = rectangle;
                        DateTime storedDate;
                        // If the stored text does not parse in the custom format, as with an empty
                        // value, the picker keeps its previous value, which at first is the time
                        // the form was built.
                        if (DateTime.TryParseExact(setupUpdateFieldValue.Value, this.dateTimePickerValue.CustomFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out storedDate))
                        {
                            this.dateTimePickerValue.Value = storedDate;
                        }
                        this.dateTimePickerValue.Visible = true;
                        this.dateTimePickerValue.BringToFront();
                        this.dateTimePickerValue.Focus();
                        return;
                    }
                    if (setupUpdateFieldValue.Field.ValueType == PEFieldValueType.SinglePicklist)
                    {
                        rectangle.X += this.listViewUpdate.Left + 2;
                        rectangle.Y += this.listViewUpdate.Top + 1;
                        this.comboBoxValue.Bounds = rectangle;
                        this.comboBoxValue.Items.Clear();
                        // A field with this value type must be a PPicklistField, or the as cast
                        // gives null and the loop throws.
                        foreach (PPicklistItem item in (setupUpdateFieldValue.Field as PPicklistField).Picklist)
                        {
                            this.comboBoxValue.Items.Add(item.Name);
                        }
                        this.comboBoxValue.Text = setupUpdateFieldValue.Value;
                        this.comboBoxValue.Visible = true;
                        this.comboBoxValue.BringToFront();
                        this.comboBoxValue.Focus();
                        return;
                    }
                    if (setupUpdateFieldValue.Field.ValueType == PEFieldValueType.MultiplePicklist)
                    {
                        rectangle.X += this.listViewUpdate.Left + 2;
                        rectangle.Y += this.listViewUpdate.Top + 1;
                        this.comboBoxMValue.Bounds = rectangle;
                        this.comboBoxMValue.Items.Clear();
                        PPicklistField pPicklistField = setupUpdateFieldValue.Field as PPicklistField;
                        // The stored value is split on commas, and an item starts checked only
                        // when its name exactly equals a split entry; e.g. "A,B" checks items A
                        // and B.
                        List<string> fields = PTools.ToListFromString(setupUpdateFieldValue.Value, ',');
                        for (int i = 0; i < pPicklistField.Picklist.Count; i++)
                        {
                            PPicklistItem pPicklistItem = pPicklistField.Picklist[i];
                            this.comboBoxMValue.Items.Add(pPicklistItem.Name, fields.Exists((string x) => x == pPicklistItem.Name));
                        }
                        this.comboBoxMValue.Visible = true;
                        this.comboBoxMValue.BringToFront();
                        this.comboBoxMValue.Focus();
                        return;
                    }
                    if (setupUpdateFieldValue.Field.ValueType == PEFieldValueType.Integer)
                    {
                        rectangle.X += this.listViewUpdate.Left + 5;
                        rectangle.Y += this.listViewUpdate.Top + 3;
                        rectangle.Width /= 2;
                        this.textBoxIntValue.Bounds = rectangle;
                        this.textBoxIntValue.Text = setupUpdateFieldValue.Value;
                        this.textBoxIntValue.Visible = true;
                        this.textBoxIntValue.BringToFront();
                        this.textBoxIntValue.Focus();
                        return;
                    }
                }
                else
                {
                    HideControls();
                }
                return;
            }
            HideControls();
        }

        /// <summary>
        /// Fires as soon as a choice is made, so the picklist value is written back at once and the
        /// combo box hides.
        /// </summary>
        private void comboBoxValue_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_SelectedItem != null)
            {
                _SelectedItem.SubItems[_ColumnNumber].Text = this.comboBoxValue.Text;
                _SetupUpdate.GetFieldValue(_SelectedItem.Index).Value = this.comboBoxValue.Text;
            }
            this.comboBoxValue.Visible = false;
        }

        /// <summary>
        /// Writes the text to both the cell and the stored value at the row's index, so the list
        /// and the data stay in step even before GetData runs.
        /// </summary>
        private void textBoxStrValue_Leave(object sender, EventArgs e)
        {
            if (_SelectedItem != null)
            {
                _SelectedItem.SubItems[_ColumnNumber].Text = this.textBoxStrValue.Text;
                _SetupUpdate.GetFieldValue(_SelectedItem.Index).Value = this.textBoxStrValue.Text;
            }
            this.textBoxStrValue.Visible = false;
        }

        private void textBoxIntValue_Leave(object sender, EventArgs e)
        {
            if (_SelectedItem != null)
            {
                _SelectedItem.SubItems[_ColumnNumber].Text = this.textBoxIntValue.Text;
                _SetupUpdate.GetFieldValue(_SelectedItem.Index).Value = this.textBoxIntValue.Text;
            }
            this.textBoxIntValue.Visible = false;
        }

        private void textBoxIntValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Blocks each typed character that is not a digit but lets backspace through so digits
            // can be removed. Keys are filtered only while a row is selected.
            if (_SelectedItem != null && e.KeyChar != '\b' && !System.Text.RegularExpressions.Regex.IsMatch(e.KeyChar.ToString(), "\\d+"))
            {
                e.Handled = true;
            }
        }

		/// <summary>
		/// Get a comma separated string from selected items in the combobox
		/// </summary>
		/// <returns>A comma separated string</returns>
		private string GetCheckedItemsStringValue()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("");
            foreach (string name in comboBoxMValue.CheckedItems)
            {
				stringBuilder.Append(name).Append(comboBoxMValue.ValueSeparator);
			}
            // remove last ", "
            if (stringBuilder.Length > 0)
            {
                // Drops the trailing separator; e.g. checked A and B give "A, B, ", and removing
                // the last two characters leaves "A, B". With nothing checked the result is empty.
                stringBuilder.Remove(stringBuilder.Length - comboBoxMValue.ValueSeparator.Length, comboBoxMValue.ValueSeparator.Length);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes back when the drop-down closes rather than on each check, so all checks made
        /// during one opening are stored together.
        /// </summary>
        private void comboBoxMValue_DropDownClosed(object sender, EventArgs e)
        {
            if (this._SelectedItem != null)
            {
                string checkedItemsStringValue = GetCheckedItemsStringValue();
                _SelectedItem.SubItems[_ColumnNumber].Text = checkedItemsStringValue;
                _SetupUpdate.GetFieldValue(_SelectedItem.Index).Value = checkedItemsStringValue;
            }
            comboBoxMValue.Visible = false;
        }

        private void dateTimePickerValue_Leave(object sender, EventArgs e)
        {
            if (_SelectedItem != null)
            {
                // The stored value is the picker text in the custom "dd.MM.yyyy  HH:mm" format,
                // which uses a 24-hour clock.
                _SelectedItem.SubItems[_ColumnNumber].Text = dateTimePickerValue.Text;
                _SetupUpdate.GetFieldValue(_SelectedItem.Index).Value = dateTimePickerValue.Text;
            }
            dateTimePickerValue.Visible = false;
        }

        #endregion
    }
}

// Stand-in for the host automation library's dialog data exchange (PassLib.PlDataExchange): binds controls to a
// named property of one or more objects. A control bound to several objects whose values differ shows no value
// (indeterminate) and leaves them unchanged unless it is edited.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace PassLib
{
    public class PlDataExchange
    {
        class Item
        {
            public Control Control;
            public List<KeyValuePair<object, PropertyDescriptor>> Targets = new List<KeyValuePair<object, PropertyDescriptor>>();
            public bool Indeterminate;
        }

        readonly List<Item> _items = new List<Item>();

        /// <summary>Binds the control to the object's property; one control can be bound to several objects.</summary>
        public void AddMultiItem(Control control, object data, string property)
        {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(data)[property];
            if (descriptor == null)
                throw new ArgumentException(data.GetType().Name + " has no property " + property);
            Item item = _items.FirstOrDefault(i => i.Control == control);
            if (item == null)
            {
                item = new Item { Control = control };
                _items.Add(item);
                control.TextChanged += (s, e) => item.Indeterminate = false;
                CheckBox box = control as CheckBox;
                if (box != null)
                    box.CheckStateChanged += (s, e) => item.Indeterminate = box.CheckState == CheckState.Indeterminate;
            }
            item.Targets.Add(new KeyValuePair<object, PropertyDescriptor>(data, descriptor));
        }

        /// <summary>Binds the control to the object's property.</summary>
        public void AddItem(Control control, object data, string property)
        {
            AddMultiItem(control, data, property);
        }

        /// <summary>Shows the bound values in the controls.</summary>
        public void SetData()
        {
            foreach (Item item in _items)
            {
                object[] values = item.Targets.Select(t => t.Value.GetValue(t.Key)).ToArray();
                bool same = values.All(v => Equals(v, values[0]));
                CheckBox box = item.Control as CheckBox;
                if (box != null)
                {
                    box.ThreeState = !same;
                    box.CheckState = !same ? CheckState.Indeterminate : Convert.ToBoolean(values[0]) ? CheckState.Checked : CheckState.Unchecked;
                }
                else
                {
                    item.Control.Text = same ? Convert.ToString(values[0], CultureInfo.CurrentCulture) ?? "" : "";
                }
                item.Indeterminate = !same;
            }
        }

        /// <summary>True when every determinate control holds a value its properties take; else tells which not.</summary>
        public bool CheckData()
        {
            foreach (Item item in _items.Where(i => !i.Indeterminate && !(i.Control is CheckBox)))
            {
                foreach (KeyValuePair<object, PropertyDescriptor> target in item.Targets)
                {
                    try
                    {
                        Value(item, target.Value);
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
                    {
                        MessageBox.Show(string.Format("Invalid value \"{0}\": {1}", item.Control.Text, e.Message));
                        item.Control.Focus();
                        return false;
                    }
                }
            }
            return true;
        }

        public bool IsIndeterminate(Control control)
        {
            Item item = _items.FirstOrDefault(i => i.Control == control);
            return item != null && item.Indeterminate;
        }

        /// <summary>Writes the determinate controls' values to the bound properties.</summary>
        public void GetData()
        {
            foreach (Item item in _items.Where(i => !i.Indeterminate))
            {
                foreach (KeyValuePair<object, PropertyDescriptor> target in item.Targets)
                    target.Value.SetValue(target.Key, Value(item, target.Value));
            }
        }

        static object Value(Item item, PropertyDescriptor property)
        {
            CheckBox box = item.Control as CheckBox;
            if (box != null)
                return Convert.ChangeType(box.CheckState == CheckState.Checked, property.PropertyType);
            return property.PropertyType == typeof(string) ? item.Control.Text
                : Convert.ChangeType(item.Control.Text, property.PropertyType, CultureInfo.CurrentCulture);
        }
    }
}

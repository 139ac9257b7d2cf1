// Stand-in for the host automation library's dialog data exchange (PassLib.PlDataExchange): binds controls to
// a property (or field) of an object; SetData fills the controls, GetData writes their values back.
namespace PassLib
{
    public partial class PlDataExchange
    {
        readonly System.Collections.Generic.List<System.Tuple<System.Windows.Forms.Control, object, string>> _items =
            new System.Collections.Generic.List<System.Tuple<System.Windows.Forms.Control, object, string>>();

        public void AddItem(System.Windows.Forms.Control control, object data, string member)
        {
            _items.Add(System.Tuple.Create(control, data, member));
        }

        public void SetData()
        {
            foreach (var item in _items)
            {
                object value = Get(item.Item2, item.Item3);
                if (item.Item1 is System.Windows.Forms.CheckBox)
                    ((System.Windows.Forms.CheckBox)item.Item1).Checked = value is bool && (bool)value;
                else if (item.Item1 is System.Windows.Forms.ComboBox)
                {
                    System.Windows.Forms.ComboBox combo = (System.Windows.Forms.ComboBox)item.Item1;
                    int index = value == null ? -1 : combo.Items.IndexOf(value);
                    if (index >= 0)
                        combo.SelectedIndex = index;
                    else if (combo.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList)
                        combo.Text = System.Convert.ToString(value);
                }
                else
                    item.Item1.Text = System.Convert.ToString(value);
            }
        }

        public void GetData()
        {
            foreach (var item in _items)
            {
                object value;
                if (item.Item1 is System.Windows.Forms.CheckBox)
                    value = ((System.Windows.Forms.CheckBox)item.Item1).Checked;
                else if (item.Item1 is System.Windows.Forms.ComboBox && ((System.Windows.Forms.ComboBox)item.Item1).SelectedItem != null)
                    value = ((System.Windows.Forms.ComboBox)item.Item1).SelectedItem;
                else
                    value = item.Item1.Text;
                Set(item.Item2, item.Item3, value);
            }
        }

        static object Get(object data, string member)
        {
            System.Reflection.PropertyInfo property = data.GetType().GetProperty(member);
            if (property != null)
                return property.GetValue(data, null);
            System.Reflection.FieldInfo field = data.GetType().GetField(member);
            return field != null ? field.GetValue(data) : null;
        }

        static void Set(object data, string member, object value)
        {
            System.Reflection.PropertyInfo property = data.GetType().GetProperty(member);
            System.Type type = property != null ? property.PropertyType : data.GetType().GetField(member).FieldType;
            if (type == typeof(string))
                value = System.Convert.ToString(value);
            else if (value != null && !type.IsInstanceOfType(value))
                value = System.Convert.ChangeType(value, type);
            if (property != null)
                property.SetValue(data, value, null);
            else
                data.GetType().GetField(member).SetValue(data, value);
        }
    }
}

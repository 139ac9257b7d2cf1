/*
 * Chooses how a parsed property should be edited. The constructor resolves the property without a
 * parent object and derives an edit kind from its type. GetEnumOptions lists the enum value names
 * when that kind is Enum.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Pass.BamlParser
{
    public class PropertyEditInfo
    {
        private BamlProperty _property;
        private RuntimeProperty _rp;
        private PropertyEditType _editType;

        public PropertyEditInfo(BamlProperty property)
        {
            _property = property;
            _rp = new RuntimeProperty(_property, null);
            GetEditType();
        }

        private void GetEditType()
        {
            Type type = null;

            // Dependency properties take their declared type; others are resolved from the
            // declaration through App.BamlHelper.
            if (_rp.IsDependencyProperty)
                type = _rp.Dp.PropertyType;
            else
                type = App.BamlHelper.GetTypeFromPropertyDeclaration(_property.PropertyDeclaration);

            // String is the fallback, so types outside the four checks, such as double or a
            // nullable int, are edited as text.
            _editType = PropertyEditType.String;

            if (typeof(Enum).IsAssignableFrom(type))
                _editType = PropertyEditType.Enum;
            else if (typeof(string).IsAssignableFrom(type))
                _editType = PropertyEditType.String;
            else if (typeof(int).IsAssignableFrom(type))
                _editType = PropertyEditType.Integer;
            else if (typeof(bool).IsAssignableFrom(type))
                _editType = PropertyEditType.Boolean;
        }

        public string[] GetEnumOptions()
        {
            if (_editType != PropertyEditType.Enum)
                return null;

            Type type;
            if (_rp.IsDependencyProperty)
                type = _rp.Dp.PropertyType;
            else
            {
                // Because the RuntimeProperty is built with a null parent, its PropertyInfo stays
                // unset for properties that are not dependency properties, so this path returns
                // null for them.
                if (_rp.PropertyInfo == null)
                    return null;

                type = _rp.PropertyInfo.PropertyType;
            }


            Array arr = Enum.GetValues(type);
            if (arr == null)
                return null;

            string[] result = new string[arr.Length];
            int i = 0;
            foreach (object o in arr)
            {
                // Each entry is the value's name; Visibility, for example, gives Visible, Hidden
                // and Collapsed.
                result[i] = o.ToString();
                i++;
            }

            return result;
        }

        public PropertyEditType EditType
        {
            get { return _editType; }
        }
    }
}

/*
 * Resolves one parsed property against a live object and assigns values to it. The constructor
 * decides, in order, whether the property is a dependency property (by negative id or by
 * declaration), the parent's content property, or a public CLR property found by reflection. It
 * also records the matching type converter and whether the property holds an IList. SetValue then
 * converts string values through that converter and routes the value to DependencyObject.SetValue,
 * the list, a property setter or the parent's content. Failures in conversion or assignment are
 * logged and reported as null or false rather than thrown.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using DotNetCoreSupport;

namespace Pass.BamlParser
{
    // RuntimeProperty被实例化，表示已经确认该属性是个CLR属性，或者是依赖属性，2者只能选其一
    internal class RuntimeProperty
    {
        private bool _isDp;
        private DependencyProperty _dp;
        private TypeConverter _typeConverter;
        private PropertyInfo _propInf;
        private object _parent;
        private string _name;
        private bool _isList;
        private bool _isAttached;
        private IList _list;
        private bool _isEvent;
        
        /// <summary>
		/// 返回propertyinfo
        /// </summary>
        public PropertyInfo PropertyInfo
        {
            get { return _propInf; }
        }

        /// <summary>
        /// 是否属于事件
        /// </summary>
        public bool IsEvent
        {
            get { return _isEvent; }
        }

        /// <summary>
        /// inner name
        /// </summary>
        public string Name
        {
            get
            {
                string name = _name;
                // Attached properties are qualified with their owner type; Grid's Row property,
                // for example, yields Grid.Row.
                if (_isAttached)
                    name = _dp.OwnerType.Name + '.' + name;

                return name;
            }
        }

        /// <summary>
        /// type converter for asigning value
        /// </summary>
        public TypeConverter TypeConverter
        {
            get
            {
                // Filled on first read if the constructor left it null, from the dependency
                // property or the PropertyInfo; later reads return the cached instance.
                if (_typeConverter == null)
                {
                    if (_isDp)
                        _typeConverter = TypeConverterHelper.GetConverterFromDp(_dp);
                    else
                        _typeConverter = TypeConverterHelper.GetConverterFromPropertyInfo(_propInf);
                }

                return _typeConverter;
            }
        }

        public DependencyProperty Dp { get { return _dp; } }

        public bool IsAttached
        {
            get { return _isAttached; }
        }

        public bool IsDependencyProperty
        {
            get { return _isDp; }
        }

        public bool IsIList
        {
            get { return _isList; }
        }

        public RuntimeProperty(BamlProperty property, object runtimeParent)
        {
            _parent = runtimeParent;
            // A negative id names a known WPF property by its negated value, so -12 is looked up
            // as 12; non-negative ids are resolved through the declaration.
            if (property.PropertyId < 0)
            {
                _dp = WpfElements.GetDpFromId((short)(-property.PropertyId));
            }
            else
            {
                _dp = RuntimeHelper.GetDp(property.PropertyDeclaration);
            }

            // An explicit converter type on the property takes precedence; the default converters
            // below are used only when this leaves the converter null.
            if (property.ConverterType != null)
            {
                Type convert = RuntimeHelper.GetTypeFromTypeDeclaration(property.ConverterType);
                _typeConverter = TypeConverterHelper.GetConverterFromConverterType(convert);
            }

            if (_dp != null)
            {
                _isDp = true;
                _isAttached = RuntimeHelper.IsAttachedProperty(_dp);
                _name = _dp.Name;
                if (_typeConverter == null)
                    _typeConverter = TypeConverterHelper.GetConverterFromDp(_dp);
            }
            else
            {
                // For a content property with no declaration and no parent, only the placeholder
                // name _Content is kept. With a parent, the parent's content property supplies the
                // name, the PropertyInfo and the list state.
                if (property.PropertyDeclaration == null && property.PropertyType == DotNetCoreSupport.Common.PropertyType.Content)
                {
                    if (_parent == null)
                    {
                        _name = "_Content";
                        return;
                    }
                    PropertyInfo info = RuntimeHelper.GetContentProperty(_parent);
                    if (info == null)
                        return;

                    _name = info.Name;
                    _propInf = info;
                    ObtainIList();
                    return;
                }

                // Reflection below needs the parent's runtime type, so with no parent the property
                // stays unresolved, with no PropertyInfo and no name.
                if (_parent == null)
                    return;

                Type t = _parent.GetType();

                // Event detection is independent of the property lookup: a name that matches a
                // public instance event is flagged even when no property of that name exists.
                var events = t.GetMember(property.PropertyDeclaration.Name, MemberTypes.Event, BindingFlags.Instance | BindingFlags.Public);
                _isEvent = events != null && events.Length > 0;

                _propInf = t.GetProperty(property.PropertyDeclaration.Name);
                if (_propInf == null)
                    return;

                if (_typeConverter == null)
                    _typeConverter = TypeConverterHelper.GetConverterFromPropertyInfo(_propInf);
				ObtainIList();
                _name = _propInf.Name;
            }
        }

        public RuntimeProperty(PropertyInfo info, object runtimeParent)
        {
            _isDp = false;
            _isAttached = false;
            _propInf = info;
            _name = _propInf.Name;

            _typeConverter = TypeConverterHelper.GetConverterFromPropertyInfo(info);
            _parent = runtimeParent;
            ObtainIList();
        }

        private void ObtainIList()
        {
            if (_propInf == null)
                return;

            // Caches the list instance the parent currently holds so ClearList can empty it later;
            // non-list properties leave _isList false.
            _isList = typeof(IList).IsAssignableFrom(_propInf.PropertyType);
            if (_isList)
            {
                _list = _propInf.GetValue(_parent, null) as IList;
            }
        }


        public object ConvertFromString(string val)
        {
            try
            {
                // When CommandConverter is assignable to the converter's type (CommandConverter
                // itself or one of its base types), null is returned without converting, and
                // SetValue treats that as a failed set.
                if (_typeConverter != null && _typeConverter.GetType().IsAssignableFrom(typeof(System.Windows.Input.CommandConverter)))
                {
                    return null;
                }
                    
                // Conversion uses the invariant culture, so a string such as 1.5 parses the same
                // whatever the machine's locale.
                return _typeConverter.ConvertFrom(ConverterContext.Context, System.Globalization.CultureInfo.InvariantCulture, val);
            }
            catch (Exception e)
            {
                DotNetCoreSupport.Common.DotNetLog.Fail(e, "RuntimeProperty.ConvertFromString");
                return null;
            }
        }

        // 如果listIndex != -1, 那么 bamlparser应该插到Index的位置。
        public bool SetValue(object value, int listIndex = -1)
        {
            try
            {
                // The accessor is requested from the PropertyInfo up front, but only the list
                // branch and the plain CLR property branch use it.
                IDynamicPropertyAccessor accessor = DynamicPropertyAccessorContainer.RequestAccessor(_propInf);

                // 用Xaml优先，TypeConverter,
                if (_typeConverter != null && value is string)
                {
                    value = ConvertFromString(value.ToString());
                    if (value == null)
                        return false;
                }

                // Dependency properties are set directly on the parent, which must be a
                // DependencyObject.
                if (_isDp)
                {
                    (_parent as DependencyObject).SetValue(_dp, value);
                }
                else if (_isList && value != null)
                {
                    IList iList = (IList)accessor.Get(_parent);
                    if (listIndex == 0 && _parent is System.Windows.Controls.TextBlock)
                    {
                        // 2字符超出一个字符的预期值，所以得先清空
                        iList.Clear();
                        iList.Add(value);
                        return true;
                    }

                    // Trace for listIndex 1 with items a, b, c and value v: Add gives a, b, c, v;
                    // Count 4 exceeds 1, so v is removed from the end and written to index 1,
                    // leaving a, v, c. If Count does not exceed listIndex, the value simply stays
                    // appended.
                    iList.Add(value);
                    if (listIndex != -1 && iList.Count > listIndex)
                    {
                        object tempItem = iList[iList.Count - 1];
                        iList.RemoveAt(iList.Count - 1);
                        iList[listIndex] = tempItem;
                    }

                }
                else if (_propInf != null)
                {
                    accessor.Set(_parent, value);
                }
                else
                {
                    // When neither a dependency property nor a CLR property was resolved, the
                    // value is added to the parent's content only if this property's name equals
                    // the parent's content property name.
                    PropertyInfo info = RuntimeHelper.GetContentProperty(_parent);
                    if (info == null)
                        return false;

                    if (_name == info.Name)
                        RuntimeHelper.AddToParentContent(_parent, value);
                }
                return true;
            }
            catch (Exception e)
            {
                DotNetCoreSupport.Common.DotNetLog.Fail(e, "RuntimeProperty.SetValue");
                return false;
            }
        }


        public object Parent 
        { 
            get { return _parent; } 
        }

        // 有的属性可能添加了元素，但最终并不属于对象。这时得清空。为了避免下次被忽略，所以提供这个方法
        public void ClearList()
        {
            // _list is set only by ObtainIList, so this does nothing for properties that are not
            // lists.
            if (_list != null)
                _list.Clear();
        }

        public override string  ToString()
        {
 	         return Name;
        }
    }
}

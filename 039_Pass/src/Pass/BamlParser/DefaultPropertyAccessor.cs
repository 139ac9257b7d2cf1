using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using DotNetCoreSupport.Common;
namespace Pass.BamlParser
{
    // By default, Properties on objects are set/get thru
    // PropertyInfo's GetValue and SetValue
    // see DynamicPropertyAccessor.cs for another implementation
    // that's much faster.
    internal class DefaultPropertyAccessor : IDynamicPropertyAccessor
    {
        private PropertyInfo _pInf;

        public DefaultPropertyAccessor(PropertyInfo inf)
        {
            _pInf = inf;
        }

        #region IDynamicPropertyAccessor Members

        public object Get(object target)
        {
            return _pInf.GetValue(target, null);
        }

        /// <summary>
        /// Only ValidationStep and Boolean targets have string values converted; other string
        /// values are assigned as they are.
        /// </summary>
        public void Set(object target, object value)
        {
            if (value is string)
            {
                //there are occasions we get a string representation of a property when the actual property needs another object,
                //so the string is converted for ValidationStep and Boolean properties

                if (_pInf.PropertyType.FullName.Equals("System.Windows.Controls.ValidationStep") || _pInf.PropertyType.FullName.Equals("System.Boolean"))
                {
                    value = System.ComponentModel.TypeDescriptor.GetConverter(_pInf.PropertyType).ConvertFromInvariantString(value as string);
                }
                
            }

            // A DynamicResourceExtension value is silently skipped, leaving the property
            // unchanged.
            if (!(value is DynamicResourceExtension))
                _pInf.SetValue(target, value, null);
        }

        #endregion
    }
}

using System;
using System.Windows;

namespace Pass.BamlParser
{
    /// <summary>
    /// WPFからのデータアクセスのインターフェース。
    /// </summary>
    public interface IWpfDataExchange
    {
        /// <summary>
        /// WPF上でpropertyNameのプロパティを持っているかどうか。
        /// </summary>
        bool HasPropertyValue(string uid, string propertyName);

        /// <summary>
        /// WPF上で、layoutPropertyのプロパティを持っているかどうか。
        /// </summary>
        bool HasLayoutProperty(string uid, Editor.ILayoutProperty layoutProperty);

        /// <summary>
        /// propertyNameのプロパティ値をWPF上から取得。
        /// </summary>
        string GetPropertyValue(string uid, string propertyName);

        /// <summary>
        /// layoutPropertyのプロパティ値をWPFに設定。
        /// </summary>
        void SetLayoutProperty(string uid, Editor.ILayoutProperty property, Object value);
	}
}

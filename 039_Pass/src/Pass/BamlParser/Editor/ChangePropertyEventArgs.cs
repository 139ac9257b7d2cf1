using System;
using System.Windows;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// WPFエディタの書き換えを知らせるイベント
	/// </summary>
	class ChangePropertyEventArgs : EventArgs
	{
		private FrameworkElement _element;
		/// <summary>
		/// 要素
		/// </summary>
		public FrameworkElement Element{
			get{
				return _element;
			}
		}

		private object _value;
		/// <summary>
		/// 変更後の値
		/// </summary>
		public object Value{
			get{
				return _value;
			}
		}

		private ILayoutProperty _property;
		/// <summary>
		/// 書き換えしたプロパティ
		/// </summary>
		public ILayoutProperty Property{
			get{
				return _property;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="element">ウィンドウ上のElement</param>
		/// <param name="property">書き換えしたプロパティ</param>
		/// <param name="value">変更後の値</param>
		public ChangePropertyEventArgs(FrameworkElement element, ILayoutProperty property, object value)
		{
			// Holds the element, the layout property that was rewritten and its new value, so
			// listeners can apply the same change.
			_property = property;
			_element = element;
			_value = value;
		}
	}
}

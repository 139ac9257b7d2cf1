using System;
using System.Windows;
using System.ComponentModel;

namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// レイアウトのプロパティ情報の為のインターフェース。
	/// </summary>
	public interface ILayoutProperty
	{
		/// <summary>
		/// プロパティ名。
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// 添付プロパティか。
		/// </summary>
		bool IsAttachedProperty
		{
			get;
		}

		/// <summary>
		/// BAMLパーサーのプロパティ。
		/// </summary>
		Property ParserProperty
		{
			get;
		}

		/// <summary>
		/// DependencyProperty
		/// WPF上の対応する依存プロパティ。
		/// </summary>
		DependencyProperty Dp
		{
			get;
		}

		/// <summary>
		/// TypeConverter
		/// 文字列と型を変換するインスタンス。
		/// </summary>
		TypeConverter Converter
		{
			get;
		}
	}
}

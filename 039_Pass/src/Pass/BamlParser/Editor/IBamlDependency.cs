using System.Windows;
using Pass.BamlParser.App;
using DotNetCoreSupport.Common;
using System.ComponentModel;
using System.Windows.Controls;

namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// Dependencyクラスインターフェイス
	/// </summary>
	public class BamlDependencyProperty : IBamlDependencyProperty
	{
		/// <summary>
		/// 依存関係のあるプロパティ
		/// </summary>
		public DependencyProperty Dp;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="dp">依存関係のあるプロパティ</param>
		public BamlDependencyProperty(DependencyProperty dp)
		{
			// Wraps a DependencyProperty so it can pass through IBamlDependencyProperty; the
			// layout properties for Height, Width and Margin pass null here.
			this.Dp=dp;
		}
	}

	/// <summary>
	/// TypeConverterクラスインターフェイス
	/// </summary>
	public class	BamlTypeConverter : IBamlTypeConverter
	{
		/// <summary>
		/// 型の変換情報
		/// </summary>
		public TypeConverter Tc;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="tc">TypeConverter</param>
		public BamlTypeConverter(TypeConverter tc)
		{
			// Wraps a TypeConverter so it can be passed through IBamlTypeConverter.
			this.Tc=tc;
		}
	}
}

using System.Windows;
using System.Windows.Input;

namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// ClickedAdornerEventArgs - ResizeAdornerからのクリックイベントに使用
	/// </summary>
	public class AdornerClickedEventArgs : RoutedEventArgs
	{
		private bool _isForewarded = false;
		/// <summary>
		/// イベントが転送されたものかどうかを表す
		/// </summary>
		public bool IsForewarded
		{
			get{ return _isForewarded; }
		}

		private MouseButtonEventArgs _button = null;
		/// <summary>
		/// マウスのクリックに関する情報を持っている
		/// </summary>
		public MouseButtonEventArgs MouseButtonInfo
		{
			get{ return _button; }
		}

		/// <summary>
		/// ClickedAdornerEventArgs - 引数で初期化する
		/// </summary>
		/// <param name="isForewarded">転送されたイベントかどうかを指定</param>
		/// <param name="e">クリック情報を含むイベント</param>
		public AdornerClickedEventArgs(bool isForewarded, MouseButtonEventArgs e)
		{
			_isForewarded = isForewarded;
			_button = e;
			// The routed event is fixed here, so callers can raise these args without naming the
			// event.
			RoutedEvent = ResizeAdorner.ClickedEvent;
		}
	}
}

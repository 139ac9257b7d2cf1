using System;
using System.Windows.Controls;

namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// 編集画面が読み込まれた場合に発生するイベント
	/// </summary>
	public class LoadCompletedEventArgs : EventArgs
	{
		private Grid _root = null;

		/// <summary>
		/// LoadCompletedEventArgs
		/// </summary>
		/// <param name="root">ルートのGrid</param>
		public LoadCompletedEventArgs(Grid root)
		{
			// The loaded screen's root Grid, returned unchanged by RootGrid.
			_root = root;
		}

		/// <summary>
		/// ルートのGrid
		/// </summary>
		public Grid RootGrid
		{
			get{ return _root;}
		}
	}
}

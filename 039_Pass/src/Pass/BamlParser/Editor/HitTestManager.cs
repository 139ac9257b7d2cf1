using System.Windows;
using System.Windows.Media;


namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// HitTestManager class keeps the smallest visual
	///	found by a hit test.
	/// </summary>
	public class HitTestManager
	{
		private Visual _parent = null;

		private Visual _lastVisual = null;
		/// <summary>
		/// -1 marks that no visual has been recorded yet.
		/// </summary>
		private double _lastSize = -1.0;

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="parent">位置計算の基準となる親ビジュアル</param>
		public HitTestManager(Visual parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// ヒットテストで見つかったビジュアルのうち、最も小さいものを格納する
		/// </summary>
		/// <param name="v">見つかったビジュアル</param>
		public void FoundVisual(Visual v)
		{
			double size = _lastSize;
			if (v is FrameworkElement)
			{
				FrameworkElement fe = v as FrameworkElement;
				double height = fe.ActualHeight;
				double width = fe.ActualWidth;

				// double.Equals treats NaN as equal to NaN, so this test works where == would
				// always be false.
				if (height.Equals(double.NaN))
				{
					height = fe.DesiredSize.Height;
				}

				if (width.Equals(double.NaN))
				{
					width = fe.DesiredSize.Width;
				}

				size = height * width;
			}
			else
			{

				// For a non-FrameworkElement, the size comes from its descendant bounds
				// transformed into the parent's coordinates.
				Rect r = VisualTreeHelper.GetDescendantBounds(v);
				r = v.TransformToAncestor(_parent).TransformBounds(r);

				size = r.Width * r.Height;
			}

			// Only a strictly smaller area replaces the current one, so on a tie the first visual
			// found is kept.
			if ((_lastSize == -1.0) || (size < _lastSize))
			{
				_lastSize = size;
				_lastVisual = v;
			}

		}

		/// <summary>
		/// VisualHit property returns the smallest visual
		/// found by the hit test.
		/// </summary>
		public Visual VisualHit
		{
			get
			{
				return _lastVisual;
			}
		}
	}
}

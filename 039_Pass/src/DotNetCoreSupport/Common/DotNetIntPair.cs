/*
 * Holds a point's coordinates or a size's width and height as one integer pair, and records
 * whether the source value was absent.
 */
using System.Drawing;

namespace DotNetCoreSupport.Common
{
	public struct DotNetIntPair
	{
		public int X;
		public int Y;

		private bool isNull;

		public DotNetIntPair(Point? p)
		{
			if (!p.HasValue)
			{
				X = 0;
				Y = 0;
				// An absent input yields 0,0 flagged as null.
				isNull = true;
				return;
			}
			X = p.Value.X;
			Y = p.Value.Y;
			isNull = false;
		}

		public DotNetIntPair(Size? s)
		{
			if (!s.HasValue)
			{
				X = 0;
				Y = 0;
				isNull = true;
				return;
			}
			X = s.Value.Width;
			Y = s.Value.Height;
			isNull = false;
		}

		public bool IsNull()
		{
			return isNull;
		}
	}
}

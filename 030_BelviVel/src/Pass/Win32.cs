/*
 * Declares user32 entry points and window-message constants so managed code can find other
 * windows, step to their child windows, read class names and client areas, convert coordinates and
 * send or post messages to them. The methods are static and share no state.
 */
using System;
using System.Windows.Forms;

namespace Pass
{
	public class Win32
	{
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		// 根据窗口类名或窗口名获取句柄
		public static extern Int32 FindWindow(string lpClassName, string lpWindowName);
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		// 操作窗口函数.
		public static extern Int32 SendMessage(Int32 hWnd, uint Msg, Int32 wParam, Int32 lParam);
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern IntPtr GetWindow(IntPtr hwnd, uint uCmd);
		/// <summary>
		/// Fills lpClassName, whose capacity must be at least nMaxCount, and returns the number of
		/// characters copied, or zero on failure.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern Int32 GetClassName(IntPtr hwnd, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] System.Text.StringBuilder lpClassName, Int32 nMaxCount);
		[System.Runtime.InteropServices.DllImport("user32")]
		public static extern Int32 ScreenToClient(Int32 hwnd, ref System.Drawing.Point lpPoint);
		[System.Runtime.InteropServices.DllImport("user32")]
		public static extern Int32 ClientToScreen(Int32 hwnd, ref System.Drawing.Point lpPoint);
		[System.Runtime.InteropServices.DllImport("user32")]
		public static extern Int32 GetClientRect(IntPtr hwnd, ref RECT rc);

		/// <summary>
		/// Queues the message and returns without waiting, unlike SendMessage; SetLastError lets a
		/// false return be explained through Marshal.GetLastWin32Error.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
		public static extern bool PostMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// Field order matches the native RECT layout that GetClientRect writes into, so reordering
		/// the fields would scramble the values.
		/// </summary>
		public struct RECT
		{
			public Int32 left;
			public Int32 top;
			public Int32 right;
			public Int32 bottom;
		}

		public const int WM_SYSCOMMAND = 274;
		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_LBUTTONUP = 0x0202;
		public const int WM_CLOSE = 0x10;
		public const int SC_CLOSE = 61536;
		public const uint GW_CHILD = 5;

	}
}

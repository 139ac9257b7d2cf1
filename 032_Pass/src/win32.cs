/*
 * Declares user32 window functions and message constants so native window APIs can be called from
 * .NET; GetWindow and GetClassName serve to walk child windows and read their class names.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Pass
{
    public class Win32
    {
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_CLOSE = 0x0010;
        public const int SC_CLOSE = 0xF060;

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// This, FindWindow, ScreenToClient and ClientToScreen pass window handles as int, while
        /// the other imports use IntPtr.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindow")]
        public static extern IntPtr GetWindow(IntPtr hwnd, uint uCmd);

        /// <summary>
        /// The StringBuilder's capacity must be at least nMaxCount, since the class name is written
        /// into it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetClassName")]
        public static extern int GetClassName(IntPtr hwnd, [In][Out] StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32")]
        public static extern int ScreenToClient(int hwnd, ref Point lpPoint);

        [DllImport("user32")]
        public static extern int ClientToScreen(int hwnd, ref Point lpPoint);

        [DllImport("user32")]
        public static extern int GetClientRect(IntPtr hwnd, ref RECT rc);

        /// <summary>
        /// The fields follow the native RECT order of left, top, right, bottom, which the default
        /// sequential struct layout keeps.
        /// </summary>
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        // Declare the PostMessage function
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    }
}

/*
 * Estimates how large a WinForms control must be to show its text, and checks whether its current
 * size is enough. Text is measured in the control's font after every '&' is stripped, with GDI+
 * MeasureString and with Win32 DrawTextW in calculate-only mode; for the latter the font is
 * selected into a device context borrowed from a Graphics. Per-type padding for borders and check
 * or button chrome is added to the text size and cached for the last check flag used. Type and
 * text are captured at construction, so later text changes are not measured.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DotNetCoreSupport.Common.Editor
{
    internal class DotNetCheckControlSize
    {
        private Control? _control;
        private string? _ctrlType;
        /// <summary>
        /// Null until GetCtrlExtSize first computes it, and recomputed whenever the check flag
        /// differs from _extSizeCheck.
        /// </summary>
        private Size? _ctrlExtSize; // check with border, etc

        // These are needed for the calculation
        // Defined in winuser.h header file
        const int DT_WORDBREAK = 0x00000010;  // DT_WORDBREAK	- Word break for multiline format
        const int DT_SINGLELINE = 0x00000020;  // DT_SINGLELINE	- Single line only format
        const int DT_EXPANDTABS = 0x00000040;  // DT_EXPANDTABS	- Expands tab with tabstop=8
        const int DT_NOCLIP = 0x00000100;	 // DT_NOCLIP - Draw without clipping
        const int DT_CALCRECT = 0x00000400;   // DT_CALCRECT	- No Paint only calc rect
        const int DT_WORD_ELLIPSIS = 0x00040000;  // DT_WORD_ELLIPSIS	- Cut word, add three dots

        /// <summary>
        /// Records which padding variant is cached. Its initial value does not matter, because the
        /// null cache forces the first computation anyway.
        /// </summary>
        private bool _extSizeCheck = true;

        public DotNetCheckControlSize(Control control)
        {
            _control = control;
            _ctrlType = control.GetType().ToString();
            // Every ampersand is removed, doubled ones included. For example, "&Save" is measured
            // as "Save".
            _ctrlPlainText = RemoveAccessKey(_control.Text);
        }

        private string? _ctrlPlainText;

        private string RemoveAccessKey(string str)
        {
            return str.Replace("&", "");
        }

        /// <summary>
        /// Returns false without touching size for tab pages and for empty text. Otherwise it fills
        /// size with the larger estimate and returns true, or returns false if a native call
        /// throws.
        /// </summary>
        internal bool GetOptimumCtrlSize(ref Size size)
        {
            bool res = true;

            if (!IsSizeableControl())
            {
                return false;
            }

            // Tests the control's current text, while the measurements below use the text captured
            // at construction.
            if (_control.Text.Length == 0)
            {
                return false;
            }

            Size extSize = GetCtrlExtSize();
            Graphics graphics = _control.CreateGraphics();

            /**
             * WordWrap
             **/
            SizeF layoutArea = new SizeF(_control.Size.Width - extSize.Width, 9999);
            // The first measurement wraps at the control's inner width, which is the width minus
            // the padding; 9999 serves as an effectively unbounded height.
            SizeF stringSizeA = graphics.MeasureString(_ctrlPlainText, _control.Font, layoutArea);

            /**
             * No Wordwrap
             **/
            layoutArea = new SizeF(9999, 9999);
            SizeF stringSizeB = graphics.MeasureString(_ctrlPlainText, _control.Font, layoutArea);

            // The unwrapped size replaces the wrapped one when its area is smaller. For example,
            // wrapped 80x30 (2400) against one line of 150x15 (2250) keeps the single line.
            if ((stringSizeB.Width * stringSizeB.Height) < (stringSizeA.Width * stringSizeA.Height))
            {
                stringSizeA = stringSizeB;
            }

            // Adding 0.9 and truncating rounds up any fraction of at least 0.1: 52.3 becomes 53,
            // but 52.05 stays 52.
            int width = (int)(stringSizeA.Width + 0.9) + extSize.Width;
            int height = (int)(stringSizeA.Height + 0.9) + extSize.Height;

            bool dw_res = true;
            IntPtr hdc = IntPtr.Zero;
            IntPtr hFont = IntPtr.Zero;
            IntPtr hOldFont = IntPtr.Zero;

            try
            {
                // The first DrawTextW pass measures the text as a single line; the empty rect
                // grows to the text's extent.
                int format = DT_CALCRECT | DT_EXPANDTABS | DT_NOCLIP;
                format |= DT_SINGLELINE;
                RECT rect = new RECT(0, 0, 0, 0);
                hdc = graphics.GetHdc();
                hFont = _control.Font.ToHfont();
                hOldFont = SelectObject(hdc, hFont);
                DrawTextW(hdc, _ctrlPlainText!, _ctrlPlainText!.Length, ref rect, format);

                // The second pass allows word breaks within the inner width. Unlike the GDI+ step,
                // the larger of the two areas is kept here.
                format &= ~DT_SINGLELINE;
                format |= DT_WORDBREAK;
                RECT rect2 = new RECT(0, 0, _control.Size.Width - extSize.Width, 0);
                DrawTextW(hdc, _ctrlPlainText!, _ctrlPlainText!.Length, ref rect2, format);
                if ((rect2.GetWidth() * rect2.GetHeight()) > (rect.GetWidth() * rect.GetHeight()))
                {
                    rect = rect2;
                }

                int dw_width = rect.GetWidth() + extSize.Width;
                int dw_height = rect.GetHeight() + extSize.Height;

                // The DrawTextW size is used only when it is wider than the GDI+ estimate. Width
                // and height are always taken together from the same method.
                if (dw_width > width)
                {
                    size.Width = dw_width;
                    size.Height = dw_height;
                }
                else
                {
                    size.Width = width;
                    size.Height = height;
                }
            }
            catch (Exception)
            {
                // size is assigned only after every native call succeeds, so on failure it is left
                // as passed in.
                dw_res = false;
            }
            finally
            {
                // The previous font is put back into the device context before the DC is released
                // to graphics and graphics is disposed.
                SelectObject(hdc, hOldFont);
                DeleteObject(hFont);
                DeleteObject(hOldFont);

                graphics.ReleaseHdc();
                graphics.Dispose();
            }

            res = dw_res;
            return res;
        }

        /// <summary>
        /// The control kind is the text from the last dot of the full type name on. For example,
        /// "System.Windows.Forms.Button" gives ".Button", and a subclass under another name gets
        /// the default. Check mode uses smaller padding, such as 14x7 for a button against 14x10,
        /// and adds nothing in the default case where non-check mode adds 2x2.
        /// </summary>
        public Size GetCtrlExtSize(bool check = false)
        {
            if (_ctrlExtSize == null || _extSizeCheck != check)
            {
                _extSizeCheck = check;
                Size extSize = new Size(0, 0);
                string? sx = _ctrlType!.Substring(_ctrlType.LastIndexOf("."));
                switch (sx)
                {
                    case ".Button":
                        extSize.Width += check ? 14 : 14;
                        extSize.Height += check ? 7 : 10;
                        break;
                    case ".GroupBox":
                        extSize.Width += check ? 17 : 21;
                        extSize.Height += check ? 0 : 2;
                        break;
                    case ".CheckBox":
                    case ".RadioButton":
                        extSize.Width += check ? 17 : 21;
                        extSize.Height += check ? 2 : 6;
                        break;
                    default:
                        if (!check)
                        {
                            extSize.Width += 2;
                            extSize.Height += 2;
                        }
                        break;
                }

                _ctrlExtSize = extSize;
            }

            return (Size)_ctrlExtSize;
        }

        private bool IsSizeableControl()
        {
            // Tab pages are excluded by name suffix, so GetOptimumCtrlSize reports false for them.
            if (_ctrlType!.EndsWith(".TabPage"))
            {
                return false;
            }

            return true;
        }

        private Size MeasureDisplayStringSize(Graphics graphics, string text, Font font, SizeF layoutArea)
        {
            SizeF stringSize = graphics.MeasureString(text, font, layoutArea);
            // Rounds half up: 10.5 becomes 11 and 10.4 becomes 10.
            int width = (int)(stringSize.Width + 0.5f);
            int height = (int)(stringSize.Height + 0.5f);
            return new Size(width, height);
        }

        /**
         * This is the simple Measurement function
         **/
        public Size GetMeasureStringSize()
        {
            // Check-mode padding is used here, so a following GetCtrlExtSize() without arguments
            // recomputes the cache.
            Size extSize = GetCtrlExtSize(true);
            Graphics graphics = _control.CreateGraphics();
            SizeF layoutArea = new SizeF(_control.Size.Width - extSize.Width, 9999);  // Initial text width, large height

            // Wraps at the current inner width, so the height grows as lines wrap, and the
            // returned width can be less than the control's.
            Size stringSize = MeasureDisplayStringSize(graphics, _ctrlPlainText!, _control.Font, layoutArea);
            graphics.Dispose();

            return new Size(stringSize.Width + extSize.Width, stringSize.Height + extSize.Height);
        }

        // These are needed for the DrawTextW() win32 function
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// The field order matches the Win32 RECT layout that DrawTextW fills. Sequential
            /// layout keeps that order when the struct is marshalled by reference.
            /// </summary>
            public int _left;
            public int _top;
            public int _right;
            public int _bottom;
            public RECT(int left, int top, int right, int bottom)
            {
                _left = left;
                _top = top;
                _right = right;
                _bottom = bottom;
            }

            public int GetWidth()
            {
                return _right - _left;
            }

            public int GetHeight()
            {
                return _bottom - _top;
            }
        }

        /// <summary>
        /// Tells whether the text fits the control's current size with check-mode padding. With
        /// wordWrap, the first pass is single-line, and if that overflows the text is re-measured
        /// with word breaks at the inner width. For example, a 100x20 control with 17x2 padding and
        /// a 90-wide line gives 107 &gt; 100, so it wraps at 83. Without wordWrap, any overflow in
        /// the first pass means false.
        /// </summary>
        public bool CheckDrawTextW(Graphics graphics, bool wordWrap)
        {
            bool result = true;
            Size extSize = GetCtrlExtSize(true);

            /**
            * Alternative method using the PInvoke system call "DrawTextW()" function
            * This is not required - but can be used as a double check
            **/

            RECT rect = new RECT(0, 0, 0, 0);

            int format = (DT_CALCRECT | DT_EXPANDTABS | DT_NOCLIP);
            if (wordWrap)
            {
                format |= DT_SINGLELINE;
            }

            // The HDC must be released before graphics can be used or disposed again, hence the
            // finally below.
            IntPtr hDC = graphics.GetHdc();
            // The HDC goes back even when the gdi32/user32 calls throw (they exist on Windows only): a
            // Graphics still holding it cannot be disposed.
            try
            {
                IntPtr hFont = _control!.Font.ToHfont();
                IntPtr hOldFont = SelectObject(hDC, hFont);
                DrawTextW(hDC, _ctrlPlainText!, _ctrlPlainText!.Length, ref rect, format);

                if ((rect.GetWidth() + extSize.Width) > _control.Size.Width || (rect.GetHeight() + extSize.Height) > _control.Size.Height)
                {
                    if (wordWrap)
                    {
                        format &= ~DT_SINGLELINE;
                        format |= DT_WORDBREAK;
                        // Resetting right to the inner width sets the wrap limit. DrawTextW then
                        // overwrites the bottom with the wrapped height.
                        rect._left = 0;
                        rect._right = _control.Size.Width - extSize.Width;
                        DrawTextW(hDC, _ctrlPlainText!, _ctrlPlainText!.Length, ref rect, format);
                        result = ((rect.GetWidth() + extSize.Width) <= _control.Size.Width) && ((rect.GetHeight() + extSize.Height) <= _control.Size.Height);
                    }
                    else
                    {
                        result = false;
                    }
                }

                SelectObject(hDC, hOldFont);
                DeleteObject(hFont);
                DeleteObject(hOldFont);
            }
            finally
            {
                graphics.ReleaseHdc(hDC);
            }

            return result;
        }

        /// <summary>
        /// Returns the handle that was previously selected into the DC, which is kept so it can be
        /// put back after measuring.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr objectHandle);

        /// <summary>
        /// The character count is passed explicitly. With DT_CALCRECT the call updates rect and
        /// draws nothing.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern void DrawTextW(IntPtr hDC, [MarshalAs(UnmanagedType.LPWStr)] string lpwString, int nCount, ref RECT rect, int uFormat);
    }
}

/*
 * Checks whether a Windows Forms control is big enough for its text, and computes a size that
 * would fit it. The constructor caches the control's type name and its text with access-key
 * ampersands stripped, and every measurement uses that plain text with the control's font.
 * GetCtrlExtSize adds padding for each control type: tighter values when checking fit, looser ones
 * when sizing. CheckDrawTextW and GetOptimumCtrlSize measure through GDI DrawTextW with
 * DT_CALCRECT after selecting a created font handle, then restore the previous selection and free
 * the handle.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;                      //DllImport

namespace DnDotNet.Checks.WFChecks
{
    /// <summary>
    /// Filled by GetTextExtentPoint32: cx is the text width and cy its height, in the device
    /// context's logical units.
    /// </summary>
    struct SIZE
    {
        public int cx;
        public int cy;
    }


    /// <summary>
    /// Each instance is bound to one control, and its type name and plain text are taken at
    /// construction, so later changes to the control's Text are not seen.
    /// </summary>
    public class CheckControlSize
    {
        //--------------------------------------------------
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Fields follow Win32 RECT order (left, top, right, bottom) with sequential layout, so
            /// DrawTextW can fill the struct by reference.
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

            /// <summary>
            /// The rectangles measured here start at (0,0), so after a DT_CALCRECT call the width
            /// and height equal the right and bottom edges DrawTextW wrote.
            /// </summary>
            public int GetWidth()
            {
                return _right - _left;
            }

            public int GetHeight()
            {
                return _bottom - _top;
            }
        };

        /// <summary>
        /// This class only calls it with DT_CALCRECT, so nothing is drawn; rect is adjusted to the
        /// text's bounds, and nCount is the UTF-16 character count.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        public static extern void DrawTextW(IntPtr hDC, [MarshalAs(UnmanagedType.LPWStr)]string lpwString, int nCount, ref RECT rect, int uFormat);
        /// <summary>
        /// Format flags for DrawTextW; they are combined with bitwise or and switched off with
        /// and-not between measuring passes.
        /// </summary>
        private const int DT_WORDBREAK = 0x00000010;
        private const int DT_SINGLELINE = 0x00000020;
        private const int DT_EXPANDTABS = 0x00000040;
        private const int DT_NOCLIP = 0x00000100;
        private const int DT_CALCRECT = 0x00000400;              //only calculate the rectange
        private const int DT_WORD_ELLIPSIS = 0x00040000;

        /// <summary>
        /// Returns the object previously selected, which callers keep so they can put it back
        /// before deleting their font handle.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr objectHandle);

        /// <summary>
        /// Bound to the ANSI entry point, and lpSize receives the extent of the text in the
        /// currently selected font.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetTextExtentPoint32A")]
        static extern bool GetTextExtentPoint32(IntPtr hDC, string lpString, int cbString, ref SIZE lpSize);
        //--------------------------------------------------

        private Control _control;

        /// <summary>
        /// Full type name such as System.Windows.Forms.Button; its last dotted segment picks the
        /// padding and decides whether the control is sizeable.
        /// </summary>
        private string _ctrlType;
        /// <summary>
        /// Cached padding for the mode recorded in _extSizeCheck; null until the first
        /// GetCtrlExtSize call.
        /// </summary>
        private Size? _ctrlExtSize;                 // extra size for control
        private string _ctrlPlainText;              // remove & character

        /// <summary>
        /// Mode of the cached padding; starts true, and a call with the other mode recomputes and
        /// overwrites the cache.
        /// </summary>
        bool _extSizeCheck = true;

        public CheckControlSize(Control control)
        {
            this._control = control;
            this._ctrlType = control.GetType().ToString();
            _ctrlPlainText = RemoveAccessKey(_control.Text);
        }

        /// <summary>
        /// Drops each '&amp;' and keeps the character after it, so a doubled ampersand leaves one
        /// literal '&amp;' and a trailing lone '&amp;' is dropped: "&amp;File" becomes "File",
        /// "a&amp;&amp;b" becomes "a&amp;b", "ab&amp;" becomes "ab".
        /// </summary>
        private string RemoveAccessKey(string str)
        {
            System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();
            for (int i = 0; i < str.Length; ++i)
            {
                if (str[i] == '&')
                {
                    // Stepping past the ampersand makes the next character be appended
                    // unconditionally, which is what keeps the second of a doubled pair.
                    ++i;
                    if (i == str.Length)
                        break;
                }
                strbuilder.Append(str[i]);
            }
            return strbuilder.ToString();
        }

        /// <summary>
        /// Only type names ending in .TabPage are excluded; GetOptimumCtrlSize returns false for
        /// them without measuring.
        /// </summary>
        bool IsSizeableControl()
        {
            if (this._ctrlType.EndsWith(".TabPage")) //only TabPage was not shown as per PRB11004
                return false;
            return true;
        }

        /// <summary>
        /// Padding is chosen by the last segment of the type name. A Button gives 14 by 7 when
        /// checking and 14 by 10 when sizing. An unlisted type gives 0 by 0 when checking and 2 by
        /// 2 otherwise. The result is cached and recomputed only when the mode changes.
        /// </summary>
        public Size GetCtrlExtSize(bool check = false)
        {
            if ((this._ctrlExtSize == null) || (_extSizeCheck != check))
            {
                _extSizeCheck = check;
                Size size = new Size(0, 0);
                // Keeps the leading dot, so "X.MyButton" yields ".MyButton" and does not match
                // ".Button".
                string ctrlType = this._ctrlType.Substring(this._ctrlType.LastIndexOf("."));
                if (ctrlType == ".Button")
                {

                    size.Width += 14;
                    size.Height += check ? 7 : 10;
                }
                else if (ctrlType == ".GroupBox")
                {
                    size.Width += check ? 17 : 21;
                    size.Height += check ? 0 : 2;
                }
                else if (
                    (ctrlType == ".CheckBox") || (ctrlType == ".RadioButton")
                    )
                {
                    size.Width += check ? 17 : 21;
                    size.Height += check ? 2 : 6;
                }
                else
                    if (!check)
                    {
	                    //do not meausre these extra for accuracy
	                    size.Width += 2;
	                    size.Height += 2;
                    }
                this._ctrlExtSize = size;
            }
            // Any call that reaches here with an empty cache has just filled it, so the fallback
            // only satisfies the nullable type.
            return this._ctrlExtSize?? new Size(0, 0);
        }

        /// <summary>
        /// Rounds GDI+ float sizes to the nearest pixel: 40.5 by 12.4 becomes 41 by 12.
        /// </summary>
        private Size MeasureDisplayStringSize(System.Drawing.Graphics graphics, string text, Font font, SizeF layoutArea)
        {
            SizeF fsize = graphics.MeasureString(text, font, layoutArea);
            int width = (int)(fsize.Width + 0.5f);
            int height = (int)(fsize.Height + 0.5f);
            return new Size(width, height);
        }

        public Size GetMeasureStringSize()
        {
            // 1.validate count
            //  include '&' in measurestring will be wrong and '\0' will be wrong.
            //  use PlainText here, or some not RTF controls will have problem (for example radiobutton)
            // 2.add extra size

            Size extSize = GetCtrlExtSize(true);

            // The width limit is the control width less padding, and 9999 leaves the height
            // effectively unbounded, so the text wraps only at that width.
            Graphics gr = _control.CreateGraphics();
            SizeF layoutArea = new SizeF(_control.Size.Width - extSize.Width, 9999);
            Size size = this.MeasureDisplayStringSize(gr, _ctrlPlainText, _control.Font, layoutArea);

            // Example: a Button 100 wide gives a layout width of 86; text measured at 80 by 15 is
            // reported as 94 by 22.
            return new Size(size.Width + extSize.Width, size.Height + extSize.Height);
        }

        /// <summary>
        /// Measures the bounds of the whole character range inside a 1000 by 1000 box and returns
        /// the right edge plus one, truncated; trailing spaces count, so "ab  " measures wider than
        /// "ab".
        /// </summary>
        int MeasureDisplayStringWidth(System.Drawing.Graphics graphics, string text, Font font)
        {
            CharacterRange[] ranges = {
		    new CharacterRange(0, text.Length)  //count in bytes
	    };
            System.Drawing.StringFormat format = new System.Drawing.StringFormat();
            format.FormatFlags = System.Drawing.StringFormatFlags.MeasureTrailingSpaces;	//workaround for the trailing spaces
            format.SetMeasurableCharacterRanges(ranges);

            RectangleF rect = new RectangleF(0, 0, 1000, 1000);

            rect = graphics.MeasureCharacterRanges(text, font, rect, format)[0].GetBounds(graphics);

            return (int)(rect.Right + 1);
        }

        /// <summary>
        /// Returns false when the plain text plus check padding overflows the control's width or
        /// height. With wordWrap, the first pass is forced to a single line. Only if that overflows
        /// is the text measured again with word breaks at the control's inner width, and it passes
        /// if that wrapped rectangle fits in both dimensions.
        /// </summary>
        public bool CheckDrawTextW(System.Drawing.Graphics graphics, bool wordWrap)
        {
            bool rslt = true;

            Size extSize = GetCtrlExtSize(true);
            // DT_CALCRECT grows this zero rectangle from the origin, so its width and height
            // become the text extent.
            RECT rect = new RECT(0, 0, 0, 0);
            int dwMode = DT_NOCLIP | DT_EXPANDTABS | DT_CALCRECT;
            if (wordWrap)
                dwMode |= DT_SINGLELINE;
            IntPtr hdc = graphics.GetHdc();
            {
                // ToHfont creates a GDI font handle; it is selected for measuring and deleted once
                // the earlier object is selected back.
                IntPtr hDC = _control.Font.ToHfont();                       //select the given font in our D-graph
                IntPtr hDCOld = SelectObject(hdc, hDC);
                DrawTextW(hdc, _ctrlPlainText, _ctrlPlainText.Length, ref rect, dwMode);
                if (rect.GetWidth() + extSize.Width > _control.Size.Width || rect.GetHeight() + extSize.Height > _control.Size.Height)
                {
                    bool fitsWrapped = false;
                    if (wordWrap)
                    {
                        dwMode &= ~DT_SINGLELINE;
                        dwMode |= DT_WORDBREAK;
                        // The right edge sets the wrapping width for the DT_WORDBREAK pass, and
                        // DrawTextW recomputes the bottom.
                        rect._left = 0;
                        rect._right = _control.Size.Width - extSize.Width;
                        DrawTextW(hdc, _ctrlPlainText, _ctrlPlainText.Length, ref rect, dwMode);
                        fitsWrapped = rect.GetWidth() + extSize.Width <= _control.Size.Width && rect.GetHeight() + extSize.Height <= _control.Size.Height;
                    }
                    if (!fitsWrapped)
                        rslt = false;                               //does not pass per current design
                }

                SelectObject(hdc, hDCOld);                      //switch back to original DC
                DeleteObject(hDC);
                DeleteObject(hDCOld);
                // The HDC taken from graphics must be released before that Graphics object can be
                // used again.
                graphics.ReleaseHdc(hdc);
            }

            return rslt;
        }

        /// <summary>
        /// Counts each whitespace character followed by a letter, digit or punctuation mark, then
        /// adds one for strings longer than two characters: "ab cd" gives 2, while "hi" and an
        /// empty string give 0.
        /// </summary>
        public static int CountWords(string str)
        {
            int nWords = 0;
            for (int i = 1; i < str.Length; ++i)
            {
                if (Char.IsWhiteSpace(str[i - 1]))
                {
                    if (Char.IsLetterOrDigit(str[i]) || Char.IsPunctuation(str[i]))
                        ++nWords;
                }
            }
            if (str.Length > 2)
                ++nWords;
            return nWords;
        }

        /// <summary>
        /// Writes a suggested size and returns true, or returns false for a TabPage, for empty
        /// text, or when GDI measuring throws. Two GDI+ measurements, at the inner width and
        /// unconstrained, keep the smaller area. Two DrawTextW measurements, single-line and
        /// wrapped at the inner width, keep the larger area. The GDI result is used only when its
        /// padded width exceeds the GDI+ one.
        /// </summary>
        public bool GetOptimumCtrlSize(ref Size size)
        {
            if (!IsSizeableControl())
                return false;                                   //no need to calculate size

            // Tests Control.Text rather than the stripped text, so text made only of one ampersand
            // passes here and is measured as empty.
            if (_control.Text.Length == 0)                      //while textbox may have text string, but no other string is calcuable
                return false;

            Size extSize = GetCtrlExtSize(false);               //extra size is fixed here

            Graphics gr = _control.CreateGraphics();
            SizeF layoutArea = new SizeF(_control.Size.Width - extSize.Width, 9999);        //hold as long as possible per current width(if specified)
            SizeF sizeString = gr.MeasureString(this._ctrlPlainText, _control.Font, layoutArea);
            layoutArea = new SizeF(9999, 9999);
            SizeF sizeStringLonger = gr.MeasureString(this._ctrlPlainText, _control.Font, layoutArea);
            // Areas are compared: an unconstrained 120 by 13 (1560) replaces a wrapped 60 by 28
            // (1680).
            if (sizeStringLonger.Width * sizeStringLonger.Height < sizeString.Width * sizeString.Height)
                sizeString = sizeStringLonger;

            // Adding 0.9 before truncating rounds up any fraction of 0.1 or more, so 80.3 becomes
            // 81 before the sizing padding is added.
            int sizeStringWidth = (int)(sizeString.Width + 0.9) + extSize.Width;
            int sizeStringHeight = (int)(sizeString.Height + 0.9) + extSize.Height;

            bool rslt = true;

            Graphics gr2 = null;
            IntPtr hdcOld = IntPtr.Zero;
            IntPtr hDC = IntPtr.Zero;
            IntPtr hDCOld = IntPtr.Zero;
            try
            {
                int dwMode = DT_NOCLIP | DT_EXPANDTABS | DT_CALCRECT;
                dwMode |= DT_SINGLELINE;                        //for first try, use singleline
                RECT rect = new RECT(0, 0, 0, 0);
                gr2 = _control.CreateGraphics();
                hdcOld = gr2.GetHdc();
                hDC = _control.Font.ToHfont();                  //set the given font in out D-graph
                hDCOld = SelectObject(hdcOld, hDC);
                DrawTextW(hdcOld, this._ctrlPlainText, this._ctrlPlainText.Length, ref rect, dwMode);
                // turn off DT_SINGLELINE, turn on DT_WORDBREAK as we are in multiline situation
                dwMode &= ~DT_SINGLELINE;
                dwMode |= DT_WORDBREAK;
                RECT rect2 = new RECT(0, 0, _control.Size.Width - extSize.Width, 0);
                DrawTextW(hdcOld, this._ctrlPlainText, this._ctrlPlainText.Length, ref rect2, dwMode);

                // Here the larger of the two GDI rectangles is kept, the opposite of the GDI+
                // choice above.
                if (rect2.GetWidth() * rect2.GetHeight() > rect.GetWidth() * rect.GetHeight())
                    rect = rect2;

                int width = rect.GetWidth() + extSize.Width;
                int height = rect.GetHeight() + extSize.Height;
                // Example: a padded GDI width of 95 against a GDI+ width of 83 takes 95 and the
                // GDI height; an equal or smaller GDI width keeps both GDI+ values.
                if (width > sizeStringWidth)
                {
                    size.Width = width;                        //use new width, while still check height is less
                    size.Height = height;
                }
                else
                {
                    //calc the size on updated word wrap(reset back to ex using width and height) as width may actually change due to above 2 step calc
                    size.Width = sizeStringWidth;
                    size.Height = sizeStringHeight;
                }
            }
            catch (System.Exception)
            {
                // An exception before the assignments leaves size as it was passed in.
                rslt = false;                               //does not pass per current design
            }
            finally
            {//destroy related GDI objects
                // Cleanup puts back the previous font before deleting the created one, then
                // returns the HDC to gr2.
                SelectObject(hdcOld, hDCOld);                           //switch back to original DC
                DeleteObject(hDC);
                DeleteObject(hDCOld);
                gr2.ReleaseHdc();
            }

            return rslt;
        }

        /// <summary>
        /// Returns the width and height that GetTextExtentPoint32 reports for the whole text in the
        /// given font on g's device context. The finally block restores the selection, deletes the
        /// created font and releases the HDC even if the call throws.
        /// </summary>
        public static SizeF MeasureString(Graphics g, string text, Font font)
        {
            IntPtr hdc = IntPtr.Zero;
            IntPtr hDC = IntPtr.Zero;
            IntPtr hDCOld = IntPtr.Zero;
            SIZE size;
            try
            {
                size = new SIZE();
                hdc = g.GetHdc();
                hDC = font.ToHfont();                       //select the given font in our D-graph
                hDCOld = SelectObject(hdc, hDC);
                GetTextExtentPoint32(hdc, text, text.Length, ref size);
            }
            finally
            {
                SelectObject(hdc, hDCOld);                      //switch back to original DC
                DeleteObject(hDC);
                DeleteObject(hDCOld);
                g.ReleaseHdc(hdc);
            }
            return new SizeF(size.cx, size.cy);
        }
    }//end of class
}//end of namespace

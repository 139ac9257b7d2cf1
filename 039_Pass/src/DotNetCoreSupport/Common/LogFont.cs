/*
 * Mirrors the native LOGFONT layout so a font can become a fixed-size byte block and be rebuilt
 * from it. Heights are stored as negative pixel values at 96 DPI and turned back into points when
 * a Font is rebuilt. Static state holds a linked font and a reference dialog height that
 * CalcLogFont uses to rescale heights. SetLinkedFont, SetLinkedFontName, SetLinkedFontBaseHeight
 * and ResetStaticData change that state.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DotNetCoreSupport.Common
{ 
	/// <summary>
	/// Field order and the 32-character face name fix the marshaled size, which the byte-array
	/// constructor requires exactly.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public class LOGFONT {
		public int lfHeight;
		public int lfWidth;
		public int lfEscapement;
		public int lfOrientation;
		public int lfWeight;
		public byte lfItalic;
		public byte lfUnderline;
		public byte lfStrikeOut;
		public byte lfCharSet;
		public byte lfOutPrecision;
		public byte lfClipPrecision;
		public byte lfQuality;
		public byte lfPitchAndFamily;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)] 
		public string lfFaceName;

		private void ResetData()
		{
			lfHeight = 0;
			lfWidth = 0;
			lfEscapement = 0;
			lfOrientation = 0;
			lfWeight = 0;
			lfItalic = 0;
			lfUnderline = 0;
			lfStrikeOut = 0;
			lfCharSet = 0;
			lfOutPrecision = 0;
			lfClipPrecision = 0;
			lfQuality = 0;
			lfPitchAndFamily = 0;
			lfFaceName = string.Empty;
		}

		private static float _DPI96 = 96f;
		private static float _DPI72 = 72f;

		private static LOGFONT LinkedFont = null;

		/// <summary>
		/// Dialog Font Height = 8 * 96/72  (see Font.ToLogFont)
		/// </summary>
		private static int _DialogFontHeight = -11;

		public LOGFONT()
		{
			ResetData();
		}

        public static void ResetStaticData()
		{
			LinkedFont = null;
			_DialogFontHeight = -11;
		}

		public LOGFONT(Font font) {
			ResetData();
			font.ToLogFont(this); // GdiPlus.Font native takes the logfont and fills it with right data.

			// Replaces the height from ToLogFont with one computed from points, rounded and
			// negated: 9 pt gives -(int)(0.5 + 12) = -12.
			lfHeight = -(int) (0.5 + ((font.SizeInPoints * _DPI96) / _DPI72));
		}
		
		// Overload because the constructor (Font) cannot be called because of a call ambiguity from generic objects
		public LOGFONT(object obj) {
			Font font;
			// Any argument that is not a Font falls back to Arial 9 pt.
			if (obj is Font)
				font = (Font)obj;
			else
                font = new Font("Arial",9f);
            ResetData();
			font.ToLogFont(this);
			lfHeight = -(int) (0.5 + ((font.SizeInPoints * _DPI96) / _DPI72));
		}

		public LOGFONT(byte[] data) {
			int size = Marshal.SizeOf(this);
			IntPtr dest = Marshal.AllocHGlobal(size);
			try
			{
				// A block of any other length throws ArgumentException; the unmanaged buffer is
				// freed in every case.
				if (size != data.Length )
					throw new ArgumentException();
	            ResetData();
				Marshal.Copy(data, 0, dest, size);
				Marshal.PtrToStructure(dest, this);
			}
			finally
			{
				Marshal.FreeHGlobal(dest);
			}
		}

		public byte[] GetLogFontData()
		{
			byte[] data = null;
			int size = Marshal.SizeOf(this);
			IntPtr dest = Marshal.AllocHGlobal(size);
			try
			{
				data = new byte[size];
				Marshal.StructureToPtr(this, dest, true);
				Marshal.Copy(dest, data, 0, size);
			}
			finally
			{
				Marshal.FreeHGlobal(dest);
			}
			return data;
		}

		public Font GetFontData() {
			return Font.FromLogFont(this);
		}

        public object GetFontData(string typestring)
        {
            // Uses the height's absolute value: -12 gives 12 * 72 / 96 = 9 points.
            float szpts = ((this.lfHeight > 0 ? this.lfHeight : -this.lfHeight) * _DPI72) / _DPI96;

            Font font = GetFontData();
			font = new Font(font.Name, szpts, font.Style, GraphicsUnit.Point, font.GdiCharSet, font.GdiVerticalFont);
			if (typestring == null)
            {
                return font;
            }

            // If typestring names a different font type, a template instance is created and the
            // font is converted to it through invariant strings; a name that does not resolve
            // returns the Font itself.
            Type type = Type.GetType(typestring);
			if (type != null && !font.GetType().Equals(type))
			{
				object obj = Activator.CreateInstance(type, new object[]{"Arial",8});
				if (obj != null)
					return DotNetCoreFrameworkCommon.ConvertObject(obj, font);
            }
            return font;
        }

		public static LOGFONT CalcLogFont(LOGFONT original)
		{
			// Without a linked font, the original is returned as it is.
			if (LinkedFont == null)
				return original;

			LOGFONT fontnew=new LOGFONT(LinkedFont.GetLogFontData());
			// Multiplies before dividing in integers. Example: original -16 with linked -22 and
			// dialog -11 gives -16 * -22 / -11 = -32.
			fontnew.lfHeight = original.lfHeight * LinkedFont.lfHeight / _DialogFontHeight;

			return fontnew;
		}

		public static void SetLinkedFont(object obj, object fontObj)
		{
			// An argument that is not a byte array leaves its value unchanged, and a block of the
			// wrong size is dropped by the empty catch after any earlier assignment has taken
			// effect.
			try
			{
				if (obj is byte[])
				{
					LinkedFont = new LOGFONT(obj as byte[]);
				}
				if (fontObj is byte[])
				{
					_DialogFontHeight = (new LOGFONT(fontObj as byte[])).lfHeight;
				}
			}
			catch
			{				
			}
		}

		public static void SetLinkedFontName(object obj)
		{
			// Both static values are cleared first, so the dialog height returns to -11 even when
			// obj is unusable.
			ResetStaticData();
			try
			{
				if (obj is byte[])
				{
					LinkedFont = new LOGFONT(obj as byte[]);
				}
			}
			catch
			{				
			}			
		}

		public static void SetLinkedFontBaseHeight(Int32 fontheight)
		{
			_DialogFontHeight = fontheight;
		}
	}
}

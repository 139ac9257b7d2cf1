/*
 * Managed copy of the Win32 LOGFONT structure for passing font descriptions to native code.
 */
using System.Runtime.InteropServices;

/// <summary>
/// With sequential layout, the field order below must match the native structure: five 32-bit
/// values, eight bytes, then the face name. CharSet.Auto selects the wide-character form on Windows
/// NT systems.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal class MyLogFont
{
    // Public Fields
    [MarshalAs(UnmanagedType.U4)] public int lfHeight;
    [MarshalAs(UnmanagedType.U4)] public int lfWidth;
    [MarshalAs(UnmanagedType.U4)] public int lfEscapement;
    [MarshalAs(UnmanagedType.U4)] public int lfOrientation;
    [MarshalAs(UnmanagedType.U4)] public int lfWeight;
    
    [MarshalAs(UnmanagedType.U1)] public byte lfItalic;
    [MarshalAs(UnmanagedType.U1)] public byte lfUnderline;
    [MarshalAs(UnmanagedType.U1)] public byte lfStrikeOut;
    [MarshalAs(UnmanagedType.U1)] public byte lfCharSet;
    [MarshalAs(UnmanagedType.U1)] public byte lfOutPrecision;
    [MarshalAs(UnmanagedType.U1)] public byte lfClipPrecision;
    [MarshalAs(UnmanagedType.U1)] public byte lfQuality;
    [MarshalAs(UnmanagedType.U1)] public byte lfPitchAndFamily;

    /// <summary>
    /// The face name is stored inline as a fixed buffer of 32 characters, including the terminator,
    /// so longer names are cut short.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string lfFaceName;

    // Constructor
    public MyLogFont()
    {
        // A new instance marshals as all-zero numeric fields and an empty face name.
        lfFaceName = "";
        lfHeight = lfWidth = lfEscapement = lfOrientation = lfWeight = 0;
        lfItalic = lfUnderline = lfStrikeOut = lfCharSet = lfOutPrecision = 0;
        lfClipPrecision = lfQuality = lfPitchAndFamily = 0;
    }
}

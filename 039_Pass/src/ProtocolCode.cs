/*
 * Structs that carry errors, results and tagged values across the process boundary. An error
 * counts as present whenever its code is not None, so NoError, with an empty message and code
 * None, is the success value. An exception becomes an error by joining the innermost message with
 * the outer one and mapping a few exception types to codes. The result structs wrap either data or
 * an error, or add newline-separated text and object arrays. DotNetObjectValue is filled through
 * Set methods that store the fields for one EType, and is read and compared by that same tag.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DotNetCoreSupport.Common;
using System.Runtime.InteropServices;

// all errors between dot net process and c++ process
// are get/set thru this struct
public struct DotNetCoreSupportError
{
    public string Message;
    public DotNetCoreExceptionCode ExceptionCode;
    public DotNetCoreSupportError(string error, DotNetCoreExceptionCode code)
    {
        Message = error;
        ExceptionCode = code;
    }
    static internal DotNetCoreSupportError GetError(Exception ex)
    {
        // Walks to the innermost exception. The message is the innermost message, a newline, then
        // the outer message; an exception with message Boom and no inner one gives "Boom\nBoom".
        Exception top = ex;
        while (top.InnerException != null)
        {
            top = top.InnerException;
        }

        string mess = (top != null) ? top.Message + "\n" : "";
        mess += ex.Message;

        // The code comes from the outer exception type only: a FileNotFoundException wrapped in a
        // TargetInvocationException maps to TargetInvocationException, and unlisted types keep
        // Exception.
        DotNetCoreExceptionCode code = DotNetCoreExceptionCode.Exception;
        if (ex is System.IO.FileNotFoundException)
        {
            code = DotNetCoreExceptionCode.FileNotFoundException;
        }
        else if (ex is System.Runtime.Serialization.SerializationException)
        {
            code = DotNetCoreExceptionCode.SerializationException;
        }
        else if (ex is MissingMethodException)
        {
            code = DotNetCoreExceptionCode.MissingMethodException;
        }
        else if (ex is TargetInvocationException)
        {
            code = DotNetCoreExceptionCode.TargetInvocationException;
        }

        return GetError(mess, code);
    }

    static internal DotNetCoreSupportError GetError(string error, DotNetCoreExceptionCode code = DotNetCoreExceptionCode.Exception)
    {
        return new DotNetCoreSupportError(error, code);
    }
    internal bool IsError()
    {
        return(ExceptionCode != DotNetCoreExceptionCode.None);
    }
    /// <summary>
    /// The success value: an empty message with code None, which IsError reads as no error.
    /// </summary>
    static public DotNetCoreSupportError NoError = new DotNetCoreSupportError(string.Empty, DotNetCoreExceptionCode.None);
}

public struct DotNetCoreSupportResult
{
    public IDotNetBase Data;
    public DotNetCoreSupportError Error;
    public DotNetCoreSupportResult(IDotNetBase data)
    {
        Error = DotNetCoreSupportError.NoError;
        Data = data;
    }
    /// <summary>
    /// With the default code Exception, this constructor builds a result that IsError reports as an
    /// error.
    /// </summary>
    public DotNetCoreSupportResult(string error, DotNetCoreExceptionCode code = DotNetCoreExceptionCode.Exception)
    {
        Error = DotNetCoreSupportError.GetError(error, code);
        Data = (null);
    }
    public bool IsError()
    {
        return (Error.ExceptionCode != DotNetCoreExceptionCode.None);
    }

    static internal DotNetCoreSupportResult GetResult(IDotNetBase data)
    {
        return new DotNetCoreSupportResult (data);
    }
    static internal DotNetCoreSupportResult GetError(Exception ex)
    {
        // The object initializer starts from the default struct, so Data is null and only Error is
        // set.
        return new DotNetCoreSupportResult()
        {
            Error = DotNetCoreSupportError.GetError(ex)
        };
    }
    static internal DotNetCoreSupportResult GetError(string error, DotNetCoreExceptionCode code = DotNetCoreExceptionCode.Exception)
    {
        return new DotNetCoreSupportResult(error, code);
    }

};

public struct DotNetCoreSupportResultString
{
    public DotNetCoreSupportResult Result;
    public string Value;
    public const Char TextSeparator = '\n';

    public DotNetCoreSupportResultString(DotNetCoreSupportResult result, string value)
    {
        Result = result;
        Value = value;
    }
    /// <summary>
    /// Value is left empty, so SplitValue returns a single empty string rather than throwing.
    /// </summary>
    public DotNetCoreSupportResultString(Exception ex)
    {
        Result = DotNetCoreSupportResult.GetError(ex);
        Value = String.Empty;
    }

    /// <summary>
    /// Splits on each newline, so "a\nb" gives two entries, a and b; a default struct with null
    /// Value throws here.
    /// </summary>
    public string[] SplitValue()
    {
        return Value.Split(TextSeparator);
    }
};


public struct DotNetCoreSupportResultObjects
{
    public DotNetCoreSupportError Error;
    public string Value;
    public const Char TextSeparator = '\n';
    public IDotNetObject[] Vec;
    /// <summary>
    /// Leaves Value empty and Vec a zero-length array, so callers can read both without null
    /// checks.
    /// </summary>
    public DotNetCoreSupportResultObjects(Exception ex)
    {
        Error = DotNetCoreSupportError.GetError(ex);
        Value = String.Empty;
        Vec = new IDotNetObject[0];
    }
    
    public string[] SplitValue()
    {
        return Value.Split(TextSeparator);
    }

    internal bool IsError()
    {
        return Error.IsError();
    }
};


// value types must match 
// the types C++ is expecting
public struct DotNetObjectValue
{
    // These must equal the EType in the c++ code
    public enum EType
    {
        Unknown = 0,
        Null = 1,

        Text = 2,           // string of text

        Size = 3,           // X and Y is X and Y size in pixels
        SizeF = 4,           
        Location = 5,       // X and Y position
        Boolean = 6,        // X part holds the value

        String = 7,         // Text part is UTF8 string (use this instead of 2)

        Int = 8,            // X 
        SByte = 9,          // same as standard int really
        Float = 10,         // X part contains float

        Enum = 11,          // X part contains enum type

        Font = 12,          // Data part holds the LOGFONT data
        
        Invariant = 13,     // Text part is Invariant String, TypeName holds its type

        Binary = 14,        // Data part is a generic byte[]

        /// <summary>
        /// These are second names for numbers already defined, so Bool and Boolean are the same
        /// value, and ToString on such a value may print either name.
        /// </summary>
        NULL = Null,
        FONT = Font,
        Bool = Boolean,
        Int32 = Int,
        Byte = SByte,
        AsInt = Enum,       // enum value, stored as int or string
        Full = Invariant,
    };

    public EType ObjType;

    /// <summary>
    /// Text is marshalled as a pointer to a null-terminated UTF-16 string when the struct is passed
    /// to native code.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Text;
    public int X;
    public int Y;
    public float Xf;
    public float Yf;
    public byte[] Data;
    public string TypeName;
    const Char InvariantTextSeparator = '\n';
    public const string TypeInt = ".int";
    public void SetAsNull()
    {
        Set(EType.Null);
    }
    public void Set(EType type)
    {
        ObjType = type;
    }
    public void Set(int x, int y, EType type)
    {
        X = x;
        Y = y;
        ObjType = type;
    }

    public void Set(string text, EType type)
    {
        Text = text;
        ObjType = type;
    }

    /// <summary>
    /// Only Text, TypeName and the tag change; X, Y and the other fields keep whatever they held.
    /// </summary>
    public void SetAsInvariant(string typeName, string val)
    {
        Text = val;
        TypeName = typeName;
        ObjType = EType.Invariant;
    }
    /// <summary>
    /// Text also gets the pair as text in the current culture's number format: width 1.5 and height
    /// 2 give "1.5, 2".
    /// </summary>
    internal void SetAsSizeF(float width, float height)
    {
        Xf = width;
        Yf = height;
        ObjType = EType.SizeF;
        Text = GetSizeFAsText();
    }
    public void SetAsBinary(byte[] val)
    {
        Data = val;
        ObjType = EType.Binary;
    }  
    public void SetAsInt(int val)
    {
        X = val;
        ObjType = EType.Int;
    }
    public void SetAsSByte(sbyte val)
    {
        X = val;
        ObjType = EType.SByte;
    }
    /// <summary>
    /// The int is stored in X as given, with no range check to 0 or 1.
    /// </summary>
    public void SetAsBool(int val)
    {
        X = val;
        ObjType = EType.Boolean;
    }

    public void SetAsFloat(float val)
    {
        Xf = val;
        ObjType = EType.Float;
    }

    internal void SetAsFont(object obj)
    {
        LOGFONT lf = new LOGFONT(obj);
        Data = lf.GetLogFontData();
        ObjType = EType.Font;
    }

    /// <summary>
    /// Joins TypeName and Text with a newline, the form InvariantFromText reads back: TypeName T
    /// and Text v give "T\nv".
    /// </summary>
    public string InvariantToText()
    {
        return TypeName + "\n" + Text;
    }
    public void InvariantFromText(string text, string typeName)
    {
        // Splits at the first newline into type name and value, so "T\nv" sets TypeName T and Text
        // v, a later newline stays in the value, and the embedded name overrides the typeName
        // argument. Without a newline, the whole text is the value and typeName supplies the type,
        // or the value becomes Null when typeName is null.
        int pos = text.IndexOf(InvariantTextSeparator);
        if (pos == -1)
        {
            if (typeName == null)
            {
                Set(EType.Null);
                return;
            }

            SetAsInvariant(typeName, text);
            return;
        }
        typeName = text.Substring(0, pos);
        string ts = text.Substring(pos + 1);
        SetAsInvariant(typeName, ts);
    }
    public object GetFont()
    {
        // Returns null unless the tag is Font; otherwise Data is decoded into a LOGFONT and passed
        // through CalcLogFont before the font data is built.
        if (ObjType != EType.Font)
        {
            return null;
        }
        LOGFONT lf = new LOGFONT(Data);
        lf = LOGFONT.CalcLogFont(lf);
        return lf.GetFontData(null);
    }

    public bool IsNull()
    {
        return ObjType == EType.Null;
    }
    public bool IsString()
    {
        return ObjType == EType.Text || ObjType == EType.String;
    }
    public bool IsEmpty()
    {
        // Empty means tagged Null, or string-tagged with Text exactly ""; a string tag with null
        // Text is not empty.
        return IsNull() || (IsString() && Text == "");
    }
    public bool IsInvariant()
    {
        return ObjType == EType.Invariant;
    }
    public bool IsInt()
    {
        return ObjType == EType.Int;
    }
    public bool IsFont()
    {
        return ObjType == EType.Font;
    }
    public bool IsBinary()
    {
        return ObjType == EType.Binary;
    }

    public int ToInt(int idx = 0)
    {
        // idx 0 returns X and any other idx returns Y, but only for Int, SByte, Size and Location;
        // every other tag, Boolean and Enum included, gives 0. For a Size of 10 by 20, ToInt(1)
        // returns 20.
        if(ObjType == EType.Int || ObjType == EType.SByte || ObjType == EType.Size || ObjType == EType.Location)
        {
            return idx == 0 ? X : Y;
        }

        return 0;
    }
    static public bool IsNull(DotNetObjectValue? val)
    {
        // A missing value counts as null, just like a value tagged Null.
        if (val.HasValue)
        {
            return val.Value.IsNull();
        }
        return true;
    }

    internal bool IsEqual(DotNetObjectValue val)
    {
        // Tags must match first, and each tag then compares only the fields it uses. Unknown and
        // Null compare Text, Font compares the decoded fonts, Invariant compares the joined
        // type-and-text form, and Binary compares byte by byte, with two null arrays equal.
        // Example: two Int values of 5 with different Text are equal.
        if (ObjType != val.ObjType)
        {
            return false;
        }

        switch (ObjType)
        {
            case EType.Unknown:
            case EType.Null:
            case EType.Text:
            case EType.String:
                return string.Equals(Text, val.Text);
            case EType.Size:
            case EType.Location:
                return X == val.X && Y == val.Y;
            case EType.SizeF:
                return Xf == val.Xf && Yf == val.Yf;
            case EType.Boolean:
            case EType.Int:
            case EType.SByte:
            case EType.Enum:
                return X == val.X;
            case EType.Float:
                return Xf == val.Xf;
            case EType.Font:
                return GetFont().Equals(val.GetFont());
            case EType.Invariant:
                return InvariantToText().Equals(val.InvariantToText());
            case EType.Binary:
                return Data == val.Data || (Data != null && val.Data != null && Data.SequenceEqual(val.Data));
        }

        return false;
    }

    public bool IsFontEqual(DotNetObjectValue val)
    {
        // Only val is checked for the Font tag; the fonts are built without CalcLogFont, unlike
        // the Font case in IsEqual.
        if (!val.IsFont())
        {
            return false;
        }
        
        LOGFONT lf = new LOGFONT(val.Data);
        LOGFONT lf2 = new LOGFONT(Data);

        Font f = lf.GetFontData();
        Font f2 = lf2.GetFontData();
        return (f.Equals(f2));

    }

    public void ToSByte()
    {
        // Retags an Int as SByte with X unchanged; any other tag is left as it is.
        if (ObjType == EType.Int)
        {
            ObjType = EType.SByte;
        }
    }

    public string GetSizeFAsText()
    {
        return $"{Xf}, {Yf}";
    }
};

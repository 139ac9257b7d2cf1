/*
 * Parses a binary .resources stream into a key-to-value table. Init takes one of three paths:
 * DotNetHelper's deserializer when DotNetHelper.IsCore is set, DeserializingResourceReader when
 * the header names that reader, or else a hand-written parser of the header, type table, name
 * section and data section. Only the hand parser records per-key problems in the caller's issue
 * table. It also collects keys whose values should be kept raw and, at the end, rereads them with
 * ResourceReader into the caller's blob table. Callers construct it, then read GetEnumerator and
 * GetDependentFramework.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Resources.Extensions;
using System.Runtime.Serialization;
using DnDotNet.ReflectionHelper;
using ReflectionHelper;
using DotNetCoreSupport.Common;

namespace ResourceReaderWriter;

internal class QUAROVIOResourceReader
{
    /// <summary>
    /// The caller's issue table, shared by reference. It stays null on the DotNetHelper and
    /// DeserializingResourceReader paths, which return before assigning it.
    /// </summary>
    private Hashtable _ReadingIssues;
    /// <summary>
    /// Keys whose values are to be copied as raw type name plus bytes. Deserialize fills it and the
    /// end of Init drains it.
    /// </summary>
    private StringCollection _BlobDataIDs;
    private Hashtable Resources;

    private DotNetVersion DependentFramework;

    /// <summary>
    /// The ref parameters are never reassigned. Their effect on the caller comes only from the
    /// tables they point to being filled.
    /// </summary>
    public QUAROVIOResourceReader(Stream stream, ref Hashtable readingissues, ref Hashtable blobdata,
        DotNetVersion dotNetVersion)
    {
        Init(stream, ref readingissues, ref blobdata, dotNetVersion);
    }

    #region Private Methods

    /// <summary>
    /// Reads one object with BinaryFormatter from the current stream position. On failure it
    /// records an issue for id and, in most catch branches, queues id for raw copying. If the first
    /// Deserialize call throws, the result is null.
    /// </summary>
    private object Deserialize(string id, Stream stream, string typename)
    {
        object theobject = null;
        try
        {
            var ctx = new StreamingContext(StreamingContextStates.File | StreamingContextStates.Persistence);
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(null, ctx);

            // The start position is kept so the font branch can rewind and read the same object a
            // second time.
            var pos = (int)stream.Position;
            theobject = formatter.Deserialize(stream);
            var _ = theobject.GetType().AssemblyQualifiedName;
            Type.GetType(typename);
            // Fonts are read again through FontSurrogate to get the serialized name. If the
            // rebuilt font's ToString does not contain that name (case-insensitive), a MissingFont
            // issue is recorded; for example, a serialized name "Foo" not found in the font text.
            if (theobject.GetType().FullName.Equals("System.Drawing.Font"))
            {
                var ss = new SurrogateSelector();
                var fs = new FontSurrogate();
                var formatter2 = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(null, ctx);
                ss.AddSurrogate(theobject.GetType(), ctx, fs);
                formatter2.SurrogateSelector = ss;
                stream.Seek(pos, SeekOrigin.Begin);
                formatter2.Deserialize(stream);
                var lcf = theobject.ToString().ToLower();
                if (fs.FontName != null && lcf.IndexOf(fs.FontName.ToLower()) < 0)
                {
                    _ReadingIssues.Add(id, new ReadingIssue(ReadingIssueType.MissingFont, fs.FontName));
                }
            }

            // ImageListStreamer values are queued as blobs even when they deserialize, so their
            // raw bytes are also copied into blobdata.
            if (theobject.GetType().ToString().Equals("System.Windows.Forms.ImageListStreamer"))
            {
                _BlobDataIDs.Add(id);
            }
        }
        catch (FileNotFoundException)
        {
            // This branch records MissingType but does not queue the key for raw copying.
            _ReadingIssues.Add(id, new ReadingIssue(ReadingIssueType.MissingType, typename));
        }
        catch (SerializationException)
        {
            // The indexer overwrites any earlier issue for this key, and the key is queued so its
            // raw bytes can still be copied.
            _ReadingIssues[id] = new ReadingIssue(ReadingIssueType.MissingType, typename);
            if (_BlobDataIDs != null)
            {
                _BlobDataIDs.Add(id);
            }
        }
        catch (ArgumentException)
        {
            _ReadingIssues[id] = new ReadingIssue(ReadingIssueType.ParseError, typename);
            if (_BlobDataIDs != null)
            {
                _BlobDataIDs.Add(id);
            }
        }
        catch (TargetInvocationException ex)
        {
            var message = ex.Message;
            if (ex.InnerException != null && ex.InnerException.Message != null)
            {
                var imlmessage = ex.InnerException.Message;
                // The inner message replaces the outer one only when it contains "Imagelist"
                // (case-sensitive). The key is not queued as a blob in this branch.
                if (imlmessage.IndexOf("Imagelist") >= 0)
                {
                    message = imlmessage;
                }
            }

            _ReadingIssues.Add(id, new ReadingIssue(ReadingIssueType.ParseError, message));
        }
        catch
        {
            // Any other failure is handled like a SerializationException: MissingType, and the key
            // is queued for raw copying.
            _ReadingIssues[id] = new ReadingIssue(ReadingIssueType.MissingType, typename);
            if (_BlobDataIDs != null)
            {
                _BlobDataIDs.Add(id);
            }
        }

        return theobject;
    }

    /// <summary>
    /// Type codes of the version-2 value layout. Values 0 to 16 are built-in primitives, 0x20 and
    /// 0x21 are raw bytes and streams, and codes from 0x40 up index the file's type-name table
    /// after subtracting 0x40.
    /// </summary>
    internal enum ResourceTypeCode
    {
        Null,
        String,
        Boolean,
        Char,
        Byte,
        SByte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Single,
        Double,
        Decimal,
        DateTime,
        TimeSpan,
        ByteArray = 0x20,
        Stream,
        StartOfUserTypes = 0x40
    }

    /// <summary>
    /// Decodes a base-128 integer, low bits first. Each byte adds its low 7 bits at the next 7-bit
    /// shift, and a set high bit means another byte follows. Example: bytes 0x96 0x01 give 0x16 +
    /// (1 &lt;&lt; 7) = 150.
    /// </summary>
    private int Read7BitEncodedInt(BinaryReader reader)
    {
        var count = 0;
        var shift = 0;
        byte b;
        do
        {
            b = reader.ReadByte();
            count |= (b & 0x7F) << shift;
            shift += 7;
        } while ((b & 0x80) != 0);

        return count;
    }

    /// <summary>
    /// Version-1 layout: the leading integer indexes the type-name table directly and the type is
    /// resolved by name. Primitives are read inline, and anything else goes to Deserialize with the
    /// stored type name. If the type cannot be loaded, type stays null, a MissingType issue is
    /// added, and the value falls through to Deserialize.
    /// </summary>
    private object LoadResourceValue1X(string id, BinaryReader reader, string[] resourceTypeNames,
        ref string originaltype)
    {
        object value = null;
        var typeIndex = Read7BitEncodedInt(reader);
        if (typeIndex != -1)
        {
            Type type = null;
            try
            {
                originaltype = resourceTypeNames[typeIndex];
                type = Type.GetType(resourceTypeNames[typeIndex], true);
            }
            catch (TypeLoadException)
            {
                _ReadingIssues.Add(id,
                    new ReadingIssue(ReadingIssueType.MissingType, resourceTypeNames[typeIndex]));
            }
            catch (FileNotFoundException)
            {
                _ReadingIssues.Add(id,
                    new ReadingIssue(ReadingIssueType.MissingType, resourceTypeNames[typeIndex]));
            }

            if (type == typeof(string))
            {
                value = reader.ReadString();
            }
            else if (type == typeof(int))
            {
                value = reader.ReadInt32();
            }
            else if (type == typeof(byte))
            {
                value = reader.ReadByte();
            }
            else if (type == typeof(sbyte))
            {
                value = reader.ReadSByte();
            }
            else if (type == typeof(short))
            {
                value = reader.ReadInt16();
            }
            else if (type == typeof(long))
            {
                value = reader.ReadInt64();
            }
            else if (type == typeof(ushort))
            {
                value = reader.ReadUInt16();
            }
            else if (type == typeof(uint))
            {
                value = reader.ReadUInt32();
            }
            else if (type == typeof(ulong))
            {
                value = reader.ReadUInt64();
            }
            else if (type == typeof(float))
            {
                value = reader.ReadSingle();
            }
            else if (type == typeof(double))
            {
                value = reader.ReadDouble();
            }
            else if (type == typeof(decimal))
            {
                value = reader.ReadDecimal();
            }
            else if (type == typeof(DateTime))
            {
                // DateTime and TimeSpan values are stored as their 64-bit tick counts.
                value = new DateTime(reader.ReadInt64());
            }
            else if (type == typeof(TimeSpan))
            {
                value = new TimeSpan(reader.ReadInt64());
            }
            else
            {
                value = Deserialize(id, reader.BaseStream, resourceTypeNames[typeIndex]);
            }
        }

        return value;
    }

    /// <summary>
    /// Version-2 layout: the leading integer is a ResourceTypeCode, so primitives need no
    /// type-table lookup. originaltype is taken from the table only for user types; otherwise it
    /// falls back to the value's runtime type name, and it stays null for a null value.
    /// </summary>
    private object LoadResourceValue20(string id, BinaryReader reader, string[] resourceTypeNames,
        ref string originaltype)
    {
        originaltype = null;
        object value = null;
        var typeIndex = Read7BitEncodedInt(reader);
        var typeCode = (ResourceTypeCode)typeIndex;

        switch (typeCode)
        {
            case ResourceTypeCode.Null:
                break;
            case ResourceTypeCode.String:
                value = reader.ReadString();
                break;
            case ResourceTypeCode.Boolean:
                value = reader.ReadBoolean();
                break;
            case ResourceTypeCode.Char:
                // A char is stored as its 16-bit UTF-16 code unit.
                value = (char)reader.ReadUInt16();
                break;
            case ResourceTypeCode.Byte:
                value = reader.ReadByte();
                break;
            case ResourceTypeCode.SByte:
                value = reader.ReadSByte();
                break;
            case ResourceTypeCode.Int16:
                value = reader.ReadInt16();
                break;
            case ResourceTypeCode.UInt16:
                value = reader.ReadUInt16();
                break;
            case ResourceTypeCode.Int32:
                value = reader.ReadInt32();
                break;
            case ResourceTypeCode.UInt32:
                value = reader.ReadUInt32();
                break;
            case ResourceTypeCode.Int64:
                value = reader.ReadInt64();
                break;
            case ResourceTypeCode.UInt64:
                value = reader.ReadUInt64();
                break;
            case ResourceTypeCode.Single:
                value = reader.ReadSingle();
                break;
            case ResourceTypeCode.Double:
                value = reader.ReadDouble();
                break;
            case ResourceTypeCode.Decimal:
                value = reader.ReadDecimal();
                break;
            case ResourceTypeCode.DateTime:
                value = new DateTime(reader.ReadInt64());
                break;
            case ResourceTypeCode.TimeSpan:
                value = new TimeSpan(reader.ReadInt64());
                break;
            case ResourceTypeCode.ByteArray:
            {
                // Byte arrays and streams are a 32-bit length followed by that many bytes. A
                // stream value comes back as a MemoryStream over those bytes.
                value = reader.ReadBytes(reader.ReadInt32());
                break;
            }
            case ResourceTypeCode.Stream:
            {
                var bytes = reader.ReadBytes(reader.ReadInt32());
                value = new MemoryStream(bytes);
                break;
            }
            default:
                // User type codes start at 0x40, so code 0x42 picks resourceTypeNames[2].
                originaltype = resourceTypeNames[typeIndex - (int)ResourceTypeCode.StartOfUserTypes];
                value = Deserialize(id, reader.BaseStream, originaltype);
                break;
        }

        if (value != null && originaltype == null)
        {
            originaltype = value.GetType().AssemblyQualifiedName;
        }

        return value;
    }

    #endregion

    #region Public Methods

    public IDictionaryEnumerator GetEnumerator()
    {
        return Resources.GetEnumerator();
    }

    public DotNetVersion GetDependentFramework()
    {
        return DependentFramework;
    }

    #endregion

    #region Overridden Private Functions

    /// <summary>
    /// Finds the text after "mscorlib, version=" in the header (matched case-insensitively) and
    /// hands the part up to the next comma to DotNetVersionInfo. For example, "mscorlib,
    /// Version=A.B.C.D, Culture=..." passes "A.B.C.D". Without the marker, or without a comma after
    /// it, the result is UnknownFramework.
    /// </summary>
    private DotNetVersion GetDependentFramework(byte[] header)
    {
        var headerstr = System.Text.Encoding.UTF8.GetString(header);

        var mscorlibstr = "mscorlib, version=";
        var mscorlibpos = headerstr.ToLower().IndexOf(mscorlibstr);
        if (mscorlibpos < 0)
        {
            return DotNetVersion.UnknownFramework;
        }

        var versionstr = headerstr.Substring(mscorlibpos + mscorlibstr.Length);
        var firstcomapos = versionstr.IndexOf(",");
        if (firstcomapos > 0)
        {
            return DotNetVersionInfo.GetFrameworkType(versionstr.Substring(0, firstcomapos));
        }

        return DotNetVersion.UnknownFramework;
    }

    /// <summary>
    /// The paths are tried in order, and the first one that applies returns. The DotNetHelper path
    /// ignores its success flag and takes DependentFramework from the argument. The
    /// DeserializingResourceReader path leaves DependentFramework at its default.
    /// </summary>
    private void Init(Stream stream, ref Hashtable readingissues, ref Hashtable blobdata, DotNetVersion dotNetVersion)
    {
        Resources = new Hashtable();
        if (DotNetHelper.IsCore)
        {
            DotNetCoreDeserializeResources(stream);
            DependentFramework = dotNetVersion;
            return;
        }

        // The probe seeks back to where it started, so the parser below reads the signature again.
        if (IsSysResourceExtensionsDeserializing(stream))
        {
            SysResourceExtensionsDeserialize(stream);
            return;
        }

        _ReadingIssues = readingissues;
        _BlobDataIDs = new StringCollection();
        var br = new BinaryReader(stream);
        // The stream must begin with the resource file signature; anything else stops parsing with
        // InvalidOperationException.
        if (br.ReadUInt32() != 3203386062u)
        {
            throw new InvalidOperationException("Invalid resource file signature.");
        }

        // The skipped integer is not used. The header length that follows lets the header be taken
        // as raw bytes for framework detection.
        br.ReadInt32();
        var headerLength = br.ReadInt32();
        var header = br.ReadBytes(headerLength);
        var version = br.ReadInt32();
        // Versions above 2 are refused. Version 1 selects LoadResourceValue1X and any other
        // accepted version selects LoadResourceValue20.
        if (version > 2)
        {
            throw new NotSupportedException(string.Format("Unknown runtime version '{0}'.", version));
        }

        DependentFramework = GetDependentFramework(header);
        var resourceCount = br.ReadInt32();
        var resourceTypes = new string[br.ReadInt32()];
        for (var i = 0; i < resourceTypes.Length; i++)
        {
            var resourceTypeName = br.ReadString();
            resourceTypes[i] = resourceTypeName;
        }

        // Padding after the type table puts the next array on an 8-byte boundary; for example, at
        // position 45 the reader skips 8 - 45 % 8 = 3 bytes.
        if (br.BaseStream.Position % 8L != 0L)
        {
            br.ReadBytes(8 - (int)(br.BaseStream.Position % 8L));
        }

        // The name hashes are read only to move past them. Entries are found by position, not by
        // hash.
        var hashcorindices = new int[resourceCount];
        for (var j = 0; j < hashcorindices.Length; j++)
        {
            hashcorindices[j] = br.ReadInt32();
        }

        var nameIndices = new int[resourceCount];
        for (var k = 0; k < nameIndices.Length; k++)
        {
            nameIndices[k] = br.ReadInt32();
        }

        // Name offsets count from the start of the name section, which begins right after this
        // integer. Each value offset read below counts from dataSecStart.
        var dataSecStart = br.ReadInt32();
        var sectionStart = br.BaseStream.Position;
        var offsets = new int[resourceCount];
        var names = new string[resourceCount];
        for (var l = 0; l < names.Length; l++)
        {
            // Each name entry is a 7-bit byte length, that many UTF-16 bytes, and then the 32-bit
            // offset of its value. For example, length 6 reads 6 bytes and gives a three-character
            // name.
            br.BaseStream.Position = sectionStart + nameIndices[l];
            var utf16length = Read7BitEncodedInt(br);
            var bytes = br.ReadBytes(utf16length);
            names[l] = System.Text.Encoding.Unicode.GetString(bytes, 0, utf16length);
            offsets[l] = br.ReadInt32();
        }

        for (var n = 0; n < resourceCount; n++)
        {
            // Values are reached by seeking, so their storage order does not matter.
            br.BaseStream.Position = dataSecStart + offsets[n];
            var key = names[n];
            string originaltype = null;
            object value;
            if (version == 1)
            {
                value = LoadResourceValue1X(key, br, resourceTypes, ref originaltype);
            }
            else
            {
                value = LoadResourceValue20(key, br, resourceTypes, ref originaltype);
            }

            // The indexer means that a repeated name keeps the last value read.
            Resources[key] = value;
        }

        // Queued keys are reread with ResourceReader as type name plus serialized bytes and stored
        // as ResBlobContainer entries. Any failure here is swallowed, which can leave blobdata
        // partly filled and the queue uncleared.
        if (blobdata != null && _BlobDataIDs.Count > 0)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                var rdr = new ResourceReader(stream);
                foreach (var key in _BlobDataIDs)
                {
                    var container = new ResBlobContainer();
                    rdr.GetResourceData(key, out container.TypeName, out container.SerializedData);
                    blobdata[key] = container;
                }

                _BlobDataIDs.Clear();
            }
            catch
            {
            }
        }
    }

    private bool DotNetCoreDeserializeResources(Stream stream)
    {
        // The i-th key from SplitValue is paired with the i-th element of Vec. An empty or null
        // Value counts as success with nothing added.
        var (ret, values) = DotNetHelper.HandleDeserializeResource(stream);
        if (!ret)
        {
            return false;
        }

        if (string.IsNullOrEmpty(values.Value))
        {
            return true;
        }

        var arr = values.SplitValue();
        for (var i = 0; i < arr.Length; i++)
        {
            var key = arr[i];
            Resources[key] = values.Vec[i];
        }

        return true;
    }

    /// <summary>
    /// Checks the signature, then looks for the DeserializingResourceReader type name
    /// (case-insensitive) in the header text. Whatever the outcome, it seeks back to the starting
    /// position.
    /// </summary>
    private bool IsSysResourceExtensionsDeserializing(Stream stream)
    {
        var br = new BinaryReader(stream);

        var pos = stream.Position;
        var ret = false;
        if (br.ReadUInt32() == 3203386062u)
        {
            br.ReadInt32();
            var headerLength = br.ReadInt32();
            var header = br.ReadBytes(headerLength);
            var str = System.Text.Encoding.UTF8.GetString(header);
            var reader = "system.resources.extensions.deserializingresourcereader";
            ret = str.ToLower().IndexOf(reader) >= 0;
        }

        stream.Seek(pos, SeekOrigin.Begin);
        return ret;
    }

    private void SysResourceExtensionsDeserialize(Stream stream)
    {
        // The reader is disposed when the method returns, after every readable entry has been
        // copied into Resources.
        using var rdr = new DeserializingResourceReader(stream);
        var enumerator = rdr.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var key = enumerator.Key;
            try
            {
                // A value whose read throws is skipped, so its key is simply absent from
                // Resources.
                Resources[key] = enumerator.Value;
            }
            catch (Exception)
            {
            }
        }
    }

    #endregion
}

/*
 * Wraps a stream in a BinaryReader and exposes its primitive reads, plus decoding of a few
 * binary-serialized WPF values picked by a serializer id. Most ids are decoded by finding a type
 * by name in the presentation framework and calling its public static
 * StaticConvertCustomBinaryToObject through reflection on the same reader, so decoding consumes
 * bytes from the shared stream. The brush id is decoded locally. Position and Length come straight
 * from the underlying stream, so callers can compare them to see how much data remains.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Media;

namespace DotNetCoreSupport.Common.Editor
{
    public class DotNetBinaryReader : IDotNetBinaryReader
    {
        private BamlBinaryReader Reader;

        public DotNetBinaryReader(DotNetStream stream, bool unicodeEncoding)
        {
            if (unicodeEncoding)
            {
                // With unicodeEncoding, ReadString and ReadChars decode UTF-16 little-endian.
                // Otherwise BinaryReader's default UTF-8 applies.
                Reader = new BamlBinaryReader(stream.GetStream(), Encoding.Unicode);
            }
            else
            {
                Reader = new BamlBinaryReader(stream.GetStream());
            }
        }

        public BinaryReader GetReader()
        {
            return Reader;
        }

        /// <summary>
        /// Both read the base stream, which must support seeking for them to work.
        /// </summary>
        public long Position => Reader.BaseStream.Position;

        public long Length => Reader.BaseStream.Length;

        public bool ReadBoolean()
        {
            return Reader.ReadBoolean();
        }

        public byte ReadByte()
        {
            return Reader.ReadByte();
        }

        public short ReadInt16()
        {
            return Reader.ReadInt16();
        }

        public int ReadInt32()
        {
            return Reader.ReadInt32();
        }

        public uint ReadUInt32()
        {
            return Reader.ReadUInt32();
        }

        public int ReadCompressedInt32()
        {
            // Reads the 7-bit variable-length format that BinaryReader uses for string length
            // prefixes. Each byte carries 7 bits, lowest group first, and a set high bit means
            // another byte follows. For example, bytes 0x96 0x01 give 22 + 1*128 = 150.
            return Reader.ReadCompressedInt32();
        }

        public char[] ReadChars(int count)
        {
            return Reader.ReadChars(count);
        }

        public byte[] ReadBytes(int count)
        {
            return Reader.ReadBytes(count);
        }

        public string ReadString()
        {
            return Reader.ReadString();
        }

        public IDotNetObject? DeserializeBamlData(short serializerTypeId, ref bool ok)
        {
            object? o = DeserializeBamlData(Reader, serializerTypeId, ref ok);
            // The result is wrapped only when ok stays true. An unknown id gives null with ok
            // false, which the caller can tell apart from a decoder that itself returned null.
            if (!ok)
            {
                return null;
            }
            return new DotNetObject(o);
        }

        public object? DeserializeBamlData(BinaryReader reader, short _serializerTypeId, ref bool ok)
        {
            // ok is set first and cleared only in the fall-through, so it reports whether the id
            // was recognised, not whether decoding worked. Exceptions from a decoder propagate,
            // and those raised inside Invoke arrive wrapped in TargetInvocationException.
            ok = true;
            switch (_serializerTypeId)
            {
                case 744:
                    return DeserializeSolidColorBrush(reader);
                case 745:
                    return DeserializeXamlInt32Collection(reader);
                case 746:
                    return DeserializeXamlPathData(reader);
                case 747:
                    return DeserializeXamlPoint3DCollection(reader);
                case 748:
                    return DeserializePointCollection(reader);
                case 752:
                    return DeserializeXamlVector3DCollection(reader);
            }

            // An unrecognised id reads nothing, so the stream position is left unchanged.
            ok = false;
            return null;
        }

        private Type? GetPresentationFrameworkType(string name)
        {
            return DotNetCoreFrameworkCommon.GetPresentationFrameworkType(name);
        }

        internal static object DeserializeSolidColorBrush(BinaryReader reader)
        {
            // The first byte picks the encoding. A 1 is followed by a 32-bit ARGB integer, and a 2
            // by a length-prefixed string parsed by BrushConverter. Any other byte yields null
            // with nothing more read.
            byte type = reader.ReadByte();
            switch (type)
            {
                case 1:
                    {
                        // FromArgb(int) splits the integer into bytes with alpha in the top byte.
                        // For example, 0xFF00FF00 gives A=255, R=0, G=255, B=0, which is copied
                        // into a WPF color.
                        System.Drawing.Color color = System.Drawing.Color.FromArgb(reader.ReadInt32());
                        return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
                    }
                case 2:
                    {
                        string text = reader.ReadString();
                        BrushConverter converter = new BrushConverter();
                        return converter.ConvertFromInvariantString(text)!;
                    }
                default:
                    return null!;
            }
        }

        private object DeserializeXamlInt32Collection(BinaryReader reader)
        {
            Type? type = GetPresentationFrameworkType("System.Windows.Markup.XamlInt32CollectionSerializer");
            MethodInfo? mi = type!.GetMethod("StaticConvertCustomBinaryToObject", BindingFlags.Static | BindingFlags.Public);
            // The reader is the only argument, so the serializer reads straight from the shared
            // stream and the bytes it consumes are gone for later reads.
            var o = mi!.Invoke(null, new object[] { reader });
            return o!;
        }

        private object DeserializeXamlPathData(BinaryReader reader)
        {
            Type? type = GetPresentationFrameworkType("System.Windows.Markup.XamlPathDataSerializer");
            // This decoder checks for a missing serializer type and returns null without reading,
            // leaving the stream at the start of the value.
            if (type == null)
            {
                return null!;
            }
            MethodInfo? mi = type.GetMethod("StaticConvertCustomBinaryToObject", BindingFlags.Static | BindingFlags.Public);
            var o = mi!.Invoke(null, new object[] { reader });
            return o!;
        }

        private object DeserializeXamlPoint3DCollection(BinaryReader reader)
        {
            Type? type = GetPresentationFrameworkType("System.Windows.Markup.XamlPoint3DCollectionSerializer");
            MethodInfo? mi = type!.GetMethod("StaticConvertCustomBinaryToObject", BindingFlags.Static | BindingFlags.Public);
            var o = mi!.Invoke(null, new object[] { reader });
            return o!;
        }

        private object DeserializePointCollection(BinaryReader reader)
        {
            Type? type = GetPresentationFrameworkType("System.Windows.Markup.XamlPointCollectionSerializer");
            MethodInfo? mi = type!.GetMethod("StaticConvertCustomBinaryToObject", BindingFlags.Static | BindingFlags.Public);
            var o = mi!.Invoke(null, new object[] { reader });
            return o!;
        }

        private object DeserializeXamlVector3DCollection(BinaryReader reader)
        {
            Type? type = GetPresentationFrameworkType("System.Windows.Markup.XamlVector3DCollectionSerializer");
            MethodInfo? mi = type!.GetMethod("StaticConvertCustomBinaryToObject", BindingFlags.Static | BindingFlags.Public);
            var o = mi!.Invoke(null, new object[] { reader });
            return o!;
        }

        internal class BamlBinaryReader : BinaryReader
        {
            public BamlBinaryReader(Stream stream)
            : base(stream)
            {
            }

            public BamlBinaryReader(Stream stream, Encoding enc)
            : base(stream, enc)
            {
            }

            public int ReadCompressedInt32()
            {
                // The subclass exists to expose BinaryReader's Read7BitEncodedInt under the name
                // the wrapper calls.
                return Read7BitEncodedInt();
            }
        }

    }
}

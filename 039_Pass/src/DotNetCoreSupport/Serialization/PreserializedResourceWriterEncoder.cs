/*
 * Chooses how one resource value is stored by a PreserializedResourceWriterAlt, trying cases in a
 * fixed order. Strings, null and primitive types go to plain AddResource. Values whose
 * TypeConverter converts both to and from string are stored as invariant strings. Then byte[]
 * converters, ImageListStreamer, streams and raw byte arrays each get their own call, and anything
 * else is serialized with BinaryFormatterAlt. The ImageListStreamer payload is built by hand with
 * a BinaryWriter around the streamer's Data blob.
 */
using DotNetCoreSupport.Serialization;
using System.Runtime.Serialization.Formatters;

namespace DotNetCoreSupport.Serialization;
using System;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Forms;

internal static class PreserializedResourceWriterEncoder
{
    /// <summary>Adds a resource to the list of resources to be written out in a binary format.</summary>
    /// <param name="writer">The <see cref="T:DotNetCoreSupport.Serialization.PreserializedResourceWriterAlt" />to which the resource is added.</param>
    /// <param name="name">The name of the resource.</param>
    /// <param name="value">The value of the resource.</param>
    internal static void AddResource(PreserializedResourceWriterAlt writer, string name, object? value)
    {
        // The first matching case returns, so the order of these checks decides the storage form;
        // for example, a string never reaches the converter checks.
        if (value is string)
        {
            // Falls back to the classic implementation
            writer.AddResource(name, (string)value);
            return;
        }
        
        // Unset resource
        if (value == null)
        {
            writer.AddResource(name, value);
            return;
        }

        var type = value.GetType();
        
        // Native primitive types
        if (PreserializedResourceWriterAlt.IsPrimitiveType(type.FullName))
        {
            writer.AddResource(name, value);
            return;
        }

        // The assembly-qualified name goes with the converter-string, converter-byte and
        // serialized entries below, while the ImageListStreamer entry passes null instead.
        var typeName = type.AssemblyQualifiedName;
        
        var converter = TypeDescriptor.GetConverter(type);
        var canConvertToString = converter.CanConvertTo(typeof(string));
        var canConvertFromString = converter.CanConvertFrom(typeof(string));
        
        // Only the conversion and the write sit inside the try, and if either throws, the
        // exception is discarded and the value falls through to the byte[] converter and later
        // cases. The CanConvert checks above are outside the try, so their exceptions propagate.
        try
        {
            if (canConvertToString && canConvertFromString)
            {
                var strValue = converter.ConvertToInvariantString(value);
                writer.AddResource(name, strValue, typeName);
                return;
            }
        }
        catch (Exception)
        {
        }
        
        if (converter.CanConvertTo(typeof(byte[])))
        {
            var byteArray = (byte[])converter.ConvertTo(value, typeof(byte[]))!;
            writer.AddTypeConverterResource(name, byteArray, typeName);
            return;
        }

        if (value is ImageListStreamer imageListStreamer)
        {
            var imageStreamByteArray = ConvertImageListStreamerToByteArray(imageListStreamer);
            writer.AddBinaryFormattedResource(name, imageStreamByteArray, null);
            return;
        }

        if (value is Stream stream)
        {
            writer.AddResource(name, stream, false);
            return;
        }
        
        // These are special cases (that we went ahead and supported even in the File based format).
        if (value is byte[] byteArray2)
        {
            writer.AddResource(name, byteArray2);
            return;
        }

        // Fallback for every other type: the object is serialized into memory and the resulting
        // bytes are stored with the type name.
        var binaryFormatter = new BinaryFormatterAlt();
        using var stream1 = new MemoryStream();
        
        binaryFormatter.Serialize(stream1, value);

        var serializedBytes = stream1.ToArray();
        writer.AddBinaryFormattedResource(name, serializedBytes, typeName);
    }
    private static byte[] GetImageListStreamerData(ImageListStreamer imageListStreamer)
    {
        // GetObjectData fills the SerializationInfo, and the streamer's payload is read back from
        // its "Data" entry as a byte array.
        var serializationInfo = new SerializationInfo(typeof(ImageListStreamer), new FormatterConverter());
        var context = new StreamingContext(StreamingContextStates.All);
        imageListStreamer.GetObjectData(serializationInfo, context);
        return (byte[])serializationInfo.GetValue("Data", typeof(byte[]))!;
    }
    private static byte[] ConvertImageListStreamerToByteArray(ImageListStreamer imageListStreamer)
    {
        using var mem = new MemoryStream();
        using var writer = new BinaryWriter(mem);

        // A fixed sequence of bytes, integers and strings is written before the blob, and
        // BinaryWriter.Write(string) prefixes each string with its length.
        WriteByte(writer, 0);
        WriteInt32(writer, 1);
        WriteInt32(writer, -1);
        WriteInt32(writer, 1);
        WriteInt32(writer, 0);
        WriteByte(writer, 12);
        WriteInt32(writer, 2);

        WriteString(writer, "System.Windows.Forms, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        WriteByte(writer, 5);

        WriteInt32(writer, 1);
        var fullName = imageListStreamer.GetType()
            .FullName;

        WriteString(writer, fullName!);
        WriteInt32(writer, 1);
        WriteString(writer, "Data");
        WriteByte(writer, 7);
        WriteByte(writer, 2);
        WriteInt32(writer, 2);
        WriteByte(writer, 9);
        WriteInt32(writer, 3);
        WriteByte(writer, 15);
        WriteInt32(writer, 3);

        var blob = GetImageListStreamerData(imageListStreamer);
        // The blob's length comes before the blob, followed by one more byte, and a single closing
        // byte follows the blob.
        WriteInt32(writer, blob.Length);
        WriteByte(writer, 2);
        writer.Write(blob);

        WriteByte(writer, 11);

        // Flush pushes any buffered bytes into the MemoryStream before ToArray copies its
        // contents.
        writer.Flush();
        return mem.ToArray();
    }
    private static void WriteByte(BinaryWriter writer, byte b)
    {
        writer.Write(b);
    }
    private static void WriteInt32(BinaryWriter writer, int i)
    {
        writer.Write(i);
    }
    private static void WriteString(BinaryWriter writer, string s)
    {
        writer.Write(s);
    }
}

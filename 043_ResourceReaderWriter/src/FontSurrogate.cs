/*
 * Serves only for reading: SetObjectData stores the serialized "Name" string and the assembly name
 * from the stream and returns null, and GetObjectData writes nothing.
 */
using System.Runtime.Serialization;

namespace ResourceReaderWriter;

internal class FontSurrogate : ISerializationSurrogate
{
    public string FontName;
    public string FullTypeName;

    #region ISerializationSurrogate Members

    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
    {
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context,
        ISurrogateSelector selector)
    {
        FontName = info.GetString("Name");
        FullTypeName = info.AssemblyName;
        return null;
    }

    #endregion
}

using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace DotNetCoreSupport.Serialization
{
    /// <summary>
    /// Writes a .resources file with preserialized values; hands on to
    /// System.Resources.Extensions.PreserializedResourceWriter, which the
    /// DeserializingResourceReader reads back.
    /// </summary>
    internal sealed class PreserializedResourceWriterAlt : IDisposable
    {
        private readonly System.Resources.Extensions.PreserializedResourceWriter _writer;

        public PreserializedResourceWriterAlt(string fileName)
        {
            _writer = new System.Resources.Extensions.PreserializedResourceWriter(fileName);
        }

        public PreserializedResourceWriterAlt(Stream stream)
        {
            _writer = new System.Resources.Extensions.PreserializedResourceWriter(stream);
        }

        /// <summary>
        /// Types the resource format stores directly (ResourceTypeCode up to LastPrimitive).
        /// </summary>
        internal static bool IsPrimitiveType(string typeFullName)
        {
            switch (typeFullName)
            {
                case "System.String":
                case "System.Boolean":
                case "System.Char":
                case "System.Byte":
                case "System.SByte":
                case "System.Int16":
                case "System.UInt16":
                case "System.Int32":
                case "System.UInt32":
                case "System.Int64":
                case "System.UInt64":
                case "System.Single":
                case "System.Double":
                case "System.Decimal":
                case "System.DateTime":
                case "System.TimeSpan":
                    return true;
            }
            return false;
        }

        public void AddResource(string name, string value)
        {
            _writer.AddResource(name, value);
        }

        public void AddResource(string name, object value)
        {
            _writer.AddResource(name, value);
        }

        public void AddResource(string name, byte[] value)
        {
            _writer.AddResource(name, value);
        }

        public void AddResource(string name, Stream value, bool closeAfterWrite)
        {
            _writer.AddResource(name, value, closeAfterWrite);
        }

        /// <summary>
        /// A value kept as its invariant string, converted back by the type's converter.
        /// </summary>
        public void AddResource(string name, string value, string typeName)
        {
            _writer.AddResource(name, value, typeName);
        }

        public void AddTypeConverterResource(string name, byte[] value, string typeName)
        {
            _writer.AddTypeConverterResource(name, value, typeName);
        }

        /// <summary>
        /// Bytes already in BinaryFormatter form; a null type name is read from the payload.
        /// </summary>
        public void AddBinaryFormattedResource(string name, byte[] value, string typeName)
        {
            _writer.AddBinaryFormattedResource(name, value, typeName);
        }

        public void Generate()
        {
            _writer.Generate();
        }

        public void Close()
        {
            _writer.Close();
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }

    /// <summary>
    /// Serializes an object graph in the BinaryFormatter format; hands on to the framework's
    /// BinaryFormatter.
    /// </summary>
    internal sealed class BinaryFormatterAlt
    {
        private readonly BinaryFormatter _formatter = new BinaryFormatter();

        public void Serialize(Stream serializationStream, object graph)
        {
            _formatter.Serialize(serializationStream, graph);
        }

        public object Deserialize(Stream serializationStream)
        {
            return _formatter.Deserialize(serializationStream);
        }
    }

    /// <summary>
    /// Output of the binary formatter records (IStreamable.Write).
    /// </summary>
    internal sealed class BinaryFormatterWriter
    {
        private readonly BinaryWriter _writer;

        public BinaryFormatterWriter(Stream stream)
        {
            _writer = new BinaryWriter(stream);
        }
    }
}

/*
 * Stores the raw data of parsed XAML and BAML resources so parsers can be rebuilt later, and so
 * the whole set can be saved to bytes and restored. Three parallel lists hold name, data and
 * format, and position i in each refers to the same resource; that is why AddResource appends to
 * all three together. Parsers are created on demand through ParserFactory from the stored data and
 * format. The cache also records which resource index first declared each custom root type and
 * which index holds application resources. ToBinary and FromBinary carry all of this through one
 * versioned binary layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    public class ParserCache
    {
        /// <summary>
        /// Written first by ToBinary and compared by FromBinary, which rejects data carrying any
        /// other value.
        /// </summary>
        private const int Version = 7001;
        private List<string> _resourceNames;
        private List<IDotNetStream> _resourceCoreData;
        private List<SupportedFormats> _formats;
        /// <summary>
        /// -1 means no resource was added as the application resource; HasApplicationResources
        /// tests exactly this.
        /// </summary>
        private int _applicationIndex = -1;
        /// <summary>
        /// Key is Namespace.Name of a custom root type; value is the index of the first resource
        /// whose root had that type.
        /// </summary>
        private Dictionary<string, int> _typeMappings;

        public ParserCache()
        {
            _resourceCoreData = new List<IDotNetStream>();
            _resourceNames = new List<string>();
            _typeMappings = new Dictionary<string, int>();
            _formats = new List<SupportedFormats>();
        }

        public List<IDotNetStream> CoreData
        {
            get { return _resourceCoreData; }
        }

        public List<string> ResourceNames
        {
            get { return _resourceNames; }
        }

        public bool HasApplicationResources
        {
            get
            {
                return _applicationIndex != -1;
            }
        }

        public void AddResource(IDotNetStream data, SupportedFormats format, IBamlElement tree, string resourceName, bool isApplication)
        {
            _resourceNames.Add(resourceName);
            _resourceCoreData.Add(data);

            _formats.Add(format);
            // Count already includes the new entry, so Count - 1 is its index: adding the third
            // resource maps it to 2.
            MapTypes(tree, Count - 1);

            if (isApplication)
            {
                // If several resources are added as application resources, the last one added
                // wins.
                _applicationIndex = Count - 1;
            }
        }

        public int Count
        {
            get { return _resourceCoreData.Count; }
        }

        private IWpfParser GetParserForKey(int key)
        {
            // A new parser is built from the stored data on every call; none is cached.
            return ParserFactory.GetParser(_resourceCoreData[key], _formats[key]);
        }

        public IWpfParser GetParserForResourceName(string resourceName)
        {
            // With duplicate names the first match is used; an unknown name gives null instead of
            // throwing.
            int index = _resourceNames.IndexOf(resourceName);
            if (index == -1)
            {
                return null;
            }

            return GetParserForKey(index);
        }

        public IWpfParser GetParserForAppResources()
        {
            if (!HasApplicationResources)
            {
                return null;
            }

            return GetParserForKey(_applicationIndex);
        }

        private void MapTypes(IBamlElement element, int num)
        {
            ITypeDeclaration typeDecl = element.GetTypeDeclaration;
            // Only the given element's own type is checked, not its children; a type already
            // mapped keeps its earlier index.
            if (typeDecl != null && typeDecl.IsCustomType)
            {
                string fullTypeName = typeDecl.Namespace + "." + typeDecl.Name;
                if (!_typeMappings.ContainsKey(fullTypeName))
                {
                    _typeMappings.Add(fullTypeName, num);
                }
            }
        }

        #region Binary data helper methods

        /// <summary>
        /// Layout: Int32 version, Int32 count, then for each resource a length-prefixed name
        /// string, one format byte, an Int64 length and the raw bytes. Then come an Int32 mapping
        /// count with name and index pairs, a bool for application resources and, only when that
        /// bool is true, its Int32 index.
        /// </summary>
        public byte[] ToBinary()
        {
            MemoryStream dataStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(dataStream);

            writer.Write(ParserCache.Version);

            writer.Write(Count);

            for (int i = 0; i < Count; i++)
            {
                writer.Write(_resourceNames[i]);
                // The format enum is narrowed to one byte, and FromBinary casts that byte straight
                // back to SupportedFormats.
                writer.Write((byte)_formats[i]);

                IDotNetStream currentStream = _resourceCoreData[i];
                writer.Write(currentStream.Length);

                byte[] data = new byte[currentStream.Length];
                currentStream.Read(ref data, 0, data.Length);

                writer.Write(data);
            }
            writer.Write(_typeMappings.Count);
            foreach (KeyValuePair<string, int> pair in _typeMappings)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
            writer.Write(HasApplicationResources);
            if (HasApplicationResources)
            {
                writer.Write(_applicationIndex);
            }

            return dataStream.GetBuffer();
        }


        public static ParserCache FromBinary(byte[] data)
        {
            MemoryStream dataStream = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(dataStream);

            int version = reader.ReadInt32();
            if (version != ParserCache.Version)
            {
                throw new Exception("Version missmatch.");
            }

            ParserCache returnValue = new ParserCache();

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Fields are read in exactly the order ToBinary writes them, so any change to one
                // side must be mirrored in the other.
                returnValue._resourceNames.Add(reader.ReadString());
                returnValue._formats.Add((SupportedFormats)reader.ReadByte());

                long resourceLength = reader.ReadInt64();
                byte[] tempData = new byte[resourceLength];
                reader.Read(tempData, 0, (int)resourceLength);

                MemoryStream resourceStream = new MemoryStream(tempData);
                // Each resource gets its own buffer and MemoryStream, so restored entries share no
                // memory with the input array.
                returnValue._resourceCoreData.Add(new DotNetStream(resourceStream));
            }

            int mappingCount = reader.ReadInt32();
            for (int i = 0; i < mappingCount; i++)
            {
                // For data written by ToBinary the keys came from a dictionary, so they are unique
                // and Add meets no duplicates.
                returnValue._typeMappings.Add(reader.ReadString(), reader.ReadInt32());
            }

            if (reader.ReadBoolean())
            {
                // When the flag is false the index stays at -1 from the constructor.
                returnValue._applicationIndex = reader.ReadInt32();
            }

            return returnValue;
        }
        #endregion
    }
}

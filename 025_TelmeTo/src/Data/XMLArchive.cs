using System.Xml;

namespace TelmeTo.Data
{
    /// <summary>
    ///     Reads or writes IXMLSerialize objects as XML elements: attributes through SerializeAttributes,
    ///     child elements through SerializeData (and ReadXmlChildElement when reading).
    /// </summary>
    public class XMLArchive
    {
        private readonly XmlDocument _Document;
        private XmlElement _Element;
        private readonly bool _Storing;

        private XMLArchive(XmlDocument document, XmlElement element, bool storing)
        {
            _Document = document;
            _Element = element;
            _Storing = storing;
        }

        /// <summary>
        ///     Writes the object as the root element of a new file.
        /// </summary>
        public static void Save(string path, IXMLSerialize obj, string name)
        {
            Write(obj, name).Save(path);
        }

        /// <summary>
        ///     The object as the root element of a new document.
        /// </summary>
        public static XmlDocument Write(IXMLSerialize obj, string name)
        {
            var document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            new XMLArchive(document, null, true).WriteObject(obj, name);
            return document;
        }

        /// <summary>
        ///     Reads the object from the root element of the file.
        /// </summary>
        public static void Load(string path, IXMLSerialize obj)
        {
            var document = new XmlDocument();
            document.Load(path);
            new XMLArchive(document, document.DocumentElement, false).ReadObject(obj);
        }

        public bool IsStoring()
        {
            return _Storing;
        }

        public void WriteAttribute(string value, string name)
        {
            _Element.SetAttribute(name, value ?? "");
        }

        /// <summary>
        ///     Leaves data unchanged when the attribute is missing.
        /// </summary>
        public void ReadAttribute(ref string data, string name)
        {
            if (_Element.HasAttribute(name))
                data = _Element.GetAttribute(name);
        }

        /// <summary>
        ///     Writes the value, or reads it (the value given when the attribute is missing).
        /// </summary>
        public string SerializeAttributeR(string value, string name)
        {
            if (_Storing)
                WriteAttribute(value, name);
            else
                ReadAttribute(ref value, name);
            return value;
        }

        public bool SerializeAttributeR(bool value, string name)
        {
            return bool.Parse(SerializeAttributeR(value.ToString(), name));
        }

        public int SerializeAttributeR(int value, string name)
        {
            return int.Parse(SerializeAttributeR(value.ToString(), name));
        }

        public void WriteObject(IXMLSerialize obj, string name)
        {
            XmlElement parent = _Element;
            _Element = _Document.CreateElement(name);
            if (parent == null)
                _Document.AppendChild(_Element);
            else
                parent.AppendChild(_Element);
            obj.SerializeAttributes(this);
            obj.SerializeData(this);
            _Element = parent;
        }

        /// <summary>
        ///     Reads the object from the current element.
        /// </summary>
        public void ReadObject(IXMLSerialize obj)
        {
            obj.SerializeAttributes(this);
            obj.SerializeData(this);
        }

        /// <summary>
        ///     Hands each child element of the current one to the object.
        /// </summary>
        public void ReadChildElements(IXMLSerialize obj)
        {
            XmlElement parent = _Element;
            foreach (XmlNode node in parent.ChildNodes)
            {
                _Element = node as XmlElement;
                if (_Element != null)
                    obj.ReadXmlChildElement(_Element.Name, this);
            }
            _Element = parent;
        }
    }
}

/*
 * Holds one entry of the sent-fields setting: an identifier, a value type, a display header and a
 * flag for whether the field is sent. Constructors fill the entry from strings, from a PField or
 * from another entry, and most fall back to the identifier when the header is empty. Save writes a
 * SentFieldValue element with the identifier and type as attributes. Load fills only the header
 * and the sent flag from the child elements, so the identifier and type come from construction.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using DrameLio.Contracts;
using Garletor.LanguagePlatform.Core;
using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.Data
{
    /// <summary>
    /// Represents Sent Field on Fields Dialog
    /// </summary>
    public class SentFieldsFieldValue : ISentFieldsFieldValue
    {
        #region Constructors
        public SentFieldsFieldValue()
        {
            Field = null;
            ID = string.Empty;
            Type = PEFieldValueType.Unknown;
            Header = string.Empty;
            Sent = false;
        }

        /// <summary>
        /// The type string must match a PEFieldValueType name exactly; Enum.Parse here is
        /// case-sensitive and throws on an unknown name.
        /// </summary>
        public SentFieldsFieldValue(string id, string type)
        {
            Field = null;
            ID = id;
            Type = (PEFieldValueType)Enum.Parse(typeof(PEFieldValueType), type);
            Header = ID;
            Sent = false;
        }

        /// <summary>
        /// A null field gives an empty ID, the Unknown type and an empty header.
        /// </summary>
        public SentFieldsFieldValue(PField field, bool used)
        {
            Field = field;
            ID = field != null ? field.Name : string.Empty;
            Type = field != null ? field.ValueType : PEFieldValueType.Unknown;
            Header = ID;
            Sent = used;
        }

        /// <summary>
        /// Example: id "usc" with a null or empty header gets "usc" as its header.
        /// </summary>
        public SentFieldsFieldValue(string id, PEFieldValueType type, string header, bool used)
        {
            Field = null;
            ID = id;
            Type = type;
            Header = header;
            if (string.IsNullOrEmpty(Header))
                Header = ID;
            Sent = used;
        }

        public SentFieldsFieldValue(ISentFieldsFieldValue copy)
        {
            ID = copy.ID;
            Type = copy.Type;
            Header = copy.Header;
            if (string.IsNullOrEmpty(Header))
                Header = ID;
            
            Sent = copy.Sent;
        }
        #endregion

        #region Properties
        public PField Field { get; set; }
        public string ID { get; set; }
        public PEFieldValueType Type { get; set; }
        public string Header { get; set; }

        public bool Sent { get; set; }
        #endregion

        #region Compare
        /// <summary>
        /// Value equality over ID, Type, Header and Sent; Field is not compared.
        /// </summary>
        public static bool operator ==(SentFieldsFieldValue a, SentFieldsFieldValue b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((a is null) || (b is null))
                return false;
            return
                (a.ID == b.ID) &&
                (a.Type == b.Type) &&
                (a.Header == b.Header) &&
                (a.Sent == b.Sent);
        }

        public static bool operator !=(SentFieldsFieldValue a, SentFieldsFieldValue b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;
            var p = obj as SentFieldsFieldValue;
            if (p is null)
                return false;
            return
                (ID == p.ID) &&
                (Header == p.Header) &&
                (Sent == p.Sent);
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Reads until the closing SentFieldValue element. The ReadElementContentAs methods consume
        /// the whole element and leave the reader on the node after it.
        /// </summary>
        public bool Load(XmlTextReader xmlTextReader)
        {
            bool noError = true;

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                    switch (xmlTextReader.Name)
                    {
                        case "SentField":
                            // Accepts XML boolean text such as "true", "false", "1" or "0".
                            Sent = xmlTextReader.ReadElementContentAsBoolean();
                            break;
                        case "SentFieldHeader":
                            Header = xmlTextReader.ReadElementContentAsString();
                            break;
                        default:
                            break;
                    }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals("SentFieldValue"))
                    break;
            }
            return noError;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            bool noError = true;

            xmlTextWriter.WriteStartElement("SentFieldValue");
            xmlTextWriter.WriteAttributeString("name", ID);
            xmlTextWriter.WriteAttributeString("type", Enum.GetName(typeof(PEFieldValueType), Type));
            xmlTextWriter.WriteElementString("SentFieldHeader", Header);
            // Lowercased because bool.ToString gives "True", which XML boolean reading in Load
            // does not accept.
            xmlTextWriter.WriteElementString("SentField", Sent.ToString().ToLower());
            xmlTextWriter.WriteEndElement();
            return noError;
        }
        #endregion

        #region Clone
        /// <summary>
        /// Rebuilt through the four-value constructor, so an empty header again falls back to the
        /// ID.
        /// </summary>
        public object Clone()
        {
            return new SentFieldsFieldValue(ID, Type, Header, Sent);
        }
        #endregion
    }
}

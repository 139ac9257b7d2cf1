/*
 * Describes one field value to apply during an update: an ID naming the field, its value type, the
 * value text and, optionally, the PField it came from. Save writes a FieldValue element with the
 * ID and type name as attributes and the value as a child. Load reads only the Value child, so ID
 * and Type must already be set, for example through the constructor that takes the ID and type
 * name as strings.
 */
using System;
using System.Xml;
using DrameLio.Contracts;

namespace DrameLio.Data
{
    public class SetupUpdateFieldValue : ISetupUpdateFieldValue
    {
        public SetupUpdateFieldValue()
        {
            Field = null;
            ID = string.Empty;
            Type = PEFieldValueType.Unknown;
            Value = string.Empty;
        }

        public SetupUpdateFieldValue(string id, string type)
        {
            Field = null;
            ID = id;
            // Enum.Parse throws ArgumentException when type is not a PEFieldValueType name. That
            // name is the same form Save writes with Enum.GetName.
            Type = (PEFieldValueType)Enum.Parse(typeof(PEFieldValueType), type);
            Value = string.Empty;
        }

        public SetupUpdateFieldValue(PField field, string value)
        {
            Field = field;
            ID = ((Field != null) ? Field.Name : string.Empty);
            // Without a field, ID is empty and Type becomes the enum value 0.
            Type = (Field != null) ? (PEFieldValueType)Field.ValueType : 0;
            Value = value;
        }

        public SetupUpdateFieldValue(string id, PEFieldValueType type, string value)
        {
            Field = null;
            ID = id;
            Type = type;
            Value = value;
        }
        public SetupUpdateFieldValue(ISetupUpdateFieldValue copy)
        {
            // When a field is present, it is duplicated rather than shared.
            Field = copy.Field != null ? copy.Field.Duplicate() : null;
            ID = copy.ID;
            Type = copy.Type;
            Value = copy.Value;
        }

        /// <summary>
        /// Equality compares ID, Type and Value; Field is not considered.
        /// </summary>
        public static bool operator ==(SetupUpdateFieldValue a, SetupUpdateFieldValue b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            return a.ID == b.ID && a.Type == b.Type && a.Value == b.Value;
        }

        public static bool operator !=(SetupUpdateFieldValue a, SetupUpdateFieldValue b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Requires an identical runtime type and then compares ID and Value.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            var pos = obj as SetupUpdateFieldValue;
            if ((object)pos == null)
                return false;

            return ID == pos.ID && Value == pos.Value;
        }

        public PField Field { get; set; }

        public string ID { get; set; }

        public PEFieldValueType Type { get; set; }

        public string Value { get; set; }

        private PEFieldValueType GetFieldType(string type)
        {
            return (PEFieldValueType)Enum.Parse(typeof(PEFieldValueType), type);
        }

        public bool Load(XmlTextReader xmlTextReader)
        {
            bool result = true;

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "Value")
                {
                    // ReadElementContentAsString moves the reader past the closing Value tag. When
                    // Value is the last child, the reader then sits on the closing FieldValue tag,
                    // and the check below ends the loop.
                    Value = xmlTextReader.ReadElementContentAsString();
                }

                if ((xmlTextReader.NodeType == XmlNodeType.EndElement) && xmlTextReader.Name.Equals("FieldValue"))
                    break;
            }

            return result;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            bool result = true;

            xmlTextWriter.WriteStartElement("FieldValue");
            xmlTextWriter.WriteAttributeString("name", ID);
            xmlTextWriter.WriteAttributeString("type", Enum.GetName(typeof(PEFieldValueType), Type));
            xmlTextWriter.WriteElementString("Value", Value);
            xmlTextWriter.WriteEndElement();

            return result;
        }
        /// <summary>
        /// The clone carries ID, Type and Value, and its Field is left null.
        /// </summary>
        public object Clone()
        {
            return new SetupUpdateFieldValue(ID, Type, Value);
        }
    }
}

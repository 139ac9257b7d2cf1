using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.Data
{
    /// <summary>The fields a TM defines, found by name.</summary>
    public class PFieldDefinitions : List<PField>
    {
        public bool Contains(string name)
        {
            return Lookup(name) != null;
        }

        public PField Lookup(string name)
        {
            return Find(f => f.Name == name);
        }

        /// <summary>The user field of a TM's field definition (picklists with their items).</summary>
        public static PField FromDefinition(FieldDefinition definition)
        {
            PEFieldValueType type = (PEFieldValueType)definition.ValueType;
            if (type == PEFieldValueType.SinglePicklist || type == PEFieldValueType.MultiplePicklist)
            {
                PPicklistField field = new PPicklistField(definition.Name, type, PEFieldType.User);
                field.Picklist.AddRange(definition.PicklistItems.Select(i => new PPicklistItem(i.Name)));
                return field;
            }
            return new PField(definition.Name, type, PEFieldType.User);
        }
    }

    public class PPicklistItem
    {
        public PPicklistItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>A picklist field with the items to choose from.</summary>
    public class PPicklistField : PField
    {
        public PPicklistField(string name, PEFieldValueType valueType, PEFieldType fieldType)
            : base(name, valueType, fieldType)
        {
            Picklist = new List<PPicklistItem>();
        }

        public List<PPicklistItem> Picklist { get; private set; }

        public override PField Duplicate()
        {
            PPicklistField copy = new PPicklistField(Name, ValueType, FieldType);
            copy.Picklist.AddRange(Picklist.Select(i => new PPicklistItem(i.Name)));
            return copy;
        }

        /// <summary>Reads the items up to the end of the FieldValue element.</summary>
        public override void Load(XmlTextReader xmlTextReader)
        {
            if (xmlTextReader.IsEmptyElement)
                return;
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == PConstants.PickListItem)
                    Picklist.Add(new PPicklistItem(xmlTextReader.ReadElementContentAsString()));
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == PConstants.FieldValue)
                    break;
            }
        }

        public override void Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.FieldValue);
            xmlTextWriter.WriteAttributeString(PConstants.AttrName, Name);
            xmlTextWriter.WriteAttributeString(PConstants.AttrValueType, Enum.GetName(typeof(PEFieldValueType), ValueType));
            xmlTextWriter.WriteAttributeString(PConstants.AttrFieldType, Enum.GetName(typeof(PEFieldType), FieldType));
            xmlTextWriter.WriteStartElement(PConstants.PickListItems);
            foreach (PPicklistItem item in Picklist)
                xmlTextWriter.WriteElementString(PConstants.PickListItem, item.Name);
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndElement();
        }
    }
}

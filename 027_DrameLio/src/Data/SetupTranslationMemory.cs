using System;
using System.Collections.Generic;
using System.Xml;
using DrameLio.Contracts;

namespace DrameLio.Data
{
    /// <summary>
    /// One translation memory of a language pair: where it is, whether it is used for
    /// pre-translation, fuzzy matches, concordance and update, its penalty, fields and sent fields.
    /// </summary>
    public class SetupTranslationMemory : ISetupTranslationMemory
    {
        private bool _PreTranslation = true;
        private bool _FuzzyTranslation = true;
        private bool _Concordance = true;

        public SetupTranslationMemory(string id)
        {
            Id = id;
            Name = id;
            Uri = string.Empty;
            Enable = true;
            Fields = new PFieldDefinitions();
            SentFields = new SentFields();
            TMUser = new FileTMUser();
        }

        public SetupTranslationMemory(ISetupTranslationMemory copy)
            : this(copy.Id)
        {
            Name = copy.Name;
            Uri = copy.Uri;
            Type = copy.Type;
            Enable = copy.Enable;
            Update = copy.Update;
            Penalty = copy.Penalty;
            _PreTranslation = copy.IsForPreTranslation();
            _FuzzyTranslation = copy.IsForFuzzyTranslation();
            _Concordance = copy.IsForConcordance();
            foreach (PField field in copy.Fields)
                Fields.Add(field.Duplicate());
            if (copy.SentFields != null)
                SentFields = (ISentFields)copy.SentFields.Clone();
            if (copy.TMUser != null)
                TMUser = (FileTMUser)copy.TMUser.Clone();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Uri { get; set; }
        public TranslationMemoryType Type { get; set; }
        public bool Enable { get; set; }
        public bool Update { get; set; }
        public int Penalty { get; set; }
        public PFieldDefinitions Fields { get; private set; }
        public ISentFields SentFields { get; set; }
        public FileTMUser TMUser { get; set; }

        public bool IsForUpdate() { return Update; }
        public bool IsForPreTranslation() { return _PreTranslation; }
        public bool IsForFuzzyTranslation() { return _FuzzyTranslation; }
        public bool IsForConcordance() { return _Concordance; }
        public void SetPreTranslationFlag(bool on) { _PreTranslation = on; }
        public void SetFuzzyTranslationFlag(bool on) { _FuzzyTranslation = on; }
        public void SetConcordanceFlag(bool on) { _Concordance = on; }

        public bool Load(XmlTextReader xmlTextReader, int fileVersion)
        {
            string name = string.Empty;
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                {
                    name = xmlTextReader.Name;
                    switch (name)
                    {
                        case PConstants.FieldValue:
                            string fieldName = xmlTextReader.GetAttribute(PConstants.AttrName);
                            PEFieldValueType valueType = (PEFieldValueType)Enum.Parse(typeof(PEFieldValueType), xmlTextReader.GetAttribute(PConstants.AttrValueType));
                            PEFieldType fieldType = (PEFieldType)Enum.Parse(typeof(PEFieldType), xmlTextReader.GetAttribute(PConstants.AttrFieldType));
                            if (valueType == PEFieldValueType.SinglePicklist || valueType == PEFieldValueType.MultiplePicklist)
                            {
                                PPicklistField picklist = new PPicklistField(fieldName, valueType, fieldType);
                                picklist.Load(xmlTextReader);
                                Fields.Add(picklist);
                            }
                            else
                                Fields.Add(new PField(fieldName, valueType, fieldType));
                            break;
                        case PConstants.SentFieldOptions:
                            SentFields.Load(xmlTextReader);
                            break;
                        case PConstants.TMUser:
                            TMUser.Load(xmlTextReader, fileVersion);
                            break;
                    }
                }
                else if (xmlTextReader.NodeType == XmlNodeType.Text)
                {
                    string value = xmlTextReader.Value;
                    switch (name)
                    {
                        case "Name": Name = value; break;
                        case PConstants.TMType: Type = (TranslationMemoryType)Enum.Parse(typeof(TranslationMemoryType), value); break;
                        case PConstants.TMUri: Uri = value; break;
                        case PConstants.TMEnableOption: Enable = value == "1"; break;
                        case PConstants.TMUpdateOption: Update = value == "1"; break;
                        case PConstants.TMPenaltyOption: Penalty = int.Parse(value); break;
                        case PConstants.TMSearchOption:
                            int flags = int.Parse(value);
                            _PreTranslation = (flags & 1) != 0;
                            _FuzzyTranslation = (flags & 2) != 0;
                            _Concordance = (flags & 4) != 0;
                            break;
                    }
                }

                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals(PConstants.TranslationMemory))
                    break;
            }
            return true;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.TranslationMemory);
            xmlTextWriter.WriteAttributeString(PConstants.AttrName, Id);
            xmlTextWriter.WriteElementString("Name", Name);
            xmlTextWriter.WriteElementString(PConstants.TMType, Type.ToString());
            xmlTextWriter.WriteElementString(PConstants.TMUri, Uri);
            xmlTextWriter.WriteElementString(PConstants.TMEnableOption, Enable ? "1" : "0");
            xmlTextWriter.WriteElementString(PConstants.TMUpdateOption, Update ? "1" : "0");
            xmlTextWriter.WriteElementString(PConstants.TMPenaltyOption, Penalty.ToString());
            int flags = (_PreTranslation ? 1 : 0) | (_FuzzyTranslation ? 2 : 0) | (_Concordance ? 4 : 0);
            xmlTextWriter.WriteElementString(PConstants.TMSearchOption, flags.ToString());
            xmlTextWriter.WriteStartElement(PConstants.FieldValues);
            foreach (PField field in Fields)
                field.Save(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
            SentFields.Save(xmlTextWriter);
            TMUser.Save(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
            return true;
        }

        public object Clone()
        {
            return new SetupTranslationMemory(this);
        }
    }
}

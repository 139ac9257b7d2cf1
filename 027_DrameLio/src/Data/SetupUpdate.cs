using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DrameLio.Contracts;

namespace DrameLio.Data
{
    /// <summary>Update options of a language pair: the user written into stored units and the field values set on them.</summary>
    public class SetupUpdate : ISetupUpdate
    {
        private List<ISetupUpdateFieldValue> _FieldValues = new List<ISetupUpdateFieldValue>();

        public SetupUpdate()
        {
            UpdateUserType = PEUserType.PassoloUser;
            UpdateTMUri = string.Empty;
        }

        public static bool operator ==(SetupUpdate a, SetupUpdate b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((a is null) || (b is null) || a.UpdateUserType != b.UpdateUserType || a.UpdateTMUri != b.UpdateTMUri || a.GetFieldCount() != b.GetFieldCount())
                return false;
            for (int i = 0; i < a.GetFieldCount(); i++)
            {
                if (a.GetFieldValue(i).ID != b.GetFieldValue(i).ID || a.GetFieldValue(i).Value != b.GetFieldValue(i).Value)
                    return false;
            }
            return true;
        }

        public static bool operator !=(SetupUpdate a, SetupUpdate b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is SetupUpdate && this == (SetupUpdate)obj; }
        public override int GetHashCode() { return UpdateTMUri.GetHashCode(); }

        public PEUserType UpdateUserType { get; set; }
        public string UpdateTMUri { get; set; }

        public int GetFieldCount() { return _FieldValues.Count; }
        public ISetupUpdateFieldValue GetFieldValue(int index) { return _FieldValues[index]; }
        public void AddFieldValue(ISetupUpdateFieldValue fieldValue) { _FieldValues.Add(fieldValue); }
        public void ClearFieldValues() { _FieldValues.Clear(); }

        public IEnumerator<ISetupUpdateFieldValue> GetEnumerator() { return _FieldValues.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _FieldValues.GetEnumerator(); }

        public bool Load(XmlTextReader xmlTextReader)
        {
            string name = string.Empty;
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                {
                    name = xmlTextReader.Name;
                    if (name == PConstants.FieldValue)
                    {
                        ISetupUpdateFieldValue value = new SetupUpdateFieldValue(xmlTextReader.GetAttribute(PConstants.AttrName), xmlTextReader.GetAttribute(PConstants.AttrType));
                        value.Load(xmlTextReader);
                        _FieldValues.Add(value);
                    }
                }
                else if (xmlTextReader.NodeType == XmlNodeType.Text)
                {
                    if (name == PConstants.UpdateUser)
                        UpdateUserType = (PEUserType)int.Parse(xmlTextReader.Value);
                    else if (name == PConstants.TMUri)
                        UpdateTMUri = xmlTextReader.Value;
                }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals(PConstants.UpdateOptions))
                    break;
            }
            return true;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.UpdateOptions);
            xmlTextWriter.WriteElementString(PConstants.UpdateUser, ((int)UpdateUserType).ToString());
            xmlTextWriter.WriteElementString(PConstants.TMUri, UpdateTMUri);
            xmlTextWriter.WriteStartElement(PConstants.FieldValues);
            foreach (ISetupUpdateFieldValue value in _FieldValues)
                value.Save(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndElement();
            return true;
        }

        public object Clone()
        {
            SetupUpdate copy = new SetupUpdate();
            copy.UpdateUserType = UpdateUserType;
            copy.UpdateTMUri = UpdateTMUri;
            foreach (ISetupUpdateFieldValue value in _FieldValues)
                copy.AddFieldValue((ISetupUpdateFieldValue)value.Clone());
            return copy;
        }
    }
}

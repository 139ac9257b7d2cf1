using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DrameLio.Contracts;

namespace DrameLio.Data
{
    /// <summary>The TM fields whose values are sent with each match, in display order.</summary>
    public class SentFields : ISentFields
    {
        private List<ISentFieldsFieldValue> _FieldValues = new List<ISentFieldsFieldValue>();

        public void AddFieldValue(ISentFieldsFieldValue fieldValue) { _FieldValues.Add(fieldValue); }
        public int GetFieldCount() { return _FieldValues.Count; }
        public ISentFieldsFieldValue GetFieldValue(int index) { return _FieldValues[index]; }
        public ISentFieldsFieldValue GetFieldValue(string id) { return _FieldValues.Find(f => f.ID == id); }
        public void ClearFieldValues() { _FieldValues.Clear(); }

        public void MoveUpDown(int index, bool up)
        {
            int other = up ? index - 1 : index + 1;
            if (index < 0 || index >= _FieldValues.Count || other < 0 || other >= _FieldValues.Count)
                return;
            ISentFieldsFieldValue item = _FieldValues[index];
            _FieldValues[index] = _FieldValues[other];
            _FieldValues[other] = item;
        }

        public bool IsSent(string id)
        {
            ISentFieldsFieldValue value = GetFieldValue(id);
            return value != null && value.Sent;
        }

        public IEnumerator<ISentFieldsFieldValue> GetEnumerator() { return _FieldValues.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _FieldValues.GetEnumerator(); }

        public bool Load(XmlTextReader xmlTextReader)
        {
            if (xmlTextReader.IsEmptyElement)
                return true;
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == PConstants.SentFieldValue)
                {
                    ISentFieldsFieldValue value = new SentFieldsFieldValue(xmlTextReader.GetAttribute(PConstants.AttrName), xmlTextReader.GetAttribute(PConstants.AttrType));
                    value.Load(xmlTextReader);
                    _FieldValues.Add(value);
                }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals(PConstants.SentFieldOptions))
                    break;
            }
            return true;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.SentFieldOptions);
            foreach (ISentFieldsFieldValue value in _FieldValues)
                value.Save(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
            return true;
        }

        public object Clone()
        {
            SentFields copy = new SentFields();
            foreach (ISentFieldsFieldValue value in _FieldValues)
                copy.AddFieldValue((ISentFieldsFieldValue)value.Clone());
            return copy;
        }
    }
}

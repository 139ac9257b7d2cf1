/*
 * Models filter conditions and the ordered lists that hold conditions and filter penalties, with
 * value comparison, XML reading and writing, and copying. A SetupFilterCondition pairs a PField
 * with an operator, a value, a negation flag and an And/Or link. It can render itself as display
 * text and read or write one FilterCondition element. SetupFilterConditions and
 * SetupFilterPenalties compare item by item and clone item by item. They load by creating one new
 * item per child start element until their own closing element, and they save by asking each item
 * to write itself. Each reader starts on the element it consumes, since its loop first reads past
 * that start tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DrameLio.Contracts;
using Garletor.LanguagePlatform.Core;
using Garletor.LanguagePlatform.TranslationMemory;
using DrameLio.Resources;
using DrameLio.Forms;

namespace DrameLio.Data
{
    /// <summary>
    /// Represents Filter Condition
    /// </summary>
    public class SetupFilterCondition : ISetupFilterCondition
    {
        /// <summary>
        /// Defaults give an unnegated Equal test with an empty value, joined by And. Field stays
        /// null until it is set or loaded, and the text and Save methods dereference Field, so a
        /// Field must be present before they are used.
        /// </summary>
        public SetupFilterCondition()
        {
            NotValue = false;
            Field = null;
            Operator = PEOperator.Equal;
            Value = string.Empty;
            AndOr = PELOperator.And;
        }
        #region Compare
        /// <summary>
        /// Value comparison over all five properties. ReferenceEquals first makes two nulls, or the
        /// same instance, equal; after that, a null on only one side gives false.
        /// </summary>
        public static bool operator ==(SetupFilterCondition a, SetupFilterCondition b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((a is null) || (b is null))
                return false;
            return
                (a.NotValue == b.NotValue) &&
                (a.Field == b.Field) &&
                (a.Operator == b.Operator) &&
                (a.Value == b.Value) &&
                (a.AndOr == b.AndOr);
        }

        public static bool operator !=(SetupFilterCondition a, SetupFilterCondition b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Requires the exact same runtime type, so an instance of a derived class never equals a
        /// base instance, even with equal properties.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;
            var p = obj as SetupFilterCondition;
            if (p is null)
                return false;
            return
                (NotValue == p.NotValue) &&
                (Field == p.Field) &&
                (Operator == p.Operator) &&
                (Value == p.Value) &&
                (AndOr == p.AndOr);
        }
        #endregion

        #region Properties
        public bool NotValue { get; set; }
        public PField Field { get; set; }
        public PEOperator Operator { get; set; }
        public string Value { get; set; }
        public PELOperator AndOr { get; set; }
        #endregion

        #region Prepare Filter Condition
        /// <summary>
        /// Maps the field's short internal name to its localized label; for example "usc" gives the
        /// usage-count text. Any name not listed, such as a custom field, is shown as the raw name.
        /// </summary>
        public string PrepareFilterFieldText()
        {
            string str = string.Empty;

            switch (this.Field.Name)
            {
                case "chd":
                    str += TSStringTable.STR_FILTER_LAST_MODIFIED_ON;
                    break;
                case "chu":
                    str += TSStringTable.STR_FILTER_LAST_MODIFIED_BY;
                    break;
                case "usd":
                    str += TSStringTable.STR_FILTER_LAST_USED_ON;
                    break;
                case "usu":
                    str += TSStringTable.STR_FILTER_LAST_USED_BY;
                    break;
                case "usc":
                    str += TSStringTable.STR_FILTER_USAGE_COUNT;
                    break;
                case "crd":
                    str += TSStringTable.STR_FILTER_CREATED_ON;
                    break;
                case "cru":
                    str += TSStringTable.STR_FILTER_CREATED_BY;
                    break;
                case "src":
                    str += TSStringTable.STR_FILTER_SOURCE_SEGMENT;
                    break;
                case "trg":
                    str += TSStringTable.STR_FILTER_TARGET_SEGMENT;
                    break;
                case "sourceplainlength":
                    str += TSStringTable.STR_FILTER_SOURCE_SEGMENT_LEN;
                    break;
                case "targetplainlength":
                    str += TSStringTable.STR_FILTER_TARGET_SEGMENT_LEN;
                    break;
                case "sourcetagcount":
                    str += TSStringTable.STR_FILTER_TAG_SOURCE_SEGMENT;
                    break;
                case "targettagcount":
                    str += TSStringTable.STR_FILTER_TAG_TARGET_SEGMENT;
                    break;
                default:
                    str += this.Field.Name;
                    break;
            }

            return str;
        }

        /// <summary>
        /// Returns the localized operator word; an operator value outside the eight cases leaves
        /// the result empty.
        /// </summary>
        public string PrepareFilterOperatorText()
        {
            string str = string.Empty;

            switch (this.Operator)
            {
                case PEOperator.Equal:
                    str += TSStringTable.STR_FILTER_EQUAL;
                    break;
                case PEOperator.NotEqual:
                    str += TSStringTable.STR_FILTER_NOT_EQUAL;
                    break;
                case PEOperator.Greater:
                    str += TSStringTable.STR_FILTER_GREATER;
                    break;
                case PEOperator.GreaterEqual:
                    str += TSStringTable.STR_FILTER_GREATER_EQUAL;
                    break;
                case PEOperator.Smaller:
                    str += TSStringTable.STR_FILTER_SMALLER;
                    break;
                case PEOperator.SmallerEqual:
                    str += TSStringTable.STR_FILTER_SMALLER_EQUAL;
                    break;
                case PEOperator.Matches:
                    str += TSStringTable.STR_FILTER_MATCHES;
                    break;
                case PEOperator.Contains:
                    str += TSStringTable.STR_FILTER_CONTAINS;
                    break;
            }

            return str;
        }

        /// <summary>
        /// Builds a symbolic line: the field label, the operator symbol with spaces around it, then
        /// the value in double quotes. Example: field "usc", Greater and value 5 give the
        /// usage-count label followed by  &gt; "5". NotValue and AndOr are not part of this text,
        /// and quotes inside the value are not escaped.
        /// </summary>
        public string PrepareFilterCondition()
        {
            string str = PrepareFilterFieldText();

            switch (this.Operator)
            {
                case PEOperator.Equal:
                    str += " = ";
                    break;
                case PEOperator.NotEqual:
                    str += " != ";
                    break;
                case PEOperator.Greater:
                    str += " > ";
                    break;
                case PEOperator.GreaterEqual:
                    str += " >= ";
                    break;
                case PEOperator.Smaller:
                    str += " < ";
                    break;
                case PEOperator.SmallerEqual:
                    str += " <= ";
                    break;
                case PEOperator.Matches:
                    str += " MATCHES ";
                    break;
                case PEOperator.Contains:
                    str += " CONTAINS ";
                    break;
            }

            str += "\"" + this.Value + "\"";

            return str;
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Reads forward from the FilterCondition start until its closing tag. The last element
        /// name seen decides which property a following text node fills, so each value must be
        /// plain text directly inside its element.
        /// </summary>
        public bool Load(XmlTextReader xmlTextReader)
        {
            bool noError = true;
            string name = string.Empty;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        name = xmlTextReader.Name;
                        // FieldValue carries the field as attributes. A missing or unparsable
                        // valuetype or fieldtype is caught: Field keeps its previous value, the
                        // method will return false, and reading carries on.
                        if (name.Equals("FieldValue"))
                        {
                            try
                            {
                                string fieldName = xmlTextReader.GetAttribute("name");
                                string fieldValueTypeStr = xmlTextReader.GetAttribute("valuetype");
                                string fieldTypeStr = xmlTextReader.GetAttribute("fieldtype");
                                // These two enum names are matched ignoring case.
                                PEFieldValueType valueType = (PEFieldValueType)Enum.Parse(typeof(PEFieldValueType), fieldValueTypeStr, true);
                                PEFieldType type = (PEFieldType)Enum.Parse(typeof(PEFieldType), fieldTypeStr, true);
                                this.Field = new PField(fieldName, valueType, type);
                            }
                            catch (Exception)
                            {
                                noError = false;
                            }
                        }
                        break;
                    case XmlNodeType.Text:
                        switch (name)
                        {
                            case "NotValue":
                                // Only the text "1" means true; "0", "true" or any other text
                                // reads as false.
                                NotValue = (xmlTextReader.Value == "1") ? true : false;
                                break;
                            case "Operator":
                                // Operator and AndOr names are matched case-sensitively outside
                                // the try block, so an unknown name throws out of Load.
                                Operator = (PEOperator)Enum.Parse(typeof(PEOperator), xmlTextReader.Value);
                                break;
                            case "Value":
                                // An empty Value element produces no text node, so Value keeps its
                                // previous content, which is an empty string on a new instance.
                                this.Value = xmlTextReader.Value;
                                break;
                            case "AndOr":
                                this.AndOr = (PELOperator)Enum.Parse(typeof(PELOperator), xmlTextReader.Value);
                                break;
                        }
                        break;
                    default:
                        break;
                }
                // Stops on the closing FilterCondition, so the caller's loop resumes at the next
                // sibling.
                if (xmlTextReader.NodeType == XmlNodeType.EndElement &&
                        xmlTextReader.Name.Equals("FilterCondition"))
                    break;
            }
            return noError;
        }

        /// <summary>
        /// Writes one FilterCondition element with children in the order NotValue, the field
        /// (through PField.Save), Operator, Value, AndOr. Enum names are written exactly as
        /// declared, which matches Load's case-sensitive parse. Returns true in every case.
        /// </summary>
        public bool Save(XmlTextWriter xmlTextWriter)
        {
            bool noError = true;

            xmlTextWriter.WriteStartElement("FilterCondition");
            xmlTextWriter.WriteElementString("NotValue", (NotValue ? "1" : "0"));
            this.Field.Save(xmlTextWriter);
            xmlTextWriter.WriteElementString("Operator", Enum.GetName(typeof(PEOperator), Operator));
            xmlTextWriter.WriteElementString("Value", this.Value);
            xmlTextWriter.WriteElementString("AndOr", Enum.GetName(typeof(PELOperator), AndOr));
            xmlTextWriter.WriteEndElement();

            return noError;
        }
        #endregion

        #region Clone
        /// <summary>
        /// Copies the value properties directly. Field goes through Duplicate when it is set and
        /// stays null otherwise.
        /// </summary>
        public object Clone()
        {
            SetupFilterCondition copy = new SetupFilterCondition();

            copy.NotValue = NotValue;
            if (Field != null)
                copy.Field = Field.Duplicate();
            copy.Operator = Operator;
            copy.Value = this.Value.Clone() as string;
            copy.AndOr = AndOr;
            return copy;
        }
        #endregion
    }

    /// <summary>
    /// Ordered, cloneable list of conditions, stored as a sequence of FilterCondition elements.
    /// </summary>
    public class SetupFilterConditions : List<ISetupFilterCondition>, ICloneable
    {
        #region Comparison
        /// <summary>
        /// Equal when both lists have the same count and the conditions match position by position
        /// under the condition's == operator. The same conditions in a different order therefore
        /// compare unequal. Two empty lists are equal.
        /// </summary>
        public static bool operator ==(SetupFilterConditions a, SetupFilterConditions b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((a is null) || (b is null))
                return false;
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; i++)
            {
                var pa = a[i] as SetupFilterCondition;
                var pb = b[i] as SetupFilterCondition;
                if (pa != pb)
                    return false;
            }
            return true;
        }

        public static bool operator !=(SetupFilterConditions a, SetupFilterConditions b)
        {
            return !(a == b);
        }
        /// <summary>
        /// Delegates to == after requiring the exact same runtime type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;
            var p = obj as SetupFilterConditions;
            if (p is null)
                return false;
            return this == p;
        }
        #endregion
        #region Load/Save
        /// <summary>
        /// Reads until the closing FilterConditions element and appends one new condition for each
        /// FilterCondition start. Each condition reads its own element up to its closing tag, so
        /// this loop then continues with the next sibling.
        /// </summary>
        public bool Load(XmlTextReader xmlTextReader)
        {
            bool noError = true;
            string name = string.Empty;

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                {
                    name = xmlTextReader.Name;
                    if (name.Equals("FilterCondition"))
                    {
                        ISetupFilterCondition filterCondition = new SetupFilterCondition();
                        filterCondition.Load(xmlTextReader);
                        this.Add(filterCondition);
                    }
                }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement &&
                        xmlTextReader.Name.Equals("FilterConditions"))
                    break;
            }
            return noError;
        }

        /// <summary>
        /// Writes only the items, each as its own FilterCondition element, with no enclosing
        /// element; an empty list writes nothing.
        /// </summary>
        public bool Save(XmlTextWriter xmlTextWriter)
        {
            bool noError = true;

            foreach (ISetupFilterCondition filterCondition in this)
                filterCondition.Save(xmlTextWriter);
            return noError;
        }
        #endregion
        #region Clone
        /// <summary>
        /// Each item is cloned through its own Clone, so replacing items in the copy, or setting
        /// their properties, leaves this list's items untouched.
        /// </summary>
        public object Clone()
        {
            SetupFilterConditions copy = new SetupFilterConditions();

            foreach (ISetupFilterCondition filterCondition in this)
                copy.Add((ISetupFilterCondition)filterCondition.Clone());
            return copy;
        }
        #endregion
    }

    /// <summary>
    /// Ordered list of filter penalties, handled like the condition list but through the items' own
    /// ISetupFilterPenalty Load, Save and Clone.
    /// </summary>
    public class SetupFilterPenalties : List<ISetupFilterPenalty>, ICloneable
    {
        #region Comparison
        /// <summary>
        /// Two nulls, or the same instance, are equal; a null on one side only is not, and
        /// differing counts end the comparison before any item is checked.
        /// </summary>
        public static bool operator ==(SetupFilterPenalties a, SetupFilterPenalties b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((a is null) || (b is null))
                return false;
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; i++)
            {
                // Items are compared with their own Equals, so two lists built from separate but
                // identical penalties compare equal.
                if (!object.Equals(a[i], b[i]))
                    return false;
            }
            return true;
        }

        public static bool operator !=(SetupFilterPenalties a, SetupFilterPenalties b)
        {
            return !(a == b);
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;
            var p = obj as SetupFilterPenalties;
            if (p is null)
                return false;
            return this == p;
        }
        #endregion
        #region Load/Save
        /// <summary>
        /// Same reading pattern as the condition list: a new SetupFilterPenalty for each
        /// FilterPenalty start, stopping at the closing FilterPenalties element.
        /// </summary>
        public bool Load(XmlTextReader xmlTextReader)
        {
            bool noError = true;
            string name = string.Empty;

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                {
                    name = xmlTextReader.Name;
                    if (name.Equals("FilterPenalty"))
                    {
                        ISetupFilterPenalty filterPenalty = new SetupFilterPenalty();
                        filterPenalty.Load(xmlTextReader);
                        this.Add(filterPenalty);
                    }
                }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement &&
                        xmlTextReader.Name.Equals("FilterPenalties"))
                    break;
            }
            return noError;
        }

        /// <summary>
        /// Writes each penalty as its own element with no enclosing element; an empty list writes
        /// nothing.
        /// </summary>
        public bool Save(XmlTextWriter xmlTextWriter)
        {
            bool noError = true;

            foreach (ISetupFilterPenalty filterPenalty in this)
                filterPenalty.Save(xmlTextWriter);
            return noError;
        }
        #endregion
        #region Clone
        /// <summary>
        /// Copies the list item by item through each penalty's Clone.
        /// </summary>
        public object Clone()
        {
            SetupFilterPenalties copy = new SetupFilterPenalties();

            foreach (ISetupFilterPenalty filterPenalty in this)
                copy.Add((ISetupFilterPenalty)filterPenalty.Clone());
            return copy;
        }
        #endregion
    }
}

/*
 * Describes a field by name, value type and field type, compares fields by those three members,
 * and writes them out as a FieldValue element. The properties are set only by constructors, so
 * callers cannot change them afterwards. The parameterless constructor gives an empty name, the
 * Unknown value type and the System field type, and the copy constructor backs Duplicate.
 */
using System;
using System.Xml;

namespace DrameLio.Data
{
    public class PField
    {
        #region constructors

        public PField()
        {
            this.Name = string.Empty;
            this.ValueType = PEFieldValueType.Unknown;
            this.FieldType = PEFieldType.System;
        }

        /// <summary>
        /// Copies the three members from other, and a null argument throws NullReferenceException.
        /// </summary>
        public PField(PField other)
        {
            this.Name = other.Name;
            this.ValueType = other.ValueType;
            this.FieldType = other.FieldType;
        }

        public PField(string name, PEFieldValueType valueType)
        {
            this.Name = name;
            this.ValueType = valueType;
            this.FieldType = PEFieldType.System;
        }

        public PField(string name, PEFieldValueType valueType, PEFieldType fieldType)
        {
            this.Name = name;
            this.ValueType = valueType;
            this.FieldType = fieldType;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Field name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Field value type
        /// </summary>
        public PEFieldValueType ValueType { get; private set; }

        /// <summary>
        /// Field type (System or User)
        /// </summary>
        public PEFieldType FieldType { get; private set; }

        #endregion

        #region public methods

        /// <summary>
        /// Returns true first when both references are the same, which also covers both being null.
        /// The object casts keep the null checks from calling this operator again. Otherwise the
        /// two are equal when name, value type and field type all match, whatever their runtime
        /// types.
        /// </summary>
        public static bool operator == (PField a, PField b)
        {
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.Name == b.Name && a.ValueType == b.ValueType && a.FieldType == b.FieldType;
        }

        public static bool operator != (PField a, PField b)
        {
            return !(a == b);
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            // Unlike ==, Equals also demands the exact same runtime type, so two objects of
            // different derived types with equal members are unequal here.
            if (this.GetType() != obj.GetType())
                return false;

            PField otherObj = obj as PField;
            if (otherObj == null)
            {
                return false;
            }
            return this.Name == otherObj.Name && this.ValueType == otherObj.ValueType && this.FieldType == otherObj.FieldType;
        }

        /// <summary>
        /// Virtual so derived types can return copies of their own type; here the copy is made by
        /// the copy constructor.
        /// </summary>
        public virtual PField Duplicate()
        {
            return new PField(this);
        }

        /// <summary>
        /// Load the data object from XML
        /// </summary>
        public virtual void Load(XmlTextReader xmlTextReader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Save the data object into XML
        /// </summary>
        public virtual void Save(XmlTextWriter xmlTextWriter)
        {
            // Writes an empty FieldValue element whose attributes hold the name and the enum
            // member names, e.g. name="Client" valuetype="SingleString" fieldtype="System".
            xmlTextWriter.WriteStartElement("FieldValue");
            xmlTextWriter.WriteAttributeString("name", Name);
            xmlTextWriter.WriteAttributeString("valuetype", Enum.GetName(typeof(PEFieldValueType), ValueType));
            xmlTextWriter.WriteAttributeString("fieldtype", Enum.GetName(typeof(PEFieldType), FieldType));
            xmlTextWriter.WriteEndElement();
        }

        #endregion
    }
}

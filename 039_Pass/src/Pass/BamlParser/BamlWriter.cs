/*
 * Defines record classes for several BAML record kinds, plus a stream writer and a position-keyed
 * lookup table. Records report their BamlRecordType. Most decode their payload in LoadRecordData
 * from an IDotNetBinaryReader and re-encode the same fields, in the same order, in WriteRecordData
 * to a BamlBinaryWriter. Fixed-size records also report RecordSize as the sum of their field
 * widths: two bytes per short and one per flag byte. BamlWriter hands every record one shared
 * BamlBinaryWriter, and LookupTable maps stream positions to loaded objects while remembering the
 * last list fetched from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Pass.BamlParser
{
    /// <summary>
    /// Holds a property value stored through a serializer type id. The payload is an attribute id,
    /// then a short whose 0x4000 bit flags a named value member, then a value whose encoding
    /// depends on the remaining id.
    /// </summary>
    internal class BamlRecordPropertyCustom : BamlRecordVariableSize
    {
        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.PropertyCustom;
            }
        }

        public Int16 AttributeId
        {
            set;
            get;
        }

        /// <summary>
        /// Set from bit 0x4000 of the serializer short on load. On write of id 137 the bit is
        /// derived from ValueMemberName instead, so this property is not consulted there.
        /// </summary>
        public Boolean IsValueTypeId
        {
            set;
            get;
        }

        public Int16 SerializerTypeId
        {
            set;
            get;
        }

        /// <summary>
        /// Holds the decoded payload after a load. At write time its inner object, taken through
        /// GetInnerObject, is formatted as text and re-encoded.
        /// </summary>
        public object Value
        {
            set;
            get;
        }

        /// <summary>
        /// Overwritten with the runtime type of the inner value whenever that value is non-null at
        /// write time. It chooses between the enum and bool encodings.
        /// </summary>
        public Type ValueType
        {
            set;
            get;
        }

        /// <summary>
        /// Used only with serializer id 137, where it follows ValueId when the 0x4000 flag is
        /// present.
        /// </summary>
        public string ValueMemberName
        {
            set;
            get;
        }

        /// <summary>
        /// Used only with serializer id 137, where the value is stored as this short.
        /// </summary>
        public Int16 ValueId
        {
            set;
            get;
        }
        /// <summary>
        /// Delegates text-to-binary encoding to a framework serializer found by class name and
        /// returns that serializer's success flag.
        /// </summary>
        bool ConvertToCustomBinary(string serializer, BinaryWriter writer, string value)
        {
            // GetPresentationFrameworkType resolves the class under System.Windows.Markup. For
            // example, XamlBrushSerializer becomes System.Windows.Markup.XamlBrushSerializer.
            Type type = DotNetCoreSupport.Common.DotNetCoreFrameworkCommon.GetPresentationFrameworkType("System.Windows.Markup." + serializer);
            // Passing true lets Activator use a non-public parameterless constructor.
            object serializerInst = Activator.CreateInstance(type, true);
            // The serializer writes its binary form straight into writer, and its bool result is
            // returned unchanged.
            return (bool)type.GetMethod("ConvertStringToCustomBinary", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Invoke(serializerInst, new object[] { writer, value });
        }
        /// <summary>
        /// Reads the attribute id, then the flagged serializer id, then a value whose layout the
        /// switch picks from that id.
        /// </summary>
        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this.AttributeId = reader.ReadInt16();
            Int16 tmp = reader.ReadInt16();
            // For example, a raw short of 0x4089 sets IsValueTypeId and leaves the id 0x0089,
            // which is 137.
            IsValueTypeId = (tmp & 0x4000) == 0x4000;
            if (IsValueTypeId)
            {
                // Clearing the flag leaves the bare id, so the switch sees 137 rather than 0x4089.
                tmp &= ~0x4000;
            }
            this.SerializerTypeId = tmp;
            switch(SerializerTypeId)
            {
                case 46:
                    // One byte is read; only the value 1 reads as true, and any other byte reads
                    // as false.
                    byte b = reader.ReadByte();
                    Value = b == 1;
                    break;
                case 137:
                    // A short id is read, followed by a string only when the 0x4000 flag was set,
                    // mirroring the 137 branch of WriteRecordData.
                    this.ValueId = reader.ReadInt16();
                    if(IsValueTypeId)
                        this.ValueMemberName = reader.ReadString();
                    break;
                case 195:
                    {
                        uint offset;
                        if (this.Value == null)
                        {
                            offset = reader.ReadUInt32();
                        }
                        else
                        {
                            offset = (System.UInt32)Value;
                        }
                        DotNetCoreSupport.Common.DotNetLog.Check("TODO# LoadRecordData");
                    }
                    break;
                default:
                    // Every other id goes to the reader's DeserializeBamlData, which stores its
                    // result in Value and reports success through the ref flag. A false flag is
                    // logged through DotNetLog.Fail together with the id.
                    if (!Deserialize(reader, this.SerializerTypeId))
                    {
                        DotNetCoreSupport.Common.DotNetLog.Fail(null, "BamlRecordPropertyCustom cannot deserialize " + SerializerTypeId);
                    }
                    break;
            }
        }

        private bool Deserialize(DotNetCoreSupport.Common.IDotNetBinaryReader reader, Int16 _serializerTypeId)
        {
            // Starts as true; whatever DeserializeBamlData leaves in it is returned to
            // LoadRecordData.
            bool result = true;
            Value = reader.DeserializeBamlData(_serializerTypeId, ref result);
            return result;
        }

        /// <summary>
        /// Writes the attribute id and serializer id, then re-encodes the value from its text form
        /// by serializer id or by value type.
        /// </summary>
        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            // The en-US culture fixes number formatting, so the text passed to the parsers below
            // does not depend on the machine culture; for example, 1.5 stays "1.5" rather than
            // "1,5".
            System.Globalization.CultureInfo enUs = new System.Globalization.CultureInfo("en-us");
            writer.Seek(0, SeekOrigin.Current);
            writer.Write(this.AttributeId);
            
            
            // Value is unwrapped before its type and text are taken; a null inner object leaves
            // ValueType as it was.
            object innerVal = DotNetCoreSupport.Common.DotNetCoreFrameworkCommon.GetInnerObject(Value);
            if (innerVal != null)
                ValueType = innerVal.GetType();
            // Id 137 is written back as LoadRecordData reads it: the flag bit is set when a member
            // name exists (137 | 0x4000 = 0x4089), then ValueId and the name follow, and nothing
            // else is written.
            if(SerializerTypeId == 137)
            {
                if(ValueMemberName != null)
                    writer.Write((Int16)(SerializerTypeId | 0x4000));
                else
                    writer.Write(SerializerTypeId);
                writer.Write(ValueId);
                if(ValueMemberName != null)
                    writer.Write(ValueMemberName);
                return;
            }
            // A null inner value formats as an empty string.
            string text = string.Format(enUs, "{0}", innerVal);
            // Unlike the 137 branch, this id goes out without the 0x4000 bit.
            writer.Write(this.SerializerTypeId);

            // Records whether value bytes followed the id.
            bool reallyWrited = false;

            // Flag-enum text such as "A, B" is split on commas. Each trimmed name is looked up
            // case-insensitively as a public static field, and the raw constant values are summed;
            // with A = 1 and B = 4, the written uint is 5.
            if (ValueType != null && ValueType.IsEnum)
            {
                UInt32 x = 0;
                string[] tt = text.Split(new char[] { ',' });
                foreach(string t in tt)
                {
                    var field =  ValueType.GetField(t.Trim(), (System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase));
                    if(field != null)
                    {
                        var val = field.GetRawConstantValue();
                        x += Convert.ToUInt32(val);
                        reallyWrited = true;
                    }
                    else
                    {
                        // One unresolved name stops the loop and leaves no value bytes after the
                        // id.
                        reallyWrited = false;
                        break;
                    }
                }
                if (reallyWrited)
                {
                    // The sum is written as a four-byte unsigned value only when every name
                    // resolved.
                    writer.Write(x);
                }
                
            }
            else if(ValueType == typeof(bool))
            {
                // Booleans go out as one byte, 1 for true and 0 for false, matching the single
                // byte that case 46 reads back. For example, the text "True" converts through the
                // bool TypeConverter to true and then to byte 1.
                var converter = TypeDescriptor.GetConverter(typeof(bool));
                object boolObj = converter.ConvertFromString(text);
                writer.Write(Convert.ToByte(Convert.ChangeType(boolObj, typeof(Byte), enUs)));
                reallyWrited = true;
            }
            else if(this.SerializerTypeId == 744)
            {
                // Ids 744 to 748 and 752 each pick a framework serializer class by name, which
                // parses the text and writes its own binary form. Any other id with a value that
                // is neither enum nor bool writes nothing after the id.
                reallyWrited = ConvertToCustomBinary("XamlBrushSerializer", writer, text);
            }
            else if(this.SerializerTypeId == 747)
            {
                reallyWrited = ConvertToCustomBinary("XamlPoint3DCollectionSerializer", writer, text);
            }
            else if(this.SerializerTypeId == 752)
            {
                reallyWrited = ConvertToCustomBinary("XamlVector3DCollectionSerializer", writer, text);
            }
            else if(this.SerializerTypeId == 748)
            {
                reallyWrited = ConvertToCustomBinary("XamlPointCollectionSerializer", writer, text);
            }
            else if(this.SerializerTypeId == 745)
            {
                reallyWrited = ConvertToCustomBinary("XamlInt32CollectionSerializer", writer, text);
            }
            else if(this.SerializerTypeId == 746)
            {
                reallyWrited = ConvertToCustomBinary("XamlPathDataSerializer", writer, text);
            }
        }

      
    }

    /// <summary>
    /// Marks the end of a dictionary-valued property. Only the record type is overridden, so its
    /// payload handling comes from BamlRecord.
    /// </summary>
    internal class BamlRecordPropertyIDictionaryEnd : BamlRecord
    {
        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.PropertyDictionaryEnd;
            }
        }
    }

    /// <summary>
    /// Opens a dictionary-valued property. Its payload is the two-byte attribute id alone, which is
    /// why RecordSize is 2.
    /// </summary>
    internal class BamlRecordPropertyIDictionaryStart : BamlRecord
    {
        private short _attributeId;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.PropertyDictionaryStart;
            }
        }

        public override int RecordSize
        {
            get
            {
                return 2;
            }
        }

        public short AttributeId
        {
            get
            {
                return this._attributeId;
            }
            set
            {
                this._attributeId = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._attributeId = reader.ReadInt16();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._attributeId);
        }
    }

    /// <summary>
    /// Marks the end of a list-valued property. Only the record type is overridden.
    /// </summary>
    internal class BamlRecordPropertyIListEnd : BamlRecord
    {
        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.PropertyListEnd;
            }
        }
    }

    /// <summary>
    /// Opens a list-valued property. Its payload is the two-byte attribute id alone, matching
    /// RecordSize 2.
    /// </summary>
    internal class BamlRecordPropertyIListStart : BamlRecord
    {
        private short _attributeId;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.PropertyListStart;
            }
        }

        public override int RecordSize
        {
            get
            {
                return 2;
            }
        }

        public short AttributeId
        {
            get
            {
                return this._attributeId;
            }
            set
            {
                this._attributeId = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._attributeId = reader.ReadInt16();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._attributeId);
        }
    }

    /// <summary>
    /// Extends a property record with a trailing two-byte converter id. It is read and written
    /// after the base fields, so both directions keep the same order.
    /// </summary>
    internal class BamlRecordPropertyWithConverter : BamlRecordProperty
    {
        private short _converterId;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.PropertyWithConverter;
            }
        }

        public short ConverterId
        {
            get
            {
                return this._converterId;
            }
            set
            {
                this._converterId = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            base.LoadRecordData(reader);
            this._converterId = reader.ReadInt16();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            base.WriteRecordData(writer);
            writer.Write(this._converterId);
        }
    }

    /// <summary>
    /// Its payload is three shorts, attribute id, packed word and value id, which is 6 bytes in
    /// all.
    /// </summary>
    internal class BamlRecordPropertyWithExtension : BamlRecord
    {
        private short _attributeId;
        private short _valueId;
        private bool _isTypeExt;
        private bool _isStaticExt;
        private short _extensionTypeId;
        /// <summary>
        /// A packed word whose low 12 bits (mask 4095) are the extension type id, with bit 8192
        /// marking a static extension and bit 16384 a type extension. For example, 0x4005 gives
        /// type id 5 with IsTypeExtension set.
        /// </summary>
        private short _num;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.PropertyWithExtension;
            }
        }

        public override int RecordSize
        {
            get
            {
                return 6;
            }
        }

        public short AttributeId
        {
            get
            {
                return this._attributeId;
            }
            set
            {
                this._attributeId = value;
            }
        }

        public short ValueId
        {
            get
            {
                return this._valueId;
            }
            set
            {
                this._valueId = value;
            }
        }

        public bool IsTypeExtension
        {
            get
            {
                return this._isTypeExt;
            }
            set
            {
                this._isTypeExt = value;
            }
        }

        public bool IsStaticExtension
        {
            get
            {
                return this._isStaticExt;
            }
            set
            {
                this._isStaticExt = value;
            }
        }

        public short ExtensionTypeId
        {
            get
            {
                return this._extensionTypeId;
            }
            set
            {
                this._extensionTypeId = value;
            }
        }

        public short Num
        {
            get
            {
                return this._num;
            }
            set
            {
                this._num = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._attributeId = reader.ReadInt16();
            this._num = reader.ReadInt16();
            this._valueId = reader.ReadInt16();
            this._extensionTypeId = (short)(this._num & 4095);
            this._isTypeExt = (this._num & 16384) == 16384;
            this._isStaticExt = (this._num & 8192) == 8192;
        }

        /// <summary>
        /// Only the packed Num is written. ExtensionTypeId, IsTypeExtension and IsStaticExtension
        /// are not packed back, so any change meant to reach the output has to be made in Num.
        /// </summary>
        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._attributeId);
            writer.Write(this._num);
            writer.Write(this._valueId);
        }
    }

    /// <summary>
    /// Its payload is the attribute id then the static resource id, two shorts for RecordSize 4,
    /// and load and write use that order.
    /// </summary>
    internal class BamlRecordPropertyWithStaticResourceId : BamlRecord
    {
        private short _staticResourceId;
        private short _attributeId;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.PropertyWithStaticResourceId;
            }
        }

        public override int RecordSize
        {
            get
            {
                return 4;
            }
        }

        public short StaticResourceId
        {
            get
            {
                return this._staticResourceId;
            }
            set
            {
                this._staticResourceId = value;
            }
        }

        public short AttributeId
        {
            get
            {
                return this._attributeId;
            }
            set
            {
                this._attributeId = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._attributeId = reader.ReadInt16();
            this.StaticResourceId = reader.ReadInt16();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._attributeId);
            writer.Write(this.StaticResourceId);
        }
    }

    /// <summary>
    /// Adds an attribute id ahead of the inherited string value. The base load and write are not
    /// called, so these overrides handle both fields themselves in that order.
    /// </summary>
    internal class BamlRecordRoutedEvent : BamlRecordStringValue
    {
        private short _attributeId;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.RoutedEvent;
            }
        }

        public short AttributeId
        {
            get
            {
                return this._attributeId;
            }
            set
            {
                this._attributeId = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._attributeId = reader.ReadInt16();
            this.Value = reader.ReadString();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._attributeId);
            writer.Write(this.Value);
        }
    }

    internal class BamlRecordStaticResourceEnd : BamlRecord
    {
        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.StaticResourceEnd;
            }
        }
    }

    /// <summary>
    /// Its payload is a single two-byte static resource id, matching RecordSize 2.
    /// </summary>
    internal class BamlRecordStaticResourceId : BamlRecord
    {
        private short _staticResourceId;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.StaticResourceId;
            }
        }

        public override int RecordSize
        {
            get
            {
                return 2;
            }
        }

        public short StaticResourceId
        {
            get
            {
                return this._staticResourceId;
            }
            set
            {
                this._staticResourceId = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._staticResourceId = reader.ReadInt16();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._staticResourceId);
        }
    }

    /// <summary>
    /// Its payload is a two-byte type id and one flag byte, giving RecordSize 3.
    /// </summary>
    internal class BamlRecordStaticResourceStart : BamlRecord
    {
        private short _typeId;

        private bool _createWithTypeConverter;

        private bool _isInjected;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.StaticResourceStart;
            }
        }

        public override int RecordSize
        {
            get
            {
                return 3;
            }
        }

        public short TypeId
        {
            get
            {
                return this._typeId;
            }
            set
            {
                this._typeId = value;
            }
        }

        public bool CreateWithTypeConverter
        {
            get
            {
                return this._createWithTypeConverter;
            }
            set
            {
                this._createWithTypeConverter = value;
            }
        }

        public bool IsInjected
        {
            get
            {
                return this._isInjected;
            }
            set
            {
                this._isInjected = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._typeId = reader.ReadInt16();
            byte b = reader.ReadByte();
            // Bit 1 is CreateWithTypeConverter and bit 2 is IsInjected, and other bits are
            // dropped; for example, byte 3 sets both flags.
            this._createWithTypeConverter = ((b & 1) != 0);
            this._isInjected = ((b & 2) != 0);
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._typeId);
            // Packs the two flags back into the same bits, so false and true gives byte 2.
            byte value = (byte)((this._createWithTypeConverter ? 1 : 0) | (this._isInjected ? 2 : 0));
            writer.Write(value);
        }
    }

    /// <summary>
    /// Pairs a two-byte string id with its text, read and written in that order.
    /// </summary>
    internal class BamlRecordStringInfo : BamlRecordVariableSize
    {
        private short _stringId;
        private string _value;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.StringInfo;
            }
        }

        public short StringId
        {
            get
            {
                return this._stringId;
            }
            set
            {
                this._stringId = value;
            }
        }

        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._stringId = reader.ReadInt16();
            this._value = reader.ReadString();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._stringId);
            writer.Write(this._value);
        }
    }

    /// <summary>
    /// Base for records whose payload is a single string. Derived records override load and write
    /// to add or replace fields.
    /// </summary>
    internal class BamlRecordStringValue : BamlRecordVariableSize
    {
        private string _value;

        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._value = reader.ReadString();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._value);
        }
    }

    internal class BamlRecordText : BamlRecordStringValue
    {
        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.Text;
            }
        }
    }

    /// <summary>
    /// Appends a two-byte converter type id after the base string, in both load and write.
    /// </summary>
    internal class BamlRecordTextWithConverter : BamlRecordText
    {
        private short _converterTypeId;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.TextWithConverter;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            base.LoadRecordData(reader);
            this._converterTypeId = reader.ReadInt16();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            base.WriteRecordData(writer);
            writer.Write(this._converterTypeId);
        }

        public short ConverterTypeId
        {
            get
            {
                return this._converterTypeId;
            }
            set
            {
                this._converterTypeId = value;
            }
        }
    }

    /// <summary>
    /// Replaces the string payload entirely: only the two-byte value id is read and written, and
    /// the inherited Value is left untouched.
    /// </summary>
    internal class BamlRecordTextWithId : BamlRecordText
    {
        private short _valueId;

        public short ValueId
        {
            get
            {
                return this._valueId;
            }
            set
            {
                this._valueId = value;
            }
        }

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.TextWithId;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            this._valueId = reader.ReadInt16();
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            writer.Write(this._valueId);
        }
    }

    /// <summary>
    /// Appends a two-byte serializer type id after the base type-info fields, in both load and
    /// write.
    /// </summary>
    internal class BamlRecordTypeInfoWithSerializer : BamlRecordTypeInfo
    {
        private short _serializerTypeId;

        public override BamlRecordType RecordType
        {
            get
            {
                return BamlRecordType.TypeSerializerInfo;
            }
        }

        public short SerializerTypeId
        {
            get
            {
                return this._serializerTypeId;
            }
            set
            {
                this._serializerTypeId = value;
            }
        }

        public override void LoadRecordData(DotNetCoreSupport.Common.IDotNetBinaryReader reader)
        {
            base.LoadRecordData(reader);
            this._serializerTypeId = reader.ReadInt16(); ;
        }

        public override void WriteRecordData(BamlBinaryWriter writer)
        {
            base.WriteRecordData(writer);
            writer.Write(_serializerTypeId);
        }
    }

    /// <summary>
    /// Wraps a stream in one BamlBinaryWriter that every record written through WriteRecord shares.
    /// </summary>
    internal sealed class BamlWriter
    {
        private BamlBinaryWriter _writer;
        private Stream _stream;

        public BamlWriter(Stream stream)
        {
            this._stream = stream;
            this._writer = new BamlBinaryWriter(stream);
        }

        public void WriteRecord(BamlRecord record)
        {
            // The record serializes itself through its Write method using the shared writer.
            record.Write(this._writer);
        }

        public void Close()
        {
            // Closes the underlying stream directly rather than the BamlBinaryWriter.
            _stream.Close();
        }
    }

    /// <summary>
    /// Maps stream positions to the objects read from them.
    /// </summary>
    internal class LookupTable
    {
        System.Collections.IList _lastList;
        /// <summary>
        /// Holds the last IList returned by the indexer getter. Only reads set it, never the setter
        /// or Add.
        /// </summary>
        public System.Collections.IList LastList
        {
            get { return _lastList; }
        }

        Dictionary<long, object> _lookup = new Dictionary<long, object>();
        public object this[long position]
        {
            get
            {
                // A missing position throws KeyNotFoundException from the dictionary.
                object result = _lookup[position];
                if (result is System.Collections.IList)
                {
                    _lastList = result as System.Collections.IList;
                }
                return result;
            }
            set
            {
                // The setter overwrites an existing entry, unlike Add.
                _lookup[position] = value;
            }
        }

        public bool ContainsKey(long key)
        {
            return _lookup.ContainsKey(key);
        }

        public void Add(long key, Object value)
        {
            // Re-adding the same reference is ignored, while a different object at an existing
            // position throws. The check uses reference equality because the values are typed
            // object, so two separately boxed 5s count as different.
            if (_lookup.ContainsKey(key))
            {
                if (_lookup[key] == value)
                    return;
                throw new Exception();
            }
            _lookup.Add(key, value);
        }
    }
}

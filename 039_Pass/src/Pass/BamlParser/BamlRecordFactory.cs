/*
 * Turns a record type code into a new, empty instance of the matching record class. The instance
 * holds only default field values until its LoadRecordData runs. Each call allocates a fresh
 * object, and the factory keeps no state between calls. A type without a case yields null rather
 * than an exception, so a caller must check the result before using it.
 */
namespace Pass.BamlParser
{
  /// <summary>
  /// Responsible for creating baml records from a record type
  /// </summary>
  internal class BamlRecordFactory
  {
    /// <summary>
    /// Creates a baml record instance given a record type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static BamlRecord FromType(BamlRecordType type)
    {
      // Most class names repeat the enum name with a BamlRecord prefix. The cases below note those
      // that differ, since a rename on either side must be mirrored here.
      switch (type)
      {
        // handle the record types that are used in parsing
        case BamlRecordType.DocumentStart:
          return new BamlRecordDocumentStart();
        case BamlRecordType.AssemblyInfo:
          return new BamlRecordAssemblyInfo();
        case BamlRecordType.TypeInfo:
          return new BamlRecordTypeInfo();
        // TypeSerializerInfo maps to BamlRecordTypeInfoWithSerializer, whose name does not follow
        // the enum.
        case BamlRecordType.TypeSerializerInfo:
          return new BamlRecordTypeInfoWithSerializer();
        case BamlRecordType.AttributeInfo:
          return new BamlRecordAttributeInfo();
        case BamlRecordType.StringInfo:
          return new BamlRecordStringInfo();
        case BamlRecordType.PIMapping:
          return new BamlRecordPIMapping();
        case BamlRecordType.XmlnsProperty:
          return new BamlRecordXmlnsProperty();
        // ElementStart and ElementEnd are separate classes, and nothing here pairs a start with
        // its end.
        case BamlRecordType.ElementStart:
          return new BamlRecordElementStart();
        case BamlRecordType.ElementEnd:
          return new BamlRecordElementEnd();
        case BamlRecordType.ConstructorParametersStart:
          return new BamlRecordConstructorParametersStart();
        case BamlRecordType.ConstructorParametersEnd:
          return new BamlRecordConstructorParametersEnd();
        case BamlRecordType.ConstructorParameterType:
          return new BamlRecordConstructorParameterType();
        case BamlRecordType.DefAttribute:
          return new BamlRecordDefAttribute();
        // DefAttributeKeyString, DefAttributeKeyType and KeyElementStart implement
        // IValuePositionRecord. Their WriteRecordData stores the stream offset of the value
        // position in ValuePositionPosition.
        case BamlRecordType.DefAttributeKeyString:
          return new BamlRecordDefAttributeKeyString();
        case BamlRecordType.DefAttributeKeyType:
          return new BamlRecordDefAttributeKeyType();
        case BamlRecordType.KeyElementStart:
          return new BamlRecordKeyElementStart();
        case BamlRecordType.KeyElementEnd:
          return new BamlRecordKeyElementEnd();
        case BamlRecordType.Property:
          return new BamlRecordProperty();
        case BamlRecordType.PropertyArrayStart:
          return new BamlRecordPropertyArrayStart();
        case BamlRecordType.PropertyArrayEnd:
          return new BamlRecordPropertyArrayEnd();
        case BamlRecordType.PropertyComplexEnd:
          return new BamlRecordPropertyComplexEnd();
        case BamlRecordType.PropertyComplexStart:
          return new BamlRecordPropertyComplexStart();
        // ConnectionId and ContentProperty records have fixed sizes of 4 and 2 bytes, as their
        // RecordSize reports.
        case BamlRecordType.ConnectionId:
          return new BamlRecordConnectionId();
        case BamlRecordType.ContentProperty:
          return new BamlRecordContentProperty();
        case BamlRecordType.Text:
          return new BamlRecordText();
        case BamlRecordType.TextWithConverter:
          return new BamlRecordTextWithConverter();
        case BamlRecordType.TextWithId:
          return new BamlRecordTextWithId();
        // LineNumberAndPosition maps to BamlRecordLineAndPosition. LinePosition maps to
        // BamlRecordLinePosition, which reads a single 32-bit value.
        case BamlRecordType.LineNumberAndPosition:
          return new BamlRecordLineAndPosition();
        case BamlRecordType.LinePosition:
          return new BamlRecordLinePosition();
        // This creates BamlRecordPresentaionOptionsAttribute, spelled as it stands, not the
        // similar BamlPresentationOptionsAttribute class. Both read and write the same layout.
        case BamlRecordType.PresentationOptionsAttribute:
          return new BamlRecordPresentaionOptionsAttribute();
        case BamlRecordType.PropertyCustom:
          return new BamlRecordPropertyCustom();
        // Dictionary and list types map to classes named with IDictionary and IList.
        case BamlRecordType.PropertyDictionaryEnd:
          return new BamlRecordPropertyIDictionaryEnd();
        case BamlRecordType.PropertyDictionaryStart:
          return new BamlRecordPropertyIDictionaryStart();
        case BamlRecordType.PropertyListEnd:
          return new BamlRecordPropertyIListEnd();
        case BamlRecordType.PropertyListStart:
          return new BamlRecordPropertyIListStart();
        case BamlRecordType.PropertyStringReference:
          return new BamlRecordPropertyStringReference();
        case BamlRecordType.PropertyTypeReference:
          return new BamlRecordPropertyTypeReference();
        case BamlRecordType.PropertyWithConverter:
          return new BamlRecordPropertyWithConverter();
        case BamlRecordType.PropertyWithExtension:
          return new BamlRecordPropertyWithExtension();
        case BamlRecordType.PropertyWithStaticResourceId:
          return new BamlRecordPropertyWithStaticResourceId();
        case BamlRecordType.RoutedEvent:
          return new BamlRecordRoutedEvent();
        case BamlRecordType.NamedElementStart:
          return new BamlRecordNamedElementStart();
        // BamlRecordLiteralContent reads two extra 32-bit values after its string and writes zeros
        // in their place.
        case BamlRecordType.LiteralContent:
          return new BamlRecordLiteralContent();
        case BamlRecordType.OptimizedStaticResource:
          return new BamlRecordOptimizedStaticResource();
        case BamlRecordType.StaticResourceStart:
          return new BamlRecordStaticResourceStart();
        case BamlRecordType.StaticResourceEnd:
          return new BamlRecordStaticResourceEnd();
        case BamlRecordType.StaticResourceId:
          return new BamlRecordStaticResourceId();
        case BamlRecordType.DeferableContentStart:
          return new BamlRecordDeferableContentStart();
        case BamlRecordType.DocumentEnd:
          return new BamlRecordDocumentEnd();

        // Any unlisted value, including an undefined enum number, returns null rather than
        // throwing.
        default:
          return null;
      }
    }
  }
}

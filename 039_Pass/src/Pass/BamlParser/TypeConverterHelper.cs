using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace Pass.BamlParser
{
  /// <summary>
  /// Finds the type converter that turns a property's XAML text into its value: the converter
  /// named on the property, else the one of the property type.
  /// </summary>
  internal static class TypeConverterHelper
  {
    public static TypeConverter GetConverterFromDp(DependencyProperty dp)
    {
      if (dp == null)
        return null;
      PropertyInfo info = dp.OwnerType.GetProperty(dp.Name, BindingFlags.Public | BindingFlags.Instance);
      if (info != null)
        return GetConverterFromPropertyInfo(info);
      // attached property: the converter may sit on the static getter
      MethodInfo getter = dp.OwnerType.GetMethod("Get" + dp.Name, BindingFlags.Public | BindingFlags.Static);
      if (getter != null)
      {
        TypeConverterAttribute attribute = (TypeConverterAttribute)Attribute.GetCustomAttribute(getter, typeof(TypeConverterAttribute));
        if (attribute != null)
          return GetConverterFromConverterType(Type.GetType(attribute.ConverterTypeName));
      }
      return FromAttribute(dp.PropertyType);
    }

    public static TypeConverter GetConverterFromPropertyInfo(PropertyInfo info)
    {
      if (info == null)
        return null;
      TypeConverterAttribute attribute = (TypeConverterAttribute)Attribute.GetCustomAttribute(info, typeof(TypeConverterAttribute));
      if (attribute != null)
      {
        TypeConverter converter = GetConverterFromConverterType(Type.GetType(attribute.ConverterTypeName));
        if (converter != null)
          return converter;
      }
      return FromAttribute(info.PropertyType);
    }

    /// <summary>
    /// The converter of a type, as its TypeConverterAttribute or TypeDescriptor gives it.
    /// </summary>
    public static TypeConverter FromAttribute(Type type)
    {
      if (type == null)
        return null;
      return TypeDescriptor.GetConverter(type);
    }

    public static TypeConverter GetConverterFromConverterType(Type converterType)
    {
      if (converterType == null || !typeof(TypeConverter).IsAssignableFrom(converterType))
        return null;
      return (TypeConverter)Activator.CreateInstance(converterType);
    }
  }

  /// <summary>
  /// Checks that a translated value can be turned into the property's value.
  /// </summary>
  internal static class PropertyValidator
  {
    /// <summary>
    /// Content and properties whose type cannot be resolved accept any text; otherwise the
    /// property's converter must convert the text.
    /// </summary>
    public static bool IsPropertyTranslationValid(BamlProperty property, string value)
    {
      if (property == null || property.PropertyDeclaration == null || property.PropertyDeclaration.DeclaringType == null)
        return true;
      Type owner;
      try
      {
        owner = App.BamlHelper.GetTypeFromPropertyDeclaration(property.PropertyDeclaration);
      }
      catch (Exception)
      {
        return true;
      }
      if (owner == null)
        return true;
      PropertyInfo info = owner.GetProperty(property.PropertyDeclaration.Name, BindingFlags.Public | BindingFlags.Instance);
      TypeConverter converter;
      if (info != null)
      {
        if (info.PropertyType == typeof(string) || info.PropertyType == typeof(object))
          return true;
        converter = TypeConverterHelper.GetConverterFromPropertyInfo(info);
      }
      else
      {
        FieldInfo field = owner.GetField(property.PropertyDeclaration.Name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        DependencyProperty dp = field != null ? field.GetValue(null) as DependencyProperty : null;
        if (dp == null || dp.PropertyType == typeof(string) || dp.PropertyType == typeof(object))
          return true;
        converter = TypeConverterHelper.GetConverterFromDp(dp);
      }
      if (converter == null || !converter.CanConvertFrom(typeof(string)))
        return true;
      try
      {
        converter.ConvertFromInvariantString(value);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}

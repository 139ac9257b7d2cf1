/*
 * Layout property descriptors for Canvas.Left, Canvas.Top and Margin. Each one pairs a name, a
 * type converter, an attached flag, an optional WPF dependency property and a BAML property
 * declaration.
 */
using System.Windows;
using System.ComponentModel;
using Pass.BamlParser.App;
using System.Windows.Controls;
using Microsoft.Win32;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser.Editor
{
  internal class CanvasLeftProperty : AbstractLayoutProperty
  {
    /// <summary>
    /// Each read creates a new DoubleConverter, because the values are plain doubles.
    /// </summary>
    public override TypeConverter Tc => new DoubleConverter();

    public override bool IsAttachedProperty => true;

    public override string Name => "Canvas.Left";

    public override DependencyProperty Dp => Canvas.LeftProperty;

    public override BamlProperty ParserProp
    {
      get
      {
        // The owner type is Canvas in PresentationFramework's default assembly, and each read
        // builds a new BamlProperty, so callers never share one instance.
        TypeDeclaration type = new TypeDeclaration( "Canvas", "System.Windows.Controls", BamlHelper.GetDefaultAssembly( DefaultAssemblyID.PresentationFramework ) );

        BamlProperty bamlProp = new BamlProperty( PropertyType.PIPI );
        PropertyDeclaration propDecl = new PropertyDeclaration( "Left", type );
        bamlProp.PropertyDeclaration = propDecl;
        return bamlProp;
      }
    }
  }

  internal class CanvasTopProperty : AbstractLayoutProperty
  {
    public override TypeConverter Tc => new DoubleConverter();

    public override bool IsAttachedProperty => true;

    public override string Name => "Canvas.Top";

    public override DependencyProperty Dp => Canvas.TopProperty;

    public override BamlProperty ParserProp
    {
      get
      {
        // This is built the same way as Canvas.Left, with "Top" as the property name.
        TypeDeclaration type = new TypeDeclaration( "Canvas", "System.Windows.Controls", BamlHelper.GetDefaultAssembly( DefaultAssemblyID.PresentationFramework ) );

        BamlProperty bamlProp = new BamlProperty( PropertyType.PIPI );
        PropertyDeclaration propDecl = new PropertyDeclaration( "Top", type );
        bamlProp.PropertyDeclaration = propDecl;
        return bamlProp;
      }
    }
  }

  /// <summary>
  /// Margin is not attached, is parsed with a ThicknessConverter, and is declared on
  /// FrameworkElement.
  /// </summary>
  public class MarginProperty : AbstractLayoutProperty
  {
    public override string Name => "Margin";

    public override bool IsAttachedProperty => false;

    public override BamlProperty ParserProp
    {
      get
      {
        TypeDeclaration type = new TypeDeclaration( "FrameworkElement", "System.Windows", BamlHelper.GetDefaultAssembly(DefaultAssemblyID.PresentationFramework) );

        BamlProperty bamlProp = new BamlProperty( PropertyType.PIPI );
        PropertyDeclaration propDecl = new PropertyDeclaration( "Margin", type );
        bamlProp.PropertyDeclaration = propDecl;
        return bamlProp;
      }
    }

    /// <summary>
    /// No dependency property is supplied here, so any caller reading Dp gets null for Margin.
    /// </summary>
    public override DependencyProperty Dp => null;

    public override TypeConverter Tc => new ThicknessConverter();
  }
}

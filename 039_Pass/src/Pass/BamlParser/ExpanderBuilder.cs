/*
 * Builds an Expander that starts expanded and ignores any IsExpanded value from the markup, so
 * every Expander built here stays open. Other value properties go through the base builder.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pass.BamlParser
{
  class ExpanderBuilder: ClrObjectBuilder 
  {
    public ExpanderBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder):base(element, parent, parentBuilder) 
    {
    }

    protected override bool CreateInstance()
    {
      Expander e = new Expander();
      e.IsExpanded  = true;
      Instance =  e;
      return true;
    }

    protected override void SetValueProperty(BamlProperty property)
    {
      if (property.PropertyDeclaration != null && property.PropertyDeclaration.Name == "IsExpanded")
        return;
      base.SetValueProperty(property);
    }
  }
}

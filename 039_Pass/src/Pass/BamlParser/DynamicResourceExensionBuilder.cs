/*
 * Adds no behavior of its own; all building is inherited unchanged from ResourceExtensionBuilder.
 */
using System.Windows;

namespace Pass.BamlParser
{
	class DynamicResourceExensionBuilder: ResourceExtensionBuilder 
	{
    public DynamicResourceExensionBuilder(BamlElement element,  object parent, ClrObjectBuilder parentBuilder)
      :base(element, parent, parentBuilder) 
    {
    }  
  }
}

/*
 * Adds no behavior of its own; all building is inherited unchanged from PropertyValueBuilder.
 */
using System.Windows;

namespace Pass.BamlParser
{
  class ConditionBuilder : PropertyValueBuilder
  { 
    public ConditionBuilder(BamlElement element,  object parent, ClrObjectBuilder parentBuilder):base(element, parent, parentBuilder) 
    {
    }
  }
}

/*
 * Builds a ComponentResourceKey with no parent object, so AddToParent attaches nothing. Of the
 * complex properties only TypeInTargetAssembly is used. Every value property is stored as
 * ResourceId, so the last one wins.
 */
using System.Windows;

namespace Pass.BamlParser
{
	class ComponentResourceKeyBuilder: ClrObjectBuilder 
	{
    public ComponentResourceKeyBuilder(BamlElement element):base(element, null) 
    {
    }

    protected override bool CreateInstance()
    {
      Instance = new ComponentResourceKey();
      return true;
    }

    protected override void SetComplexProperty(BamlProperty property)
    {
      if (property.PropertyDeclaration.Name != "TypeInTargetAssembly")
        return;

      ComponentResourceKey key = Instance as ComponentResourceKey;
      // An element with no arguments leaves TypeInTargetAssembly unset.
      if (property.Value is BamlElement && ((BamlElement)property.Value).Arguments.Count> 0)
      {
        TypeDeclaration td = ((BamlElement)property.Value).Arguments[0] as TypeDeclaration;
        key.TypeInTargetAssembly =  RuntimeHelper.GetTypeFromTypeDeclaration(td);
      }
    }

    protected override void SetValueProperty(BamlProperty property)
    {
      (Instance as ComponentResourceKey).ResourceId = property.Value;
    }
  }
}

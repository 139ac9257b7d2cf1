/*
 * Builds an ArrayExtension from a BAML element. The element's content list is walked in order:
 * nested elements are built by their own builders and added as children, and anything else is
 * added as text. Value and complex properties go through the base builder unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;

namespace Pass.BamlParser
{
	class ArrayExtensionBuilder: ClrObjectBuilder 
	{
  	private ArrayExtension _extension;
		
    public ArrayExtensionBuilder(BamlElement element,  object parent, ClrObjectBuilder parentBuilder):base(element, parent, parentBuilder) 
    {
    }

    protected override void SetContentProperty(BamlProperty property)
    {
    	foreach (object part in property.Value as System.Collections.IList)
    	{
    		BamlElement element = part as BamlElement;
    		if (element != null)
    		{
    			// A null parent keeps the child builder from attaching the object itself, because
    			// the built object is handed to AddChild instead.
    			ClrObjectBuilder builder = RequestObjectBuilder(element, null, true);
    			_extension.AddChild(builder.BuildObject());
    		}
    		else
    		{
    			_extension.AddText(part.ToString());
    		}
    	}
    	
    }

    protected override void SetComplexProperty(BamlProperty property)
    {
      base.SetComplexProperty(property);
    }

    protected override void SetValueProperty(BamlProperty property)
    {
      base.SetValueProperty(property);
    }

    protected override bool CreateInstance()
    {
    	// A known ArrayExtension element is created directly. Any other type is resolved and
    	// created by reflection, and a type that is not an ArrayExtension leaves the instance
    	// null, so creation reports failure and the build stops.
    	if (Element.TypeDeclaration.KnownElement== KnownElements.ArrayExtension)
    	{
    		_extension = new ArrayExtension();
    	}
    	else
    	{
    		Type extensionType =  RuntimeHelper.GetTypeFromTypeDeclaration(Element.TypeDeclaration);
    		if (extensionType !=null)
    		{
    			_extension = Activator.CreateInstance(extensionType) as ArrayExtension;
    		}
    	}
  		Instance = _extension;
  		return _extension!=null;
    }
  }
}

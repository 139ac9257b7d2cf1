/*
 * Builds a ControlTemplate whose visual tree is built from the first content element by a
 * FrameworkElementFactoryBuilder. Attaching to the parent moves from the start of the build to
 * BuildFinished, so the template reaches its parent only after its content is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections;

namespace Pass.BamlParser
{
	class ControlTemplateBuilder : ClrObjectBuilder 
	{
  	private FrameworkElementFactoryBuilder _builder;

    public ControlTemplateBuilder(BamlElement element,  object parent, ClrObjectBuilder parentBuilder):base(element, parent, parentBuilder) 
    {
    } 

    protected override bool CreateInstance()
    { 
      // Under a Control or Page parent, the parent's runtime type becomes the template's target
      // type.
      if (Parent is Control || Parent is Page)
      {
        Instance = new System.Windows.Controls.ControlTemplate(Parent.GetType());
      }
      else
      {
        Instance = new System.Windows.Controls.ControlTemplate();
      }
      return true;
    }
    protected override void SetContentProperty(BamlProperty property)
    {
      // Only the first item of the content list is used.
      BamlElement element = (property.Value as IList)[0] as BamlElement;
      _builder = new FrameworkElementFactoryBuilder(element, Parent, this);

      FrameworkElementFactory factory = _builder.BuildObject() as FrameworkElementFactory;

      if (factory == null)
        return;

      (Instance as ControlTemplate).VisualTree = factory;
    }
    protected override void BuildFinished(BuildingContext context)
    {
      if (this.Parent != null)
      {
        base.AddToParent(context);
      }
    }

    protected override void AddToParent(BuildingContext context)
    {
    }
  }

}

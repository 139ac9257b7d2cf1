/*
 * Decides whether a parsed element counts as a class tag: it needs a type declaration with both
 * name and namespace, and must not be a binding or markup-extension element.
 */
namespace Pass.BamlParser
{
	class AstTools
	{
		public static bool IsClassTag(BamlElement element)
		{
			if (element.TypeDeclaration == null)
				return false;

			switch (element.TypeDeclaration.KnownElement)
			{
				// UnknownElement never counts as a class tag, even when name and namespace are
				// set.
				case KnownElements.UnknownElement:
				case KnownElements.Binding:
				case KnownElements.BindingBase:
				case KnownElements.DynamicResourceExtension:
				case KnownElements.MarkupExtension:
				case KnownElements.RelativeSource:
				case KnownElements.StaticExtension:
				case KnownElements.StaticResourceExtension:
				case KnownElements.TemplateBindingExtension:
					{
						return false;
					}
			}

			return element.TypeDeclaration != null && element.TypeDeclaration.Name != null && element.TypeDeclaration.Namespace != null;
		}
	}
}

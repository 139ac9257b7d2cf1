/*
 * Adds nothing to ResourceExtensionBuilder, so static resource references go through its key
 * reading and lookup unchanged.
 */
using System.Windows;

namespace Pass.BamlParser
{
    internal class StaticResourceExtensionBuilder : ResourceExtensionBuilder
    {
        public StaticResourceExtensionBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder) :
            base(element, parent, parentBuilder)
        {
        }
    }
}

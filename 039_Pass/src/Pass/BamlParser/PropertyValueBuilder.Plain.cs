/*
 * Builds property values with the ClrObjectBuilder behaviour unchanged, passing the element,
 * parent object and parent builder through.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class PropertyValueBuilder : ClrObjectBuilder
    {
        public PropertyValueBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
                        : base(element, parent, parentBuilder)
        {
        }
    }
}

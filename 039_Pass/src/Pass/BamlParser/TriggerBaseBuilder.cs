/*
 * Builds trigger elements with the PropertyValueBuilder behaviour and adds nothing of its own.
 */
namespace Pass.BamlParser
{
    internal class TriggerBaseBuilder : PropertyValueBuilder
    {
        public TriggerBaseBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
                        : base(element, parent, parentBuilder)
        {
            
        }
    }
}

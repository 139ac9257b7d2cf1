/*
 * Builds the null markup extension: CreateInstance sets Instance to null and returns true, so the
 * build carries on and null becomes the built value.
 */
using System.Windows;

namespace Pass.BamlParser
{
    internal class NullExtensionBuilder : ClrObjectBuilder
    {
        public NullExtensionBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        {
        }

        protected override bool CreateInstance()
        {
            Instance = null;
            return true;
        }
    }
}

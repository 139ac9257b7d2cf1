/*
 * Fills a FrameworkTemplate's VisualTree: the template's content is expected as a list, and only
 * its first BamlElement is built, by a FrameworkElementFactoryBuilder whose parent is the template
 * instance.
 */
using System;
using System.Collections;
using System.Windows;

namespace Pass.BamlParser
{
    internal class FrameworkTemplateBuilder : ClrObjectBuilder
    {
        public FrameworkTemplateBuilder(BamlElement element, Object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        {
        }

        protected override void SetContentProperty(BamlProperty property)
        {
            IList valueList = property.Value as IList;

            // An empty content list leaves VisualTree unset; any items after the first are
            // ignored.
            if (valueList.Count <= 0)
            {
                return;
            }

            BamlElement record = valueList[0] as BamlElement;

            if (record != null)
            {
                FrameworkElementFactoryBuilder necBuilder = new FrameworkElementFactoryBuilder(record, Instance, this);
                FrameworkElementFactory fef = necBuilder.BuildObject() as FrameworkElementFactory;

                if (fef != null)
                {
                    ((FrameworkTemplate)Instance).VisualTree = fef;
                }
            }
        }
    }
}

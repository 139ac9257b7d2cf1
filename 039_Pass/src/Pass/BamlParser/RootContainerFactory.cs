/*
 * Picks the builder for the root of a parsed tree from the CLR type its element declares. It
 * returns null when the element has no type declaration or the type matches no case.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class RootContainerFactory
    {
        public static ClrObjectBuilder CreateByTree(BamlElement tree)
        {
            if (tree.TypeDeclaration == null)
                return null;

            Type type = RuntimeHelper.GetTypeFromTypeDeclaration(tree.TypeDeclaration);
            return CreateByType(type, tree);
        }

        public static ClrObjectBuilder CreateByType(Type type, BamlElement tree)
        {
            ClrObjectBuilder container = null;

            // Order matters: Window, StackPanel and Page are all Visuals, so they must be tested
            // before the final Visual case, which sends every other visual type, such as a
            // UserControl or a Grid, to UserControlContainer.
            if (typeof(Window).IsAssignableFrom(type))
                container = new WindowContainer(tree);
            else if (typeof(StackPanel).IsAssignableFrom(type))
                container = new StackPanelRootContainer(tree);
            else if (typeof(Page).IsAssignableFrom(type))
                container = new PageRootContainer(tree);
            else if (typeof(Visual).IsAssignableFrom(type))
                container = new UserControlContainer(tree);

            return container;
        }
    }
}

/*
 * Maps config element names to framework component base types. The lookup lowercases the tag and
 * returns the matching type, or null for an unknown name. ComponentTags lists every mapped child
 * tag (all but addin) and sets the order in which ConfigFileInfo reads them. AddInComponent is the
 * lowercase name of the root element.
 */
using System;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Static helper class containing tag mapping
    /// </summary>
    internal static class MarkupMapping
    {
        public static Type GetComponentTypeByTagName(string tag)
        {
            // Lowercasing makes the lookup case-insensitive, so an element named Parser or PARSER
            // maps to Parser.
            tag = tag.ToLower();

            if (tag == "addin")
            {
                return (typeof(AddIn));
            }
            else if (tag == "parser")
            {
                return (typeof(Parser));
            }
            else if (tag == "customgui")
            {
                return (typeof(CustomGUI));
            }
            else if (tag == "tagging")
            {
                return (typeof(Tagging));
            }
            else if (tag == "tokencheck")
            {
                return (typeof(TokenCheck));
            }
            else if (tag == "tools")
            {
                return (typeof(Tools));
            }
            else if (tag == "externaltools")
            {
                return (typeof(ExternalTools));
            }
            else if (tag == "translations")
            {
                return (typeof(Translations));
            }
            else if (tag == "customproperties")
            {
                return (typeof(CustomProperties));
            }
            else if (tag == "customresource")
            {
                return (typeof(CustomResource));
            }
            else if (tag == "spelling")
            {
                return (typeof(Spelling));
            }
            else if (tag == "exportimport")
            {
                return (typeof(ExportImport));
            }
            else if (tag == "segmentation")
            {
                return (typeof(Segmentation));
            }
            else if (tag == "resourcedisplays")
            {
                return (typeof(ResourceDisplays));
            }
            else if (tag == "events")
            {
                return (typeof(Events));
            }

            else if (tag == "glossarytranslation")
            {
                return (typeof(GlossaryTranslation));
            }


            // Reached for any tag not listed above; a null base type makes the ComponentLoader
            // constructor throw.
            return (null);
        }


        /// <summary>
        /// A new component kind needs an entry both here and in the lookup above. A tag only in
        /// this list is read from the config but gets no base type, and a tag only in the lookup is
        /// never read.
        /// </summary>
        public static readonly string[] ComponentTags  =  { "parser", "customgui", "tagging", "tokencheck", "tools", "externaltools", "translations", "customproperties", "customresource", "spelling", "exportimport", "segmentation", "resourcedisplays", "events", "glossarytranslation"};
        /// <summary>
        /// Compared with lowercased element names in ConfigFileInfo and with stored definition
        /// names in AddInDescriptor.
        /// </summary>
        public static readonly string AddInComponent = "addin";
    }
}

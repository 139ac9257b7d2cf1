/*
 * Tells the host which views a resource offers and supplies display info for them.
 * GetResourceDisplays appends three display descriptions to the caller's list, and
 * GetStandardResourceInfo builds the info object for a resource.
 */
using System.Collections.Generic;
using BriteTia.Properties;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace BriteTia.Components
{
    /// <summary>
    /// This class implements the framework interface IPAINetResourceDisplays.
    /// </summary>
    public class ResourceDisplaysComponent : ResourceDisplays
    {
        /// <summary>
        /// Adds to the list passed in rather than replacing it, so entries already present stay.
        /// Entries are added in the order translation, source, markup, which differs from the ID
        /// order 2, 1, 3.
        /// </summary>
        public override uint GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays)
        {
            var display = new CPAIResourceDisplay();
            display.Name = Strings.DispNameTranslation;
            display.Ident = "Translation";
            display.ID = 2;
            display.Type = ResourceDisplayType.RDT_TEXTDISPLAY;
            display.Flags = ResourceDisplayFlags.RDF_EDITABLE | ResourceDisplayFlags.RDF_VISIBLE;
            displays.Add(display);

            display = new CPAIResourceDisplay();
            display.Name = Strings.DispNameSource;
            display.Ident = "Source";
            display.ID = 1;
            display.Type = ResourceDisplayType.RDT_TEXTDISPLAY;
            display.Flags = ResourceDisplayFlags.RDF_MERGE | ResourceDisplayFlags.RDF_ISORIGINAL | ResourceDisplayFlags.RDF_VISIBLE;
            displays.Add(display);

            // Unlike the two text displays, this markup view has no visible flag and is marked as
            // a file display.
            display = new CPAIResourceDisplay();
            display.Name = Strings.DispNameSourceText;
            display.Ident = "Source Text";
            display.ID = 3;
            display.Type = ResourceDisplayType.RDT_MARKUPDISPLAY;
            display.Flags = ResourceDisplayFlags.RDF_FILEDISPLAY | ResourceDisplayFlags.RDF_ISORIGINAL;
            displays.Add(display);

            return 0; // must return 0 to avoid crash in the host application due to failed marshalling
        }

        public override IPAINetStandardResourceInfo GetStandardResourceInfo(CPAIResource resoure, int displayId)
        {
            // The displayId is not used, so all three displays get the same TextDisplayInfo built
            // from the resource and the host add-in object.
            return new TextDisplayInfo(resoure, ((Pass.AddIn.Framework.AddInComponent) AddInInstance).PAIAddIn);
        }
    }
}

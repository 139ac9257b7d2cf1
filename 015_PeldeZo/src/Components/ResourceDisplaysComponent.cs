/*
 * Declares one read-only rich-text sub-window display named Source for each resource. It also
 * supplies a TextDisplayInfo through which the host gets the source file and each token's
 * position.
 */
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Collections.Generic;

namespace PeldeZo.Components
{
    public class ResourceDisplaysComponent : ResourceDisplays
    {
        public override uint GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays)
        {
            var commentDisplay = new CPAIResourceDisplay
            {
                Name = "Source",
                Ident = "Source",
                ID = 1,
                Type =
                    ResourceDisplayType.dtSubWindow | (ResourceDisplayType)
                    ResourceDisplayTypeExt.dteDisplayXliffInXliff,
                Flags = ResourceDisplayFlags.dfReadOnly | ResourceDisplayFlags.dfRTFControl
            };
            displays.Add(commentDisplay);
            return PAIExitCode.S_OK;
        }

        public override IPAINetStandardResourceInfo GetStandardResourceInfo(CPAIResource resoure, int displayId)
        {
            // The add-in instance is cast to the framework component to reach the host add-in
            // object that TextDisplayInfo keeps.
            return new TextDisplayInfo(resoure, ((Pass.AddIn.Framework.AddInComponent)AddInInstance).PAIAddIn);
        }
    }
}

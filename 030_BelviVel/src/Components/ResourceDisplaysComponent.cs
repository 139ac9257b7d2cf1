using System.Collections.Generic;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace BelviVel.Components
{
    /// <summary>
    ///     This example framework implementation of the net ResourceDisplays component demonstrates how to create
    ///     resource displays for PO10 based on pass.addin.framework
    /// </summary>
    public class ResourceDisplaysComponent : ResourceDisplays
    {
        /// <summary>
        ///     Informs PO10 about the defined resource displays. Is called by PO10 when the framework
        ///     detects a new resource display
        /// </summary>
        /// <returns cref="AddinConstants PAIOK"/>
        /// <param name="resource" type="PAIClasses.PAIResource">
        ///     <para>The specific resource</para>
        /// </param>
        /// <param name="displays" type="System.Array(PAIStructures.7Mpairesourcedisplay)">
        ///     <para>A predefined pa structures.pairesourcedisplay structure</para>
        /// </param>
        /// <remarks>
        /// </remarks>
        public override uint GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays) {
            //is source or translation file name?
            if ((int)resource.GetProperty(enmDefaultResourceProperties.ResType) == 0) {
                // ResType 0 is a source resource. It gets one primary display that shows the
                // source file as Unicode text held in memory, with the lock button disabled.
                CPAIResourceDisplay source = new CPAIResourceDisplay {
                    Name = Resources.dispNameSourceText,
                    Ident = "Source Text",
                    ID = (int)enmResourceDisplayID.ResourceDisplayIDPrimary,
                    Type = ResourceDisplayType.enmTypeUnicode | ResourceDisplayType.enmTypeIsFile,
                    Flags = ResourceDisplayFlags.PAIResourceDisplayDisableLockButton | ResourceDisplayFlags.PAIResourceDisplayStoredInMemory
                };

                displays.Add(source);
            }
            else {
                // Translations get two displays: the primary one with Type 0 for the translated
                // text, then a frame-only view of the source file.
                CPAIResourceDisplay translation = new CPAIResourceDisplay {
                    Name = Resources.dispNameTranslation,
                    Ident = "Translation",
                    ID = (int)enmResourceDisplayID.ResourceDisplayIDPrimary,
                    Type = 0,
                    Flags = ResourceDisplayFlags.PAIResourceDisplayDisableLockButton
                };
                displays.Add(translation);
                // Uses the source display ID. Its flags are those of the source-only case plus
                // frame-only.
                CPAIResourceDisplay sourceRes = new CPAIResourceDisplay {
                    Name = Resources.dispNameSourceText,
                    Ident = "Source",
                    ID = (int)enmResourceDisplayID.ResourceDisplayIDSource,
                    Type = ResourceDisplayType.enmTypeUnicode | ResourceDisplayType.enmTypeIsFile,
                    Flags = ResourceDisplayFlags.PAIResourceDisplayStoredInMemory | ResourceDisplayFlags.PAIResourceDisplayDisableLockButton | ResourceDisplayFlags.PAIResourceDisplayFrameOnly
                };
                displays.Add(sourceRes);
            }
            return NetConstants.PAIOK;
        }

        /// <summary>
        /// Indicates the standard resource display interface handled by the interface IPAINetStandardResourceInfo.
        /// Should be provided by every resource display component.
        /// </summary>
        /// <param name="resource">The affected resource.</param>
        /// <param name="displayId">The ID of the requested resource display.</param>
        /// <returns>
        /// The <see cref="IPAINetStandardResourceInfo"/> instance.
        /// </returns>
        public override IPAINetStandardResourceInfo GetStandardResourceInfo(CPAIResource resource, int displayId) {
            // Every display ID gets the same file-based text info; displayId is not used.
            return new TextDisplayInfo(resource, ((Pass.AddIn.Framework.AddInComponent)AddInInstance).PAIAddIn);
        }

    }
}

/*
 * Reports additional resource displays and standard resource info. The default adds nothing to
 * displays and returns no info object. Explicit interface members forward to the public virtual
 * methods.
 */
using System.Collections.Generic;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Operates on additional resource displays. 
    /// </summary>
    public abstract class ResourceDisplays : AddInComponentWithInstance, IPAINetResourceDisplays
    {

        #region IPAINetResourceDisplays members

        /// <summary>
        /// displays is passed by ref, so an override may fill it or replace the list; the default
        /// leaves it as given.
        /// </summary>
        public virtual uint GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// A StandardResourceInfo subclass can be returned here for displayId; the default gives
        /// null.
        /// </summary>
        public virtual IPAINetStandardResourceInfo GetStandardResourceInfo(CPAIResource resoure, int displayId)
        {
            return null;
        }

        /// <summary>
        /// Forwarders pass ref displays through, so a replaced list reaches the host.
        /// </summary>
        uint IPAINetResourceDisplays.GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays)
        {
            return GetResourceDisplays(resource, ref displays);
        }

        IPAINetStandardResourceInfo IPAINetResourceDisplays.GetStandardResourceInfo(CPAIResource resoure, int displayId)
        {
            return GetStandardResourceInfo(resoure, displayId);
        }

        #endregion
    }
}

/*
 * Base for information about a resource: file data, token positions, type and Destroy all report
 * PAI_OK by default. The host calls through IPAINetStandardResourceInfo, and the explicit members
 * forward to the public virtual methods.
 */
using System;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Information about the current resource
    /// </summary>
    public abstract class StandardResourceInfo : MarshalByRefObject, IPAINetStandardResourceInfo
    {
        #region IPAINetStandardResourceInfo Implementation

        /// <summary>
        /// filepath and bTemporary keep the caller's values unless an override sets them.
        /// </summary>
        public virtual int GetData(ref string filepath, ref bool bTemporary)
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// line, col and len are returned as passed in by the default.
        /// </summary>
        public virtual int GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len)
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// This int GetType has no explicit interface forwarder below, unlike GetData,
        /// GetTokenTextPosition and Destroy.
        /// </summary>
        public virtual int GetType()
        {
            return PAIExitCode.PAI_OK;
        }

        public virtual int Destroy()
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// Forwarders pass ref arguments through, so values set by an override reach the host.
        /// </summary>
        int IPAINetStandardResourceInfo.GetData(ref string filepath, ref bool bTemporary)
        {
            return GetData(ref filepath, ref bTemporary);
        }

        int IPAINetStandardResourceInfo.GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len)
        {
            return GetTokenTextPosition(token, ref line, ref col, ref len);
        }

        int IPAINetStandardResourceInfo.Destroy()
        {
            return Destroy();
        }

        #endregion
    }
}

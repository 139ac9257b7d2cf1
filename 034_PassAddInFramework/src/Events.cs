/*
 * Receives project and token events from the host and reports S_OK by default; the explicit
 * interface members forward to the public virtual methods so overrides are what the host reaches.
 */
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Custom event expander.
    /// </summary>
    public abstract class Events : AddInComponentWithInstance, IPAINetEvents
    {
        #region IPAINetEvents Members

        /// <summary>
        /// These event members return S_OK, a uint code, rather than the int PAI_OK used by other
        /// components.
        /// </summary>
        public virtual uint OnProjectEvent(PassoloEvent ev, CPAIProject project)
        {
            return PAIExitCode.S_OK;
        }

        public virtual uint OnTokenEvent(PassoloEvent ev, CPAIProject project, CPAIToken token)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Forwarders pass the event, project and token through unchanged.
        /// </summary>
        uint IPAINetEvents.OnProjectEvent(PassoloEvent ev, CPAIProject project)
        {
            return OnProjectEvent(ev, project);
        }

        uint IPAINetEvents.OnTokenEvent(PassoloEvent ev, CPAIProject project, CPAIToken token)
        {
            return OnTokenEvent(ev, project, token);
        }

        #endregion
    }
}

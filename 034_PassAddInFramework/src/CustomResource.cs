/*
 * Base for custom resource handling: tag lookup, type checking and scanning all report PAI_OK
 * without acting, ready for a subclass to override.
 */
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Custom resource provider interface.
    /// </summary>
    public abstract class CustomResource : AddInComponentWithInstance, IPAINetCustomResource
    {
        /// <summary>
        /// Each ref string keeps the caller's value unless an override assigns it.
        /// </summary>
        public virtual long GetCommonTag(int index, ref string name, ref string tagstrLeft, ref string tagstrRight, int reason, int flags)
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// The default checks nothing about restype or resdata.
        /// </summary>
        public virtual long RscCheckType(object restype, CPAIResData resdata)
        {
            return PAIExitCode.PAI_OK;
        }

        public virtual long RscScan(object restype, CPAIResource resource, CPAIResData resdata, int action)
        {
            return PAIExitCode.PAI_OK;
        }
    }
}

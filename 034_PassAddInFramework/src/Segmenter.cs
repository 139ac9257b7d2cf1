/*
 * Base for segmenters whose MakeSegments and Destroy report S_OK until overridden. The host calls
 * through IPAINetSegmenter, whose explicit members forward here. As a MarshalByRefObject it is
 * used through a proxy.
 */
using System;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Defines a PASSOLO segmenter interface.
    /// </summary>
    public abstract class Segmenter : MarshalByRefObject, IPAINetSegmenter
    {
        #region IPAINetSegmenter members

        /// <summary>
        /// The default adds nothing to segments for token.
        /// </summary>
        public virtual uint MakeSegments(CPAIToken token, enmParsingTypes action, CPAITokenSegments segments)
        {
            return PAIExitCode.S_OK;
        }
        public virtual uint Destroy()
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Forwards unchanged to the public virtual method.
        /// </summary>
        uint IPAINetSegmenter.MakeSegments(CPAIToken token, enmParsingTypes action, CPAITokenSegments segments)
        {
            return MakeSegments(token, action, segments);
        }
        uint IPAINetSegmenter.Destroy()
        {
            return Destroy();
        }

        #endregion
    }
}

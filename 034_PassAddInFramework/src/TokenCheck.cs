/*
 * Base for custom token checks around a resource: begin, per-token check, end and option text each
 * report S_OK until overridden. The host calls through IPAINetTokenCheck, and the explicit members
 * below forward to the public virtual methods.
 */
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Custom token checking entry point.
    /// </summary>
    public abstract class TokenCheck : AddInComponentWithInstance, IPAINetTokenCheck
    {
        /// <summary>
        /// The default does no setup for resource and checker.
        /// </summary>
        public virtual uint BeginCheckTokens(CPAIResource resource, CPAITokenCheck checker)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// No token is checked by default, so checker receives nothing from this base.
        /// </summary>
        public virtual uint CheckToken(CPAIToken token, CPAIResource resource, CPAITokenCheck checker)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Reports S_OK without finishing any work for resource.
        /// </summary>
        public virtual uint EndCheckTokens(CPAIResource resource, CPAITokenCheck checker)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// text keeps the caller's value unless an override assigns it for check.
        /// </summary>
        public virtual uint GetCustomCheckOption(int check, ref string text)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Each forwarder passes arguments unchanged so overrides are what the host runs.
        /// </summary>
        uint IPAINetTokenCheck.BeginCheckTokens(CPAIResource resource, CPAITokenCheck checker)
        {
            return BeginCheckTokens(resource, checker);
        }

        uint IPAINetTokenCheck.CheckToken(CPAIToken token, CPAIResource resource, CPAITokenCheck checker)
        {
            return CheckToken(token, resource, checker);
        }

        uint IPAINetTokenCheck.EndCheckTokens(CPAIResource resource, CPAITokenCheck checker)
        {
            return EndCheckTokens(resource, checker);
        }

        uint IPAINetTokenCheck.GetCustomCheckOption(int check, ref string text)
        {
            return GetCustomCheckOption(check, ref text);
        }
    }
}

/*
 * Lets an add-in report custom property definitions; the explicit interface member forwards to the
 * public virtual one, which reports PAI_OK without filling propdefs.
 */
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Provider interface for custom properties.
    /// </summary>
    public abstract class CustomProperties : AddInComponentWithInstance, IPAINetCustomProperties
    {
        /// <summary>
        /// names arrives as an object array; the default reads neither it nor propdefs.
        /// </summary>
        public virtual int GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs)
        {
            return PAIExitCode.PAI_OK;
        }

        int IPAINetCustomProperties.GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs)
        {
            return GetPropertyDefinitions(names, propdefs);
        }
    }
}

/*
 * Lets an add-in supply a glossary translator; the default returns null.
 */
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Glossary translation worker interface.
    /// </summary>
    public abstract class GlossaryTranslation : AddInComponentWithInstance, IPAINetGlossaryTranslations
    {
        public virtual IPAINetGlossaryTranslator GetGlossaryTranslator()
        {
            return null;
        }
    }
}

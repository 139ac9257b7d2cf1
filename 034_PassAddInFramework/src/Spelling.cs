/*
 * Provides spell check data per language and a spell checker factory. GetSpellCheckData defaults
 * to S_OK without filling spellcheckdata.
 */
using Pass.AddIn.Framework;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    public abstract class Spelling : AddInComponentWithInstance, IPAINetSpelling
    {
        public virtual uint GetSpellCheckData(int langid, CPAISpellCheckData spellcheckdata)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Returns null unless a subclass supplies a SpellCheck instance; it has no explicit
        /// forwarder here.
        /// </summary>
        public virtual IPAINetSpellCheck GetSpellChecker()
        {
            return null;
        }

        uint IPAINetSpelling.GetSpellCheckData(int langid, CPAISpellCheckData spellcheckdata)
        {
            return GetSpellCheckData(langid, spellcheckdata);
        }
    }
}

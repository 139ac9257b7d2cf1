/*
 * Base for spell checkers: language, dictionaries, word checks, dialog checks and Destroy each
 * report S_OK until a subclass overrides them. The host calls through IPAINetSpellCheck, and the
 * explicit members below forward to the public virtual methods. As a MarshalByRefObject, the
 * checker returned by Spelling.GetSpellChecker is used through a proxy.
 */
using System;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// An abstract base class from where to derive custom spell checker components.
    /// </summary>
    public abstract class SpellCheck : MarshalByRefObject, IPAINetSpellCheck
    {
        #region IPAINetSpellCheck members

        /// <summary>
        /// The default ignores langid and codepage.
        /// </summary>
        public virtual uint SetLanguage(int langid, uint codepage)
        {
            return PAIExitCode.S_OK;
        }
        /// <summary>
        /// No dictionary is loaded from paths by default.
        /// </summary>
        public virtual uint SetCustomDictionaries(string[] paths)
        {
            return PAIExitCode.S_OK;
        }
        /// <summary>
        /// result is left unfilled by the default, so the host sees only S_OK.
        /// </summary>
        public virtual uint CheckSpelling(string word, uint flags, CPAISpellCheckResult result)
        {
            return PAIExitCode.S_OK;
        }
        /// <summary>
        /// The default opens no dialog and fills no result.
        /// </summary>
        public virtual uint CheckWithDialog(string text, CPAISpellCheckResult result)
        {
            return PAIExitCode.S_OK;
        }
        /// <summary>
        /// Reports S_OK without releasing anything.
        /// </summary>
        public virtual uint Destroy()
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Each forwarder passes its arguments straight to the same-named virtual method.
        /// </summary>
        uint IPAINetSpellCheck.SetLanguage(int langid, uint codepage)
        {
            return SetLanguage(langid, codepage);
        }
        uint IPAINetSpellCheck.SetCustomDictionaries(string[] paths)
        {
            return SetCustomDictionaries(paths);
        }
        uint IPAINetSpellCheck.CheckSpelling(string word, uint flags, CPAISpellCheckResult result)
        {
            return CheckSpelling(word, flags, result);
        }
        uint IPAINetSpellCheck.CheckWithDialog(string text, CPAISpellCheckResult result)
        {
            return CheckWithDialog(text, result);
        }
        uint IPAINetSpellCheck.Destroy()
        {
            return Destroy();
        }

        #endregion
    }
}

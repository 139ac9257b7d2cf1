using Pass.AddIn.Core;

namespace WelroVex
{
    /// <summary>
    /// The host's translation calls: pretranslation is answered at once through the host's list
    /// (AutoTranslator.SyncTranslate); other requests are queued and answered later through
    /// SendTranslation with the request's cookie.
    /// </summary>
    public class TranslationsComponent : Pass.AddIn.Framework.Translations
    {
        public override uint Translate(string str, int minmatch, int maxcount, CPAITranslations trans)
        {
            int lcid1 = 0, lcid2 = 0;
            trans.GetLanguages(ref lcid1, ref lcid2);
            AutoTranslator translator = AddInComponent.GetTranslator(ApplicationTools, PAIAddIn);
            if (trans.GetType() == TranslationType.PreTranslation)
            {
                translator.SyncTranslate(str, trans, lcid1, lcid2);
                return PAIExitCode.S_OK;
            }
            int cookie = 0;
            trans.GetAsyncCookie(ref cookie);
            if (cookie == 0)
                return PAIExitCode.S_OK;
            translator.Translate(str, cookie, minmatch, maxcount, lcid1, lcid2);
            return PAIExitCode.S_OK;
        }
    }
}

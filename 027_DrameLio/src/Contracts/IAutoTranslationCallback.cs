/*
 * Receives auto-translation results one call at a time and reports whether to continue.
 */
using System.Collections.Generic;

namespace DrameLio.Contracts
{
    public interface IAutoTranslationCallback
    {
        bool Continue();
        uint SendTranslation(string srcstr, string trnstr, int match, string origin, Dictionary<string, string> sentFieldsValues);
    }
}

using System.Collections.Generic;
using Pass.AddIn.Core;
using DrameLio.Contracts;
using DrameLio.Data;

namespace DrameLio
{
    /// <summary>Hands the worker thread's results and messages to the host.</summary>
    public class TranslationsCallback : ITranslationsCallback
    {
        private CPAIApplicationTools _AppTools;
        private CPAIAddIn _Addin;

        public TranslationsCallback(CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            _AppTools = apptools;
            _Addin = addin;
        }

        public void WriteLog(string message, PEMsgLogType type)
        {
            ATLogType logType = type == PEMsgLogType.LogError ? ATLogType.error : type == PEMsgLogType.LogWarning ? ATLogType.atWarning : ATLogType.Information;
            _AppTools.WriteLog(message, logType);
        }

        /// <summary>The host call takes no field values: the sent fields are not passed on.</summary>
        public void SendTranslation(int cookie, string trnstr, string srcstr, int match, string origin, Dictionary<string, string> sentFieldsValues)
        {
            _AppTools.SendTranslation(_Addin, cookie, trnstr, srcstr, match, origin);
        }
    }

    /// <summary>Hands the matches of a synchronous auto-translation to the host's translations object.</summary>
    public class AutoTranslationCallback : IAutoTranslationCallback
    {
        private CPAITranslations _Trans;

        public AutoTranslationCallback(CPAITranslations trans)
        {
            _Trans = trans;
        }

        public bool Continue()
        {
            return _Trans.Continue();
        }

        public uint SendTranslation(string srcstr, string trnstr, int match, string origin, Dictionary<string, string> sentFieldsValues)
        {
            return _Trans.AddTranslation(trnstr, srcstr, match, origin);
        }
    }
}

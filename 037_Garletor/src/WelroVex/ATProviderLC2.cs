using System;
using System.Collections.Generic;
using System.Linq;
using Pass.AddIn.Core;

namespace WelroVex
{
    /// <summary>
    /// Provider for the cloud platform's machine translation: signs in through the shared cloud login
    /// (LCMain), takes the engine selected for the language pair and sends the string through the MT proxy.
    /// Settings: the chosen account and the selected engines, one definition a line.
    /// </summary>
    internal class ATProviderLC2 : ATProvider
    {
        private LC.LCMain _LC;

        public ATProviderLC2(CPAIApplicationTools apptools, CPAIAddIn addin) : base(apptools, addin, "Drarovex Cloud")
        {
        }

        internal LC.LCMain GetLC()
        {
            if (_LC == null)
                _LC = new LC.LCMain(AddIn.GetDataFolder());
            return _LC;
        }

        protected override void LoadProviderSettings()
        {
            var lc = GetLC();
            lc.SetAccount(GetProfileString("Account"));
            string engines = GetProfileString("Engines");
            lc.Translation.SetSelectedEngines(engines.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList());
        }

        protected override void SaveProviderSettings()
        {
            var lc = GetLC();
            WriteProfileString("Account", lc.GetAccount() ?? "");
            WriteProfileString("Engines", string.Join("|", lc.Translation.GetSelectedEngines()));
        }

        public override void Translate(TranslationTask task)
        {
            var lc = GetLC();
            var engine = lc.Translation.FindSuitableEngine(task.SrcLang, task.TrnLang);
            if (engine == null)
                return;
            if (!lc.IsLoggedIn())
            {
                lc.InitAsync().Wait();
                if (!lc.IsLoggedIn())
                {
                    task.AuthenticatedInCloud = false;
                    ApplicationTools.WriteLog(Strings.notLoggedIn, ATLogType.Error);
                    return;
                }
            }
            task.AuthenticatedInCloud = true;
            string translation = lc.Translate(engine, task.SourceString);
            if (translation == null)
            {
                task.TranslationSuccesful = false;
                string error = lc.GetLastError();
                if (error != null)
                    ApplicationTools.WriteLog(error, ATLogType.Error);
                return;
            }
            SendTranslation(task, translation);
        }
    }
}

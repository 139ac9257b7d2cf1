using Pass.AddIn.Core;

namespace WelroVex
{
    /// <summary>
    /// Entry of the machine-translation add-in: registers it as a translation source, keeps the host's
    /// tools for the providers' language conversions and holds the one AutoTranslator of the process.
    /// </summary>
    public class AddInComponent : Pass.AddIn.Framework.AddIn
    {
        public static CPAIApplicationTools StaticAppTools { get; private set; }
        internal static CPAIAddIn StaticAddIn { get; private set; }

        static AutoTranslator _Translator;

        /// <summary>Created on first use: AutoTranslator allows one instance per process.</summary>
        internal static AutoTranslator GetTranslator(CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            if (_Translator == null)
                _Translator = new AutoTranslator(apptools, addin);
            return _Translator;
        }

        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            init.Name = Strings.AddInName;
            init.Type = AddinType.TranslationSource;
            init.Ident = "AutoTranslation";
            init.ReferFile = "WelroVex.dll";
            init.InfoText = Strings.AddInInfoText;
            StaticAppTools = apptools;
            StaticAddIn = addin;
            return PAIExitCode.PAI_OK;
        }

        public override int Setup()
        {
            AutoTranslator translator = GetTranslator(ApplicationTools, PAIAddIn);
            using (FormMainSetup form = new FormMainSetup(translator))
            {
                translator.ActiveSetupForm = form;
                form.ShowDialog();
                translator.ActiveSetupForm = null;
            }
            translator.SaveSettings();
            return PAIExitCode.PAI_OK;
        }

        public override int Exit()
        {
            AutoTranslator.Abort();
            return PAIExitCode.PAI_OK;
        }
    }
}

/*
 * Registers the add-in as a glossary export and stores the host's application tools in a static
 * property, which CExportWriter later uses to turn language ids into cultures.
 */
using Pass.AddIn.Core;

namespace DnGloExport
{
    public class AddInComponent: Pass.AddIn.Framework.AddIn
    {
        public static CPAIApplicationTools StaticAppTools { get; private set; }

        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            init.Name = Strings.AddInName;
            init.Type = AddinType.ATAI_EXPORT;
            init.Ident = "Glossary Export";
            init.ReferFile = "DnGloExport.dll";
            init.InfoText = Strings.AddInInfoText;
            StaticAppTools = apptools;

            return 0;
        }
    }
}

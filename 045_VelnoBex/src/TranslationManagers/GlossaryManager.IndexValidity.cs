using System;
using System.IO;
using Pass.AddIn.Core;
using TMFramework;

namespace VelnoBex.TranslationManagers
{
    public partial class GlossaryManager
    {
        /// <summary>
        /// Sets the glossary's state from the index in indexPath: Created without an index, Indexed when the
        /// glossary file has not been written since it was indexed, Invalid when it has, Error when the index
        /// cannot be read.
        /// </summary>
        protected void GetIndexValidity(string indexPath, CPAIGlossary glossary)
        {
            TMPropertyInfos properties = new TMPropertyInfos();
            try
            {
                if (!File.Exists(Path.Combine(indexPath, "Properties.bin")))
                {
                    glossary.State = GlossaryState.Created;
                    return;
                }
                properties.Load(indexPath);
                glossary.State = properties.CheckSourceIndexValidity(glossary.Path) ? GlossaryState.Indexed : GlossaryState.Invalid;
            }
            catch (Exception ex)
            {
                LogErrorMessage("GlossaryManager.GetIndexValidity", ex);
                glossary.State = GlossaryState.Error;
                glossary.StateMessage = ex.Message;
            }
        }
    }
}

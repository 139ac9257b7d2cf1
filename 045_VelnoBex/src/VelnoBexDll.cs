/*
 * Delegate types for passing search jobs, terminology checks, index state, and project open and
 * close events between parts of the add-in.
 */
using Pass.AddIn.Core;

using VelnoBex.Data;
using VelnoBex.Interfaces;

namespace VelnoBex
{
    // A TM can be an ordinary glossary, or project-based (glossary or TM)

    public delegate void SetTMJobHandler(ITranslationProviders providers, ITMSearchJob tmJob);
    /// <summary>
    /// Like SetTMJobHandler, but also passes a CPAITranslations collection.
    /// </summary>
    public delegate void SyncTerminologyHandler(ITranslationProviders providers, ITMSearchJob tmJob, CPAITranslations trans);

    public delegate void SetTMStateHandler(object sender, System.EventArgs args);
    public delegate void CheckTokenHandler(ITerminologyCheckData checkData);

    public delegate void SetTMIndexStateHandler(TMType type, ITMConnection connection);
    public delegate void OpenProjectHandler(CPAIProject project);
    public delegate void CloseProjectHandler(CPAIProject project);
}

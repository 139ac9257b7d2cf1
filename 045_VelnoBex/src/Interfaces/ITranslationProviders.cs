/*
 * Provider collection contract: add, read by index, count, and test for a type.
 */
using Pass.AddIn.Core;

using VelnoBex.Data;

namespace VelnoBex.Interfaces
{
    public interface ITranslationProviders
    {
        bool IsProviderTypeExist(ProviderType type);
        void AddTranslationProvider(ITranslationProvider provider);
        ITranslationProvider GetTranslationProvider(int index);
        int GetCount();
    }
}

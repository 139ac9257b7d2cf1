/*
 * Holds an import result from the translation memory library and exposes it read-only through
 * Result.
 */
using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.TMInternals
{
    public class TMImportResult
    {
        private ImportResult _importResult = null;

        public TMImportResult(ImportResult result)
        {
            _importResult = result;
        }

        public ImportResult Result { get { return _importResult; } }
    }
}

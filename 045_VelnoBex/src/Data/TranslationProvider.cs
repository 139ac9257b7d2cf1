/*
 * One source for a lookup: its kind, its file path and its project id.
 */
using System;

using VelnoBex.Interfaces;

namespace VelnoBex.Data
{
    public class TranslationProvider : ITranslationProvider
    {
        public ProviderType Type { get; set; }
        public string FilePath { get; set; }
        public int ProjectId { get; set; }

        public TranslationProvider()
        { }
    }
}

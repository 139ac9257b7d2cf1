/*
 * One lookup source: its kind, file path and project id.
 */
using System;

using VelnoBex.Data;

namespace VelnoBex.Interfaces
{
    public interface ITranslationProvider
    {
        ProviderType Type { get; set; }
        string FilePath { get; set; }
        int ProjectId { get; set; }
    }
}

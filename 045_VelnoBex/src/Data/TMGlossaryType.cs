/*
 * Bit flags for the lookup kinds a glossary serves; values combine, so 0x03 means AutoTranslation
 * plus FuzzyMatch.
 */
using System;

namespace VelnoBex.Data
{
    [Flags]
    public enum TMGlossaryType
    {
        Unknown              = 0x00000000,
        AutoTranslation      = 0x00000001,
        FuzzyMatch           = 0x00000002,
        Concordance          = 0x00000004,
        Terminology          = 0x00000008,
        BlockedWords         = 0x00000010,
    }//TMGlossaryType
}

/*
 * Contract for a connection to a glossary or project translation memory. It covers the index
 * location, index state and last error, plus, for glossaries, the languages that ParseLanguage
 * reads. It is cloneable.
 */
using System;
using System.Collections.Generic;

using VelnoBex.Data;
using VelnoBex.Tools;
using Pass.AddIn.Core;

namespace VelnoBex
{
    public interface ITMConnection : ICloneable
    {
        TMType Type { get; set; }
        bool Active { get; set; }
        string Name { get; set; }
        string FilePath { get; set; }
        string TMPath { get; set; }
        TMState State { get; set; }
        int ProjectId { get; set; }
        string LastError { get; set; }
        TMGlossaryType GlossaryType { get; set; }
        GlossaryContext GlossaryContext { get; set; }
        //For glossary only
        PLanguage SourceLanguage { get; set; }
        List<PLanguage> TargetLanguages { get; set; }

        bool ParseLanguage();
    }
}

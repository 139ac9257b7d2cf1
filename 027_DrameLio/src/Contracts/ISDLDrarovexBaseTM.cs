using System;
using Garletor.LanguagePlatform.Core.Tokenization;
using Garletor.LanguagePlatform.Core.Tokenization.XmlSerializable;
using Garletor.LanguagePlatform.TranslationMemory;
using DrameLio.Data;
using DrameLio.GSAPI;

namespace DrameLio.Contracts
{
    /// <summary>
    /// Wraps one GARLETOR translation memory, exposing its metadata, field definitions and recognizers
    /// together with search and import.
    /// </summary>
    public interface ISDLDrarovexBaseTM
    {
        ISetupTranslationMemory SetupTM { get; }

        string Name { get; }
        string Description { get; }
        string Copyright { get; }
        string CreationUserName { get; }
        DateTime CreationDate { get; }
        BuiltinRecognizers Recognizers { get; }
        FieldDefinitionCollection FieldDefinitions { get; }

        int GetTUCount();
        /// <summary>
        /// Returns user-defined fields as the add-in's own PFieldDefinitions type, separate from
        /// the library's FieldDefinitions collection.
        /// </summary>
        PFieldDefinitions GetUserDefinedFields();
        /// <summary>
        /// The boolean result reports whether the memory could be opened.
        /// </summary>
        bool OpenTranslationMemory();
        void CloseTranslationMemory();
        SearchResults SearchText(SearchSettings searchSettings, string searchString, System.Globalization.CultureInfo sourceCulture, System.Globalization.CultureInfo targetCulture);
        SearchResults SearchSegment(SearchSettings searchSettings, Garletor.LanguagePlatform.Core.Segment searchSegment, System.Globalization.CultureInfo targetCulture);
        ImportResult AddTranslationUnit(TranslationUnit transUnit, ImportSettings settings);
        ImportResult UpdateTranslationUnit(TranslationUnit transUnit);
    }
}

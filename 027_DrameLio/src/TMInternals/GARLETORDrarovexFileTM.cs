using System;
using System.Globalization;
using Garletor.LanguagePlatform.Core.Tokenization;
using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.LanguagePlatform.TranslationMemoryApi;
using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.GSAPI;

namespace DrameLio.TMInternals
{
    /// <summary>A file-based TM of the setup: opened from its path (the setup's Uri) with the stored password.</summary>
    public class GARLETORDrarovexFileTM : ISDLDrarovexBaseTM
    {
        private FileBasedTranslationMemory _TM;

        public GARLETORDrarovexFileTM(ISetupTranslationMemory setupTM)
        {
            SetupTM = setupTM;
        }

        public ISetupTranslationMemory SetupTM { get; private set; }

        private FileBasedTranslationMemory TM
        {
            get
            {
                if (_TM == null)
                    OpenTranslationMemory();
                return _TM;
            }
        }

        public string Name { get { return TM.Name; } }
        public string Description { get { return TM.Description; } }
        public string Copyright { get { return TM.Copyright; } }
        public string CreationUserName { get { return TM.CreationUserName; } }
        public DateTime CreationDate { get { return TM.CreationDate; } }
        public BuiltinRecognizers Recognizers { get { return TM.Recognizers; } }
        public FieldDefinitionCollection FieldDefinitions
        {
            get
            {
                FieldDefinitionCollection fields = new FieldDefinitionCollection();
                fields.AddRange(TM.FieldDefinitions);
                return fields;
            }
        }

        /// <summary>The file path; a file: URI is turned into its local path.</summary>
        public string FilePath
        {
            get
            {
                Uri uri;
                if (Uri.TryCreate(SetupTM.Uri, UriKind.Absolute, out uri) && uri.IsFile)
                    return uri.LocalPath;
                return SetupTM.Uri;
            }
        }

        public int GetTUCount()
        {
            return TM.LanguageDirection.GetTranslationUnitCount();
        }

        public PFieldDefinitions GetUserDefinedFields()
        {
            PFieldDefinitions fields = new PFieldDefinitions();
            foreach (FieldDefinition definition in TM.FieldDefinitions)
                fields.Add(PFieldDefinitions.FromDefinition(definition));
            return fields;
        }

        public bool OpenTranslationMemory()
        {
            string password = SetupTM.TMUser != null ? SetupTM.TMUser.Password : null;
            _TM = new FileBasedTranslationMemory(FilePath, password);
            return true;
        }

        public void CloseTranslationMemory()
        {
            _TM = null;
        }

        public SearchResults SearchText(SearchSettings searchSettings, string searchString, CultureInfo sourceCulture, CultureInfo targetCulture)
        {
            return TM.LanguageDirection.SearchText(searchSettings, searchString);
        }

        public SearchResults SearchSegment(SearchSettings searchSettings, Garletor.LanguagePlatform.Core.Segment searchSegment, CultureInfo targetCulture)
        {
            return TM.LanguageDirection.SearchSegment(searchSettings, searchSegment);
        }

        public ImportResult AddTranslationUnit(TranslationUnit transUnit, ImportSettings settings)
        {
            return TM.LanguageDirection.AddTranslationUnit(transUnit, settings);
        }

        public ImportResult UpdateTranslationUnit(TranslationUnit transUnit)
        {
            return TM.LanguageDirection.UpdateTranslationUnit(transUnit);
        }
    }
}

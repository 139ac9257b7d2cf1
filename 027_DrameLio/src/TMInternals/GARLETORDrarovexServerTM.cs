using System;
using System.Globalization;
using System.Linq;
using Garletor.LanguagePlatform.Core.Tokenization;
using Garletor.LanguagePlatform.TranslationMemory;
using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.GSAPI;
using DrameLio.GSAPI.Server;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// A TM on a TM server: found by its id (a GUID) or else by its path on the server (the path of
    /// the setup's Uri); searches and updates go to the language direction of the languages asked for.
    /// </summary>
    public class GARLETORDrarovexServerTM : ISDLDrarovexBaseTM
    {
        private GARLETORDrarovexTMServer _Server;
        private ServerBasedTranslationMemory _TM;

        public GARLETORDrarovexServerTM(ISetupTranslationMemory setupTM, GARLETORServerInfo serverInfo)
        {
            SetupTM = setupTM;
            _Server = new GARLETORDrarovexTMServer(serverInfo);
        }

        public ISetupTranslationMemory SetupTM { get; private set; }
        public ServerConnectionState ConnectionState { get { return _Server.ConnectionState; } }

        private ServerBasedTranslationMemory TM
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
        public FieldDefinitionCollection FieldDefinitions { get { return TM.FieldDefinitions; } }

        public int GetTUCount()
        {
            return TM.LanguageDirections.Sum(d => d.GetTranslationUnitCount());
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
            const TranslationMemoryProperties properties = TranslationMemoryProperties.LanguageDirections | TranslationMemoryProperties.Fields;
            try
            {
                Guid id;
                Uri uri;
                if (Guid.TryParse(SetupTM.Id, out id))
                    _TM = _Server.GetTranslationMemory(id, properties);
                else
                    _TM = _Server.GetTranslationMemory(Uri.TryCreate(SetupTM.Uri, UriKind.Absolute, out uri) ? Uri.UnescapeDataString(uri.AbsolutePath) : SetupTM.Uri, properties);
            }
            catch
            {
                _Server.ConnectionState = ServerConnectionState.Error;
                throw;
            }
            if (_TM == null)
            {
                _Server.ConnectionState = ServerConnectionState.Error;
                throw new InvalidOperationException("The translation memory " + SetupTM.Name + " was not found on the server.");
            }
            _Server.ConnectionState = ServerConnectionState.Connected;
            return true;
        }

        public void CloseTranslationMemory()
        {
            _TM = null;
            _Server.Reset();
        }

        private ServerBasedTranslationMemoryLanguageDirection Direction(CultureInfo source, CultureInfo target)
        {
            ServerBasedTranslationMemoryLanguageDirection direction = TM.GetLanguageDirection(source, target);
            if (direction == null)
                throw new InvalidOperationException(string.Format("The translation memory {0} has no language direction {1}->{2}.", SetupTM.Name, source.Name, target.Name));
            return direction;
        }

        public SearchResults SearchText(SearchSettings searchSettings, string searchString, CultureInfo sourceCulture, CultureInfo targetCulture)
        {
            return Direction(sourceCulture, targetCulture).SearchText(searchSettings, searchString);
        }

        public SearchResults SearchSegment(SearchSettings searchSettings, Garletor.LanguagePlatform.Core.Segment searchSegment, CultureInfo targetCulture)
        {
            return Direction(searchSegment.Culture, targetCulture).SearchSegment(searchSettings, searchSegment);
        }

        public ImportResult AddTranslationUnit(TranslationUnit transUnit, ImportSettings settings)
        {
            return Direction(transUnit.SourceSegment.Culture, transUnit.TargetSegment.Culture).AddTranslationUnit(transUnit, settings);
        }

        public ImportResult UpdateTranslationUnit(TranslationUnit transUnit)
        {
            return Direction(transUnit.SourceSegment.Culture, transUnit.TargetSegment.Culture).UpdateTranslationUnit(transUnit);
        }
    }
}

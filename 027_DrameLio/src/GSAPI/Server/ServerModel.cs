using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using DrameLio.GSAPI.Entities;
using Garletor.LanguagePlatform.Core.Tokenization;
using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.GSAPI.Server
{
    /// <summary>The credentials a TM server request is signed with.</summary>
    public class UserCredentials
    {
        public UserCredentials() { }

        public UserCredentials(string userName, string password, UserManagerTokenType userType)
        {
            UserName = userName;
            Password = password;
            UserType = userType;
        }

        /// <summary>A token (single sign-on) valid until the expiration date.</summary>
        public UserCredentials(string userName, string authToken, DateTime expirationDate, UserManagerTokenType userType)
        {
            UserName = userName;
            AuthToken = authToken;
            ExpirationDate = expirationDate;
            UserType = userType;
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string AuthToken { get; set; }
        public DateTime ExpirationDate { get; set; }
        public UserManagerTokenType UserType { get; set; }
        public bool HasExpired => UserType == UserManagerTokenType.Saml2User && ExpirationDate <= DateTime.UtcNow;
    }

    public class TranslationMemoryEntity : ResourceBaseEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Copyright { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationUser { get; set; }
        public BuiltinRecognizers Recognizers { get; set; }
        public ItemReference<ContainerEntity> Container { get; set; }
        public ItemCollection<LanguageDirectionEntity> LanguageDirections { get; set; } = new ItemCollection<LanguageDirectionEntity>();
        public ItemReference<FieldGroupTemplateEntity> FieldGroupTemplate { get; set; }
        public bool IsProjectTranslationMemory { get; set; }
    }

    public class LanguageDirectionEntity : ResourceBaseEntity
    {
        public string SourceCultureName { get; set; }
        public string TargetCultureName { get; set; }
        public ItemReference<TranslationMemoryEntity> TranslationMemory { get; set; }
        public int? TuCount { get; set; }

        public LanguageDirectionIdentity LanguageDirectionIdentity => new LanguageDirectionIdentity
        {
            TranslationMemoryId = TranslationMemory?.ForeignKey?.Value is Guid id ? id : Guid.Empty,
            Source = SourceCultureName,
            Target = TargetCultureName
        };
    }

    /// <summary>What to list of a server's TMs: one page, filtered by location and languages (the REST query's terms
    /// plus the page and location as the add-in names them).</summary>
    public class TranslationMemoryQuery : Garletor.TmService.Sdk.Model.TranslationMemoryQuery
    {
        public int Index { get; set; }
        public int Size { get; set; } = 100;
        public bool IsProject { get; set; }
        public string ResourceGroupPath { get; set; }
        public bool IncludeChildResourceGroups { get; set; }
    }

    /// <summary>Carries translation units in and out of the BCM documents the TM service exchanges.</summary>
    internal class BcmTuConverters : IBcmToTransUnitConverter
    {
        public Garletor.Core.Bcm.BcmModel.Document TranslationUnitsToBcm(TranslationUnit[] tus)
        {
            var document = new Garletor.Core.Bcm.BcmModel.Document();
            foreach (TranslationUnit tu in tus)
            {
                if (document.SourceLanguageCode == null && tu.SourceSegment?.Culture != null)
                    document.SourceLanguageCode = tu.SourceSegment.Culture.Name;
                if (document.TargetLanguageCode == null && tu.TargetSegment?.Culture != null)
                    document.TargetLanguageCode = tu.TargetSegment.Culture.Name;
                document.TranslationUnits.Add(tu.Duplicate());
            }
            return document;
        }

        /// <summary>Alignment data is not carried; includeAlignmentData changes nothing.</summary>
        public TranslationUnit[] BcmToTranslationUnits(Garletor.Core.Bcm.BcmModel.Document doc, bool includeAlignmentData = false)
        {
            if (doc == null)
                return new TranslationUnit[0];
            return doc.TranslationUnits.Select(tu => tu.Duplicate()).ToArray();
        }
    }

    /// <summary>A TM on a TM server, built from its entity; searches go through its language directions.</summary>
    public class ServerBasedTranslationMemory
    {
        private ServerBasedTranslationMemory(TranslationProviderServer server, TranslationMemoryEntity entity)
        {
            TranslationProviderServer = server;
            Entity = entity;
            LanguageDirections = new ReadOnlyCollection<ServerBasedTranslationMemoryLanguageDirection>(
                (entity.LanguageDirections ?? new ItemCollection<LanguageDirectionEntity>())
                .Select(d => new ServerBasedTranslationMemoryLanguageDirection(this, d)).ToList());
        }

        internal static ServerBasedTranslationMemory BuildServerBasedTranslationMemory(ClientObjectBuilder builder, TranslationMemoryEntity entity)
        {
            ClientObjectKey key = builder.CreateKey(entity);
            if (builder[key] is ServerBasedTranslationMemory cached)
                return cached;
            var tm = new ServerBasedTranslationMemory(builder.Server, entity);
            builder[key] = tm;
            return tm;
        }

        internal TranslationMemoryEntity Entity { get; }
        public TranslationProviderServer TranslationProviderServer { get; }
        public Guid Id => Entity.UniqueId ?? Guid.Empty;
        public string Name => Entity.Name;
        public string Description => Entity.Description;
        public string Copyright => Entity.Copyright;
        public DateTime CreationDate => Entity.CreationDate;
        public string CreationUserName => Entity.CreationUser;
        public BuiltinRecognizers Recognizers => Entity.Recognizers;
        public bool IsProjectTranslationMemory => Entity.IsProjectTranslationMemory;
        public string ParentResourceGroupPath => Entity.ParentResourceGroupPath;
        public ReadOnlyCollection<ServerBasedTranslationMemoryLanguageDirection> LanguageDirections { get; }

        /// <summary>The fields of the TM's field template (loaded with TranslationMemoryProperties.Fields).</summary>
        public FieldDefinitionCollection FieldDefinitions
        {
            get
            {
                var fields = new FieldDefinitionCollection();
                FieldGroupTemplateEntity template = Entity.FieldGroupTemplate?.Entity;
                if (template?.Fields != null)
                {
                    foreach (FieldEntity entity in template.Fields)
                    {
                        var definition = new FieldDefinition(entity.Name, entity.ValueType ?? FieldValueType.Unknown);
                        definition.PicklistItems.AddRange(entity.PickListItems.Select(p => new PicklistItem(p.Name)));
                        fields.Add(definition);
                    }
                }
                return fields;
            }
        }

        /// <summary>The direction between the two languages, exact names first, then same base languages.</summary>
        public ServerBasedTranslationMemoryLanguageDirection GetLanguageDirection(CultureInfo source, CultureInfo target)
        {
            return LanguageDirections.FirstOrDefault(d => string.Equals(d.SourceLanguageCode, source.Name, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(d.TargetLanguageCode, target.Name, StringComparison.OrdinalIgnoreCase))
                ?? LanguageDirections.FirstOrDefault(d => new CultureInfo(d.SourceLanguageCode).TwoLetterISOLanguageName == source.TwoLetterISOLanguageName
                    && new CultureInfo(d.TargetLanguageCode).TwoLetterISOLanguageName == target.TwoLetterISOLanguageName);
        }
    }

    /// <summary>A field template on the TM server.</summary>
    public class ServerBasedFieldsTemplate
    {
        private ServerBasedFieldsTemplate(TranslationProviderServer server, FieldGroupTemplateEntity entity)
        {
            TranslationProviderServer = server;
            Entity = entity;
        }

        internal static ServerBasedFieldsTemplate BuildServerBasedFieldsTemplate(ClientObjectBuilder builder, FieldGroupTemplateEntity entity)
        {
            ClientObjectKey key = builder.CreateKey(entity);
            if (builder[key] is ServerBasedFieldsTemplate cached)
                return cached;
            var template = new ServerBasedFieldsTemplate(builder.Server, entity);
            builder[key] = template;
            return template;
        }

        internal FieldGroupTemplateEntity Entity { get; }
        public TranslationProviderServer TranslationProviderServer { get; }
        public string Name => Entity.Name;
        public string Description => Entity.Description;
    }
}

namespace DrameLio.GSAPI
{
    /// <summary>A source of translations (a TM).</summary>
    public interface ITranslationProvider
    {
        string Name { get; }
    }

    /// <summary>One language direction of a translation provider.</summary>
    public interface ITranslationProviderLanguageDirection
    {
        CultureInfo SourceLanguage { get; }
        CultureInfo TargetLanguage { get; }
    }

    /// <summary>The field definitions of a TM.</summary>
    public class FieldDefinitionCollection : List<FieldDefinition>
    {
        public FieldDefinition this[string name] => Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}

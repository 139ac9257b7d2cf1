using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DrameLio.Contracts
{
    public interface ISentFieldsFieldValue : IBaseSetup, ICloneable
    {
        string ID { get; set; }
        Data.PEFieldValueType Type { get; set; }
        string Header { get; set; }
        bool Sent { get; set; }
    }
}
namespace DrameLio.Contracts
{
    public interface ISentFields : IEnumerable<ISentFieldsFieldValue>, IBaseSetup, ICloneable
    {
        void AddFieldValue(ISentFieldsFieldValue fieldValue);
        int GetFieldCount();
        ISentFieldsFieldValue GetFieldValue(int index);
        ISentFieldsFieldValue GetFieldValue(string id);
        void ClearFieldValues();
        void MoveUpDown(int index, bool up);
        bool IsSent(string id);
    }
}
namespace DrameLio.Contracts
{
    public interface ISetupAllLanguagePair : IBaseSetupVersion, ICloneable
    {
        bool Active { get; set; }

        ISetupTranslationMemories TranslationMemories { get; set; }
        ISetupSearch Search { get; set; }
        ISetupPenalties Penalties { get; set; }
        ISetupFilters Filters { get; set; }
        ISetupUpdate Update { get; set; }

        string GetLanguageDirection();

        bool IsTranslationMemoryExist(string id);
        bool IsAnyTMForUpdate();
        bool IsMatchesOnlyFromFirstTM();
        int GetTranslationMemoryCount();
        ISetupTranslationMemory GetTranslationMemory(string id);
        ISetupTranslationMemory GetTranslationMemory(int index);

        void AddTranslationMemory(ISetupTranslationMemory transMemory);

        void ClearLanguagePair();
    }
}
namespace DrameLio.Contracts
{
    public interface ISetupFilterCondition : IBaseSetup, ICloneable
    {
        bool NotValue { get; set; }
        Data.PField Field { get; set; }
        Data.PEOperator Operator { get; set; }
        String Value { get; set; }
        Data.PELOperator AndOr { get; set; }

        string PrepareFilterFieldText();
        string PrepareFilterOperatorText();
        string PrepareFilterCondition();
    }
}
namespace DrameLio.Contracts
{
    public interface ISetupFilterPenalty : IBaseSetup, ICloneable
    {
        string Name { get; set; }
        int Penalty { get; set; }
        bool UseParentheses { get; set; }
        /// <summary>
        /// Conditions has no setter, so callers change the condition list through the object it
        /// returns rather than by replacing it.
        /// </summary>
        Data.SetupFilterConditions Conditions { get; }

        void Reset();
    }
}
namespace DrameLio.Contracts
{
    public interface ISetupFilters : IBaseSetup, ICloneable
    {
        ISetupFilterPenalty HardFilter { get; set; }

        int GetPenaltyCount();

        void AddFilterPenalty(ISetupFilterPenalty penalty);

        ISetupFilterPenalty GetFilterPenalty(int index);

        void RemovePenaltyAt(int index);

        void ClearPenalties();
    }

}
namespace DrameLio.Contracts
{
    /// <summary>
    /// The base interfaces IBaseSetupVersion and ICloneable are listed again here even though
    /// ISetupAllLanguagePair already declares them. Repeating them adds no members.
    /// </summary>
    public interface ISetupLanguagePair : ISetupAllLanguagePair, IBaseSetupVersion, ICloneable
    {
        bool AllowLanguageBaseChecking { get; set; }
        bool ShowSystemFields { get; set; }

        System.Globalization.CultureInfo SourceLanguage { get; }
        System.Globalization.CultureInfo TargetLanguage { get; }
    }
}
namespace DrameLio.Contracts
{
    public interface ISetupLanguagePairs : IBaseSetupVersion, ICloneable
    {

        bool IsLanguagePairExist(string languageDirection);

        int GetLanguagePairCount();
        int GetTranslationMemoryCount();
        /// <summary>
        /// Language pairs are found either by position or by the direction string.
        /// GetLanguagePairKey maps a position back to that string.
        /// </summary>
        int GetLanguagePairIndex(string languageDirection);
        string GetLanguagePairKey(int index);

        ISetupLanguagePair GetLanguagePair(int index);
        ISetupLanguagePair GetLanguagePair(string languageDirection);
        ISetupTranslationMemory GetTranslationMemory(int index);
        ISetupTranslationMemory GetTranslationMemory(string id);

        bool AddLangaugePair(ISetupLanguagePair languagePair);
        bool RemoveLanguagePair(string languageDirection);

        void ClearLanguagePairs();
        ISetupLanguagePair GetLanguagePairForTMIndex(int index);

        bool Load(string filePath);
        bool Save(string filePath);
    }

}
namespace DrameLio.Contracts
{
    public interface ISetupPenalties : IBaseSetup, ICloneable
    {
        int MissingFormatting { get; set; }
        int DifferentFormatting { get; set; }
        int MultipleTranslation { get; set; }
        int AutoLocalization { get; set; }
        int TextReplacement { get; set; }
    }

}
namespace DrameLio.Contracts
{
    public interface ISetupSearch : IBaseSetup, ICloneable
    {
        int TranslationMinimumMatch { get; set; }
        int TranslationMaximumHits { get; set; }
        bool SearchFuzzyMatches { get; set; }

        int ConcordanceMinimumMatch { get; set; }
        int ConcordanceMaximumHits { get; set; }

        Data.PESearchMode SearchMode { get; set; }
    }
}
namespace DrameLio.Contracts
{
    public interface ISetupTranslationMemories : IBaseSetupVersion, ICloneable
    {
        int GetTranslationMemoryCount();
        bool IsTranslationMemoryExist(string id);
        /// <summary>
        /// Despite the "Is" prefix, this returns a memory rather than a bool, unlike
        /// IsAnyTMForUpdate on the language pair.
        /// </summary>
        ISetupTranslationMemory IsAnyTranslationMemoryForUpdate();

        void AddTranslationMemory(ISetupTranslationMemory translationMemory);

        ISetupTranslationMemory GetTranslationMemory(string id);
        ISetupTranslationMemory GetTranslationMemory(int index);

        void RemoveTranslationMemory(int index);
        void RemoveTranslationMemory(string id);
        void RemoveAllTranslationMemories();

        bool MoveUpTranslationMemory(int index);
        bool MoveDownTranslationMemory(int index);

        void MergeTranslationMemoryList(ISetupTranslationMemories copy);
    }

}
namespace DrameLio.Forms
{
    public interface IEditServerForm
    {
        System.Windows.Forms.Form Form { get; }
        bool IsValid();
    }
    public interface IEditServerParentForm
    {
        void OnProviderSelected(GSAPI.Server.IdentityProvider provider);
    }
}
namespace DrameLio.GSAPI.Entities
{
    /// <summary>
    /// The enumerator comes from the non-generic IEnumerable, so foreach yields object and items
    /// need a cast.
    /// </summary>
    public interface IItemCollection : System.Collections.IEnumerable
    {
        List<ItemIdentity> RemovedEntities { get; set; }
        bool IsLoaded { get; set; }
        void AddEntity(Item entity);
        void RemoveLocal(Item entity);
    }
}
namespace DrameLio.GSAPI.File
{
    public interface ILocalTranslationMemory
    {
        ITranslationMemoryLanguageDirection LanguageDirection { get; }
    }
}
namespace DrameLio.GSAPI.Server
{
    internal interface IAuth0LoginForm
    {
        CloudAccess.WebViewBrowserWindow Browser { get; }
        void OnUserLoggedIn(UserCredentials credentials);
    }
}
namespace DrameLio.GSAPI.Server
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly. Yes takes the value
    /// 0, so default(AllowCredentialRenewal) is Yes. No is 1 and Maybe is 2.
    /// </summary>
    enum AllowCredentialRenewal
{
    Yes,
    No,
    Maybe
}
}
namespace DrameLio.GSAPI.Server
{
    internal interface IBcmToTransUnitConverter
    {
        Garletor.Core.Bcm.BcmModel.Document TranslationUnitsToBcm(Garletor.LanguagePlatform.TranslationMemory.TranslationUnit[] tus);
        /// <summary>
        /// The default for includeAlignmentData is compiled into each call site. Changing it
        /// affects only callers that are rebuilt.
        /// </summary>
        Garletor.LanguagePlatform.TranslationMemory.TranslationUnit[] BcmToTranslationUnits(Garletor.Core.Bcm.BcmModel.Document doc, bool includeAlignmentData = false);
    }
}
namespace DrameLio.GSAPI.Server
{
    public interface IItemReference
    {
        Entities.Item Entity { get; set; }
    }
}
namespace DrameLio.GSAPI.Server
{
    public interface ITranslationMemoryAdministrationClient
    {
        PagedTranslationMemoryEntities GetTranslationMemoriesByQuery(TranslationMemoryEntityQuery query);
        TranslationMemoryEntity GetTranslationMemoryById(Entities.ItemIdentity id, string[] relationships);
        ContainerEntity GetContainerById(Entities.ItemIdentity containerId);
        LanguageDirectionEntity[] GetLanguageDirectionsByTranslationMemoryId(Entities.ItemIdentity id, string[] relationships);
        int GetTuCount(LanguageDirectionIdentity languageDirectionId);
        Garletor.LanguagePlatform.TranslationMemory.SearchResults SearchText(LanguageDirectionIdentity languageDirectionId, Garletor.LanguagePlatform.TranslationMemory.SearchSettings settings, string segment);
        Garletor.LanguagePlatform.TranslationMemory.SearchResults SearchSegment(LanguageDirectionIdentity languageDirectionId, Garletor.LanguagePlatform.TranslationMemory.SearchSettings settings, Garletor.LanguagePlatform.Core.Segment segment);
        Garletor.LanguagePlatform.TranslationMemory.ImportResult AddTranslationUnit(LanguageDirectionIdentity languageDirectionId, Garletor.LanguagePlatform.TranslationMemory.TranslationUnit tu, Garletor.LanguagePlatform.TranslationMemory.ImportSettings settings);
        Garletor.LanguagePlatform.TranslationMemory.ImportResult UpdateTranslationUnit(LanguageDirectionIdentity languageDirectionId, Garletor.LanguagePlatform.TranslationMemory.TranslationUnit tu);
        TranslationMemoryEntity GetTranslationMemoryByPath(string path, string[] relationships);
        TranslationMemoryEntity GetTranslationMemoryByUniqueId(Guid uniqueId, string[] relationships);
        FieldGroupTemplateEntity GetFieldGroupTemplateByUniqueId(Guid uniqueId);
        Entities.FieldEntity[] GetFieldsByGroupId(Guid groupId);
    }
}
namespace DrameLio.GSAPI.Server
{
    /// <summary>
    /// CustomUser is 0 and the default. The later members take 1 to 3 in order, so inserting a
    /// member shifts the values of those after it.
    /// </summary>
    public enum UserManagerTokenType
{
    /// <summary>
    /// The user is a custom (internal) user.
    /// </summary>
    CustomUser,

    /// <summary>
    /// The user is a custom Windows user.
    /// </summary>
    CustomWindowsUser,

    /// <summary>
    /// The user is a Windows user.
    /// </summary>
    WindowsUser,

    /// <summary>
    /// The user is a user configured with SAML 2.
    /// </summary>
    Saml2User
}
}
namespace DrameLio.GSAPI
{
    /// <summary>
    /// These are const strings, so their values are copied into every assembly that uses them. A
    /// changed string takes effect in a caller only after that caller is rebuilt. Each name follows
    /// the form object.action.
    /// </summary>
    public static class DatabaseServerPermissions
    {
        public const string View = "tmdbserver.view";
        public const string Add = "tmdbserver.add";
        public const string Edit = "tmdbserver.edit";
        public const string Delete = "tmdbserver.delete";
    }
}
namespace DrameLio.GSAPI
{
    public interface ITranslationMemory : ITranslationProvider
{
    /// <summary>
    /// A description of this TM
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// The copyright for this TM
    /// </summary>
    string Copyright { get; set; }

    /// <summary>
    /// The creation date.
    /// </summary>
    DateTime CreationDate { get; }

    /// <summary>
    /// The user name used to create this TM.
    /// </summary>
    string CreationUserName { get; }

    /// <summary>
    /// An optional expiration date. If an expiration date is set, the TM becomes read-only on the date 
    /// specified and can no longer be changed.
    /// </summary>
    DateTime? ExpirationDate { get; set; }

    /// <summary>
    /// The fields that are being used with this TM.
    /// </summary>
    FieldDefinitionCollection FieldDefinitions { get; }

    /// <summary>
    /// Indicates whether a permission exists for the current user.
    /// </summary>
    /// <param name="permission">The permission, for instance <see cref="P:Garletor.LanguagePlatform.TranslationMemoryApi.TranslationMemoryPermissions.Read"/></param>
    /// <returns>True, if a permission exists, false otherwise.</returns>
    bool HasPermission(string permission);
}
}
namespace DrameLio.GSAPI
{
    /// <summary>
    /// This interface has no access modifier, so it is internal and cannot be seen outside its
    /// assembly.
    /// </summary>
    interface ITranslationMemoryDescriptor
{
    /// <summary>
    /// Gets the name of the Translation Memory.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// The Uri of the Translation Memory.
    /// </summary>
    Uri Uri { get; }

    /// <summary>
    /// Gets the Identifier of this translation memory, which is a persistent object token.
    /// </summary>
    Garletor.LanguagePlatform.TranslationMemory.PersistentObjectToken Id { get; }

    /// <summary>
    /// Gets the service of this translation memory.
    /// </summary>
    Garletor.LanguagePlatform.TranslationMemoryImpl.ITranslationMemoryService Service { get; }

    /// <summary>
    /// Gets the container for this translation memory.
    /// </summary>
    Garletor.LanguagePlatform.TranslationMemoryImpl.Container Container { get; }

    /// <summary>
    /// Gets the LanguagePlatform TM Setup (file based).
    /// </summary>
    /// <returns></returns>
    Garletor.LanguagePlatform.TranslationMemoryImpl.TranslationMemorySetup GetTranslationMemorySetup();
}
}
namespace DrameLio.GSAPI
{
    public interface ITranslationMemoryLanguageDirection : ITranslationProviderLanguageDirection
    {
        int GetTranslationUnitCount();
    }
}
namespace DrameLio.GSAPI
{
    /// <summary>
    /// Same pattern as the database server permissions, with the tmcontainer prefix. As consts,
    /// they are fixed in callers at compile time.
    /// </summary>
    public static class TranslationMemoryContainerPermissions
    {
        public const string View = "tmcontainer.view";
        public const string Add = "tmcontainer.add";
        public const string Edit = "tmcontainer.edit";
        public const string Delete = "tmcontainer.delete";
    }

}
namespace DrameLio.GSAPI
{
    /// <summary>
    /// Administrator has the value 0, so an unassigned field or
    /// default(TranslationMemoryFileAccessMode) means Administrator, not ReadOnly. The members take
    /// the implicit values 0 to 3 in the order listed, so reordering them changes what a stored
    /// number means.
    /// </summary>
    public enum TranslationMemoryFileAccessMode
{
    /// <summary>
    /// Full access
    /// </summary>
    Administrator,

    /// <summary>
    /// Full access (same as Administrator)
    /// </summary>
    Maintenance,

    /// <summary>
    /// Read-write access
    /// </summary>
    ReadWrite,

    /// <summary>
    /// Readonly access only.
    /// </summary>
    ReadOnly
}
}
namespace DrameLio.GSAPI
{
    /// <summary>
    /// These are const strings with the tm prefix. A changed value reaches callers only when they
    /// are recompiled.
    /// </summary>
    public static class TranslationMemoryPermissions
    {
        public const string View = "tm.view";
        public const string Add = "tm.add";
        public const string Edit = "tm.edit";
        public const string Delete = "tm.delete";
    }

}
namespace DrameLio.GSAPI
{
    /// <summary>
/// Properties which can be loaded for a TranslationMemory object.
/// </summary>
[Flags]
public enum TranslationMemoryProperties
{
    /// <summary>
    /// Each named property is its own bit, so values combine with |. All works out to 1 + 2 + 4 + 8
    /// + 16 + 32 = 63. A test like (value &amp; None) != 0 is always false, so check for None by
    /// equality.
    /// </summary>
    None = 0,

    /// <summary>
    /// A new property needs the next free bit, 64. All includes only the members it names, so a new
    /// bit must also be added there.
    /// </summary>
    LanguageDirections = 1,

    /// <summary>
    /// The fields that are attached to this translation memory
    /// </summary>
    Fields = 2,

    /// <summary>
    /// The language resources that are attached to this translation memory
    /// </summary>
    LanguageResources = 4,

    /// <summary>
    /// The language resource data for the default language direction
    /// </summary>
    LanguageResourceData = 8,

    /// <summary>
    /// The container definition that is attached to this translation memory
    /// </summary>
    Container = 16,

    /// <summary>
    /// Loads the schduler operations that are defined for this translation memory.
    /// </summary>
    ScheduledOperations = 32,

    /// <summary>
    /// This value is a convenience parameter which indicates all of the properties.
    /// </summary>
    All = LanguageDirections | Fields | LanguageResources | LanguageResourceData | Container | ScheduledOperations
}
}
namespace DrameLio.GSAPI
{
    /// <summary>
    /// These are const strings with the tmcascade prefix. A changed value reaches callers only when
    /// they are recompiled.
    /// </summary>
    public static class TranslationProviderCascadePermissions
    {
        public const string View = "tmcascade.view";
        public const string Add = "tmcascade.add";
        public const string Edit = "tmcascade.edit";
        public const string Delete = "tmcascade.delete";
    }

}
namespace DrameLio.TMInternals{
    public enum ServerConnectionState
    {
        /// <summary>
        /// Init is 0, so a new or default value reads as Init until it is assigned. Connected is 1
        /// and Error is 2.
        /// </summary>
        Init = 0,
        Connected,
        Error,
        NotLoggedIn
    }
}namespace DrameLio.Tagging{
/// <summary>
/// PTXInfo enable merge simple objects in PTPoolItem.
/// Type hold informations about type of PTXInfo object.
/// </summary>
public enum PTXInfoType
{
    /// <summary>
    /// Text is 0 and the default, and Tag is 1. The trailing comma after Tag adds no member.
    /// </summary>
    Text = 0,
    Tag,
}
}namespace DrameLio.Tagging{
    /// <summary>
    /// Flags
    /// </summary>
public enum StoreFlag
{
    /// <summary>
    /// StoreFlag has no [Flags] attribute. Still, storeContent is 1 and storeFields takes the next
    /// implicit value, 2, so the two use separate bits. A combined value of 3 prints as "3" from
    /// ToString rather than as both names. default(StoreFlag) is 0, which no member names.
    /// </summary>
    storeContent = 1,
    storeFields
}
}namespace DrameLio.Tagging{
/// <summary>
/// Possible types
/// </summary>
public enum TagType
{
    /// <summary>
    /// Placehoder is 0 and the default. The remaining kinds take 1 to 5 in the order listed.
    /// </summary>
    Placehoder = 0,
    StartTag,
    EndTag,
    IsolatedStartTag,
    IsolatedEndTag,
    DanglingTag
}
}namespace DrameLio.Threading{
/// <summary>
/// Status
/// </summary>
public enum ThreadStatus
{
    /// <summary>
    /// Init is 0 and so is the default. The other members take 1 to 6 in the order listed, which is
    /// alphabetical. Comparing two statuses with &lt; or &gt; follows that name order, not the
    /// order in which a thread moves between states.
    /// </summary>
    Init = 0,
    Aborted,
    Aborting,
    Complete,
    Overdue,
    Running,
    Waiting
}
}

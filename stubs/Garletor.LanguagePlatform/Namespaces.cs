// Stand-in for the vendor TM SDKs (Garletor.LanguagePlatform.*, Garletor.Core.*): language resources, the TM
// descriptor types and the bilingual content (BCM) document; empty namespaces the add-in imports.
namespace Garletor.LanguagePlatform.Core.Tokenization.XmlSerializable { class Namespace { } }
namespace Garletor.LanguagePlatform.Core.Resources
{
    /// <summary>The kinds of language resources a TM holds.</summary>
    public enum LanguageResourceType { Undefined = 0, Variables, Abbreviations, OrdinalFollowers, SegmentationRules, CurrencySymbols }
}
namespace Garletor.LanguagePlatform.TranslationMemoryImpl
{
    /// <summary>Named by the TM descriptor contract only; no member is called.</summary>
    public interface ITranslationMemoryService { }
    public class Container { }
    public class TranslationMemorySetup { }
}
namespace Garletor.Core.Bcm.BcmModel
{
    /// <summary>A bilingual content document (named by the converter contract).</summary>
    public class Document
    {
        public string SourceLanguageCode { get; set; }
        public string TargetLanguageCode { get; set; }
        /// <summary>The document's content as translation units (source and target segments, fields).</summary>
        public System.Collections.Generic.List<Garletor.LanguagePlatform.TranslationMemory.TranslationUnit> TranslationUnits { get; } = new System.Collections.Generic.List<Garletor.LanguagePlatform.TranslationMemory.TranslationUnit>();
    }
}
namespace Garletor.Core.Bcm.BcmConverters { class Namespace { } }

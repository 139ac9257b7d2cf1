/*
 * Holds the shared names, file names, product codes, version numbers and error codes used across
 * the add-in, plus one version check. AddInComponent joins ConfigFileName and ServerConfigFileName
 * to its data folder to build the two paths it passes to the translator, and maps the two error
 * codes to message text in GetErrorText. Because these are const fields, their values are copied
 * into every assembly that uses them, so a changed value takes effect there only after that
 * assembly is rebuilt.
 */
namespace DrameLio
{
   public class PConstants
   {
      /// <summary>
      /// These product codes are brace-wrapped GUID strings, one per release in the trailing
      /// comments; a single changed character makes a different code.
      /// </summary>
      public const string ProductCodeTS2009   = "{399F2130-59E1-11DF-9F46-8091DFD72085}";   // DRAROVEX 2009 Freelance
      public const string ProductCodeTS2011   = "{DDEC58E0-D75A-4881-A71C-6E2C4949BF30}";   // DRAROVEX 2011 Freelance
      public const string ProductCodeTS2011SP1= "{9EEEF699-0D23-4538-8929-DF27656964FE}";   // DRAROVEX 2011 SP1
      public const string ProductCodeTS2011SP2= "{7205B6D1-2975-4DDC-85D4-30AECFBFC138}";   // DRAROVEX 2011 SP2
      public const string ProductCodeTS2011SP2R = "{D771A633-D6A3-4DB0-9E8B-4E6F44B93348}";   // DRAROVEX 2011 SP2 Refresh
      public const string ProductCodeTS2014   = "{44167752-7D08-4A49-8800-B2AE31A91A2D}";   // DRAROVEX 2014 Freelance
      public const string ProductCodeTS2014SP1 = "{B0709AD8-CF92-4E8E-9154-21B0CF43F4FD}"; // DRAROVEX 2014 SP1
      public const string ProductCodeTS2014SP2 = "{47EA73FD-3EA0-48FC-B5CE-662FFC6E91D7}"; // DRAROVEX 2014 SP2
      public const string ProductCodeTS2015    = "{27FA26BF-7D3F-458F-A4FF-3F972177B1DC}"; // DRAROVEX 2015 Freelance
      public const string ProductCodeTS2015SR2 = "{47A9C592-6A0F-4E70-8057-74DA01D28EDA}"; // DRAROVEX 2015 SR2
      public const string ProductCodeTS2015SR3 = "{1AB0C7FA-DD88-4B2E-974C-25FB201B8940}"; // DRAROVEX 2015 SR3
      public const string ProductCodeTS2017    = "{B0764AC8-49AB-46CE-A80B-7C121AB08850}"; // DRAROVEX 2017
      public const string ProductCodeTS2017SR1    = "{B1518CA3-08B3-4B98-B4EB-E516D472FD21}"; // DRAROVEX 2017 SR1
      public const string ProductCodeTS2018    = "{171830AF-975F-4171-8135-514FB74EF300}"; // DRAROVEX 2018

      /// <summary>
      /// From here the product codes are short plain names instead of GUIDs, so code handling both
      /// groups cannot assume every code has GUID form.
      /// </summary>
      public const string ProductCodeTS2017New    = "Studio2017"; // DRAROVEX Pro 2017 SR1
      public const string ProductCodeTS2019    = "Studio2019"; // DRAROVEX Pro 2019
      public const string ProductCodeTS2021    = "Studio2021"; // DRAROVEX Pro 2021
      public const string ProductCodeTS2022    = "Studio2022"; // DRAROVEX Pro 2022
      public const string ProductCodeTS2024    = "Studio2024"; // DRAROVEX Pro 2024

      // Increment this value when you make a change that is not backwards compatible
      // NOTE:  For Drarovex Studio the first 100 versions are reserved for older studio versions.
      //        Reserve 103-115 for TSPro and maintenance releases for Studio 2017+.
      public const int SettingsFileVersion   = 116;
      /// <summary>
      /// AddInComponent.GetSettingsFile combines this name with the add-in data folder; renaming it
      /// means a file saved under the old name is no longer found at that path.
      /// </summary>
      public const string ConfigFileName     = "DrarovexStudioConfig.xfg";
      public const string DrarovexStudioConfig = "DrarovexStudioConfig";
      public const string AttrVersion        = "version";
      public const string SetupOptions       = "SetupOptions";

      public const string LanguageNode       = "Language Node";
      public const string LanguagePairs      = "LanguagePairs";
      public const string AttrSourceLanguage = "SourceLanguage";
      public const string AttrTargetLanguage = "TargetLanguage";
      public const string AttrAllowLanguageBaseChecking = "AllowLanguageBaseChecking";
      public const string AttrShowSystemFields = "ShowSystemFields";
      public const string TranslationMemories= "TranslationMemories";
      public const string TranslationMemory  = "TranslationMemory";
      public const string AttrName           = "name";
      public const string AttrType           = "type";

      public const string PickListItems      = "PickListItems";
      public const string PickListItem       = "PickListItem";

      /// <summary>
      /// The change, use, creation, source and target names are three-letter codes, while the four
      /// that follow are full lowercase words; each is an exact string, so changing its spelling or
      /// case gives a different name.
      /// </summary>
      public const string ChangeDate          = "chd";
      public const string ChangeUser          = "chu";
      public const string UseDate             = "usd";
      public const string UseUser             = "usu";
      public const string UsageCounter        = "usc";
      public const string CreationDate        = "crd";
      public const string CreationUser        = "cru";
      public const string Source              = "src";
      public const string Target              = "trg";
      public const string SourcePlainLength   = "sourceplainlength";
      public const string TargetPlainLength   = "targetplainlength";
      public const string SourceTagCount      = "sourcetagcount";
      public const string TargetTagCount      = "targettagcount";

      /// <summary>
      /// These two carry the same words, one spaced and one joined; they are different strings and
      /// cannot stand in for each other.
      /// </summary>
      public const string StrAllLanguagePair  = "All Language Pair";
      public const string AllLanguagePair     = "AllLanguagePair";
      public const string LanguagePair        = "LanguagePair";
      public const string Active              = "Active";

      public const string TMId                = "TMId";
      public const string TMType              = "TMType";
      public const string TMUri               = "TMUri";
      public const string TMEnableOption      = "TMEnableOption";
      public const string TMSearchOption      = "TMSearchOption";
      public const string TMPenaltyOption     = "TMPenaltyOption";
      public const string TMUpdateOption      = "TMUpdateOption";
      public const string TMUsers             = "TMUsers";
      public const string TMUser              = "TMUser";
      public const string AccessMode          = "AccessMode";
      public const string Password            = "Password";
      public const string RememberPassword    = "RememberPassword";

      public const string SearchOption        = "SearchOption";
      public const string TranslationMinimumMatch       = "TranslationMinimumMatch";
      public const string TranslationMaximumHits        = "TranslationMaximumHits";
      public const string SearchFuzzyMatches  = "SearchFuzzyMatches";
      public const string ConcordanceMinimumMatch       = "ConcordanceMinimumMatch";
      public const string ConcordanceMaximumHits        = "ConcordanceMaximumHits";
      public const string SearchMode          = "SearchMode";

      public const string PenaltiesOption     = "PenaltiesOption";
      public const string MissingFormatting   = "MissingFormatting";
      public const string DifferentFormatting = "DifferentFormatting";
      public const string MultipleTranslation = "MultipleTranslation";
      public const string AutoLocalization    = "AutoLocalization";
      public const string TextReplacement     = "TextReplacement";

      public const string FiltersOption       = "FiltersOption";
      public const string HardFilterPenalty   = "HardFilterPenalty";
      public const string FilterPenalties     = "FilterPenalties";
      public const string FilterPenalty       = "FilterPenalty";
      /// <summary>
      /// The identifier says UseParentheses but the value is UseParenthesis; code compares the
      /// value, so it is the value's spelling that must stay stable.
      /// </summary>
      public const string UseParentheses      = "UseParenthesis";
      public const string Penalty             = "Penalty";
      public const string Conditions          = "Conditions";
      public const string FilterConditions    = "FilterConditions";
      public const string FilterCondition     = "FilterCondition";
      public const string NotValue            = "NotValue";
      public const string Operator            = "Operator";
      public const string Value               = "Value";
      public const string AndOr               = "AndOr";

      public const string AttrValueType       = "valuetype";
      public const string AttrFieldType       = "fieldtype";

      public const string UpdateOptions       = "UpdateOptions";
      public const string UpdateOption        = "UpdateOption";
      public const string UpdateUser          = "UpdateUser";
      public const string FieldValues         = "FieldValues";
      public const string FieldValue          = "FieldValue";

      /// <summary>
      /// Likewise, SentFieldOptions and SentFieldOption hold SentFieldsOptions and
      /// SentFieldsOption, with an extra s the identifiers lack.
      /// </summary>
      public const string SentFieldOptions    = "SentFieldsOptions";
      public const string SentFieldOption     = "SentFieldsOption";
      public const string SentFieldValues     = "SentFieldValues";
      public const string SentFieldValue      = "SentFieldValue";
      public const string SentFieldHeader     = "SentFieldHeader";
      public const string SentField           = "SentField";

      /// <summary>
      /// The server file has its own version constant, separate from SettingsFileVersion, so either
      /// can change without the other, though both are now 116.
      /// </summary>
      public const int ServerConfigFileVersion = 116;
      /// <summary>
      /// AddInComponent.GetServersFile joins this name to the same data folder as the settings file
      /// and passes both paths to the translator together.
      /// </summary>
      public const string ServerConfigFileName = "SDLTMServerConfig.xfg";
      public const string TMServerConnections  = "TMServerConnections";
      public const string TMServerConnection   = "TMServerConnection";
      /// <summary>
      /// The colon is part of the marker value, so any prefix check against it needs the colon too.
      /// </summary>
      public const string SysFieldMarker       = "Sys:";
      /// <summary>
      /// GetErrorText compares the long error it receives against these two codes and sets the
      /// matching message; any other code leaves text unchanged and still returns 0. For example,
      /// err equal to ErrTSInstallLocationError yields MSG_TS_INSTALL_LOCATION_ERROR.
      /// </summary>
      public   const long ErrTSInstallLocation = -2147221203;
      public   const long ErrTSInstallLocationError = -2147221202;
      /// <summary>
      /// Returns true only above 115: 116, the present value of both file versions, gives true,
      /// while 115 and every lower version, including the reserved 103 to 115 range, give false.
      /// </summary>
      public static bool UseNewPassword(int version) { return version > 115; }
   }
}

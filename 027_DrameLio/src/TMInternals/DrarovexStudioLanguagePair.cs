/*
 * Routes one language pair's requests to its list of translation memories. Each search lazily
 * builds one shared search settings object, applies the search type for the request, then walks
 * the memories in list order. Memories that are inactive, in error or not set up for that kind of
 * search are skipped. Each remaining memory gets its own penalty written into the shared settings
 * just before it is called. Fuzzy and concordance searches can stop after the first memory that
 * reports matches. Storing resolves the update user once, aligns the store data's languages with
 * this pair, writes to every updatable memory and warns if none received the data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PassLib;
using Pass.AddIn.Framework;

using Garletor.LanguagePlatform.TranslationMemory;

using DrameLio.Data;
using DrameLio.Contracts;
using DrameLio.Tools;
using DrameLio.Resources;
using DrameLio.TMInternals;
using System.Security.Principal;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// DrarovexStudioLanguagePair Class
    /// </summary>
    public class DrarovexStudioLanguagePair
    {
        /// <summary>
        /// Cached user name stamped on stored translations. It is filled on the first store and
        /// reused for the life of this object, so a later change of the configured user type has no
        /// effect here.
        /// </summary>
        private string _updateUser = string.Empty;
        #region Attributes

        /// <summary>
        /// SetUp for this Language pair
        /// </summary>
        private ISetupLanguagePair _SetupLanguagePair;
        /// <summary>
        /// Translations Callback
        /// </summary>
        private ITranslationsCallback _TransCallback;
        /// <summary>
        /// DrarovexStudio-Translation Memories
        /// </summary>
        private List<DrarovexStudioTM> _TMList;
        /// <summary>
        /// TM-SearchMode
        /// </summary>
        private TMSearchSettings _SearchSettings;

        #endregion

        #region Accessor Methods

        /// <summary>
        /// AllowLanguageBaseChecking Property
        /// </summary>
        /// 
        public bool AllowLanguageBaseChecking
        {
            get
            {
                // Without a setup the pair reports no base-language checking, which also keeps it
                // out of the fallback lookup that matches pairs by neutral culture.
                if (_SetupLanguagePair == null)
                {
                    return false;
                }
                return _SetupLanguagePair.AllowLanguageBaseChecking;
            }
        }
        /// <summary>
        /// ShowSystemFields Property
        /// </summary>
        /// 
        public bool ShowSystemFields
        {
            get
            {
                if (_SetupLanguagePair == null)
                {
                    return false;
                }
                return _SetupLanguagePair.ShowSystemFields;
            }
        }
        /// <summary>
        /// SourceLanguage Property
        /// </summary>
        /// 
        public CultureInfo SourceLanguage
        {
            get
            {
                // Without a setup both languages fall back to the invariant culture, which
                // compares unequal to any specific request culture.
                if (_SetupLanguagePair == null)
                {
                    return CultureInfo.InvariantCulture;
                }
                return _SetupLanguagePair.SourceLanguage;
            }
        }
        /// <summary>
        /// TargetLanguage Property
        /// </summary>
        /// 
        public CultureInfo TargetLanguage
        {
            get
            {
                if (_SetupLanguagePair == null)
                {
                    return CultureInfo.InvariantCulture;
                }
                return _SetupLanguagePair.TargetLanguage;
            }
        }

        #endregion

        /// <summary>
        /// Constructor : Create StudioLanguagePair
        /// </summary>
        /// <param name="setupLangPair"></param>
        /// <param name="tmList"></param>
        /// <param name="callback"></param>
        
        public DrarovexStudioLanguagePair(ISetupLanguagePair setupLangPair, List<DrarovexStudioTM> tmList, ITranslationsCallback callback)
        {
            _SetupLanguagePair = setupLangPair;
            // The list is kept by reference, not copied; FreeLanguagePair empties this same list
            // object.
            _TMList = tmList;
            _TransCallback = callback;
        }
        /// <summary>
        /// Free Language Pair
        /// </summary>
        public void FreeLanguagePair()
        {
            // Each memory is closed before the list is emptied. Afterwards the memory count is
            // zero, so every search and store on this pair returns at once.
            foreach (DrarovexStudioTM tekTM in _TMList)
            {
                tekTM.CloseTM();
            }
            _TMList.Clear();
        }
        /// <summary>
        /// IsLanguagePairActive
        /// </summary>
        /// <returns></returns>
        public bool IsLanguagePairActive()
        {
            // Unlike the property getters, this reads the setup with no null check, so the pair
            // must have been built with a setup.
            return _SetupLanguagePair.Active;
        }
        /// <summary>
        /// Get Translation-Memory-Count per Language-Pair
        /// </summary>
        /// <returns></returns>
        private int GetDrarovexTMCount()
        {
            if (_TMList != null)
            {
                return _TMList.Count;
            }
            return 0;
        }
        private void HandleTag(ITranslationReqData reqData, ref ISearchTagHandler searchTagHandler)
        {
            // The handler is built at most once per request. Callers pass the same variable by
            // reference for each memory, so the first qualifying memory builds it from the source
            // PTX and later memories reuse it; if no memory qualifies, none is built.
            if (searchTagHandler != null)
            {
                return;
            }
            searchTagHandler = new DrameLio.Tagging.SearchTagHandler();
            searchTagHandler.CreateSegmentFromPTX(reqData.SourceString, PTools.GetLanguageWithRegionCode(reqData.SourceLanguage));
        }
        /// <summary>
        /// Initialize the search settings
        /// </summary>
        /// <returns></returns>
        private bool InitSearchSettings()
        {
            bool retVal = true;
            try
            {
                // Settings are built from the pair setup once and reused by all later requests. If
                // construction throws, the error is logged, the field stays null and the request
                // is dropped; the next request tries again.
                if (_SearchSettings != null)
                {
                    return retVal;
                }
                _SearchSettings = new TMSearchSettings(_SetupLanguagePair);
            }
            catch (Exception e)
            {
                _TransCallback.WriteLog("DrarovexStudio : " + e.Message, DrameLio.Data.PEMsgLogType.LogError);
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Calls AutoTranslate of all TM-Instances with a specified Source-Segment
        /// </summary>
        /// <param name="reqData">Required data to search the corresponding TUs</param>
        /// <param name="transCallback">Auto Translation Callback</param>
        public void AutoTranslate(ITranslationReqData reqData, IAutoTranslationCallback transCallback)
        {
            // An empty or freed list ends the request before any settings are built.
            if (GetDrarovexTMCount() == 0)
            {
                return;
            }

            if (!InitSearchSettings())
            {
                return;
            }
            // The search type is applied on every request because this one settings object serves
            // pre-translation, fuzzy and concordance searches in turn.
            _SearchSettings.ApplySearchOptions(PESearchType.PreTranslate, reqData);
            
            ISearchTagHandler tagHandler = null;

            foreach (DrarovexStudioTM tm in _TMList)
            {
                if (tm.IsActiveTM() && tm.IsValidTM() && tm.IsForPreTranslation())
                {
                    HandleTag(reqData, ref tagHandler);

                    // The penalty must be set right before each call because the shared settings
                    // hold only the last value written. With penalties 0 and 5 on two memories,
                    // the first searches with 0 and the second with 5.
                    _SearchSettings.ApplyProviderPenalty(tm.GetPenalty());

                    // Every qualifying memory is searched; there is no early stop at this level,
                    // and stopping on the callback's answer happens inside each memory.
                    tm.AutoTranslate(_SearchSettings, tagHandler, reqData, transCallback, ShowSystemFields);
                }
            }
        }
        /// <summary>
        /// Calls Translate of all TM-Instances with a specified Source-Segment
        /// </summary>
        /// <param name="reqData">Required data to search the corresponding TUs</param>
        public void Translate(ITranslationReqData reqData)
        {
            if (GetDrarovexTMCount() == 0)
            {
                return;
            }

            if (!InitSearchSettings())
            {
                return;
            }
            
            _SearchSettings.ApplySearchOptions(PESearchType.FuzzyMatch, reqData);

            ISearchTagHandler tagHandler = null;

            foreach (DrarovexStudioTM tm in _TMList)
            {
                if (tm.IsActiveTM() && tm.IsValidTM() && tm.IsForFuzzyTranslation())
                {
                    HandleTag(reqData, ref tagHandler);

                    _SearchSettings.ApplyProviderPenalty(tm.GetPenalty());

                    if (tm.Translate(_SearchSettings, tagHandler, reqData, ShowSystemFields))
                    {
                        // With the first-memory-only option, the loop ends after the first memory
                        // that delivered at least one match. A memory that found nothing lets the
                        // loop go on. Example: for memories A, B, C where A finds nothing and B
                        // finds matches, A and B are searched and C is not.
                        if (_SetupLanguagePair.IsMatchesOnlyFromFirstTM())
                        {
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Calls GetConcordances of all TM-Instances with a specified Source-Segment
        /// </summary>
        /// <param name="reqData">Required data to search the corresponding TUs</param>
        public void GetConcordances(ITranslationReqData reqData)
        {
            if (GetDrarovexTMCount() == 0)
            {
                return;
            }

            if (!InitSearchSettings())
            {
                return;
            }

            _SearchSettings.ApplySearchOptions(PESearchType.Concordance, reqData);

            foreach (DrarovexStudioTM tm in _TMList)
            {
                // No tag handler is built for concordance; the memory reads the source string from
                // the request data.
                if (tm.IsActiveTM() && tm.IsValidTM() && tm.IsForConcordance())
                {
                    _SearchSettings.ApplyProviderPenalty(tm.GetPenalty());

                    if (tm.GetConcordances(_SearchSettings, reqData, ShowSystemFields))
                    {
                        if (_SetupLanguagePair.IsMatchesOnlyFromFirstTM())
                        {
                            return;
                        }
                    }
                }
            }
        }

        private void SetUpdateUser(ITranslationStoreData storeData)
        {
            if (string.IsNullOrEmpty(_updateUser))
            {
                // The user is resolved once per pair: the add-in's application user, the current
                // Windows account name, or a fixed fallback name for any other type.
                switch (this._SetupLanguagePair.Update.UpdateUserType)
                {
                    case PEUserType.PassoloUser:
                        _updateUser = AddInComponent.AppUserName;
                        break;
                    case PEUserType.WindowsUser:
                        _updateUser = WindowsIdentity.GetCurrent().Name.ToString();
                        break;
                    default:
                        _updateUser ="Passolo";
                        break;
                }
            }
            // The cached name is stamped on every call, including those after it was first
            // resolved.
            storeData.UserName = _updateUser;
        }

        /// <summary>
        /// Calls StoreTranslation of all TM-Instances with a specified Translation
        /// </summary>
        /// <param name="storeData">Required data to update the TM</param>
        /// <param name="tuUpdateMode">Update-Mode</param>
        public void StoreTranslation(ITranslationStoreData storeData, bool tuUpdateMode)
        {
            if (GetDrarovexTMCount() == 0)
            {
                return;
            }
            // The flag is set once any memory has been handed the data, whether or not its import
            // then succeeds.
            bool okTMFound = false; //and updated(invalid TM's will break unlimited updateable TM's)
            bool notUpdatable = false;
            bool notOpenable = false;
            foreach (DrarovexStudioTM tm in _TMList)
            {
                // Inactive memories, either disabled in setup or shut down after a fatal error,
                // feed the not-enabled warning. A memory in error that is still enabled is skipped
                // without feeding either warning.
                if (!tm.IsActiveTM())
                {
                    notOpenable = true;
                    continue; // inactive TM found
                }
                if (!tm.IsValidTM())
                {
                    continue;
                }
                else
                {
                    if (tm.IsForUpdate())
                    {
                        TMImportSettings importSettings = new TMImportSettings();

                        // User-defined fields are attached only when at least one is configured,
                        // and only for the memory whose connection string equals the configured
                        // update URI.
                        if (_SetupLanguagePair.Update.GetFieldCount() > 0 && _SetupLanguagePair.Update.UpdateTMUri == tm.GetConnectionString())
                        {
                            importSettings.SetUserDefinedField(_SetupLanguagePair.Update);
                        }

                        // The user is stamped before the update mode is chosen: true overwrites
                        // existing units, false adds new ones.
                        SetUpdateUser(storeData);
                        // Translation-Unit-Update-Mode
                        importSettings.Settings.ExistingTUsUpdateMode = tuUpdateMode ? Garletor.LanguagePlatform.TranslationMemory.ImportSettings.TUUpdateMode.Overwrite : Garletor.LanguagePlatform.TranslationMemory.ImportSettings.TUUpdateMode.AddNew;

                        // fix store data langage codes
                        storeData = this.FixStoreDataLanguage(storeData);

                        tm.StoreTranslation(importSettings, storeData);
                        okTMFound = true;
                    }
                    else
                    {
                        notUpdatable = true;
                    }
                }
            }
            // Warnings are written only when no memory received the data and error display is
            // still on. Writing one switches error display off, so later stores skip these
            // warnings while it stays off.
            if (!okTMFound && AddInComponent.ShowErrorsEnabled() == true)
            {
                if (notUpdatable == true) _TransCallback.WriteLog(TSStringTable.MSG_WRN_TM_NOT_UPDATABLE, PEMsgLogType.LogWarning);
                if (notOpenable == true) _TransCallback.WriteLog(TSStringTable.MSG_WRN_TM_NOT_ENABLED, PEMsgLogType.LogWarning);
                if ((notUpdatable || notOpenable)) AddInComponent.EnableShowErrors(false);
            }
        }
        /// <summary>
        /// Fixes the StoreData from language setting and base language adjustments
        /// </summary>
        /// <param name="storeData"></param>
        /// <returns></returns>
        private ITranslationStoreData FixStoreDataLanguage(ITranslationStoreData storeData)
        {
            ITranslationStoreData retStoreData = storeData;

            // The request's neutral cultures drive the rewrite. With this pair set to en-US and a
            // request in en-GB, both share neutral en, so the source becomes this pair's LCID; a
            // request in de-DE keeps its own language.
            CultureInfo neutralSrcCulture = PTools.GetNeutralCulture(PTools.GetLanguageWithRegionCode(retStoreData.SourceLanguage));
            CultureInfo neutralTrgCulture = PTools.GetNeutralCulture(PTools.GetLanguageWithRegionCode(retStoreData.TargetLanguage));

            // check allow base language
            if (this.AllowLanguageBaseChecking)
            {
                // check for base language if only one match on the base languages is given
                // if source
                if (!this.SourceLanguage.Equals(CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, retStoreData.SourceLanguage, null)))
                {
                    // The language is only rewritten when this pair's culture differs from the request
                    // culture and shares its neutral base; otherwise the request keeps its own
                    // language.
                    if (PTools.GetNeutralCulture(this.SourceLanguage).Equals(neutralSrcCulture))
                    {
                        retStoreData.SourceLanguage = this.SourceLanguage.LCID;
                    }
                }
                // if target
                if (!this.TargetLanguage.Equals(CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, retStoreData.TargetLanguage, null)))
                {
                    // The target follows the same rule as the source, checked on its own, so only
                    // one side may be rewritten.
                    if (PTools.GetNeutralCulture(this.TargetLanguage).Equals(neutralTrgCulture))
                    {
                        retStoreData.TargetLanguage = this.TargetLanguage.LCID;
                    }
                }
            }
            return retStoreData;
        }
    }
}

/*
 * Builds and serves the translation-memory structure for all configured language pairs.
 * DrarovexStudioLanguagePairs reads the add-in setup once, creating for each configured memory
 * either a new file memory or a server memory shared by setup Id, wrapping each in a
 * DrarovexStudioTM and grouping them by language direction. A request goes to the pair registered
 * under its exact direction or, failing that, to active pairs ranked by how closely their cultures
 * match. Searches use only the top pair, while stores go to every pair found. DrarovexStudioTM
 * opens its memory on first use, passes filtered and ranked candidates to the callbacks, and shuts
 * itself down after exceptions from opening, pre-translating, concordance search or storing.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Windows.Forms;

using PassLib;
using PExceptionLogger;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.Tools;
using VelnoBex.Tools;
using DrameLio.Resources;

using Garletor.Core.Bcm.BcmModel;
using Garletor.LanguagePlatform.Core;
using Garletor.LanguagePlatform.TranslationMemoryImpl;
using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// DrarovexStudioLanguagePairs Class
    /// </summary>
    public class DrarovexStudioLanguagePairs
    {
        /// <summary>
        /// Translation Callback
        /// </summary>
        private ITranslationsCallback _TransCallback;

        /// <summary>
        /// Translation Memories
        /// </summary>
        private SyncDictionary<string, ISDLDrarovexBaseTM> _TranslationMemories;

        /// <summary>
        /// LanguagePairs
        /// </summary>
        private SyncDictionary<string, DrarovexStudioLanguagePair> _LanguagePairs;

        #region Create DrarovexStudio Environment

        /// <summary>
        /// Create DrarovexStudioLanguagePairs
        /// </summary>
        /// <param name="transCallback"></param>
        
        public DrarovexStudioLanguagePairs(ITranslationsCallback transCallback)
        {
            _TransCallback = transCallback;
            // Server memories are cached here by setup Id, so pairs naming the same server memory
            // reuse one instance; file memories never enter this cache.
            _TranslationMemories = new SyncDictionary<string, ISDLDrarovexBaseTM>();
            _LanguagePairs = new SyncDictionary<string, DrarovexStudioLanguagePair>();
        }
        /// <summary>
        /// Initializes the Setup Options for the Drarovex Studio API
        /// </summary>
        /// <param name="options"></param>
        
        private void InitializeSetupOptions(ISetupOptions options)
        {
        }
        /// <summary>
        /// Initialize DrarovexStudio Environment with a certain SetUp
        /// </summary>
        /// <param name="setupTransMemory"></param>
        /// <returns></returns>
        
        private ISDLDrarovexBaseTM GetGARLETORDrarovexStudioTM(ISetupTranslationMemory setupTransMemory)
        {
            // A file memory is created anew on every call, so two pairs naming the same file get
            // separate objects.
            if (setupTransMemory.Type == TranslationMemoryType.File)
            {
                return new GARLETORDrarovexFileTM(setupTransMemory);
            }
            // get the servers infos from the global server list
            GARLETORServerInfoList serverInfoList = GlobalTMServerList.Singleton;

            ISDLDrarovexBaseTM baseTM = null;

            if (!_TranslationMemories.TryGetValue(setupTransMemory.Id, out baseTM))
            {
                GARLETORServerInfo serverInfo = serverInfoList.GetServerInfo(setupTransMemory);
                // Without server info nothing is cached and null is returned, so the caller leaves
                // the memory out of the pair; the lookup is repeated for the next pair that names
                // it.
                if (serverInfo != null)
                {
                    baseTM = new GARLETORDrarovexServerTM(setupTransMemory, serverInfo);
                    _TranslationMemories.Add(setupTransMemory.Id, baseTM);
                }
            }
            return baseTM;
        }

        #endregion

        #region Initialize LanguagePair structure

        /// <summary>
        /// Initialize LanguagePairs based on the SetUp configuration
        /// </summary>
        /// <param name="addinSetup"></param>
        public void InitializeLanguagePairs(IAddinSetup addinSetup)
        {
            // For every language pair
            for (int i = 0; i < addinSetup.GetLanguagePairCount(); i++)
            {
                ISetupLanguagePair languagePair = addinSetup.GetLanguagePair(i);

                int tmCount = languagePair.TranslationMemories.GetTranslationMemoryCount();
                // Pairs with no configured memories are never registered, so requests for their
                // direction go to the fallback lookup.
                if (tmCount == 0)
                {
                    continue;
                }
                // Create the structure
                List<DrarovexStudioTM> tmList = new List<DrarovexStudioTM>(tmCount);
                DrarovexStudioLanguagePair langPair;

                // Create the translation memory access for the particular languagepair
                for (int j = 0; j < tmCount; j++)
                {
                    ISetupTranslationMemory tm = languagePair.TranslationMemories.GetTranslationMemory(j);
                    ISDLDrarovexBaseTM baseTM = GetGARLETORDrarovexStudioTM(tm);
                    // if there is a drarovex tm then add it to the list
                    if (baseTM != null)
                    {
                        // A pair is still registered when every memory was dropped; its list is
                        // then empty and all of its operations return at once.
                        tmList.Add(new DrarovexStudioTM(baseTM, _TransCallback));
                    }
                }
                // initialize a new DrarovexStudioLanguagePair class
                langPair = new DrarovexStudioLanguagePair(languagePair, tmList, _TransCallback);
                // remember the translation options
                _LanguagePairs.Add(languagePair.GetLanguageDirection(), langPair);
            }
        }

        #endregion

        #region Handle LanguagePairs

        /// <summary>
        /// Get count of language pairs
        /// </summary>
        /// <returns></returns>
        public int GetLanguagePairCount()
        {
            return _LanguagePairs.Count;
        }
        /// <summary>
        /// Get corresponding language pair
        /// </summary>
        /// <param name="sourceLanguage"></param>
        /// <param name="targetLanguage"></param>
        /// <returns></returns>
        private List<DrarovexStudioLanguagePair> GetDrarovexStudioLangPair(int sourceLanguage, int targetLanguage)
        {
            string langPair = GetLanguageDirection(sourceLanguage, targetLanguage);
            DrarovexStudioLanguagePair pair = null;
            List<DrarovexStudioLanguagePair> retVal = new List<DrarovexStudioLanguagePair>();

            if (_LanguagePairs.ContainsKey(langPair))
            {
                _LanguagePairs.TryGetValue(langPair, out pair);
            }

            // A pair registered under the exact direction key is used without checking whether it
            // is active or allows base checking; the ranked fallback runs only when there is no
            // such key.
            if (pair != null)
            {
                retVal.Add(pair);
            }
            else
            {
                retVal.AddRange(GetMatchingDrarovexStudioLangPair(sourceLanguage, targetLanguage));
            }
            return retVal;
        }
        /// <summary>
        /// Get matching language pair
        /// </summary>
        /// <param name="sourceLanguage"></param>
        /// <param name="targetLanguage"></param>
        /// <returns></returns>
        private List<DrarovexStudioLanguagePair> GetMatchingDrarovexStudioLangPair(int sourceLanguage, int targetLanguage)
        {
            List<DrarovexStudioLanguagePair> languagePairs = new List<DrarovexStudioLanguagePair>();
            // The four variables serve only as flags recording which kinds of match have been
            // seen; none of them is returned.
            DrarovexStudioLanguagePair baseMatchPair = null; //en-us -> en-us  or en-us -> de-de
            DrarovexStudioLanguagePair fullMatchPair = null; //en-us -> en-us
            DrarovexStudioLanguagePair srcMatchPair = null;  //en-us -> en-uk
            DrarovexStudioLanguagePair trgMatchPair = null;  //en-gb -> en-us
            System.Globalization.CultureInfo srcLang, trgLang;

            try
            {
                // These conversions only validate the request codes. If either throws, the error
                // is logged and an empty list is returned, so callers do nothing.
                CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, sourceLanguage, null);
                CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, targetLanguage, null);
            }
            catch (Exception e)
            {
                AddInComponent.StaticAppTools.WriteLog(e.Message + "\n" + e.StackTrace, ATLogType.error);
                return languagePairs;
            }

            // get search language which is active
            srcLang  = PTools.GetNeutralCulture(PTools.GetLanguageWithRegionCode(sourceLanguage));
            // Neutral cultures of the request, used for the base-language comparisons below.
            trgLang  = PTools.GetNeutralCulture(PTools.GetLanguageWithRegionCode(targetLanguage));

            foreach (DrarovexStudioLanguagePair langPair in _LanguagePairs.Values)
            {
                // Only active pairs that allow base checking take part in the fallback.
                if (langPair.IsLanguagePairActive() && langPair.AllowLanguageBaseChecking)
                {
                    if (langPair.SourceLanguage.Equals(CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, sourceLanguage, null)) &&
                        langPair.TargetLanguage.Equals(CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, targetLanguage, null)))
                    {
                        if (fullMatchPair == null)
                        {
                            fullMatchPair = langPair;
                        }
                        // An exact match of both cultures always goes to the front of the list.
                        languagePairs.Insert(0, langPair);
                    }
                    else if (langPair.SourceLanguage.Equals(CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, sourceLanguage, null)) && PTools.GetNeutralCulture(langPair.TargetLanguage).Equals(trgLang))
                    {
                        if (srcMatchPair == null)
                        {
                            srcMatchPair = langPair;
                        }
                        // A pair with the exact source and a target of the same neutral culture
                        // goes to the front unless an exact match was already seen, in which case
                        // it is appended.
                        if (fullMatchPair == null)
                        {
                            languagePairs.Insert(0, langPair);
                        }
                        else
                        {
                            languagePairs.Add(langPair);
                        }
                    }
                    else if (PTools.GetNeutralCulture(langPair.SourceLanguage).Equals(srcLang) && langPair.TargetLanguage.Equals(CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, targetLanguage, null)))
                    {
                        if (trgMatchPair == null)
                        {
                            trgMatchPair = langPair;
                        }
                        // A pair with the exact target and a source of the same neutral culture
                        // leads only if no exact or source-side match has been seen yet.
                        if (fullMatchPair == null && srcMatchPair == null)
                        {
                            languagePairs.Insert(0, langPair);
                        }
                        else
                        {
                            languagePairs.Add(langPair);
                        }
                    }
                    else if (PTools.GetNeutralCulture(langPair.SourceLanguage).Equals(srcLang) && PTools.GetNeutralCulture(langPair.TargetLanguage).Equals(trgLang))
                    {
                        if (baseMatchPair == null)
                        {
                            baseMatchPair = langPair;
                        }
                        // A pair sharing only the neutral cultures ranks lowest and leads only if
                        // nothing better has been seen.
                        if (fullMatchPair == null  && srcMatchPair == null && trgMatchPair == null)
                        {
                            languagePairs.Insert(0, langPair);
                        }
                        else
                        {
                            languagePairs.Add(langPair);
                        }
                    }
                }
            }
            // Example: a request en-US to de-DE, with pairs en-US to de-AT and en-GB to de-DE,
            // yields the de-AT pair first in either visiting order. Seen second, it is inserted
            // ahead of the de-DE pair; seen first, it makes the de-DE pair be appended.
            return languagePairs;
        }
        /// <summary>
        /// Get the complete languagePairDirection
        /// </summary>
        /// <param name="srcLCID"></param>
        /// <param name="trgLCID"></param>
        /// <returns></returns>
        private string GetLanguageDirection(int srcLCID, int trgLCID)
        {
            return PTools.GetLanguageDirection(srcLCID, trgLCID);
        }

        #endregion

        /// <summary>
        /// Auto-Translate one segment
        /// </summary>
        /// <param name="reqData">Request Data</param>
        /// <param name="transCallback">Auto Translation Callback</param>
        public void AutoTranslate(ITranslationReqData reqData, IAutoTranslationCallback transCallback)
        {
            List<DrarovexStudioLanguagePair> langPairs = GetDrarovexStudioLangPair(reqData.SourceLanguage, reqData.TargetLanguage);
            if (langPairs.Count == 0)
            {
                return;
            }
            // Searches use only the top-ranked pair. An inactive pair can reach here only through
            // an exact key hit, and then nothing is searched.
            DrarovexStudioLanguagePair langPair = langPairs[0];
            if (langPair != null && langPair.IsLanguagePairActive())
            {
                    langPair.AutoTranslate(reqData, transCallback);
            }
        }
        /// <summary>
        /// Translate one segment
        /// </summary>
        /// <param name="reqData">Request Data</param>
        public void Translate(ITranslationReqData reqData)
        {
            List<DrarovexStudioLanguagePair> langPairs = GetDrarovexStudioLangPair(reqData.SourceLanguage, reqData.TargetLanguage);
            if (langPairs.Count == 0)
            {
                return;
            }
            // Fuzzy search follows the same single-pair rule as pre-translation.
            DrarovexStudioLanguagePair langPair = langPairs[0];
            if (langPair != null && langPair.IsLanguagePairActive())
            {
                    langPair.Translate(reqData);
            }
        }
        /// <summary>
        /// Get concordances
        /// </summary>
        /// <param name="reqData">Request Data</param>
        public void GetConcordances(ITranslationReqData reqData)
        {
            List<DrarovexStudioLanguagePair> langPairs = GetDrarovexStudioLangPair(reqData.SourceLanguage, reqData.TargetLanguage);
            if (langPairs.Count == 0)
            {
                return;
            }
            // Concordance search also uses only the top-ranked pair.
            DrarovexStudioLanguagePair langPair = langPairs[0];
            if (langPair != null && langPair.IsLanguagePairActive())
            {
                    langPair.GetConcordances(reqData);
            }
        }
        /// <summary>
        /// Store translation
        /// </summary>
        /// <param name="storeData">Required data to update the TM</param>
        /// <param name="tuUpdateMode">Update-Mode</param>
        public void StoreTranslation(ITranslationStoreData storeData, bool tuUpdateMode)
        {
            List<DrarovexStudioLanguagePair> LangPairs = new List<DrarovexStudioLanguagePair>();
            LangPairs.AddRange(GetDrarovexStudioLangPair(storeData.SourceLanguage, storeData.TargetLanguage));
            foreach (DrarovexStudioLanguagePair langPair in LangPairs)
            {
                if (langPair != null && langPair.IsLanguagePairActive())
                {
                        // Stores go to every pair returned, so a fallback lookup can write one
                        // translation into several pairs. The store data's languages are
                        // overwritten with each pair's LCIDs before its store, so the data leaves
                        // carrying the last pair's languages.
                        storeData.SourceLanguage = langPair.SourceLanguage.LCID;
                        storeData.TargetLanguage = langPair.TargetLanguage.LCID;
                        langPair.StoreTranslation(storeData, tuUpdateMode);
                }
            }
        }
        /// <summary>
        /// Free Language Pair
        /// </summary>
        public void FreeLanguagePairList()
        {
            // Each pair closes its memories before the pair table is emptied.
            foreach (DrarovexStudioLanguagePair pair in _LanguagePairs.Values)
            {
                pair.FreeLanguagePair();
            }
            _LanguagePairs.Clear();
        }
    }
    /// <summary>
    /// DrarovexStudioTM Class
    /// </summary>
    public class DrarovexStudioTM : BaseTM
    {
        /// <summary>
        /// Translations Callback
        /// </summary>
        private ITranslationsCallback _TransCallback;
        /// <summary>
        /// Drarovex Studio TM-Access
        /// </summary>
        private GARLETORDrarovexTMAccess _TMAccess;
        /// <summary>
        /// TM-Origin
        /// </summary>
        private string _Origin;

        /// <summary>
        /// Being static, this one lock serializes opening across every DrarovexStudioTM instance,
        /// not just this one.
        /// </summary>
        private static readonly object _Lock = new object();

        /// <summary>
        /// Create DrarovexStudioTM
        /// </summary>
        /// <param name="garletorDrarovexBaseTM"></param>
        /// <param name="transCallback"></param>
        
        public DrarovexStudioTM(ISDLDrarovexBaseTM garletorDrarovexBaseTM, ITranslationsCallback transCallback)
        {
            // Enable, update and sent-field settings are all read through this setup.
            _SetupTranslationMemory = garletorDrarovexBaseTM.SetupTM;
            _TransCallback = transCallback;
            _TMAccess = new GARLETORDrarovexTMAccess(garletorDrarovexBaseTM);
            // Starting in the initial state means the memory is not reported open, so the first
            // operation opens it.
            SetTMState(PETMState.Init);
        }
        /// <summary>
        /// Write an error message for the user in the satus bar of passolo
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="exMsg"></param>
        private void WriteErrorToPassolo(string msg, string exMsg)
        {
            // The arguments fill the message's format slots: index 0 receives the memory name and
            // index 1 the error text.
            string newMsg = string.Format(msg, _SetupTranslationMemory.Name, exMsg);
            _TransCallback.WriteLog(newMsg, DrameLio.Data.PEMsgLogType.LogError);
        }
        /// <summary>
        /// Write an error message for the user in the satus bar of passolo
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="ex"></param>
        private void WriteErrorToPassolo(string msg, Exception ex)
        {
            WriteErrorToPassolo(msg, ex.Message);
        }
        /// <summary>
        /// Open TradeosStudio-TM based on the situation
        /// Setup the translation memory for the DrarovexStudio
        /// </summary>
        /// <returns></returns>
        private bool OpenDrarovexStudioTM()
        {
            bool retVal = true;
            
            // A memory already open returns at once, without taking the lock.
            if (IsOpenedTM())
            {
                return retVal;
            }
            
            lock (_Lock)
            {
                try
                {
                    // The state is set to Opened only when OpenTM returns true; only an exception
                    // marks the memory as failed.
                    retVal = _TMAccess.OpenTM();
                    // mark the memory as opened
                    if (retVal)
                    {
                        SetTMState(PETMState.Opened);
                    }
                    // The origin label is sent with every candidate and is set even when opening
                    // returned false.
                    _Origin = "Drarovex Studio: " + this.GetTranslationMemoryName();
                }
                catch (Exception e)
	            {
                    // An exception while opening also disables the memory, so the pair's active
                    // and valid checks skip it from then on and every later open attempt is
                    // avoided.
                    ShutDownTM();
                    retVal = false;

                    WriteErrorToPassolo(TSStringTable.EMSG_TM_OPEN, e);
                    WriteErrorLog("DrarovexStudioTM.OpenDrarovexStudioTM", e);
	            }
            }
            return retVal;
        }
        /// <summary>
        /// Auto-Translate one or more segments
        /// </summary>
        /// <param name="searchSettings">Search Settings</param>
        /// <param name="searchTagHandler">SearchTag Handler for marking special PTX tags</param>
        /// <param name="requiredData">Required data to search the corresponding TUs</param>
        /// <param name="transCallback">Auto Translation Callback</param>
        /// <param name="showSystemFields"></param>
        public override void AutoTranslate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData, IAutoTranslationCallback transCallback, bool showSystemFields)
        {
            if (!OpenDrarovexStudioTM())
            {
                return;
            }
            try
            {
                // Pre-translation sends candidates in the order returned, with no minimum-match
                // filter and no trimming to a maximum count.
                List<ITMCandidate> candidates = _TMAccess.GetAutoTranslationCandidates(searchSettings, searchTagHandler);

                foreach (ITMCandidate match in candidates)
                {
                    Dictionary<string, string> fieldValueList = GetSentFields(match.FieldValues, showSystemFields);
                    // Sending stops as soon as the callback returns a nonzero code or asks not to
                    // continue; the remaining candidates are dropped.
                    if (transCallback.SendTranslation(match.SourceString, match.TargetString, match.MatchRate, _Origin, fieldValueList) != 0 || !transCallback.Continue())
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure shuts the memory down, so the pair skips it for later segments.
                ShutDownTM();
                WriteErrorToPassolo(TSStringTable.EMSG_TM_PRETRANSLATE, e);
                WriteErrorLog("DrarovexStudioTM.AutoTranslate", e);
            }
        }

        /// <summary>
        /// alls TM-candidates and reduces them to the given count 
        /// </summary>
        /// <param name="candidates"></param>
        private void LeverageCandidates(List<ITMCandidate> candidates, int maximumCount)
        {
            // sort list
            candidates.Sort(delegate(ITMCandidate a, ITMCandidate b) { return b.MatchRate.CompareTo(a.MatchRate); });
            // The sort is descending because b is compared to a. Example: rates 70, 95, 80 with a
            // maximum of 2 become 95, 80, 70 and the last is removed; a maximum of 0 empties the
            // list.
            if (candidates.Count > maximumCount)
            {
                candidates.RemoveRange(maximumCount, candidates.Count - maximumCount);
            }
        }
        /// <summary>
        /// Get all sent fields
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="showSystemFields"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetSentFields(FieldValues fields, bool showSystemFields)
        {
            Dictionary<string, string> fieldList = new Dictionary<string, string>();
            // Without a sent-fields setup an empty dictionary is returned, even when system fields
            // were requested.
            if (_SetupTranslationMemory.SentFields != null)
            {
                for (int i = 0; i < _SetupTranslationMemory.SentFields.GetFieldCount(); i++)
                {
                    ISentFieldsFieldValue fieldValue = _SetupTranslationMemory.SentFields.GetFieldValue(i);
                    if (fieldValue.Sent)
                    {
                        // A sent field is looked up by ID and type and removed from the
                        // candidate's fields so it is not listed again below. When the lookup
                        // finds nothing, reading the name throws inside the try, the empty catch
                        // absorbs it, and the header is still added with an empty value.
                        FieldValue fieldVal = fields.Lookup(fieldValue.ID, (FieldValueType)fieldValue.Type);
                        try
                        {
                            fields.Remove(fieldVal.Name);
                        }
                        catch (Exception) {}
                        fieldList.Add(fieldValue.Header, (fieldVal == null) ? "" : fieldVal.ToString());
                    }
                    else
                    {
                        // Fields configured as not sent are removed, so they cannot appear among
                        // the system fields below.
                        fields.Remove(fieldValue.ID);
                    }
                }

                if (showSystemFields)
                {
                    // Whatever remains after the configured fields were removed is passed on under
                    // its own name. A name equal to an existing header makes Add throw, which the
                    // calling search method's catch handles.
                    for (int i = 0; i < fields.Values.Count; i++)
                    {
                        if (fields.Values[i] != null)
                        {
                            fieldList.Add(fields.Values[i].Name,fields.Values[i].ToString());
                        }
                    }
                }
            }
            return fieldList;
        }
        /// <summary>
        /// Create translations
        /// </summary>
        /// <param name="searchSettings">Search Settings</param>
        /// <param name="searchTagHandler">SearchTag Handler for marking special PTX tags</param>
        /// <param name="requiredData">Required data to search the corresponding TUs</param>
        /// <param name="showSystemFields"></param>
        public override bool Translate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData, bool showSystemFields)
        {
            bool isMatching = false;
            if (!OpenDrarovexStudioTM())
            {
                return isMatching;
            }
            try
            {
                List<ITMCandidate> candidates = _TMAccess.GetMatchingCandidates(searchSettings, searchTagHandler);
                // Trimming runs only for two or more candidates, so a single candidate is kept
                // even with a maximum of 0.
                if (candidates.Count > 1)
                {
                    LeverageCandidates(candidates, requiredData.MaximumCount);
                }
                foreach (ITMCandidate match in candidates)
                {
                    // Example: a minimum of 75 with rates 95, 80, 70 sends the first two and
                    // reports a match.
                    if (requiredData.MinimumMatch <= match.MatchRate)
                    {
                        _TransCallback.SendTranslation(requiredData.Cookie, match.TargetString, match.SourceString, 
                                                    match.MatchRate, _Origin, 
                                                    GetSentFields(match.FieldValues, showSystemFields));
                        // A true result lets the pair stop after this memory when it takes matches
                        // from the first memory only.
                        isMatching = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the other operations, a translate failure is only logged; the memory
                // stays open and enabled.
                WriteErrorToPassolo(TSStringTable.EMSG_TM_TRANSLATE, e);
                WriteErrorLog("DrarovexStudioTM.Translate", e);
            }
            return isMatching;
        }
        /// <summary>
        /// Create concordances
        /// </summary>
        /// <param name="searchSettings">Search Settings</param>
        /// <param name="requiredData">Required data to search the corresponding TUs</param>
        /// <param name="showSystemFields"></param>
        public override bool GetConcordances(TMSearchSettings searchSettings, ITranslationReqData requiredData, bool showSystemFields)
        {
            bool isMatching = false;
            if (!OpenDrarovexStudioTM())
            {
                return isMatching;
            }
            try
            {
                // Concordance searches with the plain source string and no tag handler. Results
                // are trimmed and filtered exactly like fuzzy matches.
                List<ITMCandidate> candidates = _TMAccess.GetConcordanceCandidates(searchSettings, requiredData.SourceString);
                if (candidates.Count > 1)
                {
                    LeverageCandidates(candidates, requiredData.MaximumCount);
                }
                foreach (ITMCandidate match in candidates)
                {
                    if (requiredData.MinimumMatch <= match.MatchRate)
                    {
                        _TransCallback.SendTranslation(requiredData.Cookie, match.TargetString, match.SourceString, match.MatchRate, 
                                                       _Origin, GetSentFields(match.FieldValues, showSystemFields));
                        isMatching = true;
                    }
                }
            }
            catch (Exception e)
            {
                ShutDownTM();
                WriteErrorToPassolo(TSStringTable.EMSG_TM_CONCORDANCE, e);
                WriteErrorLog("DrarovexStudioTM.GetConcordances", e);
            }
            return isMatching;
        }
        /// <summary>
        /// Store translation
        /// </summary>
        /// <param name="importSettings">Import Settings</param>
        /// <param name="requiredData">Required data to update the TM</param>
        public override void StoreTranslation(TMImportSettings importSettings, ITranslationStoreData requiredData)
        {
            if (!OpenDrarovexStudioTM())
            {
                return;
            }
            try
            {
                TMImportResult importResult = _TMAccess.StoreTranslation(importSettings, requiredData);
                // An import that reports an error action is logged with its error code but leaves
                // the memory usable; only an exception shuts it down.
                if (importResult.Result.Action == Garletor.LanguagePlatform.TranslationMemory.Action.Error)
                {
                    string exMsg = importResult.Result.ErrorCode.ToString();
                    WriteErrorToPassolo(TSStringTable.EMSG_TM_STORE_TRANSLATION, exMsg);
                    WriteErrorLog("DrarovexStudioTM.StoreTranslation", new Exception(exMsg));
                }
            }
            catch (Exception e)
            {
                ShutDownTM();
                WriteErrorToPassolo(TSStringTable.EMSG_TM_STORE_TRANSLATION, e);
                WriteErrorLog("DrarovexStudioTM.StoreTranslation", e);
            }
        }
        /// <summary>
        /// Shuts the translation memory if an fatal error is forwarded
        /// </summary>
        private void ShutDownTM()
        {
            // The error state makes IsValidTM false and disabling makes IsActiveTM false, so both
            // of the pair's checks exclude the memory. During stores it then counts toward the
            // not-enabled warning.
            this.SetTMState(PETMState.Error);
            this.SetEnableStatus(false);
            _TMAccess.CloseTM();
        }
        /// <summary>
        /// Close TM-Access
        /// </summary>
        public override void CloseTM()
        {
            // Closed is not an error state: the memory stays valid, and since it is no longer
            // reported open, the next operation reopens it.
            this.SetTMState(PETMState.Closed);
            _TMAccess.CloseTM();
        }
    }
}

/*
 * Answers the host's translation callbacks by turning each request into data for the singleton
 * DrarovexStudioTranslator. Fuzzy, concordance and store requests become jobs that are queued
 * through the SetTMJob delegate and return at once. That delegate is bound only when
 * ComponentCreated fires. Pre-translation requests are translated directly on the calling thread.
 * The component also lists translation memories per language pair as host connections, switches
 * their per-type flags, and keeps the update mode that later store jobs carry.
 */
using System;
using System.Collections.Generic;
using Pass.AddIn.Framework;
using Pass.AddIn.Core;

using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.Tools;

namespace DrameLio
{
    public class TranslationsComponent : Translations
    {
        private SetTMJobHandler SetTMJob;
        /// <summary>
        /// Set by UpdateExistingTranslations and copied into each store job at the moment it is
        /// queued.
        /// </summary>
        private int _tuUpdateMode = 0;

        public TranslationsComponent() 
        {
            ComponentCreated += new EventHandler<System.EventArgs>(EventsComponent_ComponentCreated);
        }

        // Private function and methods ---------------------------

        // We do it here as the component is fully created and this is a safe
        // way to make sure the application context is fully availble and no
        // loader errors occur due to missing references.

        private void EventsComponent_ComponentCreated(object sender, System.EventArgs e)
        {
            SetTMJob = new SetTMJobHandler(DrarovexStudioTranslator.Singleton.SetTMJob);
        }

        private void GetLanguages(ITMSearchReqData transData, CPAITranslations trans)
        {
            // The host returns both languages as integer codes through ref parameters.
            int ls = 0, lt = 0;
            trans.GetLanguages(ref ls, ref lt);

            transData.SourceLanguage = ls;
            transData.TargetLanguage = lt;
        }

        private int GetCookie(CPAITranslations trans)
        {
            int cookie = 0;
            trans.GetAsyncCookie(ref cookie);

            return cookie;
        }

        // Start of overrides --------------------------------------

        public override uint Translate(string str, int minmatch, int maxcount, CPAITranslations trans)
        {
            // Without a running worker the request is dropped but still reported as NoError.
            if (DrarovexStudioTranslator.Singleton.IsRunning == false)
            {
                return (uint)PEInterfaceErrors.NoError;
            }

            ITranslationReqData reqData = new TranslationReqData();

            // Setup the required data for the translation
            reqData.SourceString = str;
            reqData.MinimumMatch = minmatch;
            reqData.MaximumCount = maxcount;

            GetLanguages(reqData, trans);

            // If the request is for automatic translation we cannot use the internal queue and thread
            // so we translate it directly
            if (trans.GetType() == TranslationType.AutoTranslate) // Fast trans
            {
                IAutoTranslationCallback transCallback = 
                    new AutoTranslationCallback(trans);
                DrarovexStudioTranslator.Singleton.AutoTranslate(reqData, transCallback);
            }
            else 
            {
                // Only queued requests fetch the async cookie. The direct path returns its result
                // through AutoTranslationCallback instead.
                reqData.Cookie = GetCookie(trans);

                // The job is put in a queue and this call returns immediately.
                // The Studio thread picks up new jobs as they arise and returns
                // the result through the call-back.
                SetTMJob(new TMTranslationJob(reqData));
            }

            return (uint)PEInterfaceErrors.NoError;
        }

        public override uint GetConcordances(string str, int minmatch, int maxcount, CPAITranslations trans)
        {
            if (DrarovexStudioTranslator.Singleton.IsRunning == false)
            {
                return (uint)PEInterfaceErrors.NoError;
            }

            ITranslationReqData reqData = new TranslationReqData();

            // Setup the required data for the translation
            reqData.SourceString = str;
            reqData.MinimumMatch = minmatch;
            reqData.MaximumCount = maxcount;
            // Concordance has no direct path like Translate: the request always gets a cookie and
            // is always queued.
            reqData.Cookie = GetCookie(trans);

            GetLanguages(reqData, trans);

            // Same thread and new job metod as in Translate()
            SetTMJob(new TMConcordanceJob(reqData));

            return (uint)PEInterfaceErrors.NoError;
        }

        public string GetLanguageDirection(int sourceLanguage, int targetLanguage)
        {
            return PTools.GetLanguageDirection(sourceLanguage, targetLanguage);
        }

        public override uint StoreTranslation(string srcstr, string trnstr, int lang1, int lang2, int cat, CPAIToken token)
        {
            CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, lang1, null);
            CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, lang2, null);

            // No strings given: only report whether any TM can be updated
            if (String.IsNullOrEmpty(srcstr) && String.IsNullOrEmpty(trnstr))
            {
                // This probe is answered even when the worker is not running, because it only
                // reads the loaded settings.
                string languageDirection = GetLanguageDirection(lang1, lang2);
                List<ISetupLanguagePair> langPairs = new List<ISetupLanguagePair>();
                // Start by looking for exact language match, e.g. en->sv
                ISetupLanguagePair foundLangPair = GlobalAddinSetup.Singleton.GetLanguagePair(languageDirection);
                if (foundLangPair != null)
                {
                    langPairs.Add(foundLangPair);
                }
                else
                {
                    // No luck, now look for areas/sub-languages, e.g. en-GB->sv, en-US->sv 
                    langPairs.AddRange(GlobalAddinSetup.Singleton.GetMatchingLanguagePair(lang1, lang2));
                }

                // Is there any TM to update?
                if (langPairs.Count > 0)
                {
                    // Returns NoError at the first language pair with a TM open for update.
                    // Returns DoNotRespond when no pair matched or none can be updated.
                    foreach (var lp in langPairs)
                    {
                        if (lp.IsAnyTMForUpdate())
                        {
                            return (uint)PEInterfaceErrors.NoError;
                        }
                    }
                }

                return (uint)PEInterfaceErrors.DoNotRespond;
			}

            if (DrarovexStudioTranslator.Singleton.IsRunning == false)
            {
                return (uint)PEInterfaceErrors.NoError;
            }

            // Strings, languages and the token's attribute values are copied into the store data,
            // so the queued job holds only plain values.
            var storeData = new TranslationStoreData();
            storeData.SourceString = srcstr;
            storeData.TargetString = trnstr;
            storeData.SourceLanguage = lang1;
            storeData.TargetLanguage = lang2;

            var props = token.GetCustomProperties(PropSelectionType.AttributeValues);
            List<KeyValuePair<string, string>> customProps = new List<KeyValuePair<string, string>>();

            object propValue = null;
            object propId = null;
            int i = 0;

            // EnumProperties is called with increasing indexes until it returns non-zero. Each id
            // and value is kept in its string form, in the order enumerated, duplicates included.
            while (props.EnumProperties(i++, ref propId, ref propValue) == 0)
            {
                string value = propValue.ToString();
                string id = propId.ToString();

                customProps.Add(new KeyValuePair<string, string>(id, value));
            }

            storeData.CustomProperties = customProps;

            // The update mode is an int passed by value, so a later UpdateExistingTranslations
            // call does not change jobs already queued.
            SetTMJob(new TMStoreTranslationJob(storeData, _tuUpdateMode));

            return (uint)PEInterfaceErrors.NoError;
        }

        /// <summary>
        /// inx runs over TMs across all language pairs. false reports an index out of range or a
        /// missing entry. true means continue, even when connection was left unfilled for a
        /// disabled TM or an inactive pair.
        /// </summary>
        public override bool GetTransConnection(int inx, CPAITransConnection connection)
        {
            if (inx < 0 || inx >= GlobalAddinSetup.Singleton.GetTranslationMemoryCount())
            {
                return false;
            }

            // We handle the transconnection info per language pair and thei TM's. 
            // This is inx based.
            ISetupTranslationMemory setupData = GlobalAddinSetup.Singleton.GetTranslationMemoryFromLanguagePairs(inx);
            if (setupData == null)
            {
                return false;
            }

            if (setupData.Enable)
            {
                ISetupLanguagePair langPair = GlobalAddinSetup.Singleton.GetLanguagePairForTMIndex(inx);
                if (langPair == null) 
                {
                    return false; // All language pairs/TM's done
                }

                if (langPair.Active == false)
                {
                    return true; // Move to the next language pair/TM
                }

                // The ID joins the TM id and the language direction with '?', and
                // ActivateTransConnection splits it back apart on that character.
                connection.ID = setupData.Id + "?" + langPair.GetLanguageDirection();
                connection.Name = setupData.Name + " (" + langPair.SourceLanguage.Name + "->" + langPair.TargetLanguage.Name + ")";
                // All three types are offered. The first check assigns rather than ORs, so for a
                // pre-translation TM the active flags start from AutoTranslate alone before fuzzy
                // and concordance are added.
                connection.Type = TranslationType.AutoTranslate | TranslationType.FuzzyMatch | TranslationType.Concordance;

                if (setupData.IsForPreTranslation())
                    connection.ActiveTypes = TranslationType.AutoTranslate;
				
                if (setupData.IsForFuzzyTranslation())
                    connection.ActiveTypes |= TranslationType.FuzzyMatch; 

				if (setupData.IsForConcordance()) 
                    connection.ActiveTypes |= TranslationType.Concordance;
            }
            
            // True also for disabled TM
            return true;
        }

        public override void ActivateTransConnection(string id, TranslationType type, bool bActive)
        {
            // ids[0] is the TM id and ids[1] the language direction, following the format built in
            // GetTransConnection.
            var ids = id.Split('?');

            ISetupAllLanguagePair setupLanguage = (ISetupAllLanguagePair)GlobalAddinSetup.Singleton.GetLanguagePair(ids[1]);
            ISetupTranslationMemory setupData = setupLanguage.GetTranslationMemory(ids[0]);

            // Only a single type value matches a case. A combined flag value falls through to
            // default and changes nothing.
            switch (type)
            {
                case TranslationType.AutoTranslate:
                    setupData.SetPreTranslationFlag(bActive);
                    break;
                case TranslationType.FuzzyMatch:
                    setupData.SetFuzzyTranslationFlag(bActive);
                    break;
                case TranslationType.Concordance:
                    setupData.SetConcordanceFlag(bActive);
                    break;
                default:
                    break;
            }
        }

        public override uint GetTranslateData(CPAITranslateData transData)
        {
            transData.TagFormatTranslate = 2;
            transData.TagFormatConcordance = 2;
            return (uint)PEInterfaceErrors.NoError;
        }

        /// <summary>
        /// Always reports success. The mode is stored as given, without any check.
        /// </summary>
        public override uint UpdateExistingTranslations(int updateMode)
        {
            _tuUpdateMode = updateMode;
            return (uint)PEInterfaceErrors.NoError;
        }
    }
}

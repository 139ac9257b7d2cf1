/*
 * Builds and sends single-segment translation requests and picks an engine for a language pair.
 * SetSelectedEngines parses definition strings into the engine list. FindSuitableEngine maps a
 * source/target LCID pair to one of those engines and caches the answer in EngineMap, which is
 * emptied whenever the selection changes. Translate escapes the text into a json-bcm template,
 * sends it through a new service client tied to the given LCMain, and takes the first proposal.
 * That proposal is itself json-bcm, which is parsed by the private classes at the end to get the
 * translated string.
 */
using Newtonsoft.Json;
using Pass.AddIn.Framework;
using Garletor.BestMatchService.Client.MTProxy.V2;
using Garletor.BestMatchService.Common;
using Garletor.BestMatchService.Common.Domain;
using Garletor.BestMatchService.Contracts.MTProxy.To.V2;
using Garletor.BestMatchService.Contracts.Translation;
using Garletor.BestMatchService.Contracts.Translation.V2;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Authentication;

namespace WelroVex.LC.Translation
{
    public class LCMainTranslation
    {
        /// <summary>
        /// Cache from a "source.target" LCID key to the engine found, including null results, so a
        /// failed lookup is not repeated until the map is cleared.
        /// </summary>
        private Dictionary<string, TranslationEngineInfo> EngineMap = new Dictionary<string, TranslationEngineInfo>();

        /// <summary>
        /// Minimum match score for terminology
        /// </summary>
        public int MinScore = 70;

        private List<TranslationEngineInfo> SelectedEngines = new List<TranslationEngineInfo>();

        public void SetSelectedEngines(List<string> engines)
        {
            // The cache is cleared because cached entries may point to engines that are no longer
            // selected.
            EngineMap.Clear();
            SelectedEngines.Clear();

            foreach (var engine in engines)
            {
                // Each string goes through the definition-parsing constructor, which throws on a
                // string with fewer than three ';'-separated parts.
                var e = new TranslationEngineInfo(engine);

                SelectedEngines.Add(e);
            }
        }

        public List<string> GetSelectedEngines()
        {
            var val = new List<string>();

            foreach (var engine in SelectedEngines)
            {
                var def = engine.GetDefinition();

                val.Add(def);
            }

            return val;
        }

        public void ResetEngineMap()
        {
            EngineMap.Clear();
        }

        /// <summary>
        /// Resolves the pair in two passes. First it looks for an exact match on lowercased culture
        /// names; for example, LCIDs 1033 and 1031 give the key "1033.1031" and the names "en-us"
        /// and "de-de". Failing that, it compares only the language parts before the first '-'. Any
        /// exception during the lookup leaves the result null, and that null is cached as well.
        /// </summary>
        public TranslationEngineInfo FindSuitableEngine(int srcLang, int trnLang)
        {
            var key = srcLang + "." + trnLang;

            TranslationEngineInfo engine = null;

            if (EngineMap.ContainsKey(key))
            {
                engine = EngineMap[key];

                return engine;
            }

            try
            {
                var srcLC = CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, srcLang, null);
                var trnLC = CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, trnLang, null);

                string srcLangName = srcLC.Name.ToLower();
                string trnLangName = trnLC.Name.ToLower();

                engine = SelectedEngines.Find(x => x.SourceCultureName.ToLower() == srcLangName && x.TargetCultureName.ToLower() == trnLangName);

                if (engine == null)
                {
                    // For example "en-us" becomes "en", so an engine for "en-GB" to "de-AT" also
                    // matches.
                    srcLangName = srcLangName.Split('-')[0];
                    trnLangName = trnLangName.Split('-')[0];
                    // Engine culture names are normalised through CultureInfo before splitting; a
                    // name CultureInfo does not accept throws, and the catch below turns that into
                    // a null result.
                    engine = SelectedEngines.Find(x =>
                        new CultureInfo(x.SourceCultureName).Name.Split('-')[0] == srcLangName &&
                            new CultureInfo(x.TargetCultureName).Name.Split('-')[0] == trnLangName);
                }

            }
            catch
            {
            }

            // A null result is cached too, so later calls for the same pair return null straight
            // away.
            EngineMap[key] = engine;

            return engine;
        }

        public string Translate(TranslationEngineInfo engineInfo, string text, LCMain lcMain)
        {
            TranslationRequest tr = ComputeRequestObject(engineInfo, text);

            // A new client is created on each call with lcMain as its client.
            RemoteTodServiceClient lcClient = new RemoteTodServiceClient(lcMain);

            TranslationResponse translationResponse = TaskHelper.ExecuteWithRetry<TranslationResponse, AuthenticationException>(() => lcClient.Translate(tr), TaskType.Translation, 2);

            // Returns null when there is no response or the response holds no results.
            if (translationResponse?.Results == null || translationResponse.Results.Count == 0)
            {
                return null;
            }

            // Only the first result and its first translation are used; any missing level gives
            // null.
            var translationProposalText = translationResponse.Results.First().Translations.FirstOrDefault()?.TranslationProposal?.Text;


            if (string.IsNullOrWhiteSpace(translationProposalText))
            {
                return null;
            }

            return GetTranslationText(translationProposalText);
        }

        private TranslationRequest ComputeRequestObject(TranslationEngineInfo translationEngine, string stringToTranslate)
        {
            // Backslashes are escaped first. Done later, this step would double the backslashes
            // just added for quotes and newlines; for example, say "hi" must become say \"hi\",
            // not say \\"hi\\".
            stringToTranslate = stringToTranslate.Replace("\\", "\\\\");
            stringToTranslate = stringToTranslate.Replace("\"", "\\\"");
            stringToTranslate = stringToTranslate.Replace("\r", "\\r");
            stringToTranslate = stringToTranslate.Replace("\n", "\\n");

            var template = ResourceTemplate.TextTranslationBCMTemplate;

            // The escaped text replaces the {{text}} placeholder, and the whole template is sent
            // as the single text item in json-bcm format.
            template = template.Replace("{{text}}", stringToTranslate);

            var translationRequest = new TranslationRequest()
            {
                Content = new TranslationContentContract()
                {
                    InputFormat = "json-bcm",
                    Text = new string[] { template }
                },
                LanguagePair = new LanguagePairContract()
                {
                    Source = translationEngine.SourceCultureName,
                    Target = translationEngine.TargetCultureName
                },
                Definition = new TranslationDefinitionContract()
                {
                    Resources = new List<ResourceDefinitionContract>() {
                        new ResourceDefinitionContract()
                        {
                            // The selected engine's id is sent as the single resource, with the
                            // type MT.
                            ResourceId = translationEngine.Id,
                            Type = ProviderType.MT.ToString()
                        }},
                    Settings = new TranslationSettingsContract()
                    {
                        Mask = new bool[] { true },
                        Terminology = new TranslationSettingsTerminologyContract()
                        {
                            MinScore = this.MinScore
                        },
                        Translation = new TranslationSettingsTranslationContract()
                        {
                            TmResponseType = "Legacy"
                        },
                        OutputFormat = "json-bcm"
                    }
                }
            };

            return translationRequest;
        }

        /// <summary>
        /// Takes the first file, then its first paragraph unit, then the target's first child, then
        /// that child's first child's text. Any missing level or bad JSON throws, and the catch
        /// turns that into null.
        /// </summary>
        private string GetTranslationText(string translationProposalText)
        {
            try
            {
                var proposal = JsonConvert.DeserializeObject<TranslationResponseBcm>(translationProposalText);

                return proposal.files[0].paragraphUnits[0].target.children[0].children[0].text;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// These classes declare only the fields needed on the path to the text; Json.NET ignores
        /// other JSON properties by default.
        /// </summary>
        private class TranslationResponseBcm
        {
            public List<fakeBcmFiles> files;
        }

        private class fakeBcmFiles
        {
            public List<fakeBcmParagraphUnits> paragraphUnits;
        }

        private class fakeBcmParagraphUnits
        {
            public fakeBcmTarget target;
        }

        private class fakeBcmTarget
        {
            public List<fakeBcmTargetChildren> children;
        }

        private class fakeBcmTargetChildren
        {
            public List<fakeBcmChildren> children;
        }

        private class fakeBcmChildren
        {
            public string type;
            public string text;
        }
    }
}

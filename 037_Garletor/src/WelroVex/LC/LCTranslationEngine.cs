/*
 * Copies one engine from the resources service into flat fields: its id, its label, the names and
 * culture names of its source and target languages, and whether it is neural. DisplayText gives
 * the label and DisplayValue gives the id, so a list can show the name and keep the id.
 */
using System;
using Garletor.BestMatchService.Common.Domain;

namespace WelroVex.LC
{
    public class LCTranslationEngine
    {
        public string EngineId;
        public string Name;

        public string SourceName;
        public string SourceCultureName;
        public string TargetName;
        public string TargetCultureName;
        public bool IsNMT;

        public LCTranslationEngine(TranslationEngine engine)
        {
            EngineId = engine.Id;
            Name = engine.Label;
            SourceName = engine.LanguagePair.Source.Name;
            SourceCultureName = engine.LanguagePair.Source.CultureName;
            TargetName = engine.LanguagePair.Target.Name;
            TargetCultureName = engine.LanguagePair.Target.CultureName;

            // IsNMT is true only for engines of type Neural; every other type yields false.
            IsNMT = engine.Type == EngineType.Neural;
        }

        public string DisplayText
        {
            get { return Name; }
        }

        public string DisplayValue
        {
            get { return EngineId; }
        }

        /// <summary>
        /// Produces a key such as "en-US;de-DE" so that engines with the same language pair fall
        /// into one group.
        /// </summary>
        public string GetLanguageGrouping()
        {
            return SourceCultureName + ";" + TargetCultureName;
        }
    }
}

/*
 * Holds a list of translation engines, the one currently selected, and an enabled flag; the
 * language names are read from the first engine.
 */
using System.Collections.Generic;

namespace WelroVex
{
    class EngineGroup
    {
        public string SelectedEngineId
        {
            get
            {
                if (SelectedEngine != null)
                    return SelectedEngine.EngineId;
                else
                    return Engines[0].EngineId;
            }
            set
            {
                // An id that matches no engine makes Find return null, which clears the selection;
                // the id getter then falls back to the first engine, and SelectedEngineName shows
                // "?".
                SelectedEngine = Engines.Find(x => x.EngineId == value);
            }
        }

        public string SelectedEngineName
        {
            get
            {
                if (SelectedEngine != null)
                    return SelectedEngine.Name;
                else
                    return "?";
            }
        }

        /// <summary>
        /// This reads the first engine, so Engines must not be empty.
        /// </summary>
        public string SourceLanguage { get { return Engines[0].SourceName; } }

        public string TargetLanguage { get { return Engines[0].TargetName; } }

        private bool isEnabled;
        public bool Enabled { get { return isEnabled; } set { isEnabled = value; } }

        public List<LC.LCTranslationEngine> Engines = new List<LC.LCTranslationEngine>();
        public LC.LCTranslationEngine SelectedEngine;
    }
}

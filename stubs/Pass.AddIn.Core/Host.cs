// Stand-in for the host application's add-in API (Pass.AddIn.Core): the objects the host hands to an add-in
// (init data, application tools, add-in object, project).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pass.AddIn.Core
{
    /// <summary>Filled by an add-in's Initialize: what the host shows about the add-in.</summary>
    public class CPAIInit
    {
        public string Name { get; set; }
        public AddinType Type { get; set; }
        public string Ident { get; set; }
        public string InfoText { get; set; }
        public string ReferFile { get; set; }
        public int Style { get; set; }
        public bool IsRegistration { get; set; }
    }

    /// <summary>The host's side of one loaded add-in.</summary>
    public class CPAIAddIn
    {
        public string Name { get; set; }

        /// <summary>Host side: the add-in's data folder (default: below the temporary folder).</summary>
        public string DataFolder { get; set; }

        public string GetDataFolder()
        {
            return DataFolder ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PassHost", Name ?? string.Empty);
        }
    }

    /// <summary>Host services: log, languages, properties.</summary>
    public class CPAIApplicationTools
    {
        /// <summary>Every line written to the host log, with its type.</summary>
        public List<KeyValuePair<ATLogType, string>> Log { get; } = new List<KeyValuePair<ATLogType, string>>();

        public void WriteLog(string text, ATLogType type)
        {
            Log.Add(new KeyValuePair<ATLogType, string>(type, text));
            Console.Error.WriteLine("[" + type + "] " + text);
        }

        static int[] _languages;

        /// <summary>Languages the host knows, one LCID each, ascending.</summary>
        static int[] Languages
        {
            get
            {
                if (_languages == null)
                {
                    _languages = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                        .Select(c => c.LCID).Where(l => l > 0 && l != 0x1000).Distinct().OrderBy(l => l).ToArray();
                }
                return _languages;
            }
        }

        public bool EnumLanguages(int index, ref int langId)
        {
            if (index < 0 || index >= Languages.Length)
                return false;
            langId = Languages[index];
            return true;
        }

        public string GetLangCode(int langId, LanguageCodeTypes type)
        {
            CultureInfo culture;
            try
            {
                culture = new CultureInfo(langId);
            }
            catch (CultureNotFoundException)
            {
                return string.Empty;
            }
            switch (type)
            {
                case LanguageCodeTypes.locIsoCountry:
                    return culture.IsNeutralCulture ? string.Empty : new RegionInfo(culture.Name).TwoLetterISORegionName;
                default:
                    return culture.Name;
            }
        }

        public int GetLangID(string code, LanguageCodeTypes type)
        {
            try
            {
                return new CultureInfo(code).LCID;
            }
            catch (ArgumentException)
            {
                return 0;
            }
        }
    }
}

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
        public enmPAIStyle Style { get; set; }
        public bool IsRegistration { get; set; }
        public int Language { get; set; }
    }

    /// <summary>The host's side of one loaded add-in.</summary>
    public partial class CPAIAddIn
    {
        public string Name { get; set; }

        /// <summary>Host side: the add-in's data folder (default: PassHost/&lt;Name&gt; under the local application data).</summary>
        public string DataFolder { get; set; }

        public string GetDataFolder()
        {
            string folder = DataFolder ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PassHost", Name ?? string.Empty);
            System.IO.Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>Host services: log, languages, properties.</summary>
    public partial class CPAIApplicationTools
    {
        /// <summary>Every line written to the host log, with its type.</summary>
        public List<KeyValuePair<ATLogType, string>> Log { get; } = new List<KeyValuePair<ATLogType, string>>();

        /// <summary>Host side: whether the host's licence is in force, as the licensing bridge answers. Add-ins that ask
        /// the host about its licence or edition get their answer from this.</summary>
        public bool Licensed { get; set; }

        /// <summary>Host side: the edition the host reports.</summary>
        public string Edition { get; set; } = string.Empty;

        public string GetEditionString()
        {
            return Edition;
        }

        /// <summary>Host side: the projects add-ins asked the host to open.</summary>
        public List<string> OpenedProjects { get; } = new List<string>();

        public void OpenProject(string path)
        {
            OpenedProjects.Add(path);
        }

        /// <summary>The host's properties: the full version is what the licensing bridge answers (see Licensed);
        /// ATP_ASSEMBLIES_FOUND is 1 when the spreadsheet automation assemblies load here.</summary>
        public object GetProperty(ATProperties property)
        {
            if (property == ATProperties.PA_PROPERTY_APP_FULL_VERSION)
                return Licensed ? 1 : 0;
            if (property != ATProperties.ATP_ASSEMBLIES_FOUND)
                return 0;
            try
            {
                System.Reflection.Assembly.Load("Microsoft.Office.Interop.Excel");
                return 1;
            }
            catch (System.IO.IOException)
            {
                return 0;
            }
        }

        /// <summary>The open projects.</summary>
        public List<CPAIProject> Projects { get; } = new List<CPAIProject>();

        public CPAIProject EnumProjects(int index)
        {
            return index >= 0 && index < Projects.Count ? Projects[index] : null;
        }

        public void WriteLog(string text, ATLogType type)
        {
            Log.Add(new KeyValuePair<ATLogType, string>(type, text));
            Console.Error.WriteLine("[" + type + "] " + text);
        }

        /// <summary>Host side: the results sent back by translators (with their cookies).</summary>
        public List<KeyValuePair<int, CPAITranslation>> Sent { get; } = new List<KeyValuePair<int, CPAITranslation>>();

        void Send(int cookie, CPAITranslation translation)
        {
            lock (Sent)
                Sent.Add(new KeyValuePair<int, CPAITranslation>(cookie, translation));
        }

        public void SendTranslation(CPAIAddIn addin, int cookie, string trnstr, string srcstr, int match, string origin)
        {
            Send(cookie, new CPAITranslation { Translation = trnstr, Source = srcstr, Match = match, Origin = origin });
        }

        public void SendTerminology(CPAIAddIn addin, int cookie, int from, int len, string source, string trans, string origin, string definition)
        {
            Send(cookie, new CPAITranslation { Translation = trans, Source = source, From = from, Length = len, Origin = origin, Definition = definition });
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

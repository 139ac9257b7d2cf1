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
        /// <summary>The project events the add-in asks the host for.</summary>
        public PassoloEvent Events { get; set; }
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

        /// <summary>Host side: the user signed in to the host (ATProperties.UserName).</summary>
        public string UserName { get; set; } = Environment.UserName;

        /// <summary>The host's properties: the full version is what the licensing bridge answers (see Licensed);
        /// ATP_ASSEMBLIES_FOUND is 1 when the spreadsheet automation assemblies load here; others as the host set them.</summary>
        public object GetProperty(ATProperties property)
        {
            object value;
            if (property == ATProperties.UserName)
                return UserName;
            if (property == ATProperties.PA_PROPERTY_APP_FULL_VERSION)
                return Licensed ? 1 : 0;
            if (property == ATProperties.AddInLicensed)
                return Licensed ? 1 : 0;
            if (property == ATProperties.ApplicationTypeNET)
                return Licensed ? null : (object)PassoloEdition.DesignerEdition;
            if (property != ATProperties.ATP_ASSEMBLIES_FOUND)
                return Properties.TryGetValue(property, out value) ? value : null;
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

        /// <summary>Host side: application properties (ATProperties, PlcProperties) by name.</summary>
        public Dictionary<object, object> Properties { get; } = new Dictionary<object, object>();

        /// <summary>Host side: the data folder of the open project (null = no project), and of a project opened
        /// as a temporary project by OpenTempProject (its file's folder).</summary>
        public string ProjectFolder { get; set; }
        public string TempProjectFolder { get; set; }

        /// <summary>Host side: the internal messages an add-in sent (message, number, text).</summary>
        public List<Tuple<string, int, string>> InternalMessages { get; } = new List<Tuple<string, int, string>>();

        public object GetProperty(Pass.PlcProperties property)
        {
            object value;
            return Properties.TryGetValue(property, out value) ? value : null;
        }

        public string GetTempProjectFolder()
        {
            return TempProjectFolder ?? ProjectFolder;
        }

        public string OpenTempProject(string projectFile)
        {
            if (!System.IO.File.Exists(projectFile))
                return null;
            TempProjectFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(projectFile));
            return TempProjectFolder;
        }

        public void CloseTempProject()
        {
            TempProjectFolder = null;
        }

        public int _InternalMessage(string message, int number, string text)
        {
            InternalMessages.Add(Tuple.Create(message, number, text));
            return 0;
        }

        /// <summary>Draws the language's name (the host draws its flag and name).</summary>
        public bool DrawLanguageFlag(IntPtr hdc, System.Drawing.Rectangle bounds, int langId, bool withName)
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHdc(hdc))
                g.DrawString(GetLangCode(langId, LanguageCodeTypes.lctEnglish), System.Drawing.SystemFonts.DefaultFont, System.Drawing.Brushes.Black, bounds.Location);
            return true;
        }

        /// <summary>Host side: the active project (null: none).</summary>
        public CPAIProject CurProject { get; set; }

        /// <summary>The current project: the active one, else the first open one (null = none).</summary>
        public CPAIProject GetCurProject()
        {
            return CurProject ?? EnumProjects(0);
        }

        public void WriteLog(string text, ATLogType type)
        {
            Log.Add(new KeyValuePair<ATLogType, string>(type, text));
            Console.Error.WriteLine("[" + type + "] " + text);
        }

        /// <summary>Host side: the common glossaries.</summary>
        public List<CPAIGlossary> Glossaries { get; } = new List<CPAIGlossary>();

        public CPAIGlossary GetGlossary(int index)
        {
            return index >= 0 && index < Glossaries.Count ? Glossaries[index] : null;
        }

        /// <summary>Host side: translations, terms and concordances add-ins sent for asynchronous requests, in arrival
        /// order, each with its request's cookie.</summary>
        public List<CPAITranslation> SentTranslations { get; } = new List<CPAITranslation>();

        void Send(int cookie, CPAITranslation translation)
        {
            translation.Cookie = cookie;
            lock (SentTranslations)
            {
                SentTranslations.Add(translation);
                System.Threading.Monitor.PulseAll(SentTranslations);
            }
        }

        public void SendTranslation(CPAIAddIn addin, int cookie, string trnstr, string srcstr, int match, string origin)
        {
            Send(cookie, new CPAITranslation { Translation = trnstr, Source = srcstr, Match = match, Origin = origin });
        }

        public uint SendProjectTranslation(int cookie, int projectid, string tmid, string source, int match)
        {
            Send(cookie, new CPAITranslation { ProjectId = projectid, StringId = tmid, Source = source, Match = match });
            return 0;
        }

        public void SendConcordance(CPAIAddIn addin, int cookie, string srcstr, int from, int len, string trnstr, int match, string origin)
        {
            Send(cookie, new CPAITranslation { Translation = trnstr, Source = srcstr, From = from, Length = len, Match = match, Origin = origin });
        }

        public void SendProjectConcordance(int cookie, int projectid, string tmid, string source, int from, int len, int match)
        {
            Send(cookie, new CPAITranslation { ProjectId = projectid, StringId = tmid, Source = source, From = from, Length = len, Match = match });
        }

        public void SendTerminology(CPAIAddIn addin, int cookie, int from, int len, string source, string trans, string origin, string definition)
        {
            Send(cookie, new CPAITranslation { Translation = trans, Source = source, From = from, Length = len, Origin = origin, Definition = definition });
        }

        public void SendProjectTerminology(int cookie, int projectid, string tmid, string source, int from, int len, string definition)
        {
            Send(cookie, new CPAITranslation { ProjectId = projectid, StringId = tmid, Source = source, From = from, Length = len, Definition = definition });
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

        /// <summary>Host side: the id of this installation and the host's version (major.minor...).</summary>
        public string InstanceID { get; set; } = string.Empty;
        public string Version { get; set; } = "22.0";

        public string GetInstanceID()
        {
            return InstanceID;
        }

        /// <summary>All: version and edition, e.g. "22.0 Team Edition"; otherwise the edition alone.</summary>
        public string GetEditionString(EditionStringTypes type)
        {
            return type == EditionStringTypes.All ? (Version + " " + Edition).Trim() : Edition;
        }
    }
}

namespace Pass.AddIn.Core
{
    /// <summary>The host objects are handed into add-in AppDomains (017's parse sandbox) by reference.</summary>
    public partial class CPAIAddIn : MarshalByRefObject
    {
    }

    public partial class CPAIApplicationTools : MarshalByRefObject
    {
    }
}

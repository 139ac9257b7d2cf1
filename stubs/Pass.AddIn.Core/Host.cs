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
    }

    /// <summary>The host's side of one loaded add-in.</summary>
    public class CPAIAddIn
    {
        public string Name { get; set; }

        /// <summary>Host side: the add-in's own data folder (made when first asked for).</summary>
        public string DataFolder { get; set; }

        public string GetDataFolder()
        {
            if (DataFolder == null)
                DataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PassHost", Name);
            System.IO.Directory.CreateDirectory(DataFolder);
            return DataFolder;
        }
    }

    /// <summary>Host services: log, languages, properties.</summary>
    public class CPAIApplicationTools
    {
        /// <summary>Every line written to the host log, with its type.</summary>
        public List<KeyValuePair<ATLogType, string>> Log { get; } = new List<KeyValuePair<ATLogType, string>>();

        /// <summary>Host side: application properties (ATProperties, PlcProperties) by name.</summary>
        public Dictionary<object, object> Properties { get; } = new Dictionary<object, object>();

        /// <summary>Host side: the data folder of the open project (null = no project), and of a project opened
        /// as a temporary project by OpenTempProject (its file's folder).</summary>
        public string ProjectFolder { get; set; }
        public string TempProjectFolder { get; set; }

        /// <summary>Host side: the internal messages an add-in sent (message, number, text).</summary>
        public List<Tuple<string, int, string>> InternalMessages { get; } = new List<Tuple<string, int, string>>();

        public object GetProperty(ATProperties property)
        {
            object value;
            return Properties.TryGetValue(property, out value) ? value : null;
        }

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

/*
 * Holds the settings of an HTML Help project (options, contents and index files, file list,
 * windows and aliases) and moves them between a folder of extracted files, a project file on disk,
 * and rewritten copies of an existing project file. CreateFromFolder fills the model by listing
 * the folder and parsing the #SYSTEM, #WINDOWS, #IVB and #STRINGS files found there; ReadFromFile
 * parses an INI-style project file instead. WriteToFile emits a new project file from the model.
 * AdjustProjectFile and TranslateProjectFile copy an existing file line by line, replacing
 * selected options, file lists and window fields with what the model holds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace HtmlHelpProject
{
    /// <summary>
    /// Each load starts with Clear, so one instance can be reloaded; the public lists can be read
    /// and edited directly by callers.
    /// </summary>
    public class ProjectFile :IDisposable
    {
        public string FileName { get; set; }

        private string _OptionsCompiledFile;
        private string _OptionsDefaultTopic;
        private string _OptionsTitle;
        private string _OptionsDefaultWindow;
        /// <summary>
        /// Null means the setting was not found and WriteToFile leaves it out; true and false are
        /// written as Yes and No.
        /// </summary>
        private bool? _OptionsFullTextSearch;
        /// <summary>
        /// Built from a #SYSTEM record; only WriteToFile uses it.
        /// </summary>
        private string _OptionsCustomTab;

        /// <summary>
        /// TranslateProjectFile writes this value into the Title option of the translated file.
        /// </summary>
        public string Title 
        { 
            get
            {
                return _OptionsTitle;
            } 
            set
            {
                _OptionsTitle = value;
            }
        }


        /// <summary>
        /// Relative names of contents (.hhc) and index (.hhk) files; AdjustProjectFile substitutes
        /// them only when a list holds exactly one name.
        /// </summary>
        public List<string> _HHCFileNames = new List<string> ();
        public List<string> _HHKFileNames = new List<string>();

        /// <summary>
        /// Names listed in the [Files] section, backslash-separated relative to the project folder
        /// when built from a folder.
        /// </summary>
        public List<string> _FilesNames = new List<string>();

        /// <summary>
        /// Numeric ids paired with topic strings, read from #IVB and #STRINGS and written as the
        /// [Map] and [Alias] sections.
        /// </summary>
        private List<AliasEntry> _AliasEntries = new List<AliasEntry>();

        /// <summary>
        /// Window definitions from #WINDOWS or [Windows] lines; TranslateProjectFile looks up
        /// captions here by window type.
        /// </summary>
        public WindowEntries _WindowEntries = new WindowEntries();

        private void Clear()
        {
            FileName = null;
            _OptionsCompiledFile = null;
            _OptionsDefaultTopic = null;
            _OptionsTitle = null;
            _OptionsDefaultWindow = null;
            _OptionsFullTextSearch = null;
            _OptionsCustomTab = null;

            _HHCFileNames.Clear();
            _HHKFileNames.Clear();
            _FilesNames.Clear();

            _AliasEntries.Clear();
            _WindowEntries.Clear();
        }

        /// <summary>
        /// Case-insensitive check, so Index.hhk and index.HHK count as one entry and only the first
        /// spelling is kept.
        /// </summary>
        private void AddUniqueFileEntry(List<string> names, string value)
        {
            foreach (string name in names)
            {
                if (string.Compare(name,value,true) == 0)
                    return;
            }
            names.Add(value);   
        }

        /// <summary>
        /// Clear runs first so nothing from an earlier load survives; if a #SYSTEM, #WINDOWS, #IVB
        /// or #STRINGS file is absent, the part it feeds just stays empty.
        /// </summary>
        public void CreateFromFolder(string folder)
        {
            Clear();
            ReadFolder(folder, null);
            ReadSystemFile(folder);

            _WindowEntries.CreateFromWindowsFile (folder); 
            ReadAliasFile(folder); 
        }

        /// <summary>
        /// Recursively lists the folder, building each name relative to basefolder with
        /// backslashes; relpath is null only at the top level. Example: file a.gif in subfolder img
        /// gives img\a.gif.
        /// </summary>
        private void ReadFolder(string basefolder, string relpath)
        {
            string path = basefolder;
            if (relpath != null)
                path += "\\" + relpath;

            foreach (string name in Directory.GetFiles (path, "*.*"))
            {
                string shortName = (relpath == null ? "" : relpath + "\\") + System.IO.Path.GetFileName(name);
                string ext = System.IO.Path.GetExtension(name).ToLower();
                if (ext == ".hhp")
                    continue;
                // Extensionless files whose relative name starts with '#' or '$' are skipped; for
                // files in subfolders this checks the first character of the subfolder path.
                if (ext == "" && (shortName[0] == '#' || shortName[0] == '$'))
                    continue;

                // Contents and index files go to their own lists and also fall through to the
                // general file list.
                if (ext == ".hhc")
                    _HHCFileNames.Add(shortName);
                if (ext == ".hhk")
                    _HHKFileNames.Add(shortName);

                _FilesNames.Add(shortName);
            }

            // Subfolders are walked after the current folder's files, so each folder lists its
            // files before its subfolders, depth-first.
            foreach (string name in Directory.GetDirectories (path))
            {
                string shortName = (relpath == null ? "" : relpath + "\\") + Path.GetFileName (name);
                ReadFolder(basefolder, shortName); 
            }
        }

        /// <summary>
        /// Parses #SYSTEM as an unused Int32 version followed by records of a UInt16 type, a UInt16
        /// length and that many payload bytes; record types not handled below are stepped over by
        /// the read itself. Any read error is swallowed, keeping whatever was set before it.
        /// </summary>
        private void ReadSystemFile(string folder)
        {
            string path = PassLib.PlPath.MakeAbsolutePath(folder, "#SYSTEM");
            if (!File.Exists(path))
                return;

            try
            {
                using (BinaryReader sf = new BinaryReader(File.OpenRead(path)))
                {
                    // Text payloads are decoded as code page 1252 and trimmed of NUL padding.
                    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(1252);
                    Int32 version = sf.ReadInt32();

                    long len = sf.BaseStream.Length;
                    while (sf.BaseStream.Position < len)
                    {
                        UInt16 entryType = sf.ReadUInt16();
                        UInt16 entryLen = sf.ReadUInt16();
                        byte[] content = sf.ReadBytes(entryLen);

                        // Type 4 needs more than 16 bytes and takes its flag from byte 8; type 6
                        // gets .chm appended to form the compiled file name.
                        if (entryType == 2)
                            _OptionsDefaultTopic = encoding.GetString(content).Trim('\0');
                        else
                        if (entryType == 3)
                            _OptionsTitle = encoding.GetString(content).Trim('\0');
                        else
                        if (entryType == 4 && content.Length > 16)
                            _OptionsFullTextSearch = (content[8] != 0);
                        else
                        if (entryType == 5)
                            _OptionsDefaultWindow = encoding.GetString(content).Trim('\0');
                        else
                        if (entryType == 6)
                            _OptionsCompiledFile = encoding.GetString(content).Trim('\0') + ".chm";
                        else
                        if (entryType == 14 && content[0] == 1 && content[1] == 0 && content[2] == 0 && content[3] == 0)
                        {
                            // Type 14 is used only when its first four bytes are 1, 0, 0, 0; the
                            // rest holds NUL-separated names.
                            _OptionsCustomTab = encoding.GetString(content, 4, content.Length - 4).Trim('\0');
                            // After the outer NULs are trimmed, inner NULs become commas. Example:
                            // bytes 1,0,0,0,'A',0,'B',0 give A,B.
                            _OptionsCustomTab = _OptionsCustomTab.Replace('\0', ',');  
                        }
                     }
                } 
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Needs both #IVB and #STRINGS. The first Int32 of #IVB is divided by 8 for the entry
        /// count because each entry is two Int32 values, an id and an offset into #STRINGS; for
        /// example 24 gives three entries. A read error keeps the entries already added.
        /// </summary>
        private void ReadAliasFile(string folder)
        {
            string stringsfile = PassLib.PlPath.MakeAbsolutePath(folder, "#STRINGS");
            string ivbfile = PassLib.PlPath.MakeAbsolutePath(folder, "#IVB");

            if (!File.Exists(ivbfile))
                return;

            if (!File.Exists(stringsfile))
                return;

            try
            {
                using (BinaryReader ivb = new BinaryReader(File.OpenRead(ivbfile)))
                using (BinaryReader strings = new BinaryReader(File.OpenRead(stringsfile)))
                {
                    int numentries= ivb.ReadInt32() / 8;


                    for (int i = 0; i < numentries; ++i)
                    {
                        int value = ivb.ReadInt32();
                        // The string reader seeks within #STRINGS only, so the #IVB position is
                        // not disturbed.
                        string key=  ProjectFileTools.ReadFromStringsFile(ivb.ReadInt32(), strings);

                        _AliasEntries.Add(new AliasEntry(value, key)); 
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private enum ProjectFileSection
        {
            None,
            Options,
            Windows,
            Files,
            Alias,
            Unknown
        }

        /// <summary>
        /// Strips square brackets from both ends and lowercases, so [FILES] maps to Files; spaces
        /// inside the brackets or any other name, such as [Map], give Unknown.
        /// </summary>
        private ProjectFileSection GetSectionFromLine(string line)
        {
            line = line.Trim(new char[]{'[',']'}).ToLower();
            switch (line)           	
            {
                case "options": return ProjectFileSection.Options;
                case "windows": return ProjectFileSection.Windows;
                case "files": return ProjectFileSection.Files;
                case "alias": return ProjectFileSection.Alias;
                default: return ProjectFileSection.Unknown;
            }
        }

        /// <summary>
        /// Splits at the first '=' and returns false when there is none or it is the first
        /// character. Name and value are not trimmed, so Title = X yields the name "Title " with a
        /// trailing space, which no option comparison matches.
        /// </summary>
        private bool SplitIniValue(string line, ref string name, ref string value)
        {
            int pos= line.IndexOf('=');
            if (pos <= 0)
                return false;

            name = line.Substring(0, pos);
            value = line.Substring(pos+1);
            return true;
        }

         /// <summary>
         /// Rewrites sourceProjectFile in place through a temporary file beside it. Only [Options],
         /// [Windows] and [Files] content changes; other lines, including section headers other
         /// than [Files], are copied as read.
         /// </summary>
         public void AdjustProjectFile(string sourceProjectFile, string targetCHMFile)
        {
            string tempProjectFile = sourceProjectFile + ".~write~";
            using (StreamReader sr = new StreamReader(sourceProjectFile))
            {
                using (StreamWriter sw = new StreamWriter(tempProjectFile, false, sr.CurrentEncoding))
                {
            
                    ProjectFileSection section = ProjectFileSection.None;
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (line.StartsWith("["))
                        {
                            section = GetSectionFromLine(line);
                            // The [Files] header is written at once with the current _FilesNames
                            // and a blank line; the section's own lines are dropped further down.
                            if (section == ProjectFileSection.Files)
                            {
                                sw.WriteLine(line);
                                foreach (string fileName in _FilesNames)
                                    sw.WriteLine(fileName);
                                sw.WriteLine("");
                                continue;
                            }
                         
                        }
                        else
                        if (section == ProjectFileSection.Options)
                        {
                            string optionName="";
                            string optionValue="";

                            if (SplitIniValue (line, ref optionName, ref optionValue))
                            {
                               // Contents and index names are replaced only when exactly one is
                               // known; Compiled File is replaced only when a target is given,
                               // using just its file name.
                               if (string.Compare(optionName, "Contents file",true) == 0 && _HHCFileNames.Count == 1)
                                    optionValue =_HHCFileNames[0];
                               else
                               if (string.Compare(optionName, "Index File",true) == 0 && _HHKFileNames.Count ==1)
                                    optionValue= _HHKFileNames[0];
                               else
                               if (targetCHMFile != null && string.Compare(optionName, "Compiled File", true) == 0)
                                   optionValue = Path.GetFileName(targetCHMFile); 

                                // Rebuilding from name and value reproduces unmatched lines
                                // unchanged.
                                line = optionName +"=" + optionValue;
                            }
                        }
                        else
                        if (section == ProjectFileSection.Windows)
                        {
                           // Lines FromLine cannot parse come back null and are written unchanged.
                           WindowEntry win=WindowEntry.FromLine(line);
                           if (win != null)
                           {
                               if (_HHCFileNames.Count == 1)
                                   win.HHCFile = _HHCFileNames[0];
                               if (_HHKFileNames.Count == 1)
                                   win.HHKFile = _HHKFileNames[0];

                               line = win.ToString();
                           }
                        }
                        else
                        if (section == ProjectFileSection.Files)
                        {
                            // The section's own lines are skipped because the list was already
                            // written with its header.
                            continue;
                        }

                        sw.WriteLine(line);
                    }

                    sw.Close();
                    sr.Close();
                }
            }

            // Delete and Move run only after the using blocks have closed both streams.
            File.Delete(sourceProjectFile); 
            File.Move(tempProjectFile, sourceProjectFile); 
        }

        /// <summary>
        /// Copies the project file in targetEncoding, creating the target folder first. The Title
        /// option takes the current Title, and each parsed [Windows] line whose type is found in
        /// _WindowEntries (case-insensitive) gets that entry's caption and jump captions; every
        /// other line is copied as read.
        /// </summary>
        public  void TranslateProjectFile (string sourceProjectFile, string transProjectFile, Encoding targetEncoding)
        {
             Directory.CreateDirectory(System.IO.Path.GetDirectoryName (transProjectFile));

            using (StreamReader sr = new StreamReader(sourceProjectFile))
            {
                using (StreamWriter sw = new StreamWriter(transProjectFile, false, targetEncoding))
                {
                    ProjectFileSection section = ProjectFileSection.None;
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (line.StartsWith("["))
                        {
                            section = GetSectionFromLine(line);
                        }
                        else
                        if (section == ProjectFileSection.Options)
                        {
                            string optionName="";
                            string optionValue="";

                            if (SplitIniValue (line, ref optionName, ref optionValue))
                            {
                                if (string.Compare(optionName, "Title", true) == 0)
                                    line =optionName +"=" + Title; 
                            }
                        }
                        else
                        if (section == ProjectFileSection.Windows)
                        {
                           WindowEntry win=WindowEntry.FromLine(line);
                           WindowEntry source = null;

                            if (win != null)
                           {
                               source = _WindowEntries.FindWindowType(win.WindowType);
                           }
                           
                            if (source != null)
                            {
                               // The getters strip surrounding quotes and the setters add them
                               // back, so copied captions end up quoted once.
                               win.Caption = source.Caption;
                               win.Jump1Caption = source.Jump1Caption;
                               win.Jump2Caption = source.Jump2Caption;

                               line = win.ToString();
                            }
                        }

                        sw.WriteLine(line);
                     }

                    sw.Close();
                    sr.Close();
                }
             } 
        }

        /// <summary>
        /// Clears the model and parses an INI-style project file; lines are trimmed, blank ones
        /// skipped, and option names compared case-insensitively.
        /// </summary>
        public void ReadFromFile(string path)
        {
            Clear();
            FileName = path;

            using (StreamReader sr = new StreamReader(path))
            {
                ProjectFileSection section = ProjectFileSection.None;
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    line = line.Trim();

                    if (string.IsNullOrEmpty(line))
                        continue;

                    if (line.StartsWith("["))
                    {
                        section = GetSectionFromLine(line);
                    }
                    else
                    if (section == ProjectFileSection.Options)
                    {
                        string optionName="";
                        string optionValue="";

                        // Full-text search is true only for the value yes in any case; any other
                        // value stores false.
                        if (SplitIniValue (line, ref optionName, ref optionValue))
                        {
                            // Contents and Index File options are appended without a duplicate
                            // check, while names from window lines go through AddUniqueFileEntry.
                            if (string.Compare(optionName, "Compiled File", true) == 0)
                                _OptionsCompiledFile = optionValue;
                            else
                            if (string.Compare(optionName, "Title", true) == 0)
                                _OptionsTitle = optionValue;
                            else
                            if (string.Compare(optionName, "Default topic", true) == 0)
                                _OptionsDefaultTopic = optionValue;
                            else
                            if (string.Compare(optionName, "Default Window", true) == 0)
                                _OptionsDefaultWindow = optionValue;
                            else
                            if (string.Compare(optionName, "Contents file", true) == 0)
                                _HHCFileNames.Add(optionValue);
                            else
                            if (string.Compare(optionName, "Index File", true) == 0)
                                _HHKFileNames.Add(optionValue);
                            else
                            if (string.Compare(optionName, "Full-text search", true) == 0)
                                _OptionsFullTextSearch = string.Compare(optionValue, "yes", true) == 0;
                        }
                    }
                    else
                    if (section == ProjectFileSection.Windows)
                    {
                        // Parsed window lines are kept, and their contents and index files join
                        // the lists if not already present.
                        WindowEntry win=WindowEntry.FromLine(line);
                        if (win != null)
                        {
                            _WindowEntries.Add(win);

                            if (!string.IsNullOrEmpty (win.HHCFile))
                                AddUniqueFileEntry(_HHCFileNames, win.HHCFile);

                            if (!string.IsNullOrEmpty(win.HHKFile))
                                AddUniqueFileEntry(_HHKFileNames, win.HHKFile);
                        }
                     }
                     else
                     if (section == ProjectFileSection.Files)
                     {
                        AddUniqueFileEntry (_FilesNames, line); 
                     }
                }
                sr.Close();  
            }
        }

        /// <summary>
        /// Null values are skipped, so options never read are left out; a boxed bool is written as
        /// Yes or No, anything else through ToString.
        /// </summary>
        private void WriteOptionalOption(StreamWriter file, string name, object value)
        {
            if (value == null)
                return;

            file.Write(name);
            file.Write("=");

            // A bool? with a value boxes as a plain bool, which this test matches; a null bool?
            // boxes as null and was already skipped.
            if (value is bool?)
            {
                if ((bool)value)
                    file.WriteLine("Yes");
                else
                    file.WriteLine("No");
            }
            else
                file.WriteLine(value.ToString());
 
        }

        /// <summary>
        /// Writes sections in a fixed order: [Options] with every known contents and index file,
        /// [Files], then [Windows] and the [Map]/[Alias] pair only when they have entries.
        /// </summary>
        public void WriteToFile(string path)
        {
            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.WriteLine("; This project file has been created by the Elnemex HTML parser.");
                sw.WriteLine("; It is only an approximation of the original project file."); 
                sw.WriteLine();  
               
                sw.WriteLine("[Options]");
                WriteOptionalOption (sw, "Compiled file", _OptionsCompiledFile);
                WriteOptionalOption (sw, "Default topic", _OptionsDefaultTopic);
                WriteOptionalOption (sw, "Title", _OptionsTitle);
                WriteOptionalOption (sw, "Default Window", _OptionsDefaultWindow);
                WriteOptionalOption (sw, "Full-text search", _OptionsFullTextSearch);
                WriteOptionalOption (sw, "Custom tab", _OptionsCustomTab);

                foreach(string name in _HHCFileNames)
                    sw.WriteLine("Contents File={0}", name);

                foreach(string name in _HHKFileNames)
                    sw.WriteLine("Index File={0}", name);

                sw.WriteLine();
                sw.WriteLine("[Files]");                               
                foreach(string name in _FilesNames)
                    sw.WriteLine(name);

                if (_WindowEntries.Count > 0)
                {
                    sw.WriteLine();
                    sw.WriteLine("[Windows]");
                    foreach(WindowEntry win in _WindowEntries)           
                        sw.WriteLine (win.ToString ()); 
                }

                if (_AliasEntries.Count > 0)
                {
                    sw.WriteLine();
                    sw.WriteLine("[Map]");
                    // Each alias id gets a symbol made of A and the number. Example: id 1001 with
                    // name topic.htm gives #define A1001 1001 here and A1001=topic.htm in [Alias].
                    foreach(AliasEntry entry in _AliasEntries)
                        sw.WriteLine(string.Format ("#define A{0} {0}", entry.Value));

                    sw.WriteLine();
                    sw.WriteLine("[Alias]");
                    foreach(AliasEntry entry in _AliasEntries)
                        sw.WriteLine(string.Format ("A{0}={1}", entry.Value, entry.Name));
                }
                sw.Close(); 
            }
        }

        /// <summary>
        /// Nothing to release: every stream is opened and closed inside a single method.
        /// </summary>
        public void Dispose()
        {

        }
    }

    /// <summary>
    /// Pairs a numeric id from #IVB with its string read from #STRINGS.
    /// </summary>
    class AliasEntry
    {
        internal int Value;
        internal string Name;


        internal AliasEntry(int value, string name)
        {
            Value = value;
            Name = name;
        }
    }


}

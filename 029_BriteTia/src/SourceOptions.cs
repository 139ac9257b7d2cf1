/*
 * Collects the parsing options for HTML sources and the extra settings of help-project sources,
 * reading them from host option objects and writing them back. SourceOptions reads two integer
 * flags and uses the source file extension to decide whether CHM options, file handling rules and
 * additional files apply. Each of these comes from a stored string or falls back to defaults.
 * SourceOptionsList builds a list from arrays of resources or file options and writes values back
 * to the same arrays by position. EntityConverter rewrites characters that a target encoding
 * cannot hold as HTML entities.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Pass.HtmlEditor;
using Pass.AddIn.Core;
using Pass.HtmlTagging;


namespace BriteTia
{


    // Replaces characters that the target encoding cannot represent by HTML entities
    internal class EntityConverter
    {
        private Encoding m_trn_enc;

        public EntityConverter(Encoding trnEncoding)
        {
            m_trn_enc = trnEncoding;
        }

        /// <summary>
        /// Scans the text one char at a time. A char counts as unrepresentable when encoding and
        /// then decoding it with the target encoding does not give it back. Every occurrence of
        /// that char in the string is then replaced at once, either by a named entity from
        /// TagHelper's table (column 1 holds the char, column 0 the entity) or by a numeric
        /// reference. Example: with an ASCII target, an 'é' not found in the table becomes
        /// "&amp;#233;".
        /// </summary>
        public void ConvertText(ref string srcText)
        {

            for (int i = 0; i < srcText.Length; ++i)
            {

                string symbolString = srcText[i].ToString();

                string compString = m_trn_enc.GetString(m_trn_enc.GetBytes(symbolString));

                if (symbolString != "?" && compString != symbolString)
                {

                    string srchString = "";

                    // Find the special character in the entity table
                    for (int j = 0; j < TagHelper.m_entityHTMLTable.GetLength(0); j++)
                    {
                        if (TagHelper.m_entityHTMLTable[j, 1] == symbolString)
                        {
                            srchString = TagHelper.m_entityHTMLTable[j, 0];
                            break;
                        }
                    }

                    // not in the table: use a numeric character reference
                    if (srchString == "")
                    {
                        char[] valueTab = symbolString.ToCharArray();
                        srchString = "&#" + ((int)(valueTab[0])).ToString() + ";";
                    }

                    // Replace the symbol
                    srcText = srcText.Replace(symbolString, srchString);

                    // Moves i to the last char of the inserted entity, so that after ++i the scan
                    // continues past it.
                    i = i + srchString.Length - 1;

                }
            }
        }
    }


    // option for one source file
    public class SourceOptions : ParsingOptions
    {
        public enum SourceFileType { Unknown = 0, HTML = 1, HHP = 2, CHM = 3 }
        
        /// <summary>
        /// Stays Unknown when no file name is found. Otherwise it is set from the extension, and
        /// anything other than .chm or .hhp is treated as HTML.
        /// </summary>
        public SourceFileType _SourceFileType = SourceFileType.Unknown;
        private string _SourceFile = "";

        /// <summary>
        /// Set only for CHM and HHP sources and null otherwise; ToFileOptions relies on the null to
        /// skip writing it.
        /// </summary>
        public FileHandlingOptions FileHandling { get; set; }

        public AdditionalFileOptions AdditionalFiles { get; set; }

        /// <summary>
        /// Set only for CHM sources and null otherwise.
        /// </summary>
        public CHMSourceOptions CHMOptions { get; set; }

        public CPAIProject Project { get; protected set; }

        public SourceOptions()
        {
            Project = null;
        }

        /// <summary>
        /// Reads from the option set's default properties. Flags are stored as ints and become true
        /// only when exactly 1; a missing flag leaves the inherited default.
        /// </summary>
        public SourceOptions(CPAIFileOptions fileoptions)
        {

            if (fileoptions.GetProperty("IgnoreComments") != null)
            {
                this.DeleteComments = ((int)fileoptions.GetProperty("IgnoreComments") == 1);
            }
            if (fileoptions.GetProperty("ExtractMetaData") != null)
            {
                this.ExtractMetaData = ((int)fileoptions.GetProperty("ExtractMetaData") == 1);
            }

            Project = fileoptions.GetProject();

            // Without a file name, the type stays Unknown and the CHM, file handling and
            // additional file options all stay null.
            _SourceFile = fileoptions.GetProperty(CustFileProperty.FileName) as string;
            if (_SourceFile == null)
            {
                return;
            }

            string ext = Path.GetExtension(_SourceFile);

            if (String.Compare(ext, ".chm", true) == 0)
            {
                _SourceFileType = SourceFileType.CHM;
            }
            else if (String.Compare(ext, ".hhp", true) == 0)
            {
                _SourceFileType = SourceFileType.HHP;
            }
            else
            {
                _SourceFileType = SourceFileType.HTML;
            }

            // A missing or empty stored string gives default CHM options.
            if (_SourceFileType == SourceFileType.CHM)
            {

                string opt = fileoptions.GetProperty("CHMOptions") as string;
                

                CHMOptions = new CHMSourceOptions();
                if (String.IsNullOrEmpty(opt))
                {
                    CHMOptions.MakeDefaults();
                }
                else
                {
                    CHMOptions.ReadStorageString(opt);
                }

                
            }
            // Both help-project kinds get file handling rules, which default to the image embed
            // rule. They also get an additional file list, which stays empty unless one is stored.
            if ((_SourceFileType == SourceFileType.CHM) || (_SourceFileType == SourceFileType.HHP))
            {

                string opt = fileoptions.GetProperty("FileHandling") as string;

                FileHandling = new FileHandlingOptions();
                if (String.IsNullOrEmpty(opt))
                {
                    FileHandling.MakeDefaults();
                }
                else
                {
                    FileHandling.ReadStorageString(opt);
                }

                opt = fileoptions.GetProperty("AdditionalFiles") as string;

                AdditionalFiles = new AdditionalFileOptions();
                if (!String.IsNullOrEmpty(opt))
                {
                    AdditionalFiles.ReadStorageString(opt);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the CPAIFileOptions constructor, but reads every property from
        /// the Target selection. The stored option strings are taken with ToString rather than a
        /// string cast, so a stored non-string value is still used.
        /// </summary>
        public SourceOptions(CPAICustomFile fileoptions)
        {

            if (fileoptions.GetProperty("IgnoreComments", PropSelectionType.Target) != null)
            {
                this.DeleteComments = ((int)fileoptions.GetProperty("IgnoreComments", PropSelectionType.Target) == 1);
            }
            if (fileoptions.GetProperty("ExtractMetaData", PropSelectionType.Target) != null)
            {
                this.ExtractMetaData = ((int)fileoptions.GetProperty("ExtractMetaData", PropSelectionType.Target) == 1);
            }

            Project = fileoptions.GetProject();

            _SourceFile = fileoptions.GetProperty(CustFileProperty.FileName, PropSelectionType.Target) as string;
            if (_SourceFile == null)
            {
                return;
            }

            string ext = Path.GetExtension(_SourceFile);

            if (String.Compare(ext, ".chm", true) == 0)
            {
                _SourceFileType = SourceFileType.CHM;
            }
            else if (String.Compare(ext, ".hhp", true) == 0)
            {
                _SourceFileType = SourceFileType.HHP;
            }
            else
            {
                _SourceFileType = SourceFileType.HTML;
            }

            if (_SourceFileType == SourceFileType.CHM)
            {

                string opt = fileoptions.GetProperty("CHMOptions", PropSelectionType.Target) as string;


                CHMOptions = new CHMSourceOptions();
                if (String.IsNullOrEmpty(opt))
                {
                    CHMOptions.MakeDefaults();
                }
                else
                {
                    CHMOptions.ReadStorageString(opt);
                }


            }
            if ((_SourceFileType == SourceFileType.CHM) || (_SourceFileType == SourceFileType.HHP))
            {
                string opt = "";

                object op1 = fileoptions.GetProperty("FileHandling", PropSelectionType.Target);
                if (op1 != null)
                {
                    opt = op1.ToString();
                }

                FileHandling = new FileHandlingOptions();
                if (String.IsNullOrEmpty(opt))
                {
                    FileHandling.MakeDefaults();
                }
                else
                {
                    FileHandling.ReadStorageString(opt);
                }

                opt = "";
                object op2 = fileoptions.GetProperty("AdditionalFiles", PropSelectionType.Target);
                if (op2 != null)
                {
                    opt = op2.ToString();
                }
                AdditionalFiles = new AdditionalFileOptions();
                if (!String.IsNullOrEmpty(opt))
                {
                    AdditionalFiles.ReadStorageString(opt);
                }
            }
        }

        /// <summary>
        /// Resources are always treated as HTML with no file name. Only the two flags are read, and
        /// no CHM or file options are created.
        /// </summary>
        public SourceOptions(CPAIResource resource)
        {
            Project = resource.GetProject();

            _SourceFileType = SourceFileType.HTML;
            _SourceFile = "";

            if (resource.GetProperty("IgnoreComments") != null)
            {
                this.DeleteComments = ((int)resource.GetProperty("IgnoreComments") == 1);
            }
            if (resource.GetProperty("ExtractMetaData") != null)
            {
                this.ExtractMetaData = ((int)resource.GetProperty("ExtractMetaData") == 1);
            }

        }

        /// <summary>
        /// Folder that a help project's relative paths resolve against. It is the source file's
        /// folder or, for a CHM source set to UseProjectFile, the folder of its full project file.
        /// </summary>
        public string GetHHPRefFolder()
        {
            string fileName = _SourceFile;

            if (_SourceFileType == SourceFileType.CHM)
            {
                if (CHMOptions != null)
                {
                    if (CHMOptions.ProjectFileMode == CHMProjectFileMode.UseProjectFile)
                    {
                        fileName = CHMOptions.GetFullProjectFile(Project);
                    }
                }
            }

            return Path.GetDirectoryName(fileName);
        }
    }


    // A structure that holds all sources and their options
    public class SourceOptionsList : List<SourceOptions>
    {
        /// <summary>
        /// Creates one entry per resource, in the same order, so ToResources can pair them back by
        /// index.
        /// </summary>
        public static SourceOptionsList FromResources(CPAIResource[] resources)
        {
            SourceOptionsList options = new SourceOptionsList();

            foreach (CPAIResource res in resources)
            {
                SourceOptions opts = new SourceOptions(res);
                options.Add(opts);
            }

            return options;
        }

        /// <summary>
        /// Does nothing unless the counts match. Then it writes only the two flags, as 1 or 0, to
        /// the resource at the same position.
        /// </summary>
        public void ToResources(CPAIResource[] resources)
        {
            if (this.Count != resources.Length)
            {
                return;
            }

            for (int i = 0; i < resources.Length; i++)
            {
                resources[i].SetProperty("IgnoreComments", this[i].DeleteComments ? 1 : 0);
                resources[i].SetProperty("ExtractMetaData", this[i].ExtractMetaData ? 1 : 0);
            }
        }

        public static SourceOptionsList FromFileOptions(CPAIFileOptions[] fileOptions)
        {
            SourceOptionsList options = new SourceOptionsList();

            foreach (CPAIFileOptions fopt in fileOptions)
            {
                SourceOptions opts = new SourceOptions(fopt);
                options.Add(opts);
            }

            return options;
        }

        /// <summary>
        /// Pairs entries with fileOptions by index and does nothing if the counts differ. The flags
        /// are always written. The CHM, file handling and additional file strings are written only
        /// when set, so for an HTML source those stored values are left as they were.
        /// </summary>
        public void ToFileOptions(CPAIFileOptions[] fileOptions)
        {
            if (this.Count != fileOptions.Length)
            {
                return;
            }

            for (int i = 0; i < fileOptions.Length; i++)
            {

                fileOptions[i].SetProperty("IgnoreComments", this[i].DeleteComments ? 1 : 0);
                fileOptions[i].SetProperty("ExtractMetaData", this[i].ExtractMetaData ? 1 : 0);

                if (this[i].CHMOptions != null)
                {
                    string opt = this[i].CHMOptions.GetStorageString();
                    fileOptions[i].SetProperty("CHMOptions", opt);
                }
                if (this[i].FileHandling != null)
                {
                    string opt = this[i].FileHandling.GetStorageString();
                    fileOptions[i].SetProperty("FileHandling", opt);
                }
                if (this[i].AdditionalFiles != null)
                {
                    string opt = this[i].AdditionalFiles.GetStorageString();
                    fileOptions[i].SetProperty("AdditionalFiles", opt);
                }

            }
        }
    }
}

using System;
using System.IO;
using System.Text;
using BriteTia.Help;
using BriteTia.Properties;
using PassLib;
using Pass.AddIn.Framework;
using Pass.HtmlEditor;
using Pass.AddIn.Core;

namespace BriteTia.Components
{
    /// <summary>
    /// Summary description for ParserComponent.
    /// </summary>
    public class ParserComponent : Parser
    {
        private const long FileDetected = 0x800400AA;
        private const long FileNotDetected = 0x800400AC;

        /// <summary>
        /// This methods is the main part of the parser. Extended.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Help projects and compiled help files are passed to their own parsers.
        /// For HTML files the metadata and the whole document are handled as resources.
        /// </para>
        /// </remarks>

        public override long ParseFile(string filename,
            enmParsingTypes action, CPAICustomFile customFile)
        {
            // A missing source file is reported with an add-in error code, which GetErrorText
            // turns into text.
            if (!File.Exists(filename))
            {
                return (long) ParserErrorCode.SourceFileNotFound;
            }

            // Language codes are set before any branch so that the HHP and CHM parsers can use
            // them as well.
            Utils.LangCodes.SetLanguageCodes(customFile);

            // Handle addin specialities
            if (filename.ToLower().EndsWith(".hhp"))
            {
                var hhpParser = new HHPParser(ApplicationTools);
                return hhpParser.Parse(filename, action, customFile, null);
            }

            if (filename.ToLower().EndsWith(".chm"))
            {
                var chmParser = new CHMParser(ApplicationTools);
                return chmParser.Parse(filename, action, customFile);
            }

            // On writing, ensure that source and target are not equal.
            if (action == enmParsingTypes.PARSING_TYPE_WRITE)
            {
                var targetFile = customFile.GetProperty(CustFileProperty.FILE_PROP_FILENAME) as string;
                if (string.IsNullOrEmpty(targetFile))
                {
                    // Writing without a target file name fails with the generic code 1.
                    return 1;
                }
                // Comparing full paths also catches relative paths that point to the same file, so
                // a write never overwrites its own source. The comparison ignores case.
                if (string.Compare(Path.GetFullPath(filename), Path.GetFullPath(targetFile), true) == 0)
                {
                    return (long) ParserErrorCode.NotSameTargetFile;
                }
            }

            if (action == enmParsingTypes.PARSING_TYPE_DETECT)
            {
                // Detection needs both an .htm or .html extension and HTML content.
                if (filename.ToLower().EndsWith(".htm") ||
                    filename.ToLower().EndsWith(".html"))
                {
                    if (Tools.IsHtmlFile(filename))
                    {
                        return FileDetected;
                    }
                }
                return FileNotDetected;
            }

            var options = new SourceOptions(customFile);

            var c = filename;
            var l = c.LastIndexOf('\\');
            if (l > 0)
                c = c.Substring(l + 1);
            var vis = false;

            var listInfo = customFile.GetListInfo(ref vis);
            var node = 0;

            // Merge only registers the document resource. Scan and write go on to parse, and every
            // other action does nothing.
            switch (action)
            {
                case enmParsingTypes.PARSING_TYPE_MERGE:
                    customFile.HandleResource("Html.Document", "doc", node);
                    return 0;
                case enmParsingTypes.PARSING_TYPE_SCAN_BUFFER:
                case enmParsingTypes.PARSING_TYPE_SCAN_FILE:
                case enmParsingTypes.PARSING_TYPE_WRITE:
                    break;
                default:
                    return 0;
            }

            if (action == enmParsingTypes.PARSING_TYPE_SCAN_FILE)
            {
                // Store resource file so that it might be accessed by WPF-applications 
                customFile.StoreResFile("file", filename);
            }

            HtmlParser parser;
            ResourceHandler resyHandler;
            using (Stream srcFile_stream = new FileStream(filename,
                FileMode.Open, FileAccess.Read))
            {
                try
                {
                    // Create the parser with the specified options.
                    var encoding = (int) customFile.GetProperty(CustFileProperty.FILE_PROP_CODEPAGE);
                    parser = new HtmlParser(srcFile_stream, Encoding.GetEncoding(encoding), options);

                    resyHandler = new ResourceHandler(parser);

                    // A metadata resource is created only when the option is on and the page
                    // actually has meta tags.
                    if (options.ExtractMetaData && (parser.MetaTags.Count > 0))
                    {
                        var resource = customFile.HandleResource("Html.MetaData", "MetaData", node);
                        resyHandler.HandleMetaData(resource, action);
                    }
                }
                catch (Exception ex)
                {
                    ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
                    if (ex.InnerException != null)
                    {
                        ApplicationTools.WriteLog(ex.InnerException.Message, ATLogType.Error);
                    }
                    ApplicationTools.WriteLog(Strings.ParserFailed, ATLogType.Error);
                    throw ex;
                }
            }

            var codePage = (int) customFile.GetProperty(CustFileProperty.FILE_PROP_UICODEPAGE);
            var targetFile2 = customFile.GetProperty(CustFileProperty.FILE_PROP_FILENAME) as string;


            try
            {
                // Create a resource of type 'Html.Document'
                var hDocument = (CPAIResource) customFile.HandleResource("Html.Document", "doc", node);

                if (hDocument != null)
                {
                    // With each writing hDocument will be invisible
                    hDocument.SetProperty(
                        enmResourceProperties.VIS_PROP_VISIBLE, 1);

                    hDocument.SetProperty("SourceFile", filename);
                    hDocument.SetProperty("ResIgnoreComments", options.DeleteComments? 1 : 0);

                    // Repair flags are set to -13 on every document resource.
                    hDocument.SetProperty(enmResourceProperties.VIS_PROP_REPAIRFLAGS, -13);

                    resyHandler.HandleData(hDocument, action, listInfo, targetFile2, customFile);
                }
            }
            catch
            {
                return 1;
            }

            return 0;
        }


        /// <summary>
        /// Edits a panel with further custom filter information.
        /// </summary>
        /// <remarks>
        /// This enhancement of the parser interface allows the parser to open an editor for
        /// defining the customized filter.
        /// In this sample the filter will show a panel being open by function
        /// CustomParser::EditCustomFileOptions
        /// </remarks>
        public override int EditCustomRscOptions(
            CPAIResource[] resources // Array of all Resources the parser has created.
        )
        {
            foreach (var resource in resources)
            {
                // If any resource is marked with this parser's version string, the method returns
                // without showing the dialog.
                var version = resource.GetProperty(enmDefaultResourceProperties.RES_PROP_PARSER_VERSION) as string;
                if (version != null && string.Compare(version, "AddIn:HTML Parser") == 0)
                {
                    return 0;
                }
            }

            // It appears that we are working on ourselves
            EditHtmlOptions(resources);

            return 0;
        }


        /// <summary>
        /// Defines the parser filter mask for the host application. Extended.
        /// </summary>
        public override int GetCustomParserData(
            ref CPAICustomParserData parserData /* out */)
        {
            var filePatternV8 = Strings.FilePatternV8;

            parserData.FileDesc = filePatternV8;
            // The list of extensions must match the branches in ParseFile: HTML by content, and
            // HHP and CHM by their own parsers.
            parserData.FileExt = "html;htm;hhp;chm";
            parserData.Flags = (int) enmParserFlags.CUSTOM_PARSER_ALTER_REPAIR | (int) enmParserFlags.CUSTOM_PARSER_USES_DTD;
            return 0;
        }


        // Called to set user options for selected customized filter, if
        // IsCustomFilter() returns true. This function is called by framework if a read only project was 
        // opened or simply if the filter is not found in settings.
        public override int EditCustomFileOptions(
            CPAIFileOptions[] /* in,out */ fileOptions,	// [in] Options affected by this call
            int select                  // 1: Native (without templates) options, 2. Templates
        )
        {
            // The dialogs read their settings from the machine profile in the add-in data folder.
            // This needs Initialize to have set StaticAddin.
            PlProfile.SetProfileName(AddInComponent.StaticAddin.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.Machine);
            // Any select value other than 1 or 2 does nothing and still returns 0.
            if (select == 1)
            {
                EditHtmlSourceOptions(fileOptions);
            }
            else if (select == 2)
            {
                EditHtmlTargetOptions(fileOptions);
            }
            return 0;
        }

        /// <summary>
        /// Allow users configuring html options
        /// </summary>
        private void EditHtmlOptions(CPAIResource[] resources)
        {
            PlProfile.SetProfileName(AddInComponent.StaticAddin.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.Machine);
            var options = SourceOptionsList.FromResources(resources);
            var optionsForm = new SourceOptionsForm(options);
            if (optionsForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            options.ToResources(resources);
        }

        /// <summary>
        /// Allow users configuring html source file options
        /// </summary>
        private void EditHtmlSourceOptions(CPAIFileOptions[] fileOptions)
        {
            var options = SourceOptionsList.FromFileOptions(fileOptions);
            var optionsForm = new SourceOptionsForm(options);
            if (optionsForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            options.ToFileOptions(fileOptions);
        }

        /// <summary>
        /// Allow users configuring html target file options
        /// </summary>
        private void EditHtmlTargetOptions(CPAIFileOptions[] fileOptions)
        {
            // The project is taken from the first option set, so an empty array returns early.
            if (fileOptions.Length == 0)
            {
                return;
            }

            var project = fileOptions[0].GetProject();
            var options = TargetOptionsList.FromFileOptions(fileOptions);
            var optionsForm = new TargetOptionsForm(project, options);
            if (optionsForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            options.ToFileOptions(fileOptions);
        }
    }
}

/*
 * Connects the host's parser interface to the format parsers. GetCustomParserData advertises the
 * json, resjson and arb extensions. ParseFile picks a parser by file extension through
 * ParserFactory, initializes it, and runs it for the scan, target, update and segment actions; a
 * failed structure check becomes CheckFailedError, which AddInComponent.GetErrorText turns into
 * text. GetTargetPathRule offers one target path rule per format. EditCustomFileOptions shows the
 * source options dialog when a single file is selected.
 */
using System.IO;
using PeldeZo.Parsers;
using PeldeZo.Setup.SourceFileOptions;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassLib;

namespace PeldeZo.Components
{
    public class ParserComponent : Parser
    {
        public override int GetCustomParserData(ref CPAICustomParserData parserData)
        {
            // Yields "json;resjson;arb", the separator-joined extension list.
            parserData.FileExt = Constants.JsonFileExt
                        + Constants.FileExtSeparator
                        + Constants.ResjsonFileExt
                        + Constants.FileExtSeparator
                        + Constants.ArbFileExt;
            parserData.FileDesc = Resources.Strings.strFileTypeDescription;
            parserData.Flags = (uint)EnmParserDataFlags.pfEmbedded;
            return PAIExitCode.PAI_OK;
        }

        public override long ParseFile(string filename, enmParsingTypes action, CPAICustomFile customFile)
        {
            // Path.GetExtension keeps the dot, e.g. ".resjson" for "app.resjson".
            var parser = ParserFactory.Get(Path.GetExtension(filename));

            // When no parser is found, only a source-file request reports an error; every other
            // action ends as success with nothing done.
            if (parser == null)
            {
                if (enmParsingTypes.pptGetSourceFile == action)
                {
                    return Constants.NoParserFoundForFileError; ;
                }
                return PAIExitCode.S_OK;
            }

            // Initialization runs for every action, including pptGetSourceFile, which then returns
            // an error code without parsing.
            parser.InitializeParser(filename, action, customFile);

            switch (action)
            {
                case enmParsingTypes.pptGetSourceFile:
                    return Constants.NoGetSourceFileError;
                case enmParsingTypes.pptSRCSQ:
                case enmParsingTypes.pptUpdTarget:
                case enmParsingTypes.pptGetTargetFile:
                case enmParsingTypes.pptSegment:
                    try
                    {
                        parser.ParseFile();
                    }
                    catch (FileCheckFailedException)
                    {
                        // A failed structure check becomes CheckFailedError, the code
                        // AddInComponent.GetErrorText maps to the parsing-aborted message.
                        return Constants.CheckFailedError;
                    }
                    break;
            }

            return PAIExitCode.S_OK;
        }

        public override int QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result)
        {
            // Returns -1 for every request, so no target path is computed here.
            return -1;
        }

        public override int GetTargetPathRule(int index, ref string name, ref string desc, ref string path)
        {
            // The cases match the TargetPathRule indices; the three paths differ only in the
            // extension after the source title.
            switch (index)
            {
                case (int)TargetPathRule.Json:
                    path = "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.json";
                    name = Resources.ParserStrings.JsonName;
                    desc = Resources.ParserStrings.JsonDesc;
                    break;
                case (int)TargetPathRule.ResJson:
                    path = "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.resjson";
                    name = Resources.ParserStrings.ResjsonName;
                    desc = Resources.ParserStrings.ResjsonDesc;
                    break;
                case (int)TargetPathRule.Arb:
                    path = "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.arb";
                    name = Resources.ParserStrings.ArbName;
                    desc = Resources.ParserStrings.ArbDesc;
                    break;
                default:
                    // Any index other than 0, 1 or 2 gets -1 and leaves the ref arguments
                    // unchanged.
                    return -1;
            }

            return 0; 
        }

        public override int EditCustomFileOptions(CPAIFileOptions[] fileOptions, int select)
        {
            PlProfile.SetProfileName(
                AddInComponent.Addin.GetDataFolder() + Constants.MachineSettingsFile,
                PlProfile.ProfileType.eSystemProfile);

            // Only a single-file selection opens the dialog. The options of fileOptions[0] are
            // copied in and written back only on OK.
            if (select == 1)
            {
                var currentOptions = new SourceOptions(fileOptions[0]);

                using (var sourceOptionsForm = new SourceFileOptionsForm(currentOptions))
                {
                    if (sourceOptionsForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        currentOptions.ToFileOptions(fileOptions[0]);
                    }
                }
            }
            return PAIExitCode.PAI_OK;
        }
    }
}

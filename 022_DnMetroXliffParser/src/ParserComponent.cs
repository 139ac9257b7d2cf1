using System;
using Pass.AddIn.Framework;
using Pass.AddIn.Core;
using System.IO;


namespace DnMetroXliffParser
{
    public class ParserComponent : Parser
    {
        #region Parser Interface implementation

        public override int GetCustomParserData( ref CPAICustomParserData parserData )
        {
            parserData.FileExt = "xlf";
            parserData.FileDesc = Strings.strFileTypeDescription;
            return 0;
        }
        

        /// <summary>
        /// A new MetroXliffParser is built on every call, so no parsed state carries over between a
        /// check and a later import or export.
        /// </summary>
        public override long ParseFile( string filename, enmParsingTypes action, CPAICustomFile customFile )
        {
            MetroXliffParser metroXliffParser = new MetroXliffParser( filename, customFile );
            // The same-folder rule is suggested on every call, whatever the action is.
            customFile.SuggestTargetPathRule( TargetPathRule.TargetSameFolder );

            switch( action )
            {
                case enmParsingTypes.parCheckFile:
                    return metroXliffParser.CheckFile();

                case enmParsingTypes.parExportNormal:
                case enmParsingTypes.parExportForVarStatistic:
                case enmParsingTypes.parImportNormal:
                case enmParsingTypes.parImportForeign:
                    // All four import and export actions share one path;
                    // MetroXliffParser.ParseFile branches on the action itself.
                    return metroXliffParser.ParseFile( action );
            }
            // Any other action is reported as success without touching the file.
            return 0;
        }
        /// <summary>
        /// Defines the rule for the target file path based on the source file path.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="name"></param>
        /// <param name="desc"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public override int GetTargetPathRule( int index, ref string name, ref string desc, ref string path )
        {
            switch( index )
            {
                case TargetPathRule.TargetSameFolder:
                    // Only rule index 0 exists; any other index ends the enumeration by returning
                    // -1.
                    path = @"<SrcDir>|\<QueryAddIn>.xlf";
                    name = Strings.strAddInName;
                    desc = Strings.strAddInInfoText;
                    break;
                default:
                    return -1; // no more rules defined
            }
            return 0;
        }
        

        /// <summary>
        /// This function appends a predefined string to the filename so that the target file has a unique name compared to the source file.
        /// </summary>
        /// <param name="par"></param>
        /// <param name="projectpath"></param>
        /// <param name="srcpath"></param>
        /// <param name="langid"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public override int QueryTargetPath( string par, string projectpath, string srcpath, int langid, ref string result )
        {
            // Example: a source of "Resources_en.xlf" with target code "de" gives "Resources_de";
            // "Resources.xlf" gives "Resources_de". The result carries no extension.
            string filename = Path.GetFileNameWithoutExtension(Path.GetFileName(srcpath));
            string langIso = AddInComponent.AppTools.GetLangCode(langid, LanguageCodeTypes.locIsoWindows);

            try
            {
                if (!string.IsNullOrEmpty(filename) && filename.Contains("_"))
                {
                    string[] fileNameComponents = filename.Split('_');
                    string lastComponent = fileNameComponents[fileNameComponents.Length - 1];

                    // The last underscore part is replaced only when it does not already name the
                    // target language, so a file that already carries the target code keeps its
                    // name.
                    int lastLangId = AddInComponent.AppTools.GetLangID(lastComponent, LanguageCodeTypes.locIsoWindows);
                    if (langid != lastLangId)
                    {
                        if (string.Equals(AddInComponent.AppTools.GetLangCode(lastLangId, LanguageCodeTypes.locIsoWindows), lastComponent, StringComparison.OrdinalIgnoreCase))
                        {
                            // replaces last name element with target lang
                            fileNameComponents[fileNameComponents.Length - 1] = langIso;
                            filename = String.Join("_", fileNameComponents);
                        }
                        else
                        {
                            // last name element is no language code, so the target lang is appended
                            filename = filename + "_" + langIso;
                        }
                    }
                }
                else
                {
                    filename = filename + "_" + langIso;
                }
            }
            catch
            {
                filename = filename + "_" + langIso;
            }
            finally
            {
                // Whatever happened above, the result is always written.
                result = filename;
            }

            return 0;
        }

        #endregion


    }
}

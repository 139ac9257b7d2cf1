/*
 * Connects the host's parser calls to XliffParser. Each call to CheckFile or ParseFile builds a
 * fresh XliffParser over the same file and loads it. CheckFile only tests whether the file belongs
 * to this parser. ParseFile walks every trans-unit and registers one resource per id with the
 * host; depending on the action it then creates tokens from source or translated target text, or
 * writes host translations back into target elements and saves to the target path. Failures caught
 * in ParseFile go into the static LastError and the host log, so AddInComponent.Initialize must
 * have set AppTools first.
 */
using System;
using System.IO;
using System.Xml;
using Pass.AddIn.Core;

namespace DnMetroXliffParser
{
    public class MetroXliffParser
    {
        /// <summary>
        /// Returned to the host when the file is recognized as this parser's format. CheckFile
        /// returns 0 when it is not recognized and 1 when loading throws.
        /// </summary>
        private const long CheckFileOk = 0x800400AA;

        private readonly string _filename;
        private readonly CPAICustomFile _customFile;
        /// <summary>
        /// Replaced on every CheckFile and ParseFile call, and ParseTranslationUnit relies on
        /// ParseFile having loaded it before it runs.
        /// </summary>
        private XliffParser _xliffParser;

        #region Constructor

        public MetroXliffParser( string filename, CPAICustomFile customfile )
        {
            _filename = filename;
            _customFile = customfile;
        }

        #endregion
        

        #region Properties

        /// <summary>
        /// Static and shared by all instances, so it holds whichever failure happened last;
        /// AddInComponent.GetErrorText hands it to the host.
        /// </summary>
        internal static string LastError { get; private set; }

        #endregion

        private void SetErrorMessage(Exception ex)
        {
            LastError = ex.Message;
            AddInComponent.AppTools.WriteLog(ex.Message, ATLogType.atError);
        }

        /// <summary>
        /// Any load failure, such as a missing file or a missing file, header or body element, is
        /// reported as 1 rather than as a rejected file.
        /// </summary>
        internal long CheckFile()
        {
            try
            {
                _xliffParser = new XliffParser(_filename);
                _xliffParser.Load();

                if (_xliffParser.CheckFile() == 0)
                {
                    return CheckFileOk;
                }
            }
            catch(Exception)
            {
                return 1;
            }

            return 0;
        }

        #region Private Methods

        /// <summary>
        /// Turns one trans-unit into a host token whose string reference is the unit id. Foreign
        /// imports take the text of a target in state "translated" and skip any other unit; every
        /// other action takes the source text and throws when no source exists.
        /// </summary>
        private void ParseTranslationUnit( CPAIResource paiResource, XmlElement tuNode, enmParsingTypes action )
        {
            // Parse the translation unit string
            string resString;
            CPAIToken resToken;
            string strState;
            string resId = _xliffParser.GetIdAttrValue( tuNode );

            if( action != enmParsingTypes.parImportForeign )
            {
                resString = _xliffParser.GetSourceText( tuNode );
                if (resString == null)
                {
                    throw new Exception(string.Format(Strings.ErrMissingSourceElement, resId));
                }
            }
            else
            {
                XmlElement targElement;
                if (!_xliffParser.IsTUTranslated(tuNode, out targElement))
                {
                    return;
                }
                resString = targElement.InnerText;
            }
            
            // Create the token
            resToken = paiResource.GetToken( -1, true );
            resToken.SetProperty( enmTokenProperties.tkpTokenStringRef, resId );
            resToken.SetProperty( enmTokenProperties.tkpDefaultString, resString );
            strState = _xliffParser.GetTargetState(tuNode);
            // A target state, when present, is carried onto the token as a custom property named
            // by Constants.STRTRGElementState.
            if( strState != null )
            {
                resToken.DefineProperty( Constants.STRTRGElementState, strState, 0 );
            }

            // Let passolo know if this is a new token or existing.
            paiResource.HandleToken();

            // Only in case of export for translation
            if (action == enmParsingTypes.parExportForVarStatistic && IsTokenTranslated(resToken))
            {
                // Reached only for variant-statistic exports whose token the host reports as
                // translated; the token's default string is written into the unit's target, which
                // also marks that target "translated".
                var targetLangId = (int)_customFile.GetProperty(CustFileProperty.cpaiTargetLanguage, PropSelectionType.cpaiTypeNumber);
                var targetString = resToken.GetProperty(enmTokenProperties.tkpDefaultString) as string;
                _xliffParser.SetTargetText(tuNode, targetString, targetLangId);
            }
        }

        /// <summary>
        /// True when development status, translation status or translation quality equals 1; each
        /// property is cast to int, so a non-integer value throws here.
        /// </summary>
        private bool IsTokenTranslated(CPAIToken token)
        {
            var devstatus = token.GetProperty(enmTokenProperties.tkpETMDevelopmenStatus);
            var transtatus = token.GetProperty(enmTokenProperties.tkpETMTranslationStatus);
            var quality = token.GetProperty(enmTokenProperties.tkpTranslationQuality);
            return (int)devstatus == 1 || (int)transtatus == 1 || (int)quality == 1;
        }
        #endregion

        #region Internal Methods
        internal long ParseFile( enmParsingTypes action )
        {
            // This functions is called by Passolo for:
            // Import normal (default)
            // Import as foreign format
            // Export normal (default)
            // Export for Variant statistic
            try
            {
                _xliffParser = new XliffParser(_filename);
                _xliffParser.Load();

                int sourceLangId;
                // The file's source-language code is turned into an LCID, which is also used to
                // register every resource below.
                _xliffParser.GetSourceLanguage(out sourceLangId);
                // A mismatch with the project source language only logs a warning; parsing
                // continues with the file's language.
                if (sourceLangId != (int) _customFile.GetProperty(CustFileProperty.cpaiSourceLanguage, PropSelectionType.cpaiTypeNumber))
                {
                    Tools.WriteWarningLog("Passolo project source language does not match XLIFF file tag source language.");
                }
                
                // Before any unit is written, the file's target-language attribute is aligned with
                // the project target so the saved file names the language of its new target text.
                if( action == enmParsingTypes.parExportForVarStatistic )
                {
                    // If project locale doesnt match file tag, update the file tag
                    int targetLangId;
                    _xliffParser.GetTargetLanguage(out targetLangId);
                    var projectTargetLocale = (int)_customFile.GetProperty(CustFileProperty.cpaiTargetLanguage, PropSelectionType.cpaiTypeNumber);
                    if (targetLangId != projectTargetLocale)
                    {
                        _xliffParser.SetTargetLanguage(projectTargetLocale);
                    }
                }

                // Go through all resources
                foreach (var item in _xliffParser.GetTranslatableUnitsList())
                {
                    var element = item as XmlElement;
                    // A unit without an id attribute throws inside GetIdAttrValue and aborts the
                    // parse; a unit with an empty id is only skipped.
                    var resId = _xliffParser.GetIdAttrValue(element);
                    if (string.IsNullOrEmpty(resId))
                    {
                        continue;
                    }
                    // All resources share one group name and are told apart by unit id.
                    var paiResource = _customFile.HandleResource("Metro Resources", resId, sourceLangId, 0);
                    // Normal export needs only the resources registered, so no tokens are built
                    // and nothing is saved.
                    if (action == enmParsingTypes.parExportNormal)
                    {
                        continue;
                    }
                    // Checked after the normal-export skip, so a null resource aborts only the
                    // actions that build tokens.
                    if (paiResource == null)
                    {
                        throw new Exception(string.Format(Strings.ErrHandleResource, resId));
                    }
                    ParseTranslationUnit(paiResource, element, action);
                }

                // Save the file with new prop content in the selected target-file.
                if( action == enmParsingTypes.parExportForVarStatistic )
                {
                    // Written to the host's localized target filename, so the source file on disk
                    // is left as it was.
                    var targFilename = _customFile.GetProperty( CustFileProperty.cpaiTargetFilename, PropSelectionType.cpaiTypeLocalized ) as string;
                    _xliffParser.Save(targFilename);
                }
            }
            catch (Exception ex)
            {
                // The first exception stops the walk; its message is kept for the host's error
                // text and 1 tells the host parsing failed.
                SetErrorMessage(ex);
                return 1;
            }

            return 0;
        }

        #endregion
    }
}

/*
 * Checks a WPF element by using BamlApp to build a WPF editor for the original and/or translated
 * language, filling the translated editor from the resource's tokens, and reporting the WPF
 * checker's issues against matching tokens. CheckElement creates the controller and the checker,
 * then calls InitWPFEditor for each side it needs; the source editor is built when the original is
 * checked or when CheckSource is on. InitWPFEditor resolves the source path, resets the BamlApp
 * application context whenever the source file changes, and sets the main file and the parser
 * cache before it creates the editor. Issue output works as in the WinForms form check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using DotNetCoreSupport.Common;
using DraviRia;
using DnDotNet.Checks.WFChecks;
using DnDotNet.Editor.WFEditor;
using DnDotNet.Editor.WPFEditor;
using DnDotNet.ReflectionHelper;

namespace DnDotNet.Checks.WPFChecks
{
    internal class CheckWPFElement : IDisposable
    {
        private CPAIResource Resource;
        private CPAITokenCheck Checker;
        private ICheckOptions Options;
        private QuarovioEditorControler EditorControler;
        private IDotNetCheckWpf WpfChecker;
        /// <summary>
        /// Holds the source file of the last editor created, so that switching to another file
        /// triggers CleanupApplicationContext.
        /// </summary>
        private string _lastViewedSourceFile;
        private bool _disposed;

        public CheckWPFElement(CPAIResource resource, CPAITokenCheck checker, CheckOptions options)
        {
            Resource = resource;
            Checker = checker;
            Options = options;
        }

        #region Check logic
        internal bool CheckElement(bool isTranslation)
        {
            EditorControler = new QuarovioEditorControler(null, new WFControlModel.PAIResourceE(Resource), GlobalParseData.Singleton().AddIn);
            // SelType is set once per call, to translation whenever a translation is checked, even
            // though the source editor may also be built afterwards.
            EditorControler.SelType = isTranslation ? PropSelectionType.PST_TRANSLATION : PropSelectionType.PST_ORIGINAL;

            WpfChecker = global::ReflectionHelper.DotNetHelper.BamlApp.CreateWpfChecker(Options, isTranslation, EditorControler);

            IWpfEditor sourceEditor = null;
            // sourceEditor stays null for a translation checked without CheckSource, and
            // PerformCheck then receives null as the source editor.
            if (Options.CheckSource || !isTranslation)
            {
                sourceEditor = InitWPFEditor(false);
                if (sourceEditor == null)
                    return false;
            }

            if (isTranslation)
            {
                var translationEditor = InitWPFEditor(true);
                if (translationEditor == null)
                    return false;

                // Issues are read only after both editors exist, and Reset is called only after
                // OutputIssues has read them.
                WpfChecker.PerformCheck(sourceEditor, translationEditor);
                OutputIssues();
                WpfChecker.Reset();
            }


            return true;
        }
        #endregion

        #region WPF Editor code
        
        /// <summary>
        /// Init a WPF Editor with the given resource.
        /// </summary>
        /// <param name="isTranslation"></param>
        /// <returns></returns>
        private IWpfEditor InitWPFEditor(bool isTranslation)
        {
            string sourcePath = Resource.GetStringList().GetProperty(StringListProperties.PSI_FILENAME) as string;
            string projectPath = Resource.GetProject().GetProperty(ProjectProperties.PRI_FILENAME) as string;
            var winFormsFilename = Resource.GetProperty(enmDefaultResourceProperties.RES_ID) as string; // for multi form purpose we need the specific resource name
            bool multiLang = false;
            CPAIListInfo info = null;
            Resource.GetListInfo(ref multiLang, ref info); // determine reference-lang 
            // If the stored path does not exist, only its file name is kept and combined with
            // projectPath. For example, C:\old\Main.dll with projectPath C:\p becomes
            // C:\p\Main.dll. A path without a backslash has nothing removed, because LastIndexOf
            // returns -1.
            if (!System.IO.File.Exists(sourcePath))
            {
                sourcePath = sourcePath.Remove(0, sourcePath.LastIndexOf("\\") + 1);
                sourcePath = System.IO.Path.Combine(projectPath, sourcePath);
            }

            if (_lastViewedSourceFile == null)
                _lastViewedSourceFile = sourcePath;
            else if (_lastViewedSourceFile != sourcePath)
            {
                global::ReflectionHelper.DotNetHelper.BamlApp.CleanupApplicationContext();
                _lastViewedSourceFile = sourcePath;
            }

            // Lang1 is used for the original side and Lang2 for the translation side.
            int lcid = isTranslation ? info.Lang2 : info.Lang1;

            try
            {
                // The converted culture is discarded, so the call only validates the LCID. A
                // failure is logged and null is returned, which makes CheckElement fail.
                CultureInfoLcidConversion.ConvertLcidToCultureInfo(GlobalParseData.Singleton().AppTools, lcid, null);
            }
            catch (Exception e)
            {
                GlobalParseData.Singleton().AppTools.WriteLog(e.Message + "\n" + e.StackTrace, ATLogType.ATLT_ERROR);
                return null;
            }
            // The value is unboxed directly, so the resource must carry an int under
            // $ParserCacheIdKey; this lookup sits outside any try block.
            var cacheId = (int)Resource.GetProperty("$ParserCacheIdKey");
            bool bOk = global::ReflectionHelper.DotNetHelper.BamlApp.SetMainFile(sourcePath);
            if (!bOk) return null;
            // The parser cache is a hidden resource file of the string list, and it must be passed
            // to BamlApp before the editor is created.
            var parserCacheFile = Resource.GetStringList().GetResFile(GlobalParseData.Singleton().AddIn, enmResFileStoreType.REST_HIDDEN, "$ParserCache");
            global::ReflectionHelper.DotNetHelper.BamlApp.SetParserCache(parserCacheFile);

            try
            {
                var type = Resource.GetProperty(3840);
                // The value read under key 3840 gives the root type; a missing value is treated as
                // ElementRootType.None.
                var rootType = type == null ? ElementRootType.None : (ElementRootType)type;
                var editor = global::ReflectionHelper.DotNetHelper.BamlApp.CreateWpfEditor(winFormsFilename, rootType, cacheId, System.Globalization.CultureInfo.CurrentCulture.Name);
                // Only the translated editor is overwritten with token data; the source editor
                // keeps what BamlApp loaded.
                if (isTranslation)
                {
                    InitData(editor);
                }
                return editor;
            }
            catch (Exception e)
            {
                // Creation errors are logged and the application context is reset, and the null
                // return makes CheckElement fail.
                DotNetLog.Fail(e, "");
                global::ReflectionHelper.DotNetHelper.BamlApp.CleanupApplicationContext();
            }
            return null;
        }
        #endregion

        #region Output

        /// <summary>
        /// Uses the same walk as the WinForms check: issue groups are read by index until null,
        /// each group is mapped to its root token by uid, and groups without a token are skipped.
        /// Size and outside-parent issues go on the root token, and mnemonic and overlap issues are
        /// reported once for each other control named.
        /// </summary>
        private void OutputIssues()
        {
            string rootUid = "";
            int i = 0;
            ICheckIssues issues;
            while ((issues = WpfChecker.GetIssues(i++, ref rootUid)) != null)
            {
                var token = EditorControler._resourceE[rootUid];
                if (token != null)
                {
                    ICheckIssue issue;
                    int j = 0;
                    while ((issue = issues.GetIssue(j++)) != null)
                    {
                        switch (issue.Type)
                        {
                            case EIssueType.TextFitsSize:
                                OutputError(token.GetInner(), null, Messages.ChkMsgFitTextSize, true);
                                break;
                            case EIssueType.OutsideParent:
                                OutputError(token.GetInner(), null, Messages.ChkMsgOutsideParent, true);
                                break;
                            case EIssueType.Mnemonic:
                                OutputError(issue, token, EditorControler, Messages.ChkMsgDuplicateAccessKey, false);
                                break;
                            case EIssueType.Overlapped:
                                OutputError(issue, token, EditorControler, Messages.ChkMsgControlOverlap, true);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Output an error against the resource editor
        /// </summary>
        /// <param name="token"></param>
        /// <param name="token2"></param>
        /// <param name="errMsg"></param>
        private void OutputError(CPAIToken token, CPAIToken token2, string errMsg, bool bResEditor)
        {
            // The second token's description fills placeholder {0} of the message; without a
            // second token the message is passed unformatted.
            string text = null;
            if (token2 != null)
            {
                const DescriptionFlags flags = DescriptionFlags.DSCF_CATEGORY_NAME | DescriptionFlags.DSCF_NO_ACCELERATORS | DescriptionFlags.DSCF_NO_AMPERSANDS;
                text = token2.GetDescription((int)flags);
            }
            if (text != null)
                errMsg = string.Format(errMsg, text);

            Checker.ErrorOutput(token, errMsg, bResEditor);
        }

        private void OutputError(ICheckIssue issue, WFControlModel.CPAIToken2 token, QuarovioEditorControler controler, string msg, bool bResEditor)
        {
            // Control names are read from index 0 until null, and one error is emitted for each
            // name that resolves to a token.
            var issue2 = issue as ICheckIssueExt;
            string id2;
            int i = 0;
            while ((id2 = issue2.GetCtrlName(i++)) != null)
            {
                var token2 = controler._resourceE[id2];
                if (token2 != null)
                {
                    OutputError(token.GetInner(), token2.GetInner(), msg, bResEditor);
                }
            }

        }
        #endregion
        private System.Windows.FrameworkElement Clone(System.Windows.FrameworkElement element)
        {
            // Makes a deep copy by serializing the element to XAML and reading it back. The result
            // is null if the read-back object is not a FrameworkElement.
            return System.Windows.Markup.XamlReader.Load(System.Xml.XmlReader.Create(new System.IO.StringReader(System.Windows.Markup.XamlWriter.Save(element)))) as System.Windows.FrameworkElement;
        }
        #region Init, Cleanup & Dispose code

        /// <summary>
        /// In contrast to the designer host, we initialize the Editor not with the parsed file data but the bstream data inferred 
        /// from the bamls resource. Thus, similar to the WFForms check, we need to copy all data from the bstream 
        /// into the editor... sadly.
        /// </summary>
        /// <param name="editor"></param>
        private void InitData(IWpfEditor editor)
        {
            CPAIToken token;
            int i = 0;
            // Tokens are read by index from 0 until GetToken returns null, and the status returned
            // for each update is ignored.
            while ((token = Resource.GetToken(i, false)) != null)
            {
                UpdateTokenData(editor, token, false);
                ++i;
            }
        }

        /// <summary>
        /// Opens an update on the uid part of the token id, sets the property data when the id also
        /// names a property, applies the custom properties, and then closes the update. Every write
        /// to the editor happens between BeginUpdateUid and EndUpdate. The return value is 0.
        /// </summary>
        private int UpdateTokenData(IWpfEditor editor, CPAIToken token, bool showError)
        {
            var strUid = token.GetProperty(enmTokenProperties.TOKEN_UID_STR, default(PropSelectionType)).ToString();
            var text = token.GetProperty(enmTokenProperties.TOKEN_TEXT, default(PropSelectionType)).ToString();
            // IdHandler splits the same id string into the element uid and the property name; prop
            // is null when the id names no property.
            var uid = IdHandler.GetUidById(strUid);
            var prop = IdHandler.GetPropertyById(strUid);
            var iC = token.GetCustomProperties(default(PropSelectionType));
            string linkResName = null;
            if (iC != null)
            {
                linkResName = iC.GetProperty("LinkedResourceName") as string;
            }
            editor.BeginUpdateUid(uid);
            if (prop != null)
            {
                var data = token.GetProperty("$$", default(PropSelectionType)) as byte[];
                object val = token.GetProperty("$ListIndex", default(PropSelectionType));
                // A missing $ListIndex is passed as -1.
                var listIndex = ((val == null) ? (-1) : (int)val);
                if (linkResName != null)
                {
                    // A linked resource replaces the token's own text with the text of the token
                    // it refers to.
                    text = GetLinkedResourceText(linkResName.ToString());
                }
                editor.SetPropertyData(data, text, listIndex);
            }
            UpdateTokenProperties(editor, token); // update Resource props, 

            editor.EndUpdate();
            return 0;
        }

        private string GetLinkedResourceText(string linkedResourceName)
        {
            // Scans every token of the string list for one whose resource id, a dot and token uid
            // equal the link name; for example, resource Main and uid Button1 match
            // "Main.Button1". The first match's text is returned, and an empty string is returned
            // if nothing matches.
            var linkedResText = string.Empty;

            for (int i = 0; i < Resource.GetStringList().GetTokenCount(); i++)
            {
                CPAIToken token = Resource.GetStringList().GetToken(i, false);
                string resName = token.GetResource().GetProperty(enmDefaultResourceProperties.RES_ID) as string;
                string resTokenName = token.GetProperty(enmTokenProperties.TOKEN_UID_STR) as string;
                // Tokens without a uid are skipped.
                if (resTokenName != null)
                {
                    resName = resName + "." + resTokenName;
                    if (resName.Equals(linkedResourceName))
                    {
                        linkedResText = token.GetText();
                        break;
                    }
                }

            }
            return linkedResText;
        }

        private int UpdateTokenProperties(IWpfEditor editor, CPAIToken token)
        {
            // Enumerates custom properties until EnumProperties returns non-zero, and skips names
            // starting with $. For every other name, the binary data stored under "$" plus the
            // name is applied only if the translated value is valid; otherwise a warning naming
            // uid.property is logged. Exceptions are caught per property, so a failing property
            // does not stop the others.
            var custProps = token.GetCustomProperties(default(PropSelectionType));
            if (custProps == null)
                return 0;
            // The uid is taken from the original-side id and is used only in the warning text.
            var resName = IdHandler.GetUidById(token.GetProperty(enmTokenProperties.TOKEN_UID_STR, PropSelectionType.PST_ORIGINAL) as string);
            object propName = null, propValue = null;
            var i = 0;
            while (custProps.EnumProperties(i++, ref propName, ref propValue) == 0)
            {
                var pValue = propValue.ToString();
                var pName = propName.ToString();
                if (!pName.StartsWith("$"))
                {
                    try
                    {
                        var binData = token.GetProperty("$" + pName, default(PropSelectionType)) as byte[];
                        if (binData != null && !editor.SetPropertyDataIfTranslationValid(binData, pValue))
                        {
                            var message = string.Format("Warning: Property value '{0}' is not valid for '{1}'.", pValue, resName + "." + pName);
                            GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(message, "Updatetoken", "Create WPFForm");
                        }
                    }
                    catch { }
                }
            }
            return 0;
        }

        #region IDispose Methods
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
        }
        #endregion
        #endregion
    }
}

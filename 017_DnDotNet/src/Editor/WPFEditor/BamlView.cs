/*
 * Hosts a WPF designer view of a BAML resource inside the resource editor and keeps it in step
 * with the editor's tokens. The constructor works out the main file and the UI culture, sets up
 * the shared BamlApp helper, and builds the view. If building fails, an error control takes the
 * view's place. _tokenIndex maps each element uid (a token id up to its last dot) to that
 * element's first token index. Selection, property lookups and layout writes use it in both
 * directions. Editor callbacks arrive through the explicit IPAINetCustomEditor members, which
 * forward to the public methods. Token changes reach the WPF editor inside
 * BeginUpdateUid/EndUpdate brackets.
 */
using Pass;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DnDotNet.Editor.WFEditor;
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using ExtensionMethods;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using ReflectionHelper;
using DnDotNet.Editor.WPFEditor;
using Pass.BamlParser;
using ReflectionHelper.Assembly;

namespace DnDotNet.Editor.WPFEditor
{
    public class BamlView : IPAINetCustomEditor, IWpfDataExchange, IBamlViewVirt
    {
        /// <summary>
        /// Resource property read in CreateView. When it is present, it holds the ElementRootType
        /// passed to CreateEditor; otherwise None is used.
        /// </summary>
        private const int ExternalWindowResourceProperty = 3840;

        /// <summary>
        /// WM_COMMAND id handled in OnWindowMessage. It resets every token of the resource to its
        /// original-language property values.
        /// </summary>
        private const int CopyDialogPosAndSizeCommand = 40017;

        /// <summary>
        /// WM_COMMAND id handled in OnWindowMessage. It resets only the token of the currently
        /// selected element.
        /// </summary>
        private const int CopyControlPosAndSizeCommand = 40018;

        /// <summary>
        /// Passed to token.Update after SetLayoutProperty writes a property.
        /// </summary>
        private const uint UpdateAllPropertiesFlag = 2048u;

        IBamlView View;

        IWpfEditor _wpfEditor;

        CPAIResourceEditor _editor;

        CPAIResource _resource;

        CPAIApplicationTools _apptools;

        /// <summary>
        /// Element uid to the index of its first token. It is built by CreateTokenIndex and used to
        /// translate between WPF element selection and editor tokens.
        /// </summary>
        Dictionary<string, int> _tokenIndex;
        private WPFErrorHostControl _errorHostControl;
        /// <summary>
        /// Uid of the single selected token as set by OnSelChange. It is null when nothing or
        /// several tokens are selected, and it is read by the control reset command.
        /// </summary>
        private string _selectedUid;


        public BamlView(CPAIResourceEditor editor, CPAIResource resource, CPAIApplicationTools apptools, CPAIAddIn addin, FrameworkVersion ver)
        {
            _apptools = apptools;
            _tokenIndex = new Dictionary<string, int>();
         
            PropSelectionType currentDisplay = editor.GetCurrentDisplay();

            var stringlist = editor.GetStringList();
            var listinfo = stringlist.GetListInfo();

            // A missing file falls back to the project working folder under the same file name.
            // For example, C:\old\App.exe becomes projectFolder\App.exe. A name without a
            // backslash gives LastIndexOf -1, so Remove(0, 0) leaves it unchanged.
            string file = stringlist.GetProperty(StringListProperties.sptStringFile).ToString();
            string projectFolder = editor.GetProject().GetProperty(ProjectProperties.prpStrFilesWorkingFolder) as string;
            if (!File.Exists(file))
            {
                file = file.Remove(0, file.LastIndexOf(@"\") + 1);
                file = Path.Combine(projectFolder, file);
            }


            // The original display uses the list's first language and every other display uses the
            // second.
            int lcid = currentDisplay == PropSelectionType.ptOrg ? listinfo.Lang1 : listinfo.Lang2;
            // A failed conversion is ignored, and the thread keeps its previous UI culture.
            try
            {
                var ci = CultureInfoLcidConversion.ConvertLcidToCultureInfo(DnDotNet.ReflectionHelper.GlobalParseData.Singleton().AppTools, lcid, null);
                Thread.CurrentThread.CurrentUICulture = ci;
                
            }
            catch { }
            // When the main file is not accepted, the constructor stops here. _resource, _editor,
            // View and _wpfEditor then stay null, so later callbacks must tolerate that.
            bool reusable = DotNetHelper.BamlApp.SetMainFile( file);
            if (reusable == false)
                return;


            // The parser cache must be set before CreateBamlView and CreateView, which use it.
            string parserCacheName = stringlist.GetResFile(DnDotNet.ReflectionHelper.GlobalParseData.Singleton().AddIn, enmResFileStoreType.rftProjectCache, "$ParserCache");
            DotNetHelper.BamlApp.SetParserCache(parserCacheName);

            _resource = resource;
            _editor = editor;

            View = DotNetHelper.BamlApp.CreateBamlView(this);
            // The unboxing cast needs the resource to hold an int under this name.
            int cacheIDKey = (int)resource.GetProperty("$ParserCacheIdKey");

            var success = CreateView(cacheIDKey);

            if (success == false)
            {
               
                // On failure CreateView has already added its own error message, so it appears in
                // this text together with any assembly errors.
                string assemblyErrorText = DotNetAssemblyManager.Instance.GetMessages.GetErrors();
                _errorHostControl = new WPFErrorHostControl(assemblyErrorText);
                _editor.SetChild(_errorHostControl, false);

                
                IntPtr ip = IntPtr.Zero;
                Point point = new Point();
                _editor.GetWindow(ref ip, ref point);
                // The application context is released once the error control replaces the view.
                DotNetHelper.BamlApp.CleanupApplicationContext();

            }


            
        }

        private bool CreateView(int bamlCacheKey)
        {
            try
            {
                // The index is built first so that OnBeforeElementSelect and the property
                // callbacks can resolve uids as soon as the editor exists.
                CreateTokenIndex();


                object data = _resource.GetProperty(ExternalWindowResourceProperty);
                ElementRootType rootType;
                rootType = (data != null ? (ElementRootType)data : ElementRootType.None);

                Point p = Point.Empty;
                IntPtr ip = IntPtr.Zero;
                // Fetches the host window handle that becomes the parent of the WPF view.
                _editor.GetWindow(ref ip, ref p);


                CultureInfo ci = null;
                // A culture is passed to the editor only in the translation display, taken from
                // the list's second language. Otherwise a null culture name is passed.
                if (_editor.GetCurrentDisplay() == PropSelectionType.ptForeTrans)
                {
                    bool dummy = false;
                    CPAIListInfo listinfo = null;

                    _resource.GetListInfo(ref dummy, ref listinfo);

                    ci = CultureInfoLcidConversion.ConvertLcidToCultureInfo(DnDotNet.ReflectionHelper.GlobalParseData.Singleton().AppTools, (int)listinfo.Lang2, null);
                }
                // The view window must exist and be attached as the editor child before the WPF
                // editor is created on it.
                IntPtr viewHandle = View.CreateView(ip);
                _editor.SetChild(viewHandle, false);
                _wpfEditor = View.CreateEditor(this, ci != null ? ci.Name : null, rootType, bamlCacheKey);

                // In the translation display every token's translated data is pushed into the new
                // editor before Prepare runs.
                if (_editor.GetCurrentDisplay() == PropSelectionType.ptForeTrans)
                {
                    InitData(_resource);
                }


                // Prepare returns a message or null. A message is shown to the user through the
                // log as a message box.
                string result = View.Prepare(bamlCacheKey);

                if (result != null)
                {
                    _apptools.WriteLog(result, ATLogType.atlLogMessageBox);
                }

                return true;

            }
            catch (Exception ex)
            {
                // Any failure is logged, a partly created editor is closed, and an error is
                // recorded for the constructor's error control.
                DnDotNet.ReflectionHelper.GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(ex, "CreateView", "WPF Design");
                if (_wpfEditor != null)
                {
                    _wpfEditor.Close();
                }
                DotNetAssemblyManager.Instance.GetMessages.AddError("BamlView.CreateView " + DotNetLog.GetExceptionMessage(ex));
                return false;
            }
        }

        /// <summary>
        /// Called from the WPF side when an element is about to be selected. It moves the editor
        /// selection to the uid's first token and ignores unknown uids.
        /// </summary>
        public void OnBeforeElementSelect(string uid)
        {
            if (_tokenIndex.ContainsKey(uid))
            {
                _editor.Select(_tokenIndex[uid], true, false);
            }
        }

        /// <summary>
        /// Walks all tokens from index 0 until GetToken returns null. Each id is reduced to its
        /// uid, so ids "button1.Content" and "button1.Width" both map to "button1".
        /// </summary>
        private void CreateTokenIndex()
        {
            int inx = 0;
            CPAIToken token = null;

            while ((token = _resource.GetToken(inx, true)) != null)
            {
                string id = token.GetProperty(enmTokenProperties.PAI_TP_ResIDString, 0).ToString();
                string uid = id;
                if (id.IndexOf(".") != -1)
                {
                    uid = IdHandler.GetUidById(id);
                   
                }
                // When an element has several tokens, the first (lowest) index is kept.
                if (!this._tokenIndex.ContainsKey(uid))
                {
                    this._tokenIndex[uid] = inx;
                }
                inx++;
            }
        }


        /// <summary>
        /// Closes the WPF editor if one was created, and always returns 0.
        /// </summary>
        public int Destroy()
        {
            if (_wpfEditor != null)
                _wpfEditor.Close();

            return 0;
        }

        /// <summary>
        /// Reports the editor as an application-type custom editor that sizes itself.
        /// </summary>
        public int GetInfoData(ref CPAICEInfo info)
        {
            info.Flags = enmCustomControlFlags.cefIsApplication;
            info.SizeMode = enmCustomEditorSizeMode.csmCustom;
            return 0;
        }

        /// <summary>
        /// Fixed size of 500 by 500, regardless of content.
        /// </summary>
        public Size GetSize()
        {
            return new Size(500, 500);
        }

        public int OnSelChange(CPAITokenSelection tokensel, ref bool redraw)
        {

            // A multi-selection clears the selected uid and leaves the WPF selection unchanged.
            if (tokensel.GetCount() > 1)
            {
                _selectedUid = null;
                return 0;
            }
            int inx = -1;
            CPAIToken token = tokensel.GetToken(0, ref inx);
            // An index of -1 means the selection holds no token.
            if (inx == -1)
            {
                _selectedUid = null;
                return 0;
            }
            // The element is selected by uid, so any property token of an element selects the
            // whole element.
            string uid = IdHandler.GetUidById(token.GetProperty(enmTokenProperties.PAI_TP_ResIDString, 0).ToString());
            _selectedUid = uid;

            if (_wpfEditor != null)
            {
                _wpfEditor.SelectElement(uid);
            }
            return 0;

        }

        public int OnSize(Size size)
        {
            // Without an editor nothing is resized, including the error control.
            if (_wpfEditor == null)
                return 0;
            _wpfEditor.SetSize(size.Width, size.Height);
            View.Refresh();
            if (_errorHostControl != null)
            {
                _errorHostControl.Size = new Size(size.Width, size.Height);
                _errorHostControl.Refresh();
            }
            return 0;
        }

        public int OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel)
        {
            // Every WM_COMMAND is marked as handled once an editor exists, including ids other
            // than the two reset commands. The whole wparam is compared with the command ids.
            if (_wpfEditor != null && msg == (int)0x0111 /* WM_COMMAND */)
            {
                switch ((int)wparam)
                {
                    case CopyDialogPosAndSizeCommand:
                        ResetDialogPosition();
                        break;
                    case CopyControlPosAndSizeCommand:
                        ResetSelectedControlsPosition();
                        break;
                    

                }

                cancel = true;

            }

            return 0;
        }

        /// <summary>
        /// Needs a prior single selection. The token at the uid's first index is reset.
        /// </summary>
        private void ResetSelectedControlsPosition()
        {
            if (_selectedUid != null)
            {
                CPAIToken token = null;
                if ((token = _resource.GetToken(_tokenIndex[_selectedUid], false)) != null)
                {
                    ResetToken(token);
                }
            }
        }

        /// <summary>
        /// Resets every token of the resource, from index 0 until GetToken returns null.
        /// </summary>
        private void ResetDialogPosition()
        {
            CPAIToken token = null;
            int inx = 0;
            while ((token = _resource.GetToken(inx, false)) != null)
            {
                ResetToken(token);

                inx++;
            }
        }

        /// <summary>
        /// Copies the original-language custom property values of one token back into the WPF
        /// editor. "Text" is skipped, and so is any property without a "$"+name parser blob.
        /// </summary>
        private void ResetToken(CPAIToken token)
        {
            var customps = token.GetCustomProperties(PropSelectionType.ptOrg);
            string uid = IdHandler.GetUidById(token.GetProperty(enmTokenProperties.PAI_TP_ResIDString, PropSelectionType.ptOrg) as string);

            object value = null;
            object name = null;
            int counter = 0;

            _wpfEditor.BeginUpdateUid(uid);
            List<string> ignoreList = new List<string> { "Text" };
            var readOnly = ignoreList.AsReadOnly();
            // Enumeration stops at the first non-zero return; counter is post-incremented so
            // indexes run 0, 1, 2 and so on.
            while (customps.EnumProperties(counter++, ref name, ref value) == 0)
            {
                string nameText = name.ToString();
                if (readOnly.Contains(nameText) == false)
                {
                    try
                    {
                        // Each property needs its "$"-prefixed companion blob for the editor to
                        // locate it. Exceptions are swallowed per property, so one bad value does
                        // not stop the rest.
                        byte[] parserdata = token.GetProperty("$"+nameText, PropSelectionType.ptOrg) as byte[];
                        if (parserdata != null)
                        {
                            string valueText = value.ToString();
                            // A list index of -1 is passed because these values are not list
                            // entries.
                            _wpfEditor.SetPropertyData(parserdata, valueText, -1);
                        }
                    }
                    catch { }
                }
            }
            _wpfEditor.EndUpdate();
        }



        /// <summary>
        /// Displays every token; no filtering takes place.
        /// </summary>
        public int OnFilterToken(int inx, ref bool display)
        {
            display = true;
            return 0;
        }

        /// <summary>
        /// Does no drawing and returns 0.
        /// </summary>
        public int Paint(int hdc)
        {
            return 0;
        }


        /// <summary>
        /// Pushes the changes of token inx into the WPF editor and refreshes the view. Flags are
        /// compared for equality, so only exactly ufSelectNewData or ufTokenProperties act; any
        /// other value returns 0.
        /// </summary>
        public int UpdateCtrl(int inx, UpdateCtrlFlags flags)
        {

            CPAIToken token = _resource.GetToken(inx, true);

            if (token == null)
            {
                return 0;
            }

            string uid = token.GetProperty(enmTokenProperties.PAI_TP_ResIDString, 0).ToString();
            uid = IdHandler.GetUidById(uid);

            int result = 0;

            if (flags == UpdateCtrlFlags.ufSelectNewData)
            {
                // UpdateTokenData opens and closes its own update bracket.
                result = UpdateTokenData(token, true);
                View.Refresh();
            }

            if (flags == UpdateCtrlFlags.ufTokenProperties)
            {
                // Only the custom properties change here, so they are bracketed locally.
                _wpfEditor.BeginUpdateUid(uid);
                result = UpdateTokenProperties(token);
                _wpfEditor.EndUpdate();

                View.Refresh();
            }

            return result;
        }



        /// <summary>
        /// This method searches thought tokens for one with resourceNameIdDotProperty name atttribute
        /// If an equivalent token is found, the text of that token will be returned
        /// </summary>
        /// <param name="linkedResourceName"></param>
        /// <returns>The text of the linked token. If no token is found, returns string.Empty</returns>
        private string GetLinkedResourceText(string linkedResourceName)
        {
            string value = String.Empty;
            CPAIToken loopCurrentToken;
            // Searches every token of the whole string list, not only this resource. The first
            // match wins.
            for (int i = 0; i < _editor.GetStringList().GetTokenCount(); i++)
            {
                loopCurrentToken = _editor.GetStringList().GetToken(i, false);

                // This calculates the value of the resourceName 
                //e.g. X-SOMETHING_IN_MM_MAINForm_label1.Text
                string resourceName = loopCurrentToken.GetResource().GetProperty(enmDefaultResourceProperties.PAI_RC_DefResName) as string;
                string property = loopCurrentToken.GetProperty(enmTokenProperties.PAI_TP_ResIDString) as string;

                if (property != null)
                {
                    resourceName += ("." + property);

                    if (resourceName.Equals(linkedResourceName))
                    {
                        value = loopCurrentToken.GetText();
                        break;
                    }
                }
            }
            return value;
        }

        private int UpdateTokenData(CPAIToken token, bool showError)
        {
         
            string datauid = token.GetProperty(enmTokenProperties.PAI_TP_ResIDString).ToString();
            string text = token.GetProperty(enmTokenProperties.PAI_TP_TextData).ToString();


            //Value from linked resource? e.g. X-SOMETHING_IN_MM_MAINForm_label1.Text
            CPAICustomProperties props = token.GetCustomProperties(PropSelectionType.ptEdit);
            // A LinkedResourceName custom property replaces the token text with the linked token's
            // text. If nothing matches, the text becomes string.Empty.
            if (props != null)
            {
                string linkedResourceName = props.GetProperty("LinkedResourceName") as string;
                if (linkedResourceName != null)
                {
                    text = GetLinkedResourceText(linkedResourceName);
                }
            }

            // For example, "button1.Content" gives uid "button1" and property "Content". An id
            // without a dot gives property null, and then only the custom properties below are
            // applied.
            string uid = IdHandler.GetUidById(datauid);
            string propertyName = IdHandler.GetPropertyById(datauid);

            _wpfEditor.BeginUpdateUid(uid);
            if (propertyName != null)
            {
                // "$$" holds the parser data of the token's own property. "$ListIndex" is optional
                // and falls back to -1 when absent.
                byte[] valuedata = token.GetProperty("$$") as byte[];
                object val = token.GetProperty("$ListIndex");
                int index = val == null ? -1 : (int)val;

                if (valuedata != null)
                {
                    _wpfEditor.SetPropertyData(valuedata, text, index);
                }

                
               
            }




            // Runs inside the same update bracket, so the text and the custom properties land in
            // one update.
            UpdateTokenProperties(token);
            _wpfEditor.EndUpdate();
            return 0;
        }

        /// <summary>
        /// Iterates all properties of the element of the given token and sets them in the editor data instance.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private int UpdateTokenProperties(CPAIToken token)
        {
            CPAICustomProperties customProperties = token.GetCustomProperties(PropSelectionType.ptEdit);
            // The uid is taken from the original-language id, but the values below come from the
            // edit selection.
            string uid = IdHandler.GetUidById(token.GetProperty(enmTokenProperties.PAI_TP_ResIDString, PropSelectionType.ptOrg) as string);

            //Enumarate all custom properties
            object propertyName = null;
            object value = null;

            int index = 0;
            while (customProperties.EnumProperties(index++, ref propertyName, ref value) == 0)
            {
                string propertyValue = value.ToString();
                string propertyNameStr = propertyName.ToString();
                // Names starting with "$" are the blob companions of other properties and are not
                // values themselves.
                if (!propertyNameStr.StartsWith("$"))
                {
                    try
                    {
                        byte[] valuedata = token.GetProperty("$" + propertyNameStr, PropSelectionType.ptEdit) as byte[];
                        if (valuedata != null)
                        {
                            // Rejected values are not applied. They are recorded as warnings in
                            // the parse infos and in the log file only, with no message box.
                            bool success = _wpfEditor.SetValidatedPropertyData(valuedata, propertyValue);
                            if (!success)
                            {
                                string message = string.Format("Warning: Property value '{0}' is not valid for '{1}'.", propertyValue, uid + "." + propertyNameStr);
                                DnDotNet.ReflectionHelper.GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(message, "Updatetoken", "Create WPFForm");
                                _apptools.WriteLog(message, ATLogType.atlLogOnlyFile);
                            }
                        }
                    }
                    catch { }
                }
            }
        

            return 0;
        }

        /// <summary>
        /// Applies every token's edit data to the editor, from index 0 until GetToken returns null.
        /// </summary>
        private void InitData(CPAIResource resource)
        {
            CPAIToken token = null;
            int inx = 0;

            while ((token = resource.GetToken(inx, false)) != null)
            {
                UpdateTokenData(token, false);
                inx++;
            }
        }

        /// <summary>
        /// Requires uid to be in _tokenIndex, because the indexer throws otherwise. When the first
        /// token's own property matches, its text is returned; for uid "button1" and "Content" with
        /// token id "button1.Content", the result is the token text. Otherwise the named custom
        /// property of that token is returned.
        /// </summary>
        public string GetPropertyValue(string uid, string propertyName)
        {
            CPAIToken token = _resource.GetToken(_tokenIndex[uid], false);
            if (token != null)
            {
                if (IdHandler.GetPropertyById(token.GetProperty(enmTokenProperties.PAI_TP_ResIDString).ToString()) == propertyName)
                {
                    return token.GetProperty(enmTokenProperties.PAI_TP_TextData).ToString();
                }
            }
            return token.GetProperty(propertyName).ToString();
        }


        /// <summary>
        /// Returns false for unknown uids. Otherwise it checks the first token's own property name,
        /// then a custom property of that name.
        /// </summary>
        public bool HasPropertyValue(string uid, string propertyName)
        {
            if (_tokenIndex.ContainsKey(uid))
            {
                CPAIToken token = _resource.GetToken(_tokenIndex[uid], false);
                if (token != null)
                {
                    if (IdHandler.GetPropertyById(token.GetProperty(enmTokenProperties.PAI_TP_ResIDString).ToString()) == propertyName)
                        return true;
                    else
                        return token.GetProperty(propertyName) != null;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the value as a custom property on the uid's first token. The "$" parser blob is
        /// added only when it is missing, so existing parser data is kept.
        /// </summary>
        public void SetLayoutProperty(string uid, ILayoutProperty property, string value)
        {
            CPAIToken token = _resource.GetToken(_tokenIndex[uid], true);
            
            token.SetProperty(property.Name, value);
            var checkToken = token.GetProperty("$" + property.Name);

            if (checkToken == null)
            {
                var bytes = property.ParserProperty.ToBinary();
                token.SetProperty("$" + property.Name, bytes);
            }
            token.Update(UpdateAllPropertiesFlag);
        }


        /// <summary>
        /// Delegates to HasPropertyValue using the property name.
        /// </summary>
        public bool HasLayoutProperty(string uid, ILayoutProperty layoutProperty)
        {
            return HasPropertyValue(uid, layoutProperty.Name);
        }


        /// <summary>
        /// No data is buffered, so nothing is flushed.
        /// </summary>
        public void FlushData()
        {
        }

        public void OnClose()
        {
        }


        /// <summary>
        /// Text input is ignored and reported as handled with 0.
        /// </summary>
        public int OnTextInput(CPAITokenSelection toksel, string text)
        {
            return 0;
        }

        #region IPAINetCustomEditor Members

        /// <summary>
        /// The explicit interface members forward one to one to the public methods above.
        /// </summary>
        int IPAINetCustomEditor.Destroy()
        {
            return Destroy();
        }

        int IPAINetCustomEditor.GetInfoData(ref CPAICEInfo info)
        {
            return GetInfoData(ref info);
        }

        int IPAINetCustomEditor.OnSelChange(CPAITokenSelection tokensel, ref bool redraw)
        {
            return OnSelChange(tokensel, ref redraw);
        }

        int IPAINetCustomEditor.OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel)
        {
            return OnWindowMessage(msg, lparam, wparam, ref cancel);
        }

        int IPAINetCustomEditor.Paint(int hdc)
        {
            return Paint(hdc);
        }

        int IPAINetCustomEditor.OnSize(Size size)
        {
            return OnSize(size);
        }

        int IPAINetCustomEditor.UpdateCtrl(int inx, UpdateCtrlFlags flags)
        {
            return UpdateCtrl(inx, flags);
        }

        int IPAINetCustomEditor.OnTextInput(CPAITokenSelection toksel, string text)
        {
            return OnTextInput(toksel, text);
        }

        int IPAINetCustomEditor.OnFilterToken(int inx, ref bool display)
        {
            return OnFilterToken(inx, ref display);
        }

        #endregion

    }

    /// <summary>
    /// Splits a token id at its last dot into element uid and property name. For example,
    /// "button1.Grid.Row" gives uid "button1.Grid" and property "Row".
    /// </summary>
    class IdHandler
    {
        public static string GetUidById(string id)
        {
            if (id.Contains("."))
            {
                int position = id.LastIndexOf(".");
                string uid = id.Substring(0, position);
                return uid;
            }
            else
            {
                // An id without a dot is itself the uid.
                return id;
            }
        }

        public static string GetPropertyById(string id)
        {
            if (id.Contains("."))
            {
                int position = id.LastIndexOf(".");
                // A trailing dot such as "a." gives an empty property name, not null.
                string property = id.Substring(position + 1, id.Length - (position + 1));
                return property;
            }
            else
            {
                // Null signals that the id names an element, not a property.
                return null;
            }
        }
    }
}

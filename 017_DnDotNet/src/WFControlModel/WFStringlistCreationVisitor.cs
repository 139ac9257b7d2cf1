/*
 * Walks a parsed Windows Forms control model and writes a token for each item it keeps into a
 * resource registered with the global custom file. In update mode it also reads the stored values
 * back into the model. The constructor registers the resource. Each `prop.Accept(this)` call comes
 * back through the Visit methods into VisitorProperty, which emits a control token, visits its
 * simple properties, then emits its translatable strings and recurses into complex properties
 * under a dotted prefix. Menus are sent to MenuHandler and MenuItemHandler, which fill a
 * sub-resource and record item names so later visits can skip them. The current token, prefix,
 * depth and read/write switch are shared fields, so call order matters, and binary properties
 * gathered during the walk are converted only when PostParseStep runs afterwards.
 */
namespace DnDotNet.WFControlModel
{
    using DnDotNet.Checks.WFChecks;
    using ExtensionMethods;
    using DnDotNet.ReflectionHelper;
    using DnDotNet.Tools;
    using DotNetCoreSupport.Common;
    using DotNetSetup;
    using Pass.AddIn.Core;
    using global::ReflectionHelper;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Specializing ICMVisitor. Implements logic for fetching needed 
    /// data from parsed control model. When complete, launches the given resource
    /// file to Elnemex.
    /// </summary>
    public class WFStringlistCreationVisitor : ICMVisitor
    {
        /// <summary>
        /// Dotted path of the property currently being visited. VisitorProperty extends it with the
        /// ResName and a dot before visiting nested strings and properties, and restores it
        /// afterwards, so nested token ids read like "$this.Title".
        /// </summary>
        private string _Prefix = string.Empty;
        /// <summary>
        /// Binary properties gathered by VisitWFBinaryProperty, keyed by resource name, control
        /// name and property name, and processed later in PostParseStep.
        /// </summary>
        private Dictionary<string, BinaryToken> _BinaryDictionary;
        private PAIResourceP _Resource;

        /// <summary>
        /// Token most recently obtained from the resource. VisitWFSimpleProperty and
        /// VisitWFBinaryProperty write to or read from whichever token VisitorProperty or
        /// VisitUnlinkedStringsList last assigned here.
        /// </summary>
        private CPAIToken2 _Token;
        private string _Resname;
        private WFControl _CurrentControl;
        /// <summary>
        /// Names of menu items already emitted as menu tokens. VisitorProperty uses them to
        /// recognise a later visit of the same name as a menu item and removes each name once it
        /// matches.
        /// </summary>
        private HashSet<string> _LastMenuItems = new HashSet<string>();
        /// <summary>
        /// Parsing action captured once at construction and used for all later initial/update
        /// decisions in this visitor.
        /// </summary>
        private enmParsingTypes _Action = GlobalParseData.Singleton().Action;
        private bool _ExternalForm;
        private bool _ReadOnlyForm;
        private bool _UnresolvedBaseForm;
        private bool _IsWinForm;
        private bool _IsIncompleteAutoScaleMode;
        /// <summary>
        /// Switches VisitWFSimpleProperty between writing model values into the token (false) and
        /// reading stored values back into the model (true). It is set only around the second
        /// simple-property pass in update mode.
        /// </summary>
        private bool _GetDataFromElnemex = false;
        /// <summary>
        /// Nesting count of complex properties. VisitWFComplexProperty raises it around each visit,
        /// so top-level controls reached through VisitWFControl see 0 and a directly nested complex
        /// property sees 1.
        /// </summary>
        private int _ComplexityDepth;
        /// <summary>
        /// Set once the root form reports RightToLeft "yes" in transfer mode. It is never cleared,
        /// so every token emitted afterwards by VisitorProperty carries true in column 10.
        /// </summary>
        private bool _isFlipped;

        private static int MF_POPUP = 0x10;
        private static int MFT_SEPARATOR = 0x800;
        private static int TT_MENU_POPUP = 0x2000 + 0x01; // 0x2001;
        private static int TT_MENU_ENTRY = 0x2000 + 0x02; // 0x2002;
        private static int TT_MENU_SEPARATOR = 0x2000 + 0x03; // 0x2003;

        private static int INS = 1, DEL = 2, BKSP = 3, FUNC = 4, NUMKEY = 5, KEY = 6;

        /// <summary>
        /// Initializes a new instance of the <see cref="WFStringlistCreationVisitor"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="basetype">The basetype.</param>
        /// <param name="externalForm">if set to <c>true</c> [external form].</param>
        /// <param name="readOnlyForm">if set to <c>true</c> [read only form].</param>
        public WFStringlistCreationVisitor(string name, WinFormBaseType basetype, bool externalForm, bool readOnlyForm, bool unresolvedbaseform, bool iswinform, bool isIncompleteAutoScaleMode)
        {
            // All flags are stored before the resource is requested, because the later
            // hidden-state choice depends on _ExternalForm and _ReadOnlyForm.
            _Resname = name;
            _ExternalForm = externalForm;
            _ReadOnlyForm = readOnlyForm;
            _BinaryDictionary = new Dictionary<string, BinaryToken>();
            _UnresolvedBaseForm = unresolvedbaseform;
            _IsWinForm = iswinform;
            _IsIncompleteAutoScaleMode = isIncompleteAutoScaleMode;
            // Looks up or creates the resource for this form name in the global custom file. A
            // null result stops construction with an exception naming the form.
            CPAIResource res = GlobalParseData.Singleton().CustomFile.HandleResource("Dialog.NET", name, 0, 0);
            if (res == null)
            {
                throw new Exception(String.Format("HandleResource error: {0}", name));
            }

            // In update mode a stored resource without a BaseType property is in an older format,
            // and processing is refused before any property is overwritten.
            if ((GlobalParseData.Singleton().Action == enmParsingTypes.PAIPTUpdate) && (res.GetProperty("BaseType") == null))
            {
                throw new Exception("Resources are in Elnemex 2009 format. Update project before generating target file.");
            }
            res.SetProperty(enmResourceProperties.PAILinkMode, 1);
            res.SetProperty(enmResourceProperties.PAILinkModeExt, 1);
            res.SetProperty(enmResourceProperties.PAIPreferOriginalResource, 0);
            res.SetProperty(enmResourceProperties.PAIExport, 0x0005);
            // Records the form's base type as an integer so later updates pass the BaseType check
            // above.
            res.SetProperty("BaseType", (Int32)basetype);
            // DNProject language id is handled in ResourcesFile
            if (GlobalParseData.Singleton().Action == enmParsingTypes.PAIPTInitial)
            {
                // Hidden state is set only on the initial parse. For example, a read-only form
                // that is not external is hidden only when the project's hide-resource setting is
                // on; an external form is always hidden.
                bool hk = GlobalParseData.Singleton().ProjectSettings.IsEnabledHideResource;
                bool hv = (_ExternalForm || (_ReadOnlyForm && hk));
                res.SetProperty(enmResourceProperties.PAIHidden, hv ? 1 : 0);
            }
            // The wrapper is what the rest of the visitor uses for tokens and HandleToken.
            // LinkModeExt is set again on it after the raw resource was set above.
            _Resource = new PAIResourceP(res);
            _Resource.SetProperty(enmResourceProperties.PAILinkModeExt, 1);
        }

        /// <summary>
        /// Static helper method for comparing 2 controls
        /// </summary>
        /// <param name="c1">Control</param>
        /// <param name="c2">Control</param>
        /// <returns></returns>
        private static int compare(WFControl c1, WFControl c2)
        {
            // Orders controls by ascending Order value; a negative result means c1 comes first.
            return (c1.Order - c2.Order);
        }

        // shortcut keys are separated from the string with \t
        private string GetMenuItemText(WFControl menuentry, out bool containsTags)
        {
            // Callers may read containsTags even on the early returns, so it is cleared first. It
            // becomes true only when a shortcut suffix is appended.
            containsTags = false;
            if (menuentry.Text == null)
                return menuentry.Text;

            IWFProperty shortcut = null;
            if (menuentry.SimpleProperties.ContainsKey("ShortCut"))
                shortcut = menuentry.SimpleProperties["ShortCut"];
            if (null == shortcut && menuentry.SimpleProperties.ContainsKey("ShortcutKeys"))
                shortcut = menuentry.SimpleProperties["ShortcutKeys"];
            // no shortcuts found, return og text
            if (shortcut == null)
                return menuentry.Text;

            // An unresolved shortcut value cannot be converted to a code, so the plain text is
            // returned.
            if (shortcut.ResolveState == ResolvingFlags.Unresolved)
                return menuentry.Text;

            // The shortcut is an integer whose low 16 bits are the key and whose higher bits carry
            // modifier flags, as the mask below shows.
            int shortcutcode = shortcut.Obj.GetObjectToInt();
            // 0 is equal to no shortcut
            if (shortcutcode == 0)
                return menuentry.Text;

            // so, a shortcut is stored
            containsTags = true;
            // append possible shift, ctrl or alt and separate with \t
            string text = menuentry.Text + "\t";
            // Modifiers are appended in the fixed order Shift, Ctrl, Alt. A code with the Ctrl and
            // Shift bits and a key entry named "O" on text "Open" therefore gives
            // "Open\tShift+Ctrl+O".
            if ((shortcutcode & (CheckResource.MenuShortCutKeys.First(n => n.Name == "Shift")).Value) != 0)
                text += "Shift+";
            if ((shortcutcode & (CheckResource.MenuShortCutKeys.First(n => n.Name == "Ctrl")).Value) != 0)
                text += "Ctrl+";
            if ((shortcutcode & (CheckResource.MenuShortCutKeys.First(n => n.Name == "Alt")).Value) != 0)
                text += "Alt+";
            // clear any set modifiers (ctrl, shift or alt)
            shortcutcode &= 0xFFFF;
            var shortcutKey = CheckResource.MenuShortCutKeys.FirstOrDefault(n => n.Value == shortcutcode);
            if (null != shortcutKey)
                text += shortcutKey.Name;

            return text;
        }

        /// <summary>
        /// Split MenuEntry text from format: text\tShortCut+/Alt+/Ctrl+key
        /// </summary>
        private void MenuTextFromElnemex(WFControl menuentry, string text)
        {
            // Receives the shortcut code parsed by IsValidShortcutKey.
            int outc = 0;
            // The whole text is stored first, so an early return leaves the item text exactly as
            // received.
            menuentry.TranslatableStrings["Text"].SetData(text);
            if (null == text)
                return;

            string upperText = text.ToUpper();
            int pos = text.LastIndexOf('\t');         // will be -1 if not present
            // Text with no tab is only treated as a shortcut when it starts with a modifier. For
            // example, "Save" returns here, while "CTRL+S" goes on with an empty item text.
            if (pos < 0 && !upperText.StartsWith("SHIFT+") && !upperText.StartsWith("ALT+") && !upperText.StartsWith("CTRL+"))
                return;

            // Splits at the last tab. For "Save\tCtrl+S", pos is 4, the text part is "Save" and
            // the shortcut part is "CTRL+S". With no tab, pos is -1, so the text part is empty and
            // the whole string is the shortcut.
            string texttmp = text.Substring(0, pos > 0 ? pos : 0);
            string shortcutText = text.Substring(pos + 1).ToUpper();
            if (CheckResource.IsValidShortcutKey(ref outc, ref shortcutText))
            {
                bool shortcutSet = true;
                menuentry.TranslatableStrings["Text"].SetData(texttmp);
                // The parsed code is written back to whichever of ShortCut or ShortcutKeys the
                // model has, converted to that property's enum type. If the enum conversion throws
                // ArgumentException, the item falls back to the full text below.
                if (menuentry.SimpleProperties.ContainsKey("ShortCut") || menuentry.SimpleProperties.ContainsKey("ShortcutKeys"))
                {
                    WFSimpleProperty prp = menuentry.SimpleProperties["ShortCut"] as WFSimpleProperty;
                    if (null == prp)
                        prp = menuentry.SimpleProperties["ShortcutKeys"] as WFSimpleProperty;
                    IDotNetType dnt = prp.Type.GetDotNetTypeFullyQualified();
                    try
                    {
                        if (null != dnt)
                            prp.SetData(dnt.EnumToObject(outc));
                    }
                    catch (ArgumentException)
                    {
                        shortcutSet = false;
                    }
                }
                // Success is also reached when the item has neither shortcut property: only the
                // text part is kept and the shortcut code is dropped.
                if (shortcutSet)
                    return;
            }
            // shortcut unrecognized, revert and log
            menuentry.TranslatableStrings["Text"].SetData(text);
            // Reached when the shortcut text is not recognised or cannot be converted. The item
            // keeps the unsplit text and the rejected suffix is logged.
            GlobalParseData.Singleton().AppTools.WriteLog("Invalid shortcut ignored: " + text.Substring(pos + 1), ATLogType.Order);
        }

        // check if Initial data is changed in Elnemex. Initial data is stored as string in control model, 
        // but could have "string equivalent" in Elnemex, for example ushort is stored as same in both CM and db, while Font
        // can differ in linked fonts. Also, if the property is TableLayoutSettings, they cannot differ.
        // If we get a string from Elnemex db, the property is string based and "we" have changed it
        // Then, if we get an object of a certain type from Elnemex and the prop in Control Model is an object, we check if the prop has changed in CM.
        // If it is of string type, we do not update it (again).
        private bool GetPropertyChangedFlag(object propertyObj, object tokenObj)
        {
            // A string from the store is compared with the string form of the model value. Any
            // other object is compared with Equals, so a model string against a non-string stored
            // object always counts as changed.
            string strTokenObj = tokenObj as string;
            // if tokenObj is a string, we have explicitly changed a string resource
            if (strTokenObj != null)
                return !propertyObj.GetObjectToString().Equals(strTokenObj);
            // we have not explicitly changed a string resource, now check if equals the object
            if (!propertyObj.Equals(tokenObj))        // if not equal, it is changed
                return true;
            return false;
        }

        /// <summary>
        /// Handle the given menu and its subcomponents recursively.
        /// </summary>
        private void MenuItemHandler(CPAIResource resource, WFControl menu, int level)
        {
            // Each child becomes one token and its own children follow it recursively, so tokens
            // appear in depth-first order with the nesting depth stored in PosX.
            foreach (WFControl item in menu.Children)
            {
                CPAIToken token = resource.GetToken(0, true);

                Int32 flags = 0; // Menus do have flags!

                // Remembered so that VisitorProperty later treats a control of this name as
                // already handled.
                _LastMenuItems.Add(item.ResName);
                token.SetProperty(enmTokenProperties.PAIToken_ID, item.ResName);
                token.SetProperty(enmTokenProperties.PAIToken_PosX, level);

                String text = item.Text;
                // An item counts as a separator when it has neither text nor translatable strings,
                // or when its type name contains "Separator". It gets the separator attribute and
                // the fixed text "-".
                if ((null == text && item.TranslatableStrings.Count == 0) || item.Type.Contains("Separator"))
                {
                    // this is a separator
                    token.SetProperty(enmTokenProperties.PAITokenAttr, flags | MFT_SEPARATOR);
                    token.SetProperty(enmTokenProperties.PAIToken_PosTextX, 0);
                    token.SetProperty(enmTokenProperties.PAIToken_kind, TT_MENU_SEPARATOR);
                    token.SetProperty(enmTokenProperties.PAIToken_text, @"-");
                }
                else
                {
                    // Items with children are emitted as popups so the stored menu keeps its
                    // hierarchy; all other items are plain entries.
                    if (item.Children.Count > 0)
                    {
                        token.SetProperty(enmTokenProperties.PAITokenAttr, flags | MF_POPUP);
                        token.SetProperty(enmTokenProperties.PAIToken_PosTextX, 1);
                        token.SetProperty(enmTokenProperties.PAIToken_kind, TT_MENU_POPUP);
                    }
                    else
                    {
                        token.SetProperty(enmTokenProperties.PAITokenAttr, flags);
                        token.SetProperty(enmTokenProperties.PAIToken_PosTextX, 0);
                        token.SetProperty(enmTokenProperties.PAIToken_kind, TT_MENU_ENTRY);
                    }
                    if (text != null)
                    {
                        bool containsTags;
                        // Shortcuts are appended to the stored text after a tab. The context help
                        // id is set to 1 to mark that this text carries such a suffix.
                        token.SetProperty(enmTokenProperties.PAIToken_text, GetMenuItemText(item, out containsTags));
                        // explanation of why there is tags in the text is stored in the context help id
                        if (containsTags)
                            token.SetProperty(enmTokenProperties.PAIToken_CtxHelpID, 1);
                    }
                }
                TokenFlags tf = TokenFlags.HasText;
                token.SetProperty(enmTokenProperties.PAIToken_Flags, (int)tf);
                // The token must be handled before the update branch reads it back, because
                // HandleToken is what fills the stored initial values.
                resource.HandleToken();
                if ((_Action == enmParsingTypes.PAIPTUpdate) && (text != null)) // separators does not have text
                {
                    // Reads back the stored text, which may still include a tab and shortcut
                    // suffix. MenuTextFromElnemex splits that suffix off again after the change
                    // flags are set.
                    object data = token.GetProperty(enmTokenProperties.PAIToken_text, PropSelectionType.Initial);

                    IWFProperty wft = item.TranslatableStrings["Text"];
                    // to be updated
                    wft.changedFlag = GetPropertyChangedFlag(wft.Obj, data);
                    if (wft.changedFlag)
                        item.changedFlag = true;

                    MenuTextFromElnemex(item, data as string);
                }

                // Recursion ends when an item has no children, because the loop body then never
                // runs.
                MenuItemHandler(resource, item, level + 1);
            }
        }

        /// <summary>
        /// resourceid is stored in prop before handletoken and after handledata, hence an earlier defined res is needed for info exchange
        /// </summary>
        private void MenuHandler(WFControl menu)
        {
            // Each menu gets its own sub-resource named after the menu, and all its item tokens
            // are emitted into it.
            CPAIResource subResource = _Resource.Resource.HandleSubResource(4, menu.ResName, 0, 0);

            // Cleared per menu, so only items of the most recently handled menu are recognised
            // later by VisitorProperty.
            _LastMenuItems.Clear();
            int level = 0;
            // Context menus have no root item of their own, so a synthetic "CONTEXTMENU" popup is
            // emitted at level 0 and the real items start at level 1.
            if (menu.ControlType == ControlType.PopupMenu)      // Dotnet syntax
            {
                CPAIToken token = subResource.GetToken(0, true);
                token.SetProperty(enmTokenProperties.PAIToken_PosX, level);
                token.SetProperty(enmTokenProperties.PAIToken_ID, 0);
                token.SetProperty(enmTokenProperties.PAIToken_PosTextX, 0x00000001);
                // The fixed popup text is kept in English.
                token.SetProperty(enmTokenProperties.PAIToken_text, "CONTEXTMENU");                                                //"CONTEXTMENU"
                // ELNEMEX_POPUP_MENUITEM doesn't work, language has to be english
                token.SetProperty(enmTokenProperties.PAITokenAttr, MF_POPUP);                                                      //"POPUP"
                token.SetProperty(enmTokenProperties.PAIToken_kind, TT_MENU_POPUP);                                                //"P_POPUP"
                TokenFlags tf = TokenFlags.HasText;
                token.SetProperty(enmTokenProperties.PAIToken_Flags, (int)tf);
                subResource.HandleToken();
                level = 1;
            }
            else if (menu.ControlType == ControlType.MainMenu && menu.Parent == null &&
                     menu.Type.StartsWith("System.Windows.Forms.ToolStripDropDownMenu, "))
            {
                CPAIToken token = subResource.GetToken(0, true);
                token.SetProperty(enmTokenProperties.PAIToken_PosX, level);
                token.SetProperty(enmTokenProperties.PAIToken_ID, menu.ResName);
                token.SetProperty(enmTokenProperties.PAIToken_PosTextX, 0x00000001);
                // just a name of popup, not in use?
                token.SetProperty(enmTokenProperties.PAIToken_text, menu.Text);
                // ELNEMEX_POPUP_MENUITEM doesn't work, language has to be english
                token.SetProperty(enmTokenProperties.PAITokenAttr, MF_POPUP);                  //"POPUP"
                token.SetProperty(enmTokenProperties.PAIToken_kind, TT_MENU_POPUP);            //"P_POPUP"
                TokenFlags tf = TokenFlags.HasText;
                token.SetProperty(enmTokenProperties.PAIToken_Flags, (int)tf);
                subResource.HandleToken();
                if ((_Action == enmParsingTypes.PAIPTUpdate) && (menu.Text != null)) // separators does not have text
                {
                    // In update mode the stored root text is compared and written back in the same
                    // way as item text in MenuItemHandler.
                    object data = token.GetProperty(enmTokenProperties.PAIToken_text, PropSelectionType.Initial);
                    IWFProperty wft = menu.TranslatableStrings["Text"];
                    wft.changedFlag = GetPropertyChangedFlag(wft.Obj, data);
                    if (wft.changedFlag)
                        menu.changedFlag = true;

                    MenuTextFromElnemex(menu, data as string);
                }

                level = 1;
            }
            // Main menus that match neither branch start their items at level 0 with no root
            // token.
            MenuItemHandler(subResource, menu, level);
        }

        /// <summary>
        /// Method that evaluates one given WFProperty
        /// </summary>
        private void VisitorProperty(WFComplexProperty wfProperty)
        {

            // Plain complex properties keep ControlType.Normal. Only WFControl instances update
            // _CurrentControl, which simple and binary property visits use to look up property
            // rules.
            ControlType ct = ControlType.Normal;

            if (wfProperty is WFControl)
            {
                _CurrentControl = (WFControl)wfProperty;
                ct = _CurrentControl.ControlType;
            }

            if (ct == ControlType.MainMenu || ct == ControlType.PopupMenu)
            {
                MenuHandler(wfProperty as WFControl);
                return;
            }
            // a menu item without a parent should be treated as VS.Net like menu, because no menu would have been created
            if (ct == ControlType.MenuItem && wfProperty.Parent == null)
            {
                WFControl c = wfProperty as WFControl;
                if (c != null && c.Children.Count > 0)
                {
                    MenuHandler(wfProperty as WFControl);
                    return;
                }
            }

            // "$this" names the form itself. It decides the font handling, the control-token flag
            // and the right-to-left check below.
            bool isDotNet = (wfProperty.ResName == "$this");

            bool ismenu = (ct == ControlType.MenuItem);
            // A normal control whose name MenuItemHandler recorded is a menu item in disguise.
            // Removing the name means only its first visit is treated this way.
            if (ismenu == false && ct == ControlType.Normal && _LastMenuItems.Contains(wfProperty.ResName))
            {
                ismenu = true;
                _LastMenuItems.Remove(wfProperty.ResName);
            }
            bool needResHandle = true;
            // Menu items with a parent already had their text emitted as menu tokens, so no
            // control token is created for them. Only extra strings such as a tooltip are still
            // emitted below.
            if (ismenu && (wfProperty.Parent != null))
            {
                needResHandle = false;
            }
            // With fewer than two strings, an item whose only string is Text, or that has none,
            // has nothing left to emit. An item with a single non-Text string still goes on.
            if (ismenu && !needResHandle && wfProperty.TranslatableStrings.Count < 2)   // CMSitem will have 2 elements: text and tooltip
            {
                if ((wfProperty.TranslatableStrings.Count == 0) || wfProperty.TranslatableStrings.ContainsKey("Text"))
                    return;
            }

            // If control is flipped, this must be reset, otherwise 
            // fonts will get weird, and flipped layout is not important for translator
            if ((isDotNet == true) && (GlobalParseData.Singleton().Action == enmParsingTypes.PAIPTTransfer))
            {
                // Only the root form in transfer mode is checked. The flag then applies to every
                // token written after this point.
                WFSimpleProperty rtl = wfProperty.GetSimpleProperty("RightToLeft");
                if (rtl != null && rtl.Obj != null)
                    // determine if rtl property is yes
                    if (rtl.Obj.ToString().ToLower().Equals("yes"))
                        _isFlipped = true;
            }

            // Properties with no children, strings or simple properties produce no token.
            if ((wfProperty.ComplexProperties.Count == 0) && (wfProperty.TranslatableStrings.Count == 0) && (wfProperty.SimpleProperties.Count == 0))
                return;
            // if no strings, check if there are more interesting properties to handle
            if (wfProperty.TranslatableStrings.Count == 0)
            {
                // Without translatable strings, a token is worth creating only if at least one
                // simple property is listed in the parse-property rules for this type.
                bool test = true;
                foreach (WFSimpleProperty p in wfProperty.SimpleProperties)
                {
                    if ((GlobalParseData.Singleton().ParseProps.Contains(p.ResName, wfProperty.Type)))
                    {
                        test = false;
                        break;
                    }
                }
                if (test)
                    return;
            }

            if (needResHandle)
            {
                // A fresh token is taken per control or property. It is stored in _Token so that
                // the simple-property visits below write into it.
                _Token = _Resource.GetToken(0, true);
                if (_Token == null)
                {
                    throw new Exception("GetToken Error");
                }
                string resid = _Prefix + wfProperty.ResName;
                if (wfProperty is WFControl)
                    resid = _Prefix + ((WFControl)wfProperty).ResName;

                bool segmen = GlobalParseData.Singleton().ProjectSettings.IsEnabledSegmentation;

                // The token records the id, the segmentation setting, the exact .NET type name and
                // the flipped flag.
                _Token.SetProperty(enmTokenProperties.PAIToken_ID, resid);
                _Token.SetProperty(enmTokenProperties.PAIToken_SegmenterFlags, segmen ? 1 : 0);
                _Token.DefineProperty(enmDotNetTokenProperties.tsDotNetColumn_9, wfProperty.Type, PropertyFlags.PAIValTrueVarType);
                _Token.SetProperty(enmDotNetTokenProperties.tsDotNetColumn_10, _isFlipped);

                if (wfProperty.Parent != null)
                    _Token.SetProperty(enmDotNetTokenProperties.tsDotNetParent, wfProperty.Parent);

                // The flags column is filled only for tokens with a parent, for the root form, and
                // for top-level tokens (depth 0). Other nested complex tokens keep the default
                // flags.
                if (wfProperty.Parent != null || isDotNet || _ComplexityDepth == 0)    //save memory - the flags colums is only used for control links and initial complex paramters
                {
                    TokenFlags tflags = (TokenFlags)_Token.GetProperty(enmTokenProperties.PAIToken_Flags, PropSelectionType.Initial);
                    if (_UnresolvedBaseForm)
                        tflags |= TokenFlags.UnresolvedBaseForm;
                    if (_IsWinForm)
                        tflags |= TokenFlags.IsWinForm;
                    if (_IsIncompleteAutoScaleMode)
                        tflags |= TokenFlags.IsIncompleteAutoScaleMode;
                    if (wfProperty.Parent != null || isDotNet)
                        tflags |= TokenFlags.IsControlToken;
                    // Depth 0 means the property was reached without passing through
                    // VisitWFComplexProperty.
                    if (_ComplexityDepth == 0)
                        tflags |= TokenFlags.IsResourceToken;
                    _Token.SetProperty(enmTokenProperties.PAIToken_Flags, (int)tflags);
                    if (wfProperty is WFControl)
                    {
                        WFControl c = wfProperty as WFControl;
                        _Token.SetProperty(enmTokenProperties.PAITokenAttr, (int)c.ModifiableFlags);
                    }
                }

                string text = wfProperty.Text;
                if (text != null)
                {
                    WFSimpleProperty textProp = wfProperty.GetStringProperty("Text");
                    // The Text property is written as localizable. VisitorProperty later skips
                    // "Text" among the translatable strings, so it is not emitted twice.
                    _Token.SetProperty(textProp.ResName, textProp.Obj, textProp.Type, true);
                }

                if (wfProperty is WFControl)
                {
                    WFControl wfc = wfProperty as WFControl;
                    if (string.IsNullOrEmpty(wfc.Comment))
                    {
                        // A null or empty comment is stored as an empty string, so the definitions
                        // column always holds a string for controls.
                        _Token.SetProperty(enmTokenProperties.PAIToken_definitions, ""); //if comment is null, we cast this from to string ""
                    }
                    else
                    {
                        _Token.SetProperty(enmTokenProperties.PAIToken_definitions, wfc.Comment); // only control model WFControl has a comment
                    }
                }
                // Write pass: each simple property adds its value to _Token, because
                // _GetDataFromElnemex is false here.
                foreach (IWFProperty prop in wfProperty.SimpleProperties)
                {
                    prop.Accept(this);
                }

                // A complex property nested one level deep also stores its whole initial object as
                // "$InitBlob" and is flagged as complex init data.
                if (_ComplexityDepth == 1)
                {
                    _Token.SetProperty("$InitBlob", wfProperty.Obj, wfProperty.Type, false);
                    TokenFlags tflags = (TokenFlags)_Token.GetProperty(enmTokenProperties.PAIToken_Flags, PropSelectionType.Initial);
                    tflags |= TokenFlags.IsComplexInitData;
                    if ((wfProperty.ResolveState & ResolvingFlags.AddedByAddRage) != 0)
                        tflags |= TokenFlags.AddedByAddRange;
                    _Token.SetProperty(enmTokenProperties.PAIToken_Flags, (int)tflags);
                }

                // On the initial parse of the root form, the resource comment is set to a warning
                // only when the form has the incomplete-AutoScaleMode flag and the token has no
                // font. Otherwise it is cleared.
                if (isDotNet && (_Token != null) && (_Action == enmParsingTypes.PAIPTInitial))
                {
                    bool testfont = false;
                    if ((((TokenFlags)_Token.GetProperty(enmTokenProperties.PAIToken_Flags, PropSelectionType.Initial) & TokenFlags.IsIncompleteAutoScaleMode) != 0) && (!_Token.IsFontExists()))
                    {
                        testfont = true;
                    }
                    _Resource.Resource.SetProperty(enmResourceProperties.PAIComments, testfont ? "Microsoft .NET Parser:warning" : "");
                }

                // Commits the token. Values read back below come from the store only after this
                // call.
                _Resource.HandleToken();

                if (_Action == enmParsingTypes.PAIPTUpdate)
                {
                    if (isDotNet)
                    {
                        if (_Resource.Resource != null)
                        {
                            // The linked font name and base height are set on LOGFONT from the
                            // root form before its simple properties are read back, so font
                            // comparisons in VisitWFSimpleProperty can use them.
                            LOGFONT.SetLinkedFontName(_Resource.Resource.GetProperty(enmDefaultResourceProperties.PAILinkedFont));
                        }

                        if (wfProperty.SimpleProperties.ContainsKey("Font"))
                        {
                            LOGFONT f = wfProperty.SimpleProperties["Font"].Obj.GetObjectValueFont();
                            if (f != null)
                                LOGFONT.SetLinkedFontBaseHeight(f.lfHeight);
                        }
                    }
                    if (text != null)
                    {
                        WFSimpleProperty textProp = wfProperty.GetStringProperty("Text");
                        // The stored text is converted to the property's .NET type and written
                        // into the model.
                        DotNetObjectValue? data = _Token.GetPropertyValue(textProp.ResName, textProp.Type, PropSelectionType.Initial);
                        textProp.SetData(data);
                    }
                    // Read pass: the same simple properties are visited again, now copying stored
                    // values back into the model. The flag is reset right after, so later visits
                    // write again.
                    _GetDataFromElnemex = true;

                    foreach (IWFProperty prop in wfProperty.SimpleProperties)
                    {
                        prop.Accept(this);
                    }
                    _GetDataFromElnemex = false;
                    // never call SimpleProperties after this
                }
            }   //End of !ismenu

            // Saved so the prefix extension below applies only to this property's nested items and
            // is undone at the end.
            string oldPrefix = _Prefix;
            if (wfProperty is WFControl)
            {
                _Prefix = _Prefix + ((WFControl)wfProperty).ResName + ".";
            }
            else
            {
                _Prefix = _Prefix + wfProperty.ResName + ".";
            }

            foreach (WFSimpleProperty prop in wfProperty.TranslatableStrings)
            {
                string resName = ResNameMapper.RelaxedFullNameToName(prop.ResName);
                // Excluded properties and Text are skipped; Text already went onto the main token
                // above.
                if (GlobalParseData.Singleton().ParseExclusionProps.Contains(resName, wfProperty.Type) ||
                   prop.ResName == "Text")
                {
                    continue;
                }

                _Token = _Resource.GetToken(0, true);
                string resId = _Prefix + prop.ResName;
                // An explicit RealId replaces the prefixed dotted id.
                if (prop.RealId != null)
                    resId = prop.RealId;
                _Token.SetProperty(enmTokenProperties.PAIToken_ID, resId);
                _Token.DefineProperty(enmDotNetTokenProperties.tsDotNetColumn_9, prop.Type, PropertyFlags.PAIValTrueVarType);
                string initText = prop.Obj.GetObjectToString();
                // Newlines are converted to the store's encoding on write and converted back on
                // read. This keeps an unchanged multi-line string from comparing as changed.
                _Token.SetProperty(enmTokenProperties.PAIToken_text, initText.NewlineEncodingDotNetToPassolo());
                TokenFlags tflags = TokenFlags.HasText | TokenFlags.IsSimpleInitData;
                if ((prop.ResolveState & ResolvingFlags.AddedByAddRage) != 0)
                    tflags |= TokenFlags.AddedByAddRange;
                _Token.SetProperty(enmTokenProperties.PAIToken_Flags, (int)tflags);
                _Resource.HandleToken();

                if (_Action == enmParsingTypes.PAIPTUpdate)
                {
                    // InitialNoFallback is used so that a missing stored value yields null and
                    // leaves the property untouched.
                    object obj = _Token.GetProperty(enmTokenProperties.PAIToken_text, PropSelectionType.InitialNoFallback);
                    string s = obj as string;
                    if (s != null)
                    {
                        s = s.NewlineEncodingPassoloToDotNet();
                        // The model text is re-encoded before the comparison, so a string is
                        // marked changed only when its content differs.
                        initText = prop.Obj.GetObjectToString();
                        initText = initText.NewlineEncodingDotNetToPassolo();
                        prop.changedFlag = !s.Equals(initText);
                        prop.SetData(s);
                    }
                }
            }

            // Complex properties recurse through Accept with the extended prefix, and each visit
            // raises _ComplexityDepth.
            foreach (IWFProperty prop in wfProperty.ComplexProperties)
            {
                prop.Accept(this);
            }
            _Prefix = oldPrefix;
        }

        // -------------- OVERLOADED VISITORS --------------

        public void VisitWFControl(WFControl wfControl)
        {
            // only handle controls that are not autogenerated
            if (((wfControl.ModifiableFlags & ModifiableFlags.Autogenerated) != 0)
                && ((wfControl.ModifiableFlags & ModifiableFlags.has_Items) != 0))
                return;
            VisitorProperty(wfControl);
        }

        public void VisitWFComplexProperty(WFComplexProperty wfProperty)
        {
            // Depth is raised around the visit, so the first nesting level sees 1 and gets the
            // "$InitBlob" handling.
            _ComplexityDepth++;
            VisitorProperty(wfProperty);
            _ComplexityDepth--;
        }

        public void VisitWFSimpleProperty(WFSimpleProperty wfProperty)
        {
            // Simple properties visited before any token exists, or outside a token, are ignored.
            if (_Token == null)
                return;

            // Rules are looked up against the type of the most recently visited control, not the
            // property's own parent.
            CustomProperty c = GlobalParseData.Singleton().ParseProps.GetCustomProperty(wfProperty.ResName, _CurrentControl.Type);

            // Fall-back on strings
            if (c == null)
                return;

            // Read direction: the stored value is converted to the property's type, and a value
            // without data leaves the model unchanged.
            if (_GetDataFromElnemex)
            {
                DotNetObjectValue? obj = _Token.GetPropertyValue(wfProperty.ResName, wfProperty.Type, PropSelectionType.Initial);
                if (obj.HasValue)
                {
                    // Tablelayoutsettings and TableSizeF are not writable and errors will occur if they are
                    if (wfProperty.Type.StartsWith("System.Windows.Forms.TableLayoutSettings"))
                        return;

                    // If the font in Elnemex db is different from the control model, update object
                    if (wfProperty.Type.StartsWith("System.Drawing.Font,"))
                    {
                        // Font values are compared as fonts rather than as objects. An equal font
                        // leaves the model's own font object in place.
                        DotNetObjectValue fontCM = wfProperty.Obj.GetObjectValue("Font", true);
                        if (obj.Value.IsFontEqual(fontCM))
                            return;
                    }

                    // Bug correction - setPropertyValue to control object can fail if byte happen to be negative
                    if (wfProperty.Type.StartsWith("System.SByte"))
                        obj.Value.ToSByte();

                    wfProperty.SetData(obj);
                    // A stored value that changed a previously unresolved property marks it as
                    // resolved.
                    if (((wfProperty.ResolveState & ResolvingFlags.Unresolved) != 0) && (wfProperty.changedFlag))
                    {
                        wfProperty.ResolveState &= ~ResolvingFlags.Unresolved;
                    }
                }
            }
            else
            {
                try
                {
                    // Write direction: a value that cannot be stored is left off the token, and
                    // the visit continues with the next property.
                    _Token.SetProperty(wfProperty.ResName, wfProperty.Obj, wfProperty.Type, c.Localizable);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <remarks>
        /// Unlike the other string-based properties, Binary resources are only string properties if they contain XML Data (or
        /// are stored as string)
        /// </remarks>
        public void VisitWFBinaryProperty(WFBinaryProperty wfProperty)
        {
            // Binary data is never read back here; update handling for binary data happens in
            // PostParseStep.
            if (_GetDataFromElnemex)
                return;

            if (_Token == null)
                return;

            if (!(GlobalParseData.Singleton().ParseProps.Contains(wfProperty.ResName, _CurrentControl.Type)))
                return;

            string resName = _Resname + "." + _CurrentControl.ResName + "." + wfProperty.ResName;
            // The key combines form, control and property names. Dictionary.Add throws
            // ArgumentException if the same combination is visited twice.
            _BinaryDictionary.Add(resName, new BinaryToken(_CurrentControl, wfProperty));


            // The token stores only a reference named by the dictionary key. The actual bytes are
            // converted in PostParseStep.
            _Token.SetProperty(wfProperty.ResName, new __WFBinaryReference(resName), wfProperty.Type, false);
        }


        // ------------- OTHER STUFF ----------------
        public void VisitUnlinkedStringsList(WFPropertyList wpl)
        {
            if (wpl == null)
                return;
            // Strings not linked to any control become tokens whose id is their own ResName, with
            // no prefix.
            foreach (WFSimpleProperty p in wpl)
            {
                if (p.Obj == null)
                    continue;
                string s = null;
                if (p is WFBinaryProperty)
                {
                    WFBinaryProperty wfb = p as WFBinaryProperty;
                    // Binary entries are loaded as text and kept only when they hold XML data.
                    wfb.loadStreamDataAsString();

                    if (wfb.containsXmlData() == false)
                        continue;

                    s = wfb.propertyValueAsString;
                }
                else
                {
                    // Non-binary entries are kept only when their value is a string, either plain
                    // or wrapped.
                    s = GetStringValue(p.Obj);
                    if (s == null)  // last, if this is the not a string
                        continue;
                }
                _Token = _Resource.GetToken(0, true);
                _Token.SetProperty(enmTokenProperties.PAIToken_ID, p.ResName);
                _Token.DefineProperty(enmDotNetTokenProperties.tsDotNetColumn_9, p.Type, PropertyFlags.PAIValTrueVarType);

                _Token.SetProperty(enmTokenProperties.PAIToken_text, s.NewlineEncodingDotNetToPassolo());
                TokenFlags tflags = TokenFlags.HasText | TokenFlags.IsSimpleInitData;
                _Token.SetProperty(enmTokenProperties.PAIToken_Flags, (int)tflags);
                _Resource.HandleToken();

                if (_Action == enmParsingTypes.PAIPTUpdate)
                {
                    // The stored text must be read after HandleToken, so the update happens per
                    // entry right after commit.
                    SetPropData(p);
                }
            }
        }

        private void SetPropData(WFSimpleProperty prop)
        {
            // Reads the committed token's stored text, then decodes newlines back to .NET form.
            string ss = _Token.GetProperty(enmTokenProperties.PAIToken_text, PropSelectionType.Initial) as string;
            ss = ss.NewlineEncodingPassoloToDotNet();
            // A binary property is updated only when it holds XML data, by replacing its text and
            // writing it back to its stream. A non-XML binary property is left unchanged.
            if (prop is WFBinaryProperty)
            {
                WFBinaryProperty wfb = prop as WFBinaryProperty;
                if (wfb.containsXmlData())
                {
                    wfb.propertyValueAsString = ss;
                    wfb.saveStringDataToStream();
                }
                return;
            }

            if (prop.Obj is string)
            {
                prop.SetData(ss);
                return;
            }
            // Properties that are neither plain nor wrapped strings are not changed. Their type
            // name goes into a check log with the value.
            string expectstring = string.Empty;
            IDotNetObject propdn = prop.Obj as IDotNetObject;
            if (propdn != null)
            {
                if (propdn.IsString())
                {
                    prop.SetData(ss);
                    return;
                }
                expectstring = propdn.GetObjectType().GetFullName();
            }
            DotNetLog.Check(string.Format("SetPropData unknown prop type {0} val=[{1}]", expectstring, ss));
        }

        private string GetStringValue(object obj)
        {
            // A wrapped object that is not a string gives null even if it could be printed.
            IDotNetObject dno = obj as IDotNetObject;
            if (dno != null)
            {
                if (dno.IsString())
                    return dno.GetToString();
            }
            else if (obj is string)
                return obj as string;

            return null;
        }

        public void PostParseStep()
        {
            ProjectSettings pss = GlobalParseData.Singleton().ProjectSettings;
            // Must run after the visit is complete, because only then does _BinaryDictionary hold
            // every binary property of the form.
            foreach (KeyValuePair<string, BinaryToken> kvp in _BinaryDictionary)
            {
                // A bug (incorrect parsing) in ReportViewer prevented parsing.
                BinaryData bindata = null;
                try
                {
                    // Extraction failures are swallowed, leaving bindata null so that property is
                    // skipped and the rest still run.
                    bindata = kvp.Value.Property.ExtractBinaryData();
                }
                catch { }
                if (bindata != null)
                {
                    // Only keys ending ".BackgroundImage" are passed as non-string data; every
                    // other binary property is converted as string data.
                    bool istring = !kvp.Key.EndsWith(@".BackgroundImage");
                    byte[] converted = BinaryResourceHelper.BinaryResourceToFromPassolo(bindata.DataType, kvp.Key, bindata.Data, _Action, istring);

                    if (_Action == enmParsingTypes.PAIPTUpdate)
                    {
                        // In update mode the converted bytes replace the property's data, and it
                        // is marked changed only when they differ from the extracted bytes.
                        kvp.Value.Property.changedFlag = !ByteArrayComparer.SafeCompare(converted, bindata.Data);
                        kvp.Value.Property.SetBinaryData(converted);
                    }
                }
            }
        }

        public string GetResourceId()
        {
            // Reads the id assigned to the registered resource and returns it as a string.
            return _Resource.GetProperty(enmDefaultResourceProperties.PAIResourceID).ToString();
        }
    }
}

/*
 * Runs translation checks on one resource at a time, choosing a routine from the resource's kind
 * string. String tables get placeholder and mnemonic comparisons between source and translated
 * text, menus get shortcut-key validation, dialogs go through base-type resolution and a full form
 * load, and BAML is handed to the WPF checks. The string table and menu routines walk the
 * resource's tokens and call the checker's StandardCheck on each non-null token before their own
 * checks. Every routine reports findings through checker.ErrorOutput rather than through its
 * return value, and options read from the checker on each call decide which checks run. Shortcut
 * parsing takes both modifier and key codes from the shared MenuShortCutKeys table.
 */
namespace DnDotNet.Checks.WFChecks {
    using System;
    using System.Collections.Generic;
        using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;
    using DnDotNet.ReflectionHelper;
    using Pass.AddIn.Core;
    using DnDotNet;
    using DnDotNet.WFControlModel;
    using DnDotNet.Parser.Resources;

    /// <summary>
    /// Instances hold no state: Check is the only instance method and everything it calls is
    /// static, so one instance can serve any number of resources.
    /// </summary>
    public class CheckResource {
        /// <summary>
        /// Pairs a name with a Keys value, so that several spellings such as Ins and Insert or Ctrl
        /// and Control can map to the same key code.
        /// </summary>
        public class ShortCutKey {
            public string Name { get; set; }

            public int Value { get; set; }

            public ShortCutKey(string name, int value) {
                this.Name = name;
                this.Value = value;
            }
        }

        /// <summary>
        /// IsValidShortcutKey uses this lookup table. Names are compared after upper-casing, and
        /// First or FirstOrDefault returns the earliest entry, so when a name appears twice the
        /// first one wins. Entries such as Modifiers, KeyCode, Shift and Alt hold modifier or mask
        /// values rather than plain keys. The Shift, Ctrl and Alt entries are also read to build
        /// modifier codes, and because the list is public and mutable, removing one of them would
        /// make First throw InvalidOperationException when that modifier is parsed.
        /// </summary>
        public static List<ShortCutKey> MenuShortCutKeys = new List<ShortCutKey>() {
            new ShortCutKey("Modifiers", (int) Keys.Modifiers),
            new ShortCutKey("None", (int) Keys.None),
            new ShortCutKey("LButton", (int) Keys.LButton),
            new ShortCutKey("RButton", (int) Keys.RButton),
            new ShortCutKey("Cancel", (int) Keys.Cancel),
            new ShortCutKey("MButton", (int) Keys.MButton),
            new ShortCutKey("XButton1", (int) Keys.XButton1),
            new ShortCutKey("XButton2", (int) Keys.XButton2),
            new ShortCutKey("Back", (int) Keys.Back),
            new ShortCutKey("Backspace", (int) Keys.Back),
            new ShortCutKey("Tab", (int) Keys.Tab),
            new ShortCutKey("LineFeed", (int) Keys.LineFeed),
            new ShortCutKey("Clear", (int) Keys.Clear),
            new ShortCutKey("Enter", (int) Keys.Enter),
            new ShortCutKey("Return", (int) Keys.Return),
            new ShortCutKey("ShiftKey", (int) Keys.ShiftKey),
            new ShortCutKey("ControlKey", (int) Keys.ControlKey),
            new ShortCutKey("Menu", (int) Keys.Menu),
            new ShortCutKey("Pause", (int) Keys.Pause),
            new ShortCutKey("CapsLock", (int) Keys.CapsLock),
            new ShortCutKey("Capital", (int) Keys.Capital),
            new ShortCutKey("KanaMode", (int) Keys.KanaMode),
            new ShortCutKey("HanguelMode", (int) Keys.HanguelMode),
            new ShortCutKey("HangulMode", (int) Keys.HangulMode),
            new ShortCutKey("JunjaMode", (int) Keys.JunjaMode),
            new ShortCutKey("FinalMode", (int) Keys.FinalMode),
            new ShortCutKey("KanjiMode", (int) Keys.KanjiMode),
            new ShortCutKey("HanjaMode", (int) Keys.HanjaMode),
            new ShortCutKey("Escape", (int) Keys.Escape),
            new ShortCutKey("IMEConvert", (int) Keys.IMEConvert),
            new ShortCutKey("IMENonconvert", (int) Keys.IMENonconvert),
            new ShortCutKey("IMEAceept", (int) Keys.IMEAceept),
            new ShortCutKey("IMEAccept", (int) Keys.IMEAccept),
            new ShortCutKey("IMEModeChange", (int) Keys.IMEModeChange),
            new ShortCutKey("Space", (int) Keys.Space),
            new ShortCutKey("Prior", (int) Keys.Prior),
            new ShortCutKey("PageUp", (int) Keys.PageUp),
            new ShortCutKey("Next", (int) Keys.Next),
            new ShortCutKey("PageDown", (int) Keys.PageDown),
            new ShortCutKey("End", (int) Keys.End),
            new ShortCutKey("Home", (int) Keys.Home),
            new ShortCutKey("Left", (int) Keys.Left),
            new ShortCutKey("Up", (int) Keys.Up),
            new ShortCutKey("Right", (int) Keys.Right),
            new ShortCutKey("Down", (int) Keys.Down),
            new ShortCutKey("Select", (int) Keys.Select),
            new ShortCutKey("Print", (int) Keys.Print),
            new ShortCutKey("Execute", (int) Keys.Execute),
            new ShortCutKey("PrintScreen", (int) Keys.PrintScreen),
            new ShortCutKey("Snapshot", (int) Keys.Snapshot),
            new ShortCutKey("Ins", (int) Keys.Insert),
            new ShortCutKey("Insert", (int) Keys.Insert),
            new ShortCutKey("Del", (int) Keys.Delete),
            new ShortCutKey("Delete", (int) Keys.Delete),
            new ShortCutKey("Help", (int) Keys.Help),
            new ShortCutKey("D0", (int) Keys.D0),
            new ShortCutKey("D1", (int) Keys.D1),
            new ShortCutKey("D2", (int) Keys.D2),
            new ShortCutKey("D3", (int) Keys.D3),
            new ShortCutKey("D4", (int) Keys.D4),
            new ShortCutKey("D5", (int) Keys.D5),
            new ShortCutKey("D6", (int) Keys.D6),
            new ShortCutKey("D7", (int) Keys.D7),
            new ShortCutKey("D8", (int) Keys.D8),
            new ShortCutKey("D9", (int) Keys.D9),
            new ShortCutKey("A", (int) Keys.A),
            new ShortCutKey("B", (int) Keys.B),
            new ShortCutKey("C", (int) Keys.C),
            new ShortCutKey("D", (int) Keys.D),
            new ShortCutKey("E", (int) Keys.E),
            new ShortCutKey("F", (int) Keys.F),
            new ShortCutKey("G", (int) Keys.G),
            new ShortCutKey("H", (int) Keys.H),
            new ShortCutKey("I", (int) Keys.I),
            new ShortCutKey("J", (int) Keys.J),
            new ShortCutKey("K", (int) Keys.K),
            new ShortCutKey("L", (int) Keys.L),
            new ShortCutKey("M", (int) Keys.M),
            new ShortCutKey("N", (int) Keys.N),
            new ShortCutKey("O", (int) Keys.O),
            new ShortCutKey("P", (int) Keys.P),
            new ShortCutKey("Q", (int) Keys.Q),
            new ShortCutKey("R", (int) Keys.R),
            new ShortCutKey("S", (int) Keys.S),
            new ShortCutKey("T", (int) Keys.T),
            new ShortCutKey("U", (int) Keys.U),
            new ShortCutKey("V", (int) Keys.V),
            new ShortCutKey("W", (int) Keys.W),
            new ShortCutKey("X", (int) Keys.X),
            new ShortCutKey("Y", (int) Keys.Y),
            new ShortCutKey("Z", (int) Keys.Z),
            new ShortCutKey("LWin", (int) Keys.LWin),
            new ShortCutKey("RWin", (int) Keys.RWin),
            new ShortCutKey("Apps", (int) Keys.Apps),
            new ShortCutKey("Sleep", (int) Keys.Sleep),
            new ShortCutKey("NumPad0", (int) Keys.NumPad0),
            new ShortCutKey("NumPad1", (int) Keys.NumPad1),
            new ShortCutKey("NumPad2", (int) Keys.NumPad2),
            new ShortCutKey("NumPad3", (int) Keys.NumPad3),
            new ShortCutKey("NumPad4", (int) Keys.NumPad4),
            new ShortCutKey("NumPad5", (int) Keys.NumPad5),
            new ShortCutKey("NumPad6", (int) Keys.NumPad6),
            new ShortCutKey("NumPad7", (int) Keys.NumPad7),
            new ShortCutKey("NumPad8", (int) Keys.NumPad8),
            new ShortCutKey("NumPad9", (int) Keys.NumPad9),
            new ShortCutKey("Multiply", (int) Keys.Multiply),
            new ShortCutKey("Add", (int) Keys.Add),
            new ShortCutKey("Separator", (int) Keys.Separator),
            new ShortCutKey("Subtract", (int) Keys.Subtract),
            new ShortCutKey("Decimal", (int) Keys.Decimal),
            new ShortCutKey("Divide", (int) Keys.Divide),
            new ShortCutKey("F1", (int) Keys.F1),
            new ShortCutKey("F2", (int) Keys.F2),
            new ShortCutKey("F3", (int) Keys.F3),
            new ShortCutKey("F4", (int) Keys.F4),
            new ShortCutKey("F5", (int) Keys.F5),
            new ShortCutKey("F6", (int) Keys.F6),
            new ShortCutKey("F7", (int) Keys.F7),
            new ShortCutKey("F8", (int) Keys.F8),
            new ShortCutKey("F9", (int) Keys.F9),
            new ShortCutKey("F10", (int) Keys.F10),
            new ShortCutKey("F11", (int) Keys.F11),
            new ShortCutKey("F12", (int) Keys.F12),
            new ShortCutKey("F13", (int) Keys.F13),
            new ShortCutKey("F14", (int) Keys.F14),
            new ShortCutKey("F15", (int) Keys.F15),
            new ShortCutKey("F16", (int) Keys.F16),
            new ShortCutKey("F17", (int) Keys.F17),
            new ShortCutKey("F18", (int) Keys.F18),
            new ShortCutKey("F19", (int) Keys.F19),
            new ShortCutKey("F20", (int) Keys.F20),
            new ShortCutKey("F21", (int) Keys.F21),
            new ShortCutKey("F22", (int) Keys.F22),
            new ShortCutKey("F23", (int) Keys.F23),
            new ShortCutKey("F24", (int) Keys.F24),
            new ShortCutKey("NumLock", (int) Keys.NumLock),
            new ShortCutKey("Scroll", (int) Keys.Scroll),
            new ShortCutKey("LShiftKey", (int) Keys.LShiftKey),
            new ShortCutKey("RShiftKey", (int) Keys.RShiftKey),
            new ShortCutKey("LControlKey", (int) Keys.LControlKey),
            new ShortCutKey("RControlKey", (int) Keys.RControlKey),
            new ShortCutKey("LMenu", (int) Keys.LMenu),
            new ShortCutKey("RMenu", (int) Keys.RMenu),
            new ShortCutKey("BrowserBack", (int) Keys.BrowserBack),
            new ShortCutKey("BrowserForward", (int) Keys.BrowserForward),
            new ShortCutKey("BrowserRefresh", (int) Keys.BrowserRefresh),
            new ShortCutKey("BrowserStop", (int) Keys.BrowserStop),
            new ShortCutKey("BrowserSearch", (int) Keys.BrowserSearch),
            new ShortCutKey("BrowserFavorites", (int) Keys.BrowserFavorites),
            new ShortCutKey("BrowserHome", (int) Keys.BrowserHome),
            new ShortCutKey("VolumeMute", (int) Keys.VolumeMute),
            new ShortCutKey("VolumeDown", (int) Keys.VolumeDown),
            new ShortCutKey("VolumeUp", (int) Keys.VolumeUp),
            new ShortCutKey("MediaNextTrack", (int) Keys.MediaNextTrack),
            new ShortCutKey("MediaPreviousTrack", (int) Keys.MediaPreviousTrack),
            new ShortCutKey("MediaStop", (int) Keys.MediaStop),
            new ShortCutKey("MediaPlayPause", (int) Keys.MediaPlayPause),
            new ShortCutKey("LaunchMail", (int) Keys.LaunchMail),
            new ShortCutKey("SelectMedia", (int) Keys.SelectMedia),
            new ShortCutKey("LaunchApplication1", (int) Keys.LaunchApplication1),
            new ShortCutKey("LaunchApplication2", (int) Keys.LaunchApplication2),
            new ShortCutKey("Oem1", (int) Keys.Oem1),
            new ShortCutKey("OemSemicolon", (int) Keys.OemSemicolon),
            new ShortCutKey("Oemplus", (int) Keys.Oemplus),
            new ShortCutKey("Oemcomma", (int) Keys.Oemcomma),
            new ShortCutKey("OemMinus", (int) Keys.OemMinus),
            new ShortCutKey("OemPeriod", (int) Keys.OemPeriod),
            new ShortCutKey("OemQuestion", (int) Keys.OemQuestion),
            new ShortCutKey("Oem2", (int) Keys.Oem2),
            new ShortCutKey("Oemtilde", (int) Keys.Oemtilde),
            new ShortCutKey("Oem3", (int) Keys.Oem3),
            new ShortCutKey("Oem4", (int) Keys.Oem4),
            new ShortCutKey("OemOpenBrackets", (int) Keys.OemOpenBrackets),
            new ShortCutKey("OemPipe", (int) Keys.OemPipe),
            new ShortCutKey("Oem5", (int) Keys.Oem5),
            new ShortCutKey("Oem6", (int) Keys.Oem6),
            new ShortCutKey("OemCloseBrackets", (int) Keys.OemCloseBrackets),
            new ShortCutKey("Oem7", (int) Keys.Oem7),
            new ShortCutKey("OemQuotes", (int) Keys.OemQuotes),
            new ShortCutKey("Oem8", (int) Keys.Oem8),
            new ShortCutKey("Oem102", (int) Keys.Oem102),
            new ShortCutKey("OemBackslash", (int) Keys.OemBackslash),
            new ShortCutKey("ProcessKey", (int) Keys.ProcessKey),
            new ShortCutKey("Packet", (int) Keys.Packet),
            new ShortCutKey("Attn", (int) Keys.Attn),
            new ShortCutKey("Crsel", (int) Keys.Crsel),
            new ShortCutKey("Exsel", (int) Keys.Exsel),
            new ShortCutKey("EraseEof", (int) Keys.EraseEof),
            new ShortCutKey("Play", (int) Keys.Play),
            new ShortCutKey("Zoom", (int) Keys.Zoom),
            new ShortCutKey("NoName", (int) Keys.NoName),
            new ShortCutKey("Pa1", (int) Keys.Pa1),
            new ShortCutKey("OemClear", (int) Keys.OemClear),
            new ShortCutKey("KeyCode", (int) Keys.KeyCode),
            new ShortCutKey("Shift", (int) Keys.Shift),
            new ShortCutKey("Ctrl", (int) Keys.Control),
            new ShortCutKey("Ctrl", (int) Keys.Control),
            new ShortCutKey("Control", (int) Keys.Control),
            new ShortCutKey("Alt", (int) Keys.Alt)
        };

        /// <summary>
        /// Dispatches on the string in the resource's (enmDefaultResourceProperties)(-2) property.
        /// The as cast yields null for a non-string value, which matches no case, so an unknown or
        /// missing kind returns 0 without any check. Otherwise the result is whatever the chosen
        /// routine returns, and the three routines in this class always return 0.
        /// </summary>
        public uint Check(CPAIResource resource, CPAITokenCheck checker) {
            switch(resource.GetProperty((enmDefaultResourceProperties)(-2)) as string) {
                case "StringTable.NET" :
                    return CheckStringlist(resource, checker);

                case "Dialog.NET" :
                    return CheckForm(resource, checker);

                case "BAML":
                    return Checks.WPFChecks.CheckWpfResource.CheckBamlResource(resource, checker);

                case "Menu.NET" :
                    return CheckMenuItems(resource, checker);
            }

            return  0;
        }
        /// <summary>
        /// Compares brace-delimited placeholders between source and target text under two rules:
        /// the counts must be equal, and every target placeholder must use up a distinct, textually
        /// identical source placeholder. Example: source "{0} of {1}" with target "{1} von {0}"
        /// passes. Target "{0} {0}" against source "{0} {1}" has equal counts, but the second {0}
        /// finds nothing left to match and is reported. Source and Target must be non-null, because
        /// Regex.Matches throws ArgumentNullException on null input.
        /// </summary>
        private static void CheckPlaceholders(ResourceItem resItem, CPAIToken token, CPAITokenCheck checker) {
            // Each match runs from an opening brace to the first closing brace, so "{0:N2}" is one
            // match and is not equal to "{0}".
            var format = new Regex(@"\{[^\}]*\}");
            var sourceMatches = format.Matches(resItem.Source);
            var targetMatches = format.Matches(resItem.Target);

            // simple check for the number of expected placeholders
            if(sourceMatches.Count != targetMatches.Count) {
                // A count mismatch is reported but does not stop the check, so the per-placeholder
                // comparison below can add more errors for the same token.
                checker.ErrorOutput(token, Messages.ChkMsgDifferentNoOfPlaceholders, false);
            }

            // check if the placeholders are unchanged in the target
            var sourcePlaceholders = new List<string>(sourceMatches.Count);
            foreach(Match match in sourceMatches) {
                if(match.Success) {
                    sourcePlaceholders.Add(match.Value);
                }
            }

            // Each target match removes one copy from the source list, so duplicates are counted:
            // a placeholder used twice in the target needs two copies in the source. Every
            // unmatched target placeholder raises its own error, so one token can get this message
            // several times.
            foreach(Match match in targetMatches) {
                if(!sourcePlaceholders.Contains(match.Value)) {
                    checker.ErrorOutput(token, Messages.ChkMsgWrongPlaceholders, false);
                }

                // List.Remove does nothing when the value is absent, so an unmatched placeholder
                // leaves the remaining source copies intact for later matches.
                sourcePlaceholders.Remove(match.Value);
            }
        }

        /// <summary>
        /// Compares ampersand mnemonics (an &amp; followed by an ASCII letter) between source and
        /// target and reports at most one error per call. Outcomes by counts (source, target):
        /// (1,2) gives DifferentNoOfMnemonics. (0,1) gives ExtraMnemonicsInTranslation only when
        /// checkExtraMnemonicsInTranslation is true and otherwise nothing. (1,0) gives
        /// WrongMnemonics, while (0,0) and equal nonzero counts pass. The letters themselves are
        /// not compared, so "&amp;Open" against "Ö&amp;ffnen" passes.
        /// </summary>
        private static void CheckMnemonics(ResourceItem resItem, CPAIToken token, CPAITokenCheck checker, bool checkExtraMnemonicsInTranslation) {
            var abylon = new Regex(@"&[a-zA-Z]");
            var sourceMatches = abylon.Matches(resItem.Source);
            var targetMatches = abylon.Matches(resItem.Target);

            // This test requires both sides to have mnemonics, so the cases where one side has
            // none fall through to the two checks below.
            if(sourceMatches.Count > 0 && targetMatches.Count > 0 && sourceMatches.Count != targetMatches.Count) {
                checker.ErrorOutput(token, Messages.ChkMsgDifferentNoOfMnemonics, false);
                return;
            }

            if(sourceMatches.Count == 0 && targetMatches.Count > 0 && checkExtraMnemonicsInTranslation) {
                checker.ErrorOutput(token, Messages.ChkExtraMnemonicsInTranslation, false);
                return;
            }
            // This runs regardless of the flag, so a missing mnemonic is reported even when
            // CheckStringlist came here only because the extra-mnemonic option was on.
            if(targetMatches.Count == 0 && sourceMatches.Count > 0) {
                checker.ErrorOutput(token, Messages.ChkMsgWrongMnemonics, false);
            }
        }

        /// <summary>
        /// Checks every token of a string table, reading the options once per call. Placeholder
        /// checking and mnemonic checking each build their own ResourceItem from the token's ID,
        /// source and translated text. A null in any of those three properties skips the rest of
        /// that token, which also drops the mnemonic check when the null shows up in the
        /// placeholder block. Always returns 0; findings go through ErrorOutput.
        /// </summary>
        private static uint CheckStringlist(CPAIResource resource, CPAITokenCheck checker) {
            bool checkPlaceholdersOption = false;
            // The flags start as false before GetOption is asked to fill them, and each one only
            // gates a block below.
            checker.GetOption(1048576, ref checkPlaceholdersOption);
            bool checkMnemonicsOption = false;
            checker.GetOption(16777218, ref checkMnemonicsOption);
            bool checkExtraMnemonicsInTranslation = false;
            checker.GetOption(16777220, ref checkExtraMnemonicsInTranslation);

            int cnt = resource.GetTokenCount();
            for (int i = 0; i < cnt; i++) {
                CPAIToken tok = resource.GetToken(i, false);
                // A null token is skipped entirely, so StandardCheck does not run for it.
                if (tok != null) {
                        // at first check for invalid format strings, in order to display and edit them
                        // in the replace dialog
                        checker.StandardCheck(tok, null);

                        if(checkPlaceholdersOption) {
                            var ri = new ResourceItem();
                            // Property (-5) supplies the ID. The same property (-2) read with
                            // selection Both is used as the source text and read with Translated
                            // as the target text. The casts assume string values and throw
                            // InvalidCastException otherwise.
                            var o = tok.GetProperty((enmTokenProperties) (-5), PropSelectionType.Both);
                            if(o == null) { continue; }
                            ri.ID = (string) o;
                            o = tok.GetProperty((enmTokenProperties) (-2), PropSelectionType.Both);
                            if(o == null) { continue; }
                            ri.Source = (string) o;
                            o = tok.GetProperty((enmTokenProperties) (-2), PropSelectionType.Translated);
                            if(o == null) { continue; }
                            ri.Target = (string) o;

                            CheckPlaceholders(ri, tok, checker);
                        }

                        // Entered when either mnemonic option is on; CheckMnemonics then uses the
                        // flag to decide whether extra mnemonics in the translation are reported.
                        if((checkMnemonicsOption || checkExtraMnemonicsInTranslation)) {
                            var ri = new ResourceItem();
                            var o = tok.GetProperty((enmTokenProperties) (-5), PropSelectionType.Both);
                            if(o == null) { continue; }
                            ri.ID = (string) o;
                            o = tok.GetProperty((enmTokenProperties) (-2), PropSelectionType.Both);
                            if(o == null) { continue; }
                            ri.Source = (string) o;
                            o = tok.GetProperty((enmTokenProperties) (-2), PropSelectionType.Translated);
                            if(o == null) { continue; }
                            ri.Target = (string) o;

                            CheckMnemonics(ri, tok, checker, checkExtraMnemonicsInTranslation);
                        }
                }
            }

            return  0;
        }

        /// <summary>
        /// Validates the shortcut-key part of translated menu item texts. With the shortcut option
        /// off the method returns before visiting any token, so StandardCheck does not run for
        /// menus in that case. Otherwise each non-null token gets StandardCheck, and only tokens
        /// with translated text and a tag-mode property of WinFormsNetRCDL or NetRCDLDesigner are
        /// parsed for a shortcut. Always returns 0.
        /// </summary>
        private static uint CheckMenuItems(CPAIResource resource, CPAITokenCheck checker) {
            bool checkShortcutkeysOption = false;
            checker.GetOption(1048577, ref checkShortcutkeysOption);
            if (!checkShortcutkeysOption) {
                return 0;
            }

            int cnt = resource.GetTokenCount();
            for (int i = 0; i < cnt; i++) {
                CPAIToken tok = resource.GetToken(i, false);
                if (tok != null) {
                        // at first check for invalid format strings, in order to display and edit them
                        // in the replace dialog
                        checker.StandardCheck(tok, null);
                        // Only the translated text is examined; the source text's shortcut is not
                        // compared with it.
                        object txt = tok.GetProperty((enmTokenProperties) (-2), PropSelectionType.Translated);
                        if (txt != null) {
                            object ot = tok.GetProperty((enmTokenProperties) (-37), PropSelectionType.Both);
                            // The null test must come first, because unboxing a null object to
                            // enmTagMode would throw NullReferenceException.
                            if (ot != null && ((enmTagMode) ot == enmTagMode.WinFormsNetRCDL || (enmTagMode) ot == enmTagMode.NetRCDLDesigner)) {
                                CheckShortcutKeys((string) txt, tok, checker);
                            }
                        }
                }
            }

            return  0;
        }

        /// <summary>
        /// Pulls the shortcut part out of a menu text and reports it when IsValidShortcutKey
        /// rejects it. The shortcut is everything after the last tab. A text without a tab counts
        /// as a bare shortcut only when it starts with SHIFT+, ALT+ or CTRL+ in any letter case, so
        /// untabbed text such as "Strg+O", or a plain label, is skipped without a message. Example:
        /// "&amp;Open\tCtrl+O" gives breakposition 5 and shortcut name "Ctrl+O", and "CTRL+O" is
        /// validated.
        /// </summary>
        private static void CheckShortcutKeys(string itemText, CPAIToken token, CPAITokenCheck checker) {
            int shortcutcode = 0;
            string shortcut = itemText;

            if (shortcut == null) {
                return;
            }

            string shortcutupper = shortcut.ToUpper();
            // LastIndexOf picks the final tab, so in a text with several tabs only the last
            // segment is checked.
            int breakposition = shortcut.LastIndexOf('\t');
            if ((breakposition < 0) &&
              !shortcutupper.StartsWith("SHIFT+") && !shortcutupper.StartsWith("ALT+") && !shortcutupper.StartsWith("CTRL+")){
                return;
            }

            // With no tab, breakposition is -1 and Substring(0) keeps the whole text. A tab at the
            // very end yields an empty name, which IsValidShortcutKey rejects because no table
            // entry has an empty name.
            string shortcutname = shortcut.Substring(breakposition + 1);
            // IsValidShortcutKey compares against upper-cased names, so the text is upper-cased
            // here, while the error message below shows the original spelling.
            string auxshortcutname = shortcutname.ToUpper();

            // report an error if the specified shortcut key is invalid
            if (!IsValidShortcutKey(ref shortcutcode, ref auxshortcutname)) {
                checker.ErrorOutput(token, string.Format(Messages.ChkMsgWrongShortcutKey, shortcutname), false);
            }
        }
        /// <summary>
        /// Parses an upper-case shortcut such as "CTRL+SHIFT+F5" into a Keys value and reports
        /// whether it is usable as a menu shortcut. Both parameters are in-out: shortcutcode is
        /// added to, so callers start it at 0, and shortcut is left holding the text after the
        /// stripped modifiers. The input must already be upper-case, since modifier prefixes and
        /// table names are compared in upper case. Returns false when the key name is not in
        /// MenuShortCutKeys or when ToolStripMenuItem refuses the combined value.
        /// </summary>
        public static bool IsValidShortcutKey(ref int shortcutcode, ref string shortcut) {
            bool foundShift = false;
            bool foundCtrl = false;
            bool foundAlt = false;
            // Each modifier is stripped at most once, in any order, and continue restarts the scan
            // after a strip, so "ALT+CTRL+X" works as well as "CTRL+ALT+X". A repeated modifier
            // such as "CTRL+CTRL+X" is stripped only once, which leaves "CTRL+X" as the key name,
            // and that then fails the lookup.
            while (!foundShift || !foundAlt || !foundCtrl) { // End search if all found
                if (!foundShift) {
                    // SHIFT+ has the alternatives UMSCH+ and UMSCHALT+. UMSCH+ does not match the
                    // longer form because the character after UMSCH differs, which is why
                    // UMSCHALT+ needs its own test.
                    foundShift = shortcut.StartsWith("SHIFT+") || shortcut.StartsWith("UMSCH+")
                      || shortcut.StartsWith("UMSCHALT+");
                    if (foundShift) {
                        // Each accepted prefix ends with its only '+', so cutting after the first
                        // '+' removes exactly the prefix just matched.
                        shortcut = shortcut.Substring(shortcut.IndexOf('+') + 1);
                        continue;
                    }
                }

                if (!foundCtrl) {
                    foundCtrl = shortcut.StartsWith("STRG+") || shortcut.StartsWith("CTRL+");
                    if (foundCtrl) {
                        shortcut = shortcut.Substring(shortcut.IndexOf('+') + 1);
                        continue;
                    }
                }

                if (!foundAlt) {
                    foundAlt = shortcut.StartsWith("ALT+");
                    if (foundAlt) {
                        shortcut = shortcut.Substring(shortcut.IndexOf('+') + 1);
                        continue;
                    }
                }
                // Reached when no remaining modifier prefix matches, leaving the key name in
                // shortcut.
                break;  // Ending condition
            }                
                                
            // Modifier codes come from the table entries Shift, Ctrl and Alt, and each is added at
            // most once.
            if (foundShift) {
                shortcutcode += MenuShortCutKeys.First(n => n.Name == "Shift").Value;
            }

            if (foundCtrl) {
                shortcutcode += MenuShortCutKeys.First(n => n.Name == "Ctrl").Value;
            }

            if (foundAlt) {
                shortcutcode += MenuShortCutKeys.First(n => n.Name == "Alt").Value;
            }

            // Spaces are removed before the lookup, so "PAGE UP" matches the PageUp entry.
            // Example: "CTRL+O" leaves "O", giving 131072 (Keys.Control) plus 79 (Keys.O).
            string auxshortcut = shortcut.Replace(" ", "");
            ShortCutKey shortCutKey = MenuShortCutKeys.FirstOrDefault(n => n.Name.ToUpper() == auxshortcut);

            if (shortCutKey == null) {
                return false;
            }
            
            shortcutcode += shortCutKey.Value;
            // A throwaway ToolStripMenuItem exists only so its ShortcutKeys setter can judge the
            // combined value. An ArgumentException from the setter turns into false, and any other
            // exception propagates.
            try {
                var aux = new ToolStripMenuItem();
                aux.ShortcutKeys = (Keys) shortcutcode;
            } catch(ArgumentException) {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Checks a Windows Forms dialog resource after deciding whether its base type is
        /// supported. A stored integer BaseType of Form or UserControl goes straight to the form
        /// check. Otherwise the first token's source style decides: an unresolved base that looks
        /// like a form is treated as a Form, one with a size as a UserControl, and one with neither
        /// is reported and skipped. Even when a type is inferred, an IssueMissingBaseForm project
        /// setting of Error stops with the same not-supported message. A base resolved to any other
        /// type is always reported and skipped. Always returns 0.
        /// </summary>
        static uint CheckForm(CPAIResource resource, CPAITokenCheck checker) {
            var options = new CheckOptions(checker);

            if (!options.IsPerformCheck) {
                return 0;
            }

            var rew = new PAIResourceE(resource);
            var o = rew.GetProperty("BaseType");
            // Any non-int BaseType value, including a missing one, counts as None and so enters
            // the resolution block below.
            var baseType = o is int ? (WinFormBaseType) (int) o : WinFormBaseType.None;

            // If form "BaseForm" was not resolved and base form property was not set previously, then set the property with the 
            // apropiate value.
            if (baseType != WinFormBaseType.Form && baseType != WinFormBaseType.UserControl) {
                // Errors that concern the whole resource are attached to its first token.
                var token = resource.GetToken(0, false);
                var name = resource.GetProperty(enmDefaultResourceProperties.ResName) as string;
                var exStyle = new Editor.WFEditor.TokenExStyle(token, PropSelectionType.Source);
                if (exStyle.UnresolvedBaseForm) {
                    if (exStyle.IsWinForm) {
                        baseType = WinFormBaseType.Form;
                    } else {
                        if (!exStyle.HasSize) {
                            checker.ErrorOutput(token, string.Format(Messages.ChkMsgBaseTypeNotSupported, name));
                            return 0;
                        } else {
                            baseType = WinFormBaseType.UserControl;
                        }
                    }

                    if (GlobalParseData.Singleton().ProjectSettings.IssueMissingBaseForm == DotNetSetup.ProjectSettings.IssueAction.Error) {
                        checker.ErrorOutput(token, string.Format(Messages.ChkMsgBaseTypeNotSupported, name));
                        return 0;
                    }
                } else {
                    // The only supported base values are Forms and User Controls
                    checker.ErrorOutput(token, string.Format(Messages.ChkMsgBaseTypeNotSupported, name));
                    return 0;                    
                }
            }

            // The using block disposes CheckWFForm even if its check throws. A false result
            // becomes a single FailedFormLoad error naming the resource.
            using (var wf = new CheckWFForm(rew, checker, options)) {
                if (!wf.CheckForm(resource.IsTranslation())) {
                    var token = resource.GetToken(0, false);
                    var name = resource.GetProperty(enmDefaultResourceProperties.ResName) as string;

                    checker.ErrorOutput(token, string.Format(Messages.ChkMsgFailedFormLoad, name));
                }
            }

            return  0;
        }
    }
}

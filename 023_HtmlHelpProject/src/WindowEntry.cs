/*
 * Represents one [Windows] line of a help project as 21 raw text fields and converts it to and
 * from text. FromLine splits a line into its name and comma-separated values, keeping quotes and
 * brackets, and ToString joins the fields back the same way. The typed properties strip quotes on
 * read and add them on write. WindowEntries is a list of entries with a case-insensitive lookup by
 * window type and a reader that builds entries from the binary #WINDOWS file, fetching text from
 * #STRINGS and formatting numbers as decimal or hexadecimal.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;

namespace HtmlHelpProject
{
    public class WindowEntry
    {
        /// <summary>
        /// Positions within _Fields; index 0 holds the window type name written before '='.
        /// </summary>
        internal enum WindowField
        {
            fWIN_WINDOW_TYPE      = 0,
            fWIN_CAPTION          = 1,			 // The title of the viewer window.
            fWIN_HTML_FILE        = 2,			 // The file used to populate the Contents tab.
            fWIN_HTML_INDEX       = 3,			 // The file used to populate the Index tab.
            fWIN_DEFAULT_TOPIC    = 4,			 // The topic file displayed when the window first opens.
            fWIN_HOME             = 5,			 // The topic file to display when the Home button is clicked.
            fWIN_JUMP_1           = 6,			 // URL of Jump1 button
            fWIN_JUMP_1_CAPTION   = 7,			 // Text of Jump1 button
            fWIN_JUMP_2           = 8,			 // URL of Jump2 button
            fWIN_JUMP_2_CAPTION   = 9,			 // Text of Jump2 button
            fWIN_WINDOW_TYPE_FLAG = 10,			 // Window properties
            fWIN_NAV_WIDTH        = 11,			 // Width of the navigation pane
            fWIN_BUTTON_FLAGS     = 12,			 // Toolbar buttons
            fWIN_POSITION         = 13,			 // Window location
            fWIN_STYLES           = 14,			 // Window styles
            fWIN_EX_STYLES        = 15,			 // Extended window styles
            fWIN_SHOW_STATE       = 16,			 // Show state of the window
            fWIN_NAV_CLOSED       = 17,			 // Navigation pane closed
            fWIN_DEFAULT_PANE     = 18,			 // Default navigation tab
            fWIN_NAV_POSITION     = 19,			 // Position of the navigation tabs
            fWIN_NOTIFY_ID        = 20			 // Notification id
        }

        /// <summary>
        /// One slot per WindowField, holding text exactly as it appears in the line, including
        /// quotes or brackets; unset slots stay null.
        /// </summary>
        private string[] _Fields = new string[21];

        public string WindowType { get { return GetField((int)WindowField.fWIN_WINDOW_TYPE); } set { SetField((int)WindowField.fWIN_WINDOW_TYPE, value); } }
        public string Caption { get { return GetField((int)WindowField.fWIN_CAPTION); } set { SetQuotedString((int)WindowField.fWIN_CAPTION, value); } }
        public string Jump1Caption { get { return GetField((int)WindowField.fWIN_JUMP_1_CAPTION); } set { SetQuotedString((int)WindowField.fWIN_JUMP_1_CAPTION, value); } }
        public string Jump2Caption { get { return GetField((int)WindowField.fWIN_JUMP_2_CAPTION); } set { SetQuotedString((int)WindowField.fWIN_JUMP_2_CAPTION, value); } }
        public string HHCFile { get { return GetField((int)WindowField.fWIN_HTML_FILE); } set { SetQuotedString((int)WindowField.fWIN_HTML_FILE, value); } }
        public string HHKFile { get { return GetField((int)WindowField.fWIN_HTML_INDEX); } set { SetQuotedString((int)WindowField.fWIN_HTML_INDEX, value); } }

        /// <summary>
        /// Returns the field without its surrounding double quotes when it has both, so a stored
        /// "Main" with its quotes returns Main, while bracketed values come back unchanged. Expects
        /// the slot to be set, since StartsWith on a null slot throws.
        /// </summary>
        public string GetField(int inx)
        {
            string result = _Fields[inx];
            result.Trim();
            if (result.StartsWith("\"") && result.EndsWith("\""))
                return result.Substring(1, result.Length - 2);
            else
                return _Fields[inx];
        }

        public void SetField(int inx, string value)
        {
            _Fields[inx] = value;
        }
        

        /// <summary>
        /// Empty text is stored unquoted, leaving an empty slot between commas; any other value,
        /// null included, is wrapped in quotes, and null gives a pair of quotes around nothing.
        /// </summary>
        public void SetQuotedString(int inx, string value)
        {
            if (value == "")
            {
                _Fields[inx] = value;
                return;
            }

            _Fields[inx] = "\"" + value + "\"";
        }
        
        /// <summary>
        /// Hex output is lowercase with a 0x prefix. Example: 255 becomes 0xff, or 255 when bHex is
        /// false.
        /// </summary>
        public void SetInteger(int inx, int value, bool bHex)
        {
            if (bHex)
                _Fields[inx] = string.Format("0x{0:x}", value);
            else
            _Fields[inx] = value.ToString();
        }

        /// <summary>
        /// Writes an empty field when flag is not set in fsValidMembers. Example: fsValidMembers
        /// 0x22 writes the value for flag 0x20 but nothing for flag 0x04.
        /// </summary>
        public void SetOptionalInteger(int inx, int fsValidMembers, int flag, int value, bool bHex)
        {
            if ((fsValidMembers & flag) == 0)
                _Fields[inx] = "";
            else
                if (bHex)
                _Fields[inx] = string.Format("0x{0:x}", value);
            else
                _Fields[inx] = value.ToString();
        }


        
        /// <summary>
        /// Returns null when there is no '=', a quote or bracket is never closed, or fewer than 18
        /// values, the name included, are found.
        /// </summary>
        public static WindowEntry FromLine(string line)
        {
            List<string> values = new List<string>();
            int pos = line.IndexOf('=');

            if (pos < 0)
                return null;

            
            values.Add(line.Substring(0, pos));
           

            pos++;
            int len = line.Length;
            int numStr = 0;
            while (true)
            {
                // Whitespace before each value is skipped, but trailing whitespace of an unquoted
                // value is kept.
                while (pos < len && char.IsWhiteSpace(line[pos]))
                    pos++;

                if (pos == len)
                    break;

                // A value starting with a quote or bracket runs to the matching closer, so commas
                // inside it do not split it; the delimiters stay in the stored text and anything
                // between the closer and the next comma is dropped. Example: [0,0,640,480] stays
                // one value.
                if (line[pos] == '"' || line[pos] =='[')
                {
                    char end = line[pos] == '[' ? ']' : '"';
                    int nextend = line.IndexOf(end, pos + 1);
                    if (nextend < 0)
                        return null;
                    
                    values.Add(line.Substring(pos, nextend - pos + 1));
                    
                    // With no further comma the quoted or bracketed value was the last one.
                    pos = line.IndexOf(',', nextend);
                    if (pos < 0)
                        break;
                    pos++;
                }
                else
                {
                    // An unquoted value runs to the next comma or the line end; two adjacent
                    // commas give an empty value.
                    int nextpos = line.IndexOf(',', pos);
                    if (nextpos < 0)
                        nextpos = len;

                    values.Add(line.Substring(pos, nextpos - pos));
                    pos = nextpos + 1;
                }

                ++numStr; 
                // numStr counts values after the name, so at most 20 are read and, with the name,
                // the 21 slots of _Fields are never exceeded. A comma at the very end adds no
                // empty value.
                if (pos >= len ||numStr >= 20)
                    break; 
               }

           if (values.Count < 18)
               return null;

            WindowEntry result = new WindowEntry();
            // Slots beyond values.Count stay null, which ends ToString output early.
            for (int i = 0; i < values.Count; ++i)
                  result._Fields[i] = values[i];

            return result;
       }


        /// <summary>
        /// Writes field 0, '=', then the fields from 1 joined by commas, stopping at the first null
        /// slot; the comma is added before that check, so a null at index 2 or later leaves a
        /// trailing comma.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_Fields[0]);
            result.Append("=");

            for (int i = 1; i < _Fields.Length; ++i)
            {
                if (i > 1)
                    result.Append(',');

                if (_Fields[i] == null)
                    break;

                result.Append(_Fields[i]);
            }

            return result.ToString();
        }
    }


    public class WindowEntries : List<WindowEntry>
    {

        /// <summary>
        /// Returns the first entry whose WindowType matches ignoring case, or null.
        /// </summary>
        public WindowEntry FindWindowType(string name)
        {
            foreach (WindowEntry win in this)
            {
                if (String.Compare(win.WindowType, name, true) == 0)
                    return win;
            }
            return null;
        }


        /// <summary>
        /// Replaces the list with entries from #WINDOWS, which starts with an entry count and entry
        /// size followed by fixed-size records whose text members are Int32 offsets into #STRINGS.
        /// Both files must exist; a read error ends the loop silently, keeping the entries read so
        /// far.
        /// </summary>
        public  void CreateFromWindowsFile(string folder)
        {
            Clear();

            string stringsfile = PassLib.PlPath.MakeAbsolutePath(folder, "#STRINGS");
            string windowsfile = PassLib.PlPath.MakeAbsolutePath(folder, "#WINDOWS");

            if (!File.Exists(windowsfile))
                return;

            if (!File.Exists(stringsfile))
                return;

            try
            {
                using (BinaryReader windows = new BinaryReader(File.OpenRead(windowsfile)))
                using (BinaryReader strings = new BinaryReader(File.OpenRead(stringsfile)))
                {
                    Int32 entries = windows.ReadInt32();
                    Int32 entrysize = windows.ReadInt32();


                    for (int i = 0; i < entries; ++i)
                    {
                        WindowEntry win= new WindowEntry();

                        // Each record starts at 8 plus its index times the entry size, so bytes
                        // not read here are stepped over. Example: entry size 196 puts record 2 at
                        // byte 400.
                        windows.BaseStream.Seek(8 + i * entrysize, SeekOrigin.Begin);
                        // The record's first Int32 must repeat the entry size, otherwise reading
                        // stops.
                        if (windows.ReadInt32() != entrysize)
                            break;

                        windows.ReadInt32();
                        string winstyle = ProjectFileTools.ReadFromStringsFile(windows, strings);

                        Int32 validMembers = windows.ReadInt32();
                        Int32 winProperties = windows.ReadInt32();

                        string captionText = ProjectFileTools.ReadFromStringsFile(windows, strings);
                        int styles = windows.ReadInt32();
                        int exStyles = windows.ReadInt32();
                        int x = windows.ReadInt32();
                        int y = windows.ReadInt32();
                        int cx = windows.ReadInt32();
                        int cy = windows.ReadInt32();

                        int showState = windows.ReadInt32();

                        // These skips step over bytes whose values are not kept; the reads must
                        // stay in this order because each one advances the position.
                        windows.ReadBytes(6 * 4);
                        int navWidth = windows.ReadInt32();
                        windows.ReadBytes(4 * 4); 

                        string tocFile = ProjectFileTools.ReadFromStringsFile(windows, strings);
                        string index = ProjectFileTools.ReadFromStringsFile(windows, strings);
                        string defaultTopic = ProjectFileTools.ReadFromStringsFile(windows, strings);
                        string home = ProjectFileTools.ReadFromStringsFile(windows, strings);

                        Int32 buttonFlags = windows.ReadInt32();
                        int notExpanded = windows.ReadInt32();
                        int curNavType = windows.ReadInt32();
                        int tabPos = windows.ReadInt32();
                        int notifyId = windows.ReadInt32();
                        windows.ReadBytes(5 * 4);
                        windows.ReadInt32();
                        
                        string jump1Caption = ProjectFileTools.ReadFromStringsFile(windows, strings);
                        string jump2Caption = ProjectFileTools.ReadFromStringsFile(windows, strings);
                        string jump1 = ProjectFileTools.ReadFromStringsFile(windows, strings);
                        string jump2 = ProjectFileTools.ReadFromStringsFile(windows, strings);

                        // The window type is stored unquoted and text fields quoted, the same way
                        // a [Windows] line holds them.
                        win.SetField((int)WindowEntry.WindowField.fWIN_WINDOW_TYPE, winstyle);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_CAPTION, captionText);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_HTML_FILE, tocFile);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_HTML_INDEX, index);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_DEFAULT_TOPIC, defaultTopic);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_HOME, home);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_JUMP_1, jump1);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_JUMP_1_CAPTION, jump1Caption);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_JUMP_2, jump2);
                        win.SetQuotedString ((int)WindowEntry.WindowField.fWIN_JUMP_2_CAPTION, jump2Caption);

                        // validMembers bits decide which numeric fields get a value; a clear bit
                        // gives an empty field.
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_WINDOW_TYPE_FLAG,  validMembers, 0x02, winProperties , true);
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_NAV_WIDTH,  validMembers, 0x20, navWidth , false);
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_BUTTON_FLAGS,  validMembers, 0x100, buttonFlags , true);
                        // The position is always written, in brackets, regardless of validMembers.
                        win.SetField           ((int)WindowEntry.WindowField.fWIN_POSITION, string.Format("[{0},{1},{2},{3}]", x,y,cx,cy));
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_STYLES,  validMembers, 0x04, styles ,true);
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_EX_STYLES,  validMembers, 0x08, exStyles,true );
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_SHOW_STATE,  validMembers, 0x40, showState,true );
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_NAV_CLOSED,  validMembers, 0x200, notExpanded,false );
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_DEFAULT_PANE,  validMembers, 0x2000, curNavType, false);
                        win.SetOptionalInteger ((int)WindowEntry.WindowField.fWIN_NAV_POSITION,  validMembers, 0x400, tabPos,false );

                        // The notify id is always written in decimal, so every slot is set and
                        // ToString writes all 21 fields.
                        win.SetInteger((int)WindowEntry.WindowField.fWIN_NOTIFY_ID, notifyId, false);
                        this.Add(win);
                    }
                }

            }
            catch (Exception)
            {
            }
        }
    }
}

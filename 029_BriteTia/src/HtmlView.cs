/*
 * Shows a translatable HTML document in an embedded HTML editor control and keeps its selected
 * segment in step with the resource editor's token list. The constructor loads the document bytes,
 * preprocesses them with HtmlParser, writes the result to a temporary file and loads that file.
 * When loading completes, every segment's text is filled in from the tokens. Each token's Original
 * property gives the index of the segment it belongs to, and that index links the two views in
 * both directions: SelectedSegmentChanged maps a segment to a token, and OnSelChange maps a token
 * to a segment. Window messages reaching the editor are either forwarded to the browser window or
 * turned into a segment selection by coordinates.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using Pass.AddIn.Core;
using Pass.HtmlEditor;
using Win32 = Pass.Win32;
using Pass.HtmlTagging;

namespace BriteTia
{
    public class HtmlView: IPAINetCustomEditor
    {
        private HtmlEditorControl m_control;
        /// <summary>
        /// Segment index last selected through OnSelChange. It starts at -1 so the first selection
        /// is always pushed to the control.
        /// </summary>
        private int m_lasttokenIndex = -1;
        /// <summary>
        /// Preprocessed document written by the constructor and deleted by Destroy.
        /// </summary>
        private string _TempFilePath;
        
        /// <summary>
        /// Path whose folder becomes the document base in m_control_LoadCompleted, so relative
        /// links and images resolve. It may end in a placeholder file name that only serves to give
        /// that folder.
        /// </summary>
        private string _RefFilePath;
        
        private CPAIResourceEditor m_editor;
        private CPAIResource m_resource;
        /// <summary>
        /// Property selection that all token properties and file options are read with.
        /// </summary>
        private PropSelectionType m_Selection;

        // handle of root window
        private IntPtr m_rootWindow = IntPtr.Zero;
        /// <summary>
        /// True when the bytes come from the resource's HTMLPage property rather than a cached
        /// file. CalculateRefFilePath reads it, so it must be set before that call.
        /// </summary>
        private bool _IsHTMLResource;

        public HtmlView(CPAIResourceEditor editor, CPAIResource resource, CPAIAddIn addin, bool ignoreComments)
        {
            try
            {
                m_editor = editor;
                m_resource = resource;

                m_Selection = editor.GetCurrentDisplay();

                m_control = new HtmlEditorControl();
                m_control.SelectedSegmentChanged +=
                    new SelectedSegmentChangedEventHandler(SelectedSegmentChanged);

                m_control.BorderStyle = BorderStyle.FixedSingle;
                m_control.Dock = DockStyle.Fill;
                editor.SetChild(m_control, true);
                // Stays hidden until the first OnSize gives the control a size.
                m_control.Hide();

                editor.GetStringList().GetFileOptions().GetProperty(CustFileProperty.FileName);
                editor.GetStringList().GetFileOptions().GetProperty(CustFileProperty.TargetFileName);


                Byte[] buffer;
                int length;

                // A cached language file for this resource takes precedence over the HTMLPage
                // property.
                string fileName = editor.GetStringList().
                    GetResFile(addin, enmResFileStoreType.LanguageCache, "file");

                if (fileName != null)
                {
                    _IsHTMLResource = false;
                    using (FileStream ef = new FileStream(
                        fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        length = (int)ef.Length;
                        buffer = new byte[length];
                        ef.Read(buffer, 0, length);
                    }
                }
                else
                {
                    _IsHTMLResource = true;
                    // Read the buffer bytes that contains the input stream
                    buffer = (Byte[])resource.GetProperty("HTMLPage");
                    length = buffer.Length;
                }

                // Parsing starts after the leading XHTML instructions that SkipXHTMLInstructions
                // counts, so the stream covers bytes textStart through length - 1.
                int textStart = Tools.SkipXHTMLInstructions(buffer);


                using (MemoryStream streamIn = new MemoryStream(buffer, textStart, length - textStart))
                {

                    string strSrc = null;

                    SourceOptions options = new SourceOptions();
                    options.DeleteComments = ignoreComments; ;

                   
                    // Create the parser and display the document
                    using (HtmlParser parser = new HtmlParser(streamIn, Encoding.UTF8, options))
                    {
                        strSrc = parser.GetPreprocessedDocument();

                        _TempFilePath = Path.GetTempFileName();
                        // Called only after _IsHTMLResource has been set above, because the base
                        // folder depends on it.
                        CalculateRefFilePath();

                        // For a UTF-16 source encoding, the temp path gets an .htm extension
                        // before the file is written.
                        if (parser.SourceFileEncoding == Encoding.Unicode)
                        {
                            _TempFilePath = Path.ChangeExtension(_TempFilePath, "htm");
                        }
                        // The preprocessed text is written back in the source file's own encoding.
                        File.WriteAllText(_TempFilePath, strSrc, parser.SourceFileEncoding);

                    }

                }

                // The handler is attached before LoadHtmlDocument, so it is in place whenever the
                // control reports completion.
                m_control.LoadCompleted += m_control_LoadCompleted;

                m_control.LoadHtmlDocument(_TempFilePath);



            }
            catch
            {
                // don't bother the user with exceptions
            }
        }

        /// <summary>
        /// Picks the file whose folder serves as the document base. For a Target view it reads
        /// FileName from the source file's options; otherwise it reads TargetFileName from the
        /// current options. Only HTML-page resources from the "AddIn:HTML Parser" add-in whose file
        /// is .hhp or .chm get a more specific folder.
        /// </summary>
        private void CalculateRefFilePath()
        {
            CPAIFileOptions options = m_editor.GetStringList().GetFileOptions();

            if (m_Selection == PropSelectionType.Target)
            {
                options = options.GetSourceFileOptions();
            }
            CustFileProperty fileProperty;


            if (m_Selection == PropSelectionType.Target)
            {
                fileProperty = CustFileProperty.FileName;
            }
            else
            {
                fileProperty = CustFileProperty.TargetFileName;
            }
            string fileName = options.GetProperty(fileProperty) as string;
            

            _RefFilePath = fileName;


            // if resource is not an HTML resource
            if (_IsHTMLResource == false)
            {
                return;
            }
            string addinName = m_resource.GetProperty(enmDefaultResourceProperties.ResourceAddIn) as string;
            string res_fileName = m_resource.GetProperty(enmDefaultResourceProperties.ResourceFileName) as string;

            // .hhp input file

            if (String.Compare(addinName, "AddIn:HTML Parser", true) == 0 &&
                String.Compare(Path.GetExtension(fileName), ".hhp", true) == 0)
            {
                // Example: resource file "html\page.htm" in project "C:\proj\help.hhp" gives
                // "C:\proj\html\file.tmp", whose folder "C:\proj\html" becomes the base. The
                // "file.tmp" part only ensures that GetDirectoryName in m_control_LoadCompleted
                // returns the folder itself. With no relative folder, the .hhp file's own folder
                // is used.
                string reldir = Path.GetDirectoryName(res_fileName);

                if (reldir != "")
                {

                    _RefFilePath = Path.GetDirectoryName(_RefFilePath);
                    _RefFilePath += "\\";
                    _RefFilePath += reldir;
                    _RefFilePath += "\\file.tmp";
                }

                return;
            }


            
            // Built from the same options read above, so CHMOptions is set only when that file
            // name ends in .chm.
            SourceOptions srcOptions = new SourceOptions(options);

            // not wrapped in a .chm
            if (srcOptions.CHMOptions == null)
            {
                return;
            }            

            // .chm input file
            if (String.Compare(addinName, "AddIn:HTML Parser", true) == 0 &&
                String.Compare(Path.GetExtension(fileName), ".chm", true) == 0)
            {
                // In the target view the base starts from the full CHM project file. In the
                // current view it starts from the output folder, and only when the CHM target
                // stores its files to a folder.
                if (m_Selection == PropSelectionType.Target)
                {
                    if (String.IsNullOrEmpty(srcOptions.CHMOptions.ProjectFile))
                    {
                        return;
                    }

                    _RefFilePath = srcOptions.CHMOptions.GetFullProjectFile(m_resource.GetProject());
                }
                else if (m_Selection == PropSelectionType.Current)
                {
                    CHMTargetOptions target = srcOptions.CHMOptions.TargetDefaults;
                    if (target.TargetFileMode != CHMTargetFileMode.StoreToFolder)
                    {
                        return;
                    }
                    if (String.IsNullOrEmpty(target.TargetFileFolder))
                    {
                        return;
                    }

                    _RefFilePath = target.GetFullTargetFileFolder(m_resource.GetProject());
                    _RefFilePath += "\\file.tmp";
                }


                // The resource's relative folder is then appended, in the same way as for .hhp
                // input.
                string reldir = Path.GetDirectoryName(res_fileName);

                if (reldir != "")
                {

                    _RefFilePath = Path.GetDirectoryName(_RefFilePath);
                    _RefFilePath += "\\";
                    _RefFilePath += reldir;
                    _RefFilePath += "\\file.tmp";
                }
                return;
            }



        }

        /// <summary>
        /// Sets the base folder, then fills every segment by calling SetSegmentData for token
        /// indexes 0, 1, 2, … until it returns -1 past the last token. A segment that spans several
        /// tokens is filled once per token, each time with the same text. The browser handle is
        /// cached for DispatchMessage only once the load has finished.
        /// </summary>
        private void m_control_LoadCompleted(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(_RefFilePath))
            {
                m_control.SetBase(Path.GetDirectoryName(_RefFilePath));
            }

            m_control.Refresh();

            // get the original contents of the individual parts
            int val = 0;
            for (int i = 0; val != -1; i++)
            {
                val = SetSegmentData(i);
            }

            m_rootWindow = m_control.GetWebBrowserHandle();

            m_control.Refresh();
        }

        /// <summary>
        /// Rebuilds the text of the segment that the token at index belongs to. It walks back while
        /// tokens share the same Original value to find the first one, then walks forward joining
        /// their texts with single spaces, and sends the result to the control. Example: Original
        /// values [4, 4, 5] with index 1 give first = 0 and the text "t0 t1" for segment 4. Returns
        /// the given index, or -1 when it is past the last token.
        /// </summary>
        private int SetSegmentData(int index)
        {
            // Saved here because the backward walk changes index.
            int ret = index;

            int tokenCount = m_resource.GetTokenCount();
            if (index >= tokenCount)
            {
                return -1;
            }

            StringBuilder item = new StringBuilder();

            CPAIToken token = m_resource.GetToken(index, false);
            int segmentIndex = (int)token.GetProperty(enmTokenProperties.Original,
                                                      m_Selection);

            int first = index;
            while (index > 0)
            {
                index--;
                token = m_resource.GetToken(index, false);
                int newIndex = (int)token.GetProperty(enmTokenProperties.Original,
                                                      m_Selection);
                if (newIndex != segmentIndex)
                {
                    break;
                }
                first = index;
            }

            token = m_resource.GetToken(first, false);
            item.Append((string)token.GetProperty(enmTokenProperties.Text,
                                                  m_Selection));
            while ((++first) < tokenCount)
            {
                token = m_resource.GetToken(first, false);
                int newIndex = (int)token.GetProperty(
                    enmTokenProperties.Original, m_Selection);
                if (newIndex != segmentIndex)
                {
                    break;
                }

                item.Append(" ");
                item.Append(((string)token.GetProperty(enmTokenProperties.Text,
                                                       m_Selection)));
            }

            m_control.SetSegmentText(segmentIndex, item.ToString());

            return ret;
        }

        /// <summary>
        /// Runs when a segment is selected in the HTML view. It selects the first token whose
        /// Original value equals that segment index, and does nothing if no token matches.
        /// </summary>
        private void SelectedSegmentChanged(object sender,
                                            int selectedIndex)
        {
            int outCount = m_resource.GetTokenCount();

            for (int outIndex = 0; outIndex < outCount; outIndex++)
            {
                CPAIToken token = m_resource.GetToken(outIndex, false);

                int index = (int)token.GetProperty(enmTokenProperties.Original,
                                                   m_Selection);

                // Equals the source code segment to the selected token in the
                // real source code tree view
                if (selectedIndex == index)
                {
                    m_editor.Select(outIndex, true, false);
                    break;
                }
            }

        }

        /// <summary>
        /// Disposes the control and removes the temporary document; returns 0.
        /// </summary>
        public int Destroy()
        {
            if (m_control != null)
                m_control.Dispose();

            if (File.Exists(_TempFilePath))
                File.Delete(_TempFilePath);

            return 0;
        }

        public int GetInfoData(ref CPAICEInfo info)
        {
            // Fill-parent sizing that the host can set, with the control taking mouse input.
            info.SizeMode = enmCustomEditorSizeMode.SettableFillParent;
            info.Flags = enmCustomControlFlags.ConsumesMouse |
                         enmCustomControlFlags.LeftAligned;

            return 0;
        }

        public System.Drawing.Size GetSize()
        {
            return new System.Drawing.Size(0, 0);
        }

        /// <summary>
        /// Uses only the first selected token. GetToken writes that token's position into
        /// tokenIndex, which is used to refresh its segment; the variable is then reused for the
        /// segment index. The control is asked to select the segment only when it differs from the
        /// last one, so moving between tokens of one segment does not reselect it.
        /// </summary>
        public int OnSelChange(CPAITokenSelection tokensel,
                               ref bool redraw)
        {
            if (tokensel.GetCount() == 0)
            {
                return 0;
            }

            int tokenIndex = 0;

            CPAIToken token = tokensel.GetToken(0, ref tokenIndex, false);

            if (token == null)
                return 0;

            SetSegmentData(tokenIndex);

            tokenIndex = (int)token.GetProperty(enmTokenProperties.Original,
                                                m_Selection);

            if (m_lasttokenIndex != tokenIndex)
            {
                m_control.SelectSegmentByIndex(tokenIndex);
            }

            m_lasttokenIndex = tokenIndex;

            return 0;
        }

        /// <summary>
        /// A false result from DispatchMessage means a point inside the browser's content area,
        /// which is then mapped to a segment by its coordinates. The result is always 0, and cancel
        /// is never set.
        /// </summary>
        public int OnWindowMessage(int msg,
                                    IntPtr lparam,
                                    IntPtr wparam,
                                    ref bool cancel)
        {
            int coordX;
            int coordY;

            if (!DispatchMessage(msg, lparam, wparam, out coordX, out coordY))
            {
                // Transitions base coordinations to source control
                m_control.SelectSegmentByCoord(coordX, coordY);
            }

            return 0;

        }



        /// <summary>
        /// Returns true when no segment selection should follow. That covers three cases: no
        /// browser window yet, a message outside the checked range, or a point over the scroll bar
        /// strip, which is forwarded to the browser window instead.
        /// </summary>
        private bool DispatchMessage(int msg, IntPtr lparam, IntPtr wparam, out int coordX, out int coordY)
        {
            coordX = 0;
            coordY = 0;

            if (m_rootWindow == IntPtr.Zero)
            {
                m_rootWindow = m_control.GetWebBrowserHandle();

            }

            if (m_rootWindow == IntPtr.Zero)
            {
                return true;
            }

            // Only messages strictly between 0x0200 and 0x0209 are examined, and their lparam is
            // read as a packed x and y.
            if (msg > 0x0200 && msg < 0x0209)
            {
                int x, y;

                int lpar = lparam.ToInt32();
                int wpar = wparam.ToInt32();

                uint msguint;
                msguint = (uint)msg;

                // The shifts sign-extend the low word for x and take the high word for y: lparam
                // 0x0005FFFE gives x = -2 and y = 5.
                x = coordX = (lpar << 16) >> 16;
                y = coordY = lpar >> 16;


                Point point = new Point(x, y);

                IntPtr pp = m_control.Handle;
                int handle1 = (pp).ToInt32();

                // Converts the point from the control's client coordinates to the browser window's
                // client coordinates.
                Win32.ClientToScreen(handle1, ref point);
                Win32.ScreenToClient(((IntPtr)m_rootWindow).ToInt32(), ref point);

                int maximumSubControlWidth;
                int maximumSubControlHeight;

                maximumSubControlWidth = SystemInformation.VerticalScrollBarWidth;
                maximumSubControlHeight = SystemInformation.HorizontalScrollBarHeight;

                Win32.RECT rect = new Win32.RECT();
                Win32.GetClientRect(m_rootWindow, ref rect);

                // Shrinks the client rectangle by one scroll bar width and height, so points to
                // the right of it or below it count as scroll bar area.
                rect.right -= maximumSubControlWidth;
                rect.bottom -= maximumSubControlHeight;
  
                if (point.X > rect.right || point.Y > rect.bottom)
                {

                    // Resends the same message to the browser window with the converted point.
                    lpar = this.MakeDWord(point.X, point.Y);
                    Win32.SendMessage(((IntPtr)m_rootWindow).ToInt32(), msguint, wpar, lpar);

                    return true;
                }
     
                return false;

            }
            return true;

        }

        /// <summary>
        /// Packs two values into one int, masking the low word: (10, 20) gives 20 * 65536 + 10 =
        /// 1310730.
        /// </summary>
        private int MakeDWord(int loWord, int hiWord)
        {

            return (hiWord * 65536) | (loWord & 0xFFFF);


        }

        public int Paint(int hdc)
        {


            return 0;
        }

        /// <summary>
        /// Called by the host with the new size. The first call also shows the control that the
        /// constructor hid.
        /// </summary>
        public int OnSize(System.Drawing.Size size)
        {
            m_control.ClientSize = size;

            if (m_control.Visible == false)
            {
                m_control.Show();
            }

            return 0;
        }

        /// <summary>
        /// Refreshes the segment text of token inx after the host has updated that token.
        /// </summary>
        public int UpdateCtrl(int inx, UpdateCtrlFlags flags)
        {

            SetSegmentData(inx);
            return 0;
        }

        public int OnTextInput(CPAITokenSelection toksel, string text)
        {
            return 0;
        }

        public int OnFilterToken(int inx, ref bool display)
        {
            return 0;
        }

        public void FlushData()
        {

        }

        public void OnClose()
        {

        }

        // Explicit Interface for COM
        int IPAINetCustomEditor.Destroy()
        {
            return Destroy();
        }

        /// <summary>
        /// Like Destroy above, each explicit interface member forwards to the public method of the
        /// same name with the same arguments and result.
        /// </summary>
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


        int IPAINetCustomEditor.OnSize(System.Drawing.Size size)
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
    }
}

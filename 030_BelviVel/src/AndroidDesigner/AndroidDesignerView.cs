/*
 * Hosts a Java applet in a WebBrowser control to preview Android layouts. The constructor writes
 * two embedded jar buffers and an HTML page into a "Designer" subfolder of the given data folder,
 * navigates the browser to that page, fills the screen-size list, then pumps messages for up to
 * five seconds until the applet element is found. Public methods and the size list reach the
 * applet only through JavaScript functions on the page, which forward to it. A 200 ms timer asks
 * the applet to redraw once its element is known, and Dispose deletes the written folder.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using static BelviVel.Components.AddInComponent;

namespace BelviVel.AndroidDesigner
{
    public class AndroidDesignerView : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Member order must match the order InitializeDesignerSizeList adds items, because the
        /// combo box index is cast straight to this enum. Each member name must also match a
        /// JavaScript function on the page, since AdjustDesigner invokes the name as a script.
        /// </summary>
        private enum DESIGNER_SIZES
        {
            QVGA_PORTRAIT,
            QVGA_LANDSCAPE,
            HVGA_PORTRAIT,
            HVGA_LANDSCAPE,
            WVGA_PORTRAIT,
            WVGA_LANDSCAPE
        }
        // A temporary folder used for resources for the designer
        private DirectoryInfo _designerResourcesDirectory;
        // The applet object in the html page
        private HtmlElement _applet;
        // The path to the web-browser cache folder
        private string _addinDataFolder;

        /// <summary>
        /// Order matters: selecting the default size in InitializeDesignerSizeList raises
        /// SelectedIndexChanged and so runs AdjustDesigner before EnsureDesignerSurface has found
        /// the applet, so SetDesignerSize skips resizing on that first pass.
        /// </summary>
        public AndroidDesignerView(string addinDataFolder)
        {
            InitializeComponent();
            _addinDataFolder = addinDataFolder;
            // Initialize the designer
            InitializePage(_addinDataFolder);
            InitializeDesignerSizeList();
            // Ensure that the designer was initialized properly
            EnsureDesignerSurface();
        }

        /// <summary>
        /// Hands the path to the page's openResources function, which forwards it to the applet's
        /// openResources method.
        /// </summary>
        public void LoadResources(string resourcesDirectoryPath)
        {
            _browser.Document.InvokeScript("openResources", new object[] { resourcesDirectoryPath });
        }

        /// <summary>
        /// Hands the path to the page's openLayout function, which calls open on the applet.
        /// </summary>
        public void LoadLayout(string layoutFilePath)
        {
            _browser.Document.InvokeScript("openLayout", new object[] { layoutFilePath });
        }

        /// <summary>
        /// Runs on every timer tick once the applet element is known, and can also be called from
        /// outside.
        /// </summary>
        public void Redraw()
        {
            _browser.Document.InvokeScript("redraw");
        }

        private void InitializePage(string addinDataFolder)
        {
            byte[] androidJarBuffer = BelviVel.Resources.android;
            byte[] commonJarBuffer = BelviVel.Resources.common;
            // Create an html page that has the java applet embedded
            string designerPage = @"          
                <html>
                    <head>
                        <title>Android Layout Viewer</title>
                        <script>
                        function openLayout(filePath) {
                            surface.open(filePath);
                        }

                        function openResources(resPath) {
                            surface.openResources(resPath);
                        }

                        function redraw() {
                            surface.redraw();
                        } 

                        function QVGA_PORTRAIT() {
                            surface.setScreenMode('qvgap');
                        }
        
                        function QVGA_LANDSCAPE() {
                            surface.setScreenMode('qvgal');
                        }

                        function HVGA_PORTRAIT() {
                            surface.setScreenMode('hvgap');
                        }

                        function HVGA_LANDSCAPE() {
                            surface.setScreenMode('hvgal');
                        }

                        function WVGA_PORTRAIT() {
                            surface.setScreenMode('wvgap');
                        }

                        function WVGA_LANDSCAPE() {
                            surface.setScreenMode('wvgal');
                        }
                        </script>
                    </head>
                    <body style='background-color: #FFFFFF'>
                        <applet id='surface' code=org.droiddraw.DroidDraw.class archive='android.dat,common.dat' width=320 height=480></applet>
                    </body>
                </html>";

            // CreateDirectory returns the existing folder if it is already there, and
            // WriteAllBytes and WriteAllText overwrite, so each construction refreshes the same
            // files. The applet's archive attribute names android.dat and common.dat relative to
            // the page, so they must sit beside designer.html.
            _designerResourcesDirectory = Directory.CreateDirectory(Path.Combine(addinDataFolder, "Designer"));
            // Write the resources needed for the designer
            File.WriteAllBytes(Path.Combine(_designerResourcesDirectory.FullName, "android.dat"), androidJarBuffer);
            File.WriteAllBytes(Path.Combine(_designerResourcesDirectory.FullName, "common.dat"), commonJarBuffer);
            File.WriteAllText(Path.Combine(_designerResourcesDirectory.FullName, "designer.html"), designerPage);

            // Navigation loads asynchronously; EnsureDesignerSurface later waits for the applet
            // element to appear.
            _browser.Navigate(Path.Combine(_designerResourcesDirectory.FullName, "designer.html"));
        }

        /// <summary>
        /// Items are added in DESIGNER_SIZES order so an index converts directly to a member; the
        /// default, HVGA_PORTRAIT, is index 2.
        /// </summary>
        private void InitializeDesignerSizeList()
        {
            _designerSize.Items.Add(BelviVel.Resources.QVGA_PORTRAIT);
            _designerSize.Items.Add(BelviVel.Resources.QVGA_LANDSCAPE);
            _designerSize.Items.Add(BelviVel.Resources.HVGA_PORTRAIT);
            _designerSize.Items.Add(BelviVel.Resources.HVGA_LANDSCAPE);
            _designerSize.Items.Add(BelviVel.Resources.WVGA_PORTRAIT);
            _designerSize.Items.Add(BelviVel.Resources.WVGA_LANDSCAPE);
            // Select the default size of the designer
            _designerSize.SelectedIndex = (int)DESIGNER_SIZES.HVGA_PORTRAIT;
        }

        /// <summary>
        /// Example: index 3 casts to HVGA_LANDSCAPE, sets the applet element to 480 by 320, and
        /// invokes the page's HVGA_LANDSCAPE function, which calls setScreenMode('hvgal').
        /// </summary>
        private void AdjustDesigner()
        {
            // Adjust the designer surface according
            // to the selected screen size
            DESIGNER_SIZES size = (DESIGNER_SIZES)_designerSize.SelectedIndex;
            switch (size)
            {
                case DESIGNER_SIZES.QVGA_PORTRAIT:
                    SetDesignerSize(240, 320);
                    break;
                case DESIGNER_SIZES.QVGA_LANDSCAPE:
                    SetDesignerSize(320, 240);
                    break;
                case DESIGNER_SIZES.HVGA_PORTRAIT:
                    SetDesignerSize(320, 480);
                    break;
                case DESIGNER_SIZES.HVGA_LANDSCAPE:
                    SetDesignerSize(480, 320);
                    break;
                case DESIGNER_SIZES.WVGA_PORTRAIT:
                    SetDesignerSize(480, 854);
                    break;
                case DESIGNER_SIZES.WVGA_LANDSCAPE:
                    SetDesignerSize(854, 480);
                    break;
            }

            // The enum member's name is used as the name of the script function to call.
            _browser.Document.InvokeScript(((DESIGNER_SIZES)_designerSize.SelectedIndex).ToString());
            // Ensure that the browser will be visible
            // so that the applet can redraw itself properly
            _browser.Visible = true;
        }

        /// <summary>
        /// Busy-waits with Application.DoEvents so the browser can process its load messages on
        /// this thread. After five seconds without an element whose id is surface, _applet stays
        /// null and both the resize and the timer redraw paths do nothing.
        /// </summary>
        private void EnsureDesignerSurface()
        {
            // Wait for the designer surface to be loaded properly
            if (_applet == null)
            {
                DateTime startTime = DateTime.Now;
                while (_applet == null &&
                        DateTime.Now - startTime < TimeSpan.FromSeconds(5))
                {
                    if (_browser.Document != null)
                    {
                        _applet = _browser.Document.GetElementById("surface");
                    }
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// The custom format "0px" writes the number followed by the literal characters px, so 320
        /// becomes "320px". Nothing is set while the applet element is unknown.
        /// </summary>
        private void SetDesignerSize(int width, int height)
        {
            if (_applet != null)
            {
                _applet.SetAttribute("width", width.ToString("0px"));
                _applet.SetAttribute("height", height.ToString("0px"));
            }
        }

        private void _designerSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            AdjustDesigner();
        }

        /// <summary>
        /// Ticks every 200 ms as set in InitializeComponent, and skips the redraw until
        /// EnsureDesignerSurface has found the applet.
        /// </summary>
        private void appletRefreshTimer_Tick(object sender, EventArgs e)
        {
            if (_applet != null)
            {
                Redraw();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Removes the written page and .dat copies whether or not disposing is true,
            // unless they are already gone or still in use.
            try
            {
                _designerResourcesDirectory.Delete(true);
            }
            catch (IOException)
            {
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._browser = new System.Windows.Forms.WebBrowser();
            this.appletRefreshTimer = new System.Windows.Forms.Timer(this.components);
            this._designerToolbar = new System.Windows.Forms.ToolStrip();
            this._designerSize = new System.Windows.Forms.ToolStripComboBox();
            this._designerToolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // _browser
            // 
            this._browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this._browser.IsWebBrowserContextMenuEnabled = false;
            this._browser.Location = new System.Drawing.Point(0, 25);
            this._browser.MinimumSize = new System.Drawing.Size(20, 20);
            this._browser.Name = "_browser";
            this._browser.ScriptErrorsSuppressed = true;
            this._browser.Size = new System.Drawing.Size(514, 469);
            this._browser.TabIndex = 1;
            this._browser.Visible = false;
            this._browser.WebBrowserShortcutsEnabled = false;
            // 
            // appletRefreshTimer
            // 
            this.appletRefreshTimer.Enabled = true;
            this.appletRefreshTimer.Interval = 200;
            this.appletRefreshTimer.Tick += new System.EventHandler(this.appletRefreshTimer_Tick);
            // 
            // _designerToolbar
            // 
            this._designerToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._designerToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._designerSize});
            this._designerToolbar.Location = new System.Drawing.Point(0, 0);
            this._designerToolbar.Name = "_designerToolbar";
            this._designerToolbar.Size = new System.Drawing.Size(514, 25);
            this._designerToolbar.TabIndex = 2;
            this._designerToolbar.Text = "toolStrip1";
            // 
            // _designerSize
            // 
            this._designerSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._designerSize.DropDownWidth = 170;
            this._designerSize.Name = "_designerSize";
            this._designerSize.Size = new System.Drawing.Size(170, 25);
            this._designerSize.SelectedIndexChanged += new System.EventHandler(this._designerSize_SelectedIndexChanged);
            // 
            // AndroidDesignerView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._browser);
            this.Controls.Add(this._designerToolbar);
            this.Name = "AndroidDesignerView";
            this.Size = new System.Drawing.Size(514, 494);
            this._designerToolbar.ResumeLayout(false);
            this._designerToolbar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser _browser;
        private System.Windows.Forms.Timer appletRefreshTimer;
        private System.Windows.Forms.ToolStrip _designerToolbar;
        /// <summary>
        /// Its SelectedIndex is read as a DESIGNER_SIZES value.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox _designerSize;
    }
}

/*
 * Lets the user preview an APK through a Chrome app. On load it reads chrome.exe's location from
 * the machine's App Paths registry key and checks whether the app's folder exists under the
 * Default Chrome profile. It reports problems as HTML in an embedded browser and enables the
 * button only when Chrome was found. A click either opens the app's store page in Chrome, when the
 * app is missing, or queues a thread-pool job: unpack the resource's stored APK source, pass its
 * strings.xml through AndroidParser, repack it as "<name>_preview.apk" under the user's documents,
 * remove temporary files and launch the app. The job touches controls only through Invoke.
 */
using System;
using System.Windows.Forms;
using System.IO;
using BelviVel.Components;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using Pass.AddIn.Core;
using static BelviVel.Components.AddInComponent;

namespace BelviVel.AndroidDesigner
{
    public class ArcWelderLauncher : UserControl
    {
        /// <summary>
        /// Selects how ShowMessage wraps the text: plain for INFO, a heading for WARNING, a red
        /// heading for ERROR.
        /// </summary>
        private enum SEVERITY
        {
            INFO,
            WARNING,
            ERROR
        }

        /// <summary>
        /// Null when the registry key or the file it names is missing; the button is disabled in
        /// that case.
        /// </summary>
        private string _chromePath;
        private bool _arcWelderInstalled = false;
        private string _sourceAPK;
        private CPAIResource _resource;
        private CPAIAddIn _cPAIAddIn;
        private CPAIResourceEditor _editor;

        /// <summary>
        /// Only stores its arguments and sets the button image; environment checks are deferred to
        /// OnLoad.
        /// </summary>
        public ArcWelderLauncher(string sourceAPK, CPAIResource resource, CPAIAddIn addin, CPAIResourceEditor editor)
        {
            InitializeComponent();
            _sourceAPK = sourceAPK;
            _resource = resource;
            _cPAIAddIn = addin;
            _editor = editor;
            _arcWelder.Image = BelviVel.Resources.arcwelder;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitializeArcWelder();
        }

        /// <summary>
        /// The missing-app message is shown only when Chrome was found, so it never replaces the
        /// missing-Chrome message; each ShowMessage call replaces the whole page.
        /// </summary>
        private void InitializeArcWelder()
        {
            _chromePath = GetChromePath();
            if (_chromePath == null)
            {
                ShowMessage(BelviVel.Resources.wrnChromeMissing, SEVERITY.ERROR);
            }
            _arcWelderInstalled = CheckArcWelder();
            if (!_arcWelderInstalled)
            {
                if (!String.IsNullOrEmpty(_chromePath))
                {
                    ShowMessage(BelviVel.Resources.wrnArcWelderMissing, SEVERITY.ERROR);
                }
            }
            _arcWelder.Enabled = !String.IsNullOrEmpty(_chromePath);
        }

        /// <summary>
        /// Only the Default profile's web application folder is checked. The click handler repeats
        /// this check, so an install made after loading is picked up.
        /// </summary>
        private bool CheckArcWelder()
        {
            string chromeAppPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"Google\Chrome\User Data\Default\Web Applications\_crx_emfinbmielocnlhgmfkkmkngdoccbadn");

            return Directory.Exists(chromeAppPath);
        }

        /// <summary>
        /// File.Exists returns false for null, so a key without a default value also yields null.
        /// </summary>
        private string GetChromePath()
        {
            RegistryKey ck = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
            if (ck == null)
            {
                return null;
            }
            string path = (string)ck.GetValue("");
            if (!File.Exists(path))
            {
                return null;
            }
            return path;
        }

        /// <summary>
        /// Each call replaces the browser's whole document, so only the latest message is visible.
        /// </summary>
        private void ShowMessage(string message, SEVERITY severity)
        {
            string msg = "";
            _webBrowser.DocumentText = "";
            switch (severity)
            {
                case SEVERITY.INFO:
                    msg = String.Format("<br/>{0}", message);
                    break;
                case SEVERITY.WARNING:
                    msg = String.Format("<br/><h3>{0}</h3>", message);
                    break;
                case SEVERITY.ERROR:
                    msg = String.Format("<br/><font color=\"red\"><h3>{0}</h3></font>", message);
                    break;
                default:
                    break;
            }
            _webBrowser.DocumentText = msg;
        }

        private void ClearMessages()
        {
            _webBrowser.DocumentText = "";
        }

        #region EventHandlers

        /// <summary>
        /// Re-checks the app on every click: if it is installed, the preview is built and launched;
        /// otherwise Chrome is opened on the store page.
        /// </summary>
        private void _arcWelder_Click(object sender, EventArgs e)
        {
            _arcWelderInstalled = CheckArcWelder();
            if (_arcWelderInstalled)
            {
                PackTemporaryTargetAndStartArcWelder();
            }
            else
            {
                GetArcWelder();
            }
        }

        /// <summary>
        /// Example: a source of "Game.apk" produces "Game_preview.apk" in the "ARC Welder APK"
        /// folder under the user's documents.
        /// </summary>
        private void PackTemporaryTargetAndStartArcWelder()
        {
            bool bLocTranslating = true;
            CPAIListInfo oListInfo = new CPAIListInfo();

            imageWait.Visible = true;
            string tempApkName = Path.GetFileNameWithoutExtension(_sourceAPK) + "_preview.apk";
            string tempApkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ARC Welder APK", tempApkName);

            // The work runs on a pool thread. Each Invoke blocks until the UI thread has run its
            // delegate, so tempUnpackedAPKFolder holds EnsureApkSources' result by the time the
            // next line reads it.
            ThreadPool.QueueUserWorkItem((arg) =>
            {
                string tempUnpackedAPKFolder = "";
                try
                {
                this.Invoke(new Action(() =>
                {
                    StaticApplicationTools.WriteLog(BelviVel.Resources.strUnpacking, ATLogType.Informational);
                }));
                this.Invoke(new Action(() =>
                {
                    tempUnpackedAPKFolder = EnsureApkSources();
                }));
                // An empty path means the source is not an APK or GetResFile returned nonzero; the
                // job hides the wait image and ends with no message.
                if (String.IsNullOrEmpty(tempUnpackedAPKFolder))
                {
                    this.Invoke(new Action(() =>
                    {
                        imageWait.Visible = false;
                    }));
                    return;
                }
                // The strings file is taken from the folder APKTools names for language index 0.
                string localizableXml = Path.Combine(tempUnpackedAPKFolder, "res", APKTools.GetLanguageFolderName(0), "strings.xml");
                // Fills oListInfo, whose Lang1 value is passed to the parser as its language.
                _resource.GetListInfo(ref bLocTranslating, ref oListInfo);
                this.Invoke(new Action(() =>
                {
                    StaticApplicationTools.WriteLog(BelviVel.Resources.strGeneratingSimulatedTarget, ATLogType.Informational);
                }));
                AndroidParser parser = new AndroidParser(enmParsingTypes.csConvert, 9, (int)oListInfo.Lang1);
                parser.DummyfyFile(localizableXml, _resource);
                this.Invoke(new Action(() =>
                {
                    StaticApplicationTools.WriteLog(BelviVel.Resources.strPacking, ATLogType.Informational);
                }));
                // Packing reads from the unpacked folder, so it has to come before DeleteTempFiles
                // removes that folder.
                APKTools.PackAPK(tempUnpackedAPKFolder, tempApkPath, null);
                this.Invoke(new Action(() =>
                {
                    StaticApplicationTools.WriteLog(String.Format(BelviVel.Resources.strGeneratedSimulatedTarget, tempApkPath), ATLogType.Informational);
                }));
                this.Invoke(new Action(() =>
                {
                    imageWait.Visible = false;
                }));
                this.Invoke(new Action(() =>
                {
                    DeleteTempFiles(tempUnpackedAPKFolder);
                }));
                this.Invoke(new Action(() =>
                {
                    StartArcWelder();
                }));
                }
                catch (Exception ex)
                {
                    // Each recovery step has its own try, so a failing Invoke, such as one made
                    // after the control is disposed, does not stop the folder deletion.
                    try
                    {
                        this.Invoke(new Action(() =>
                        {
                            imageWait.Visible = false;
                            ShowMessage(ex.Message, SEVERITY.ERROR);
                        }));
                    }
                    catch { }
                    try
                    {
                        // This runs on the pool thread rather than through Invoke. If
                        // EnsureApkSources never returned, the path is empty and only the shared
                        // temp-folder sweep does anything.
                        DeleteTempFiles(tempUnpackedAPKFolder);
                    }
                    catch { }
                }
            });
        }

        /// <summary>
        /// Errors from starting the process are swallowed, so a failed launch shows nothing.
        /// UseShellExecute has to be false for RedirectStandardOutput to be allowed.
        /// </summary>
        private void StartArcWelder()
        {
            // Run ArcWelder.
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = _chromePath;
                proc.StartInfo.Arguments = " --profile-directory=Default --app-id=emfinbmielocnlhgmfkkmkngdoccbadn";
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike StartArcWelder, there is no try here, so a failure to start Chrome propagates out
        /// of the click handler.
        /// </summary>
        private void GetArcWelder()
        {
            Process proc = new Process();
            proc.StartInfo.FileName = _chromePath;
            proc.StartInfo.Arguments = " https://chrome.google.com/webstore/detail/arc-welder/emfinbmielocnlhgmfkkmkngdoccbadn";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.UseShellExecute = false;
            proc.Start();
        }

        /// <summary>
        /// Returns an empty string unless the source is an APK and GetResFile returns 0. The APK is
        /// unpacked from the stored ApkSource path, not from _sourceAPK, and the wait cursor is
        /// shown meanwhile.
        /// </summary>
        private string EnsureApkSources()
        {
            string apkSourcePath = "";
            string tempUnpackedAPKFolder = "";
            if (APKTools.IsApk(_sourceAPK))
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                const int APKSOURCE_GETSET = 512;
                if (_resource.GetResFile("ApkSource", ref apkSourcePath, APKSOURCE_GETSET) == 0)
                {
                    tempUnpackedAPKFolder = APKTools.GetUnpackedAPKPath(_sourceAPK, false);

                    // The suffix is concatenated with no separator, giving a path distinct from
                    // the one GetUnpackedAPKPath returns.
                    tempUnpackedAPKFolder += "DUMMY_TRANSLATION";

                    APKTools.UnpackAPK(apkSourcePath, tempUnpackedAPKFolder, true);
                }

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

            return tempUnpackedAPKFolder;
        }

        /// <summary>
        /// Besides the unpacked folder, sweeps the parent of the temp project folder. It removes
        /// files whose full path contains "APKTOOL" and ends in ".tmp", and subdirectories whose
        /// path contains "hsperfdata_". Matches are case-sensitive and every delete failure is
        /// ignored.
        /// </summary>
        private void DeleteTempFiles(string tempUnpackedAPKFolder)
        {
            // Delete the temporary apk folder
            if (Directory.Exists(tempUnpackedAPKFolder))
            {
                try
                {
                    Directory.Delete(tempUnpackedAPKFolder, true);
                }
                catch { }
            }
            // Delete any temporary files created by the apktool
            string tempDirectory = Path.GetDirectoryName(StaticApplicationTools.GetTempProjectFolder());
            foreach (string file in Directory.GetFiles(tempDirectory))
            {
                if (file.Contains("APKTOOL") && file.EndsWith(".tmp"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch { }
                }
            }
            // Delete any directories created by some software when automation starts
            foreach (string tempSubDir in Directory.GetDirectories(tempDirectory))
            {
                if (tempSubDir.Contains("hsperfdata_"))
                {
                    try
                    {
                        // The delete is not recursive, so a directory that still holds files fails
                        // and is left in place.
                        Directory.Delete(tempSubDir);
                    }
                    catch { }
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArcWelderLauncher));
            this._arcWelder = new System.Windows.Forms.Button();
            this._webBrowser = new System.Windows.Forms.WebBrowser();
            this._buttonsPanel = new System.Windows.Forms.Panel();
            this.imageWait = new System.Windows.Forms.PictureBox();
            this._buttonsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageWait)).BeginInit();
            this.SuspendLayout();
            // 
            // _arcWelder
            // 
            resources.ApplyResources(this._arcWelder, "_arcWelder");
            this._arcWelder.Name = "_arcWelder";
            this._arcWelder.UseVisualStyleBackColor = true;
            this._arcWelder.Click += new System.EventHandler(this._arcWelder_Click);
            // 
            // _webBrowser
            // 
            resources.ApplyResources(this._webBrowser, "_webBrowser");
            this._webBrowser.Name = "_webBrowser";
            // 
            // _buttonsPanel
            // 
            this._buttonsPanel.Controls.Add(this._arcWelder);
            resources.ApplyResources(this._buttonsPanel, "_buttonsPanel");
            this._buttonsPanel.Name = "_buttonsPanel";
            // 
            // imageWait
            // 
            this.imageWait.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.imageWait, "imageWait");
            this.imageWait.Image = BelviVel.Resources.wait;
            this.imageWait.Name = "imageWait";
            this.imageWait.TabStop = false;
            // 
            // ArcWelderLauncher
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.imageWait);
            this.Controls.Add(this._webBrowser);
            this.Controls.Add(this._buttonsPanel);
            this.Name = "ArcWelderLauncher";
            this._buttonsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageWait)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _arcWelder;
        private System.Windows.Forms.WebBrowser _webBrowser;
        private System.Windows.Forms.Panel _buttonsPanel;
        /// <summary>
        /// Shown while the preview job runs, and hidden again on its success, empty-source and
        /// error paths.
        /// </summary>
        private System.Windows.Forms.PictureBox imageWait;
    }
}

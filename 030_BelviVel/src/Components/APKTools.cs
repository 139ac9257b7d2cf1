using BelviVel.setup;
using Microsoft.Win32;
using Pass.AddIn.Core;
using PassLib;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace BelviVel.Components
{
    /// <summary>
    /// Class for the management of apk package accordingly to  Android SDK technology.
    /// </summary>
    class APKTools
    {
        #region Properties
        private enum apkToolError { NoError = 0, OverwiteExistingDirectory = 1 }

        static private apkToolError lastApkToolError;

        static private string ParserDirectory
        {
            get
            {
                // CodeBase is a file URI, so it is unescaped to turn names such as %20 back into a
                // plain directory path next to apktool.jar.
                string codessource = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codessource);
                string path = Uri.UnescapeDataString(uri.Path);
                string directory = System.IO.Path.GetDirectoryName(path);
                return directory;
            }
        }        

        #endregion

        #region Methods
        /// <summary>
        /// Check if a file has .apk extension
        /// </summary>
        /// <param name="filename">Filename to check</param>
        /// <returns>true if .apk file, false otherwise</returns>
        static public bool IsApk(string filename)
        {
            return System.IO.Path.GetExtension(filename).Equals(".apk", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Unpack an apk and put XML files and resources files into a folder.
        /// </summary>
        /// <param name="filename">Full path to .apk file.</param>
        /// <param name="packPath">Where you want to unpack .apk file</param>
        /// <param name="overwrite">True, overwrite existing files, false otherwise.</param>
        static public void UnpackAPK(string filename, string packPath, bool overwrite)
        {
            // use apktools
            string proc = "-jar " + QuoteArgument(System.IO.Path.Combine(ParserDirectory, "apktool.jar")) + " d " + ((overwrite) ? "-f" : "") + " -o " + QuoteArgument(packPath) + " " + QuoteArgument(filename);
            // Depends on the registry lookup; when no Java entry is found the path becomes just
            // \bin\java and starting the process fails.
            string java = getJavaInstallDirFromRegistry() +"\\bin\\java";
            Process unpackprocess = new Process()
            {
                StartInfo = {
                    FileName = java,
                    Arguments = proc,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            unpackprocess.Start();

            // Stderr is read to the end before stdout and before waiting. With both streams
            // redirected, a large amount of output on stdout could still fill its pipe while
            // stderr is being drained.
            string stdErr = unpackprocess.StandardError.ReadToEnd();
            string stdOut = unpackprocess.StandardOutput.ReadToEnd();
            unpackprocess.WaitForExit();
            // Any stderr text is treated as an error, but the "already exists" message is logged
            // only when overwrite was requested; otherwise the existing folder is simply reused.
            lastApkToolError = getLastErrorFromMessage(stdErr);
            if (stdErr.Equals(string.Empty) == false)
            {                
                if (lastApkToolError == apkToolError.OverwiteExistingDirectory)
                {
                    if (overwrite)
                        AddInComponent.StaticApplicationTools.WriteLog(string.Format(Resources.errApkGeneration, stdErr), ATLogType.atltExclamation);

                    // put apkTool back to valid state
                    lastApkToolError = apkToolError.NoError;
                }
                if(lastApkToolError != apkToolError.NoError)
                {
                    AddInComponent.StaticApplicationTools.WriteLog(string.Format(Resources.errApkGeneration, stdErr), ATLogType.atltExclamation);

                    // put apkTool back to valid state
                    lastApkToolError = apkToolError.NoError;
                }
            }
        }

        /// <summary>
        /// Pack an android application (apk).
        /// </summary>
        /// <param name="source">Folder that contains unpacked resources and xml files.</param>
        /// <param name="destination">Full path to .apk file.</param>
        static public void PackAPK(string source, string destination, CPAICustomFile customFile = null)
        {
            // use apktools
            string proc = "-jar " + QuoteArgument(System.IO.Path.Combine(ParserDirectory, "apktool.jar")) + " b -f -o " + QuoteArgument(destination) + " " + QuoteArgument(source);
            
            // do not let apktool to use framework folders of current user (ie don't interfere with apks that you decompiled)
            string frameworkFolder = System.IO.Path.Combine(AddInComponent.StaticApplicationTools.GetTempProjectFolder(), "frm-path");
            proc += " --frame-path " + QuoteArgument(frameworkFolder);

            if (TargetOptions.UseAapt2(customFile))
            {
                proc += " --use-aapt2";
            }

            string java = getJavaInstallDirFromRegistry() +"\\bin\\java";
            Process packprocess = new Process()
            {
                StartInfo = {
                    FileName = java,
                    Arguments = proc,
                    WindowStyle = ProcessWindowStyle.Minimized,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true

                }
            };

            packprocess.Start();

            string stdErr = packprocess.StandardError.ReadToEnd();
            string stdOut = packprocess.StandardOutput.ReadToEnd();

            packprocess.WaitForExit();
            // A failed build is only logged, not thrown, so callers have to check that the output
            // file exists.
            if (stdErr.Equals(string.Empty) == false)
            {
                AddInComponent.StaticApplicationTools.WriteLog(string.Format(Resources.errApkGeneration, stdErr), ATLogType.atltExclamation);                
            }
        }
               
        static private string getJavaInstallDirFromRegistry()
        {
            string ret = null; string keyResult = null;
            // Both registry views are read; the 64-bit JavaHome wins when present and the 32-bit
            // one is used only as a fallback.
            string JavaVersion = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\JavaSoft\Java Runtime Environment", "CurrentVersion");

            // Read in 32-bit view
            string _JavaVersion = RegistryWOW6432.GetRegKey32(RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\JavaSoft\Java Runtime Environment", "CurrentVersion");

            string JavaPath = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\JavaSoft\Java Runtime Environment\" + JavaVersion, "JavaHome");

            // Read in 32-bit view
            string _JavaPath = RegistryWOW6432.GetRegKey32(RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\JavaSoft\Java Runtime Environment\" + _JavaVersion, "JavaHome");

            if (_JavaPath != null)
            {
                keyResult = _JavaPath;
            }

            // If we have a java version in 64-bit view, override the 32-bit view
            if (JavaPath != null)
            {
                keyResult = JavaPath;
            }
            ret = keyResult;

            return ret;
        }

        static public void SignApk(CPAIProject project, string destPack)
        {
            ProjectSettings settings = new ProjectSettings();
            settings.Load(AddInComponent.StaticAddin, project);

            if (settings.SignApk == false)
            {
                // don't sign generated Apk file
                return;
            }
            AddInComponent.StaticApplicationTools.WriteLog(Resources.strSigning, ATLogType.atltMagenta);

            if(CheckSignerConfiguration(settings) == false)
            {
                AddInComponent.StaticApplicationTools.WriteLog(Resources.errSigningConfiguration, ATLogType.atltExclamation);
                return;
            }

            string program = System.IO.Path.Combine(settings.SigningJDKPath, "jarsigner.exe");
            // The keystore password is passed on the command line.
            string proc = "-sigalg SHA1withRSA -digestalg SHA1 -keystore " + QuoteArgument(settings.SigningKeystorePath) + " -storepass " + QuoteArgument(settings.SigningKeystorePassword) + " " + QuoteArgument(destPack) + " " + QuoteArgument(settings.SigningKeyAlias);

            Process signBundleProcess = new Process()
            {
                StartInfo = {
                    FileName = program,
                    Arguments = proc,
                    WindowStyle = ProcessWindowStyle.Minimized,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false
                }
            };

            signBundleProcess.Start();
            // Only stdout is redirected, and it is read after WaitForExit, so very large output
            // could block the child process before it exits.
            signBundleProcess.WaitForExit();
            string stdErr = signBundleProcess.StandardOutput.ReadToEnd();
            AddInComponent.StaticApplicationTools.WriteLog(stdErr, ATLogType.atltInfo);
        }

        /// <summary>
        /// Signing runs only when jarsigner, the keystore, a password and an alias are all present.
        /// </summary>
        static private bool CheckSignerConfiguration(ProjectSettings settings)
        {
            if (File.Exists(System.IO.Path.Combine(settings.SigningJDKPath, "jarsigner.exe")) == false)
                return false;
            if (File.Exists(settings.SigningKeystorePath) == false)
                return false;
            if (string.IsNullOrEmpty(settings.SigningKeystorePassword) == true)
                return false;
            if (string.IsNullOrEmpty(settings.SigningKeyAlias))
                return false;
            return true;
        }

        /// <summary>
        /// Quote a value as a single command line argument.
        /// </summary>
        /// <param name="value">Value to quote</param>
        /// <returns>The quoted argument</returns>
        static private string QuoteArgument(string value)
        {
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            // Follows the Windows argument-parsing rules: backslashes are doubled only before a
            // quote or the closing quote. Example: a\"b becomes "a\\\"b", and C:\dir\ becomes
            // "C:\dir\\". A null value becomes "".
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                quoted.Append('\\', (c == '"') ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                quoted.Append(c);
            }
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Get the path of the unpacked apk (included its extension).
        /// </summary>
        /// <param name="apkSource">Full path to source apk file</param>
        /// <param name="target">True if we search we need to get the translation precompiled provisional data, false otherwise.</param>
        static public string GetUnpackedAPKPath(string apkSource, bool target)
        {
            // Derived from the file name only, so two packages with the same name in different
            // folders share one unpack folder.
            string path = System.IO.Path.Combine(AddInComponent.StaticApplicationTools.GetTempProjectFolder(), "R", "DnAndoridParser", System.IO.Path.GetFileNameWithoutExtension(apkSource));
            if (target)
                path += "_TARGET";
            return path;
        }

        /// <summary>
        /// Getnerate the folder name of Android  folder that contains Xml resources files accordingly to lang Id.
        /// </summary>
        /// <param name="langid">Passolo Language Id</param>
        /// <returns>The folder name</returns>
        static public string GetLanguageFolderName(int langid)
        {
            // Language ids 0, 255 and 0x4FF map to the default values folder.
            if ((langid == 0) || (langid == 255) || (langid == 0x4FF))
                return "values";

            string locale;

            try
            {
                locale = AddInComponent.StaticApplicationTools.GetLangCode(langid, LanguageCodeTypes.ltaPassolo);
            }
            catch (Exception)
            {
                AddInComponent.StaticApplicationTools.WriteLog("Passolo API cannot retrieve language code for Language Id = " + langid.ToString(), ATLogType.atltStop);
                locale = "unidentified";
            }

            // A code like "pt-BR" becomes values-pt-rBR, while a code without exactly one hyphen
            // is used as it stands, for example values-de.
            string[] localeParts = locale.Split('-');
            if (locale.Split('-').Length != 2)
            {

                return string.Format("values-{0}", locale);
            }
            return string.Format("values-{0}-r{1}", localeParts[0], localeParts[1]);
        }

        /// <summary>
        /// Parse outMessage and fetch error.
        /// </summary>
        /// <param name="errorMessage">stderr output</param>
        /// <returns>Last error</returns>
        static private apkToolError getLastErrorFromMessage(string errorMessage)
        {
            apkToolError ret = apkToolError.NoError;
            // Depends on apktool's exact message text; if that wording changes, this check no
            // longer matches.
            if (errorMessage.Contains("Use -f switch if you want to overwrite it."))
                ret = apkToolError.OverwiteExistingDirectory;
            return ret;
        }
        #endregion
    }
}

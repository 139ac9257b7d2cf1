/*
 * Base for an automatic-translation provider in an add-in. Subclasses override Translate and
 * return results through SendTranslation, which either feeds a synchronous collector on the task
 * or posts to the application tools with the task's cookie. Settings live in settings.ini in the
 * add-in's data folder, under a section named by ProviderName. SaveSettings and LoadSettings
 * handle the Activated flag and then call the per-provider hooks. ReportFatalError logs,
 * deactivates and saves that state, after which SendTranslation drops any results.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.IO;
using System.Data.Services.Client;

using Pass.AddIn.Core;
using System.Xml.Serialization;


namespace WelroVex
{
    internal class ATProvider
    {
        public bool Activated { get; set; }
        public bool Deprecated { get; set; }

        public virtual bool CanActivate()
        {
            return true;
        }

        /// <summary>
        /// Origin label override; while it stays empty, OriginName falls back to ProviderName.
        /// </summary>
        protected string _OriginName = "";

        public ATProvider(CPAIApplicationTools apptools, CPAIAddIn addin, string providername)
        {
            ApplicationTools = apptools;
            AddIn = addin;
            ProviderName = providername;
            Activated = false;
            Deprecated = false;
        }

        public CPAIApplicationTools ApplicationTools { get; private set; }
        protected CPAIAddIn AddIn { get; private set; }

        #region Prperties

        public string ProviderName { get; protected set; }

        public string OriginName
        {
            get
            {
                if (_OriginName != "") return _OriginName;
                else return ProviderName;
            }
        }
        #endregion

        public virtual void Translate(TranslationTask task)
        { }

        protected void SendTranslation(TranslationTask task, string translation, string origin = "")
        {
            // Inactive providers send nothing, so results of a provider deactivated during a task
            // are dropped without a log entry.
            if (!Activated) return;

            if (origin == "") origin = OriginName;
            // A synchronous collector on the task takes precedence over the cookie route; both
            // routes pass the same value 200.
            if (task.SyncTranslation != null)
            {
                task.SyncTranslation.AddTranslation(translation, task.SourceString, 200, origin);
                return;
            }

            ApplicationTools.SendTranslation(AddIn, task.Cookie, translation, task.SourceString, 200, origin);
        }

        protected void ReportFatalError(string msg)
        {
            ApplicationTools.WriteLog(string.Format("Error with Autotranslation Provider {0}", ProviderName), ATLogType.Error);
            ApplicationTools.WriteLog("  " + msg, ATLogType.Info);
            ApplicationTools.WriteLog("  Deactivating connection.", ATLogType.Info);
            Activated = false;
            // Saving at once keeps the provider deactivated when LoadSettings runs on a later
            // start.
            SaveSettings();
        }

        #region Settings

        public void SaveSettings()
        {
            WriteProfileString("Activated", Activated ? "Yes" : "No");
            SaveProviderSettings();
        }

        public void LoadSettings()
        {
            // Only the exact string "Yes" activates; a missing key reads as the default and loads
            // as not activated.
            Activated = (GetProfileString("Activated") == "Yes");
            LoadProviderSettings();
        }

        #region virtual Serialization/Deserialization

        protected virtual void SaveProviderSettings()
        { }

        protected virtual void LoadProviderSettings()
        { }

        #endregion Serialization/Deserialization

        #region Profile helper functions

        [DllImport("kernel32.dll")]
        private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 GetPrivateProfileString(string lpAppName,
            string lpKeyName, string lpDefault, StringBuilder lpReturnedString, UInt32 nSize, string lpFileName);


        protected void WriteProfileString(string key, string value)
        {
            // Keys go under a section named by ProviderName, so providers sharing this file stay
            // apart as long as their names differ.
            string ini = Path.Combine(AddIn.GetDataFolder(), "settings.ini");
            try
            {
                // When the native profile call cannot be loaded, the catch below repeats the same
                // write through Kernel32Ini.PrivateProfile with identical arguments.
                WritePrivateProfileString(ProviderName, key, value, ini);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {   // no kernel32 on this machine
                Kernel32Ini.PrivateProfile.WritePrivateProfileString(ProviderName, key, value, ini);
            }
        }

        protected string GetProfileString(string key)
        {
            string ini = Path.Combine(AddIn.GetDataFolder(), "settings.ini");

            // Values longer than the 20000-character buffer come back truncated by the profile
            // call.
            StringBuilder sb = new StringBuilder(20000);
            try
            {
                // A missing key returns the default, an empty string.
                GetPrivateProfileString(ProviderName, key, "", sb, 20000, ini);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {   // no kernel32 on this machine
                Kernel32Ini.PrivateProfile.GetPrivateProfileString(ProviderName, key, "", sb, 20000, ini);
            }
            return sb.ToString();
        }

        protected void WriteProfileInt(string key, int value)
        {
            WriteProfileString(key, value.ToString());
        }

        /// <summary>
        /// Returns def when the key is missing or not an integer: "abc" or an empty value give def,
        /// while "42" gives 42.
        /// </summary>
        protected int GetProfileInt(string key, int def = 0)
        {
            string s = GetProfileString(key);
            int i = def;
            if (int.TryParse(s, out i)) return i;
            else return def;
        }
        #endregion

        #endregion
    }
}

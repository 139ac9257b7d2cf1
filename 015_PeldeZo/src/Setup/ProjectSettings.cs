using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using static PeldeZo.Components.AddInComponent;
using Pass.AddIn.Core;

namespace PeldeZo.Setup
{
    /// <summary>
    /// Contains general settings values for the JSON Parser.
    /// </summary>
    internal class ProjectSettings
    {
        /// <summary>
        /// Stores if we should discard comments when extracting and if we should not import them
        /// when generating.
        /// </summary>
        internal bool IsDiscardComments { get; set; }

        /// <summary>
        /// Stores if we should import RESJSON-style comments from JSON files.
        /// </summary>
        internal bool UseResjsonComments { get; set; }

        internal ProjectSettings()
        {
            SetDefaultSettings();
        }
        internal ProjectSettings(CPAIAddIn addIn, CPAIProject project)
        {
            SetDefaultSettings();
            LoadFromProject(addIn, project);
        }

        internal void SetDefaultSettings()
        {
            IsDiscardComments = false;
            UseResjsonComments = false;
        }

        /// <summary>
        /// Order: project file first, then DefaultSettings.xml in the data folder, then defaults,
        /// which are also written there.
        /// </summary>
        internal void LoadFromProject(CPAIAddIn addin, CPAIProject project)
        {
            // First, try if we can load it from the project, and if not,
            // load it from data folder, since it must/should exist.
            string configFile = project.GetResFile(addin, "ProjectSettings.xml");
            if (File.Exists(configFile))
            {
                LoadFromFile(configFile);
                return;
            }

            // With no data folder the path stays null and both the existence check and the save
            // run with null.
            configFile = Addin.GetDataFolder();
            if (configFile != null) configFile = Path.Combine(configFile, "DefaultSettings.xml");

            if (File.Exists(configFile))
            {
                LoadFromFile(configFile);
                return;
            }

            // If that doesn't exist, it means that it is fresh installation.
            // We create it at this point.
            SetDefaultSettings();
            SaveToFile(configFile);
        }

        internal void SaveToProject(CPAIAddIn addin, CPAIProject project)
        {
            // The host copies the settings from a temporary file into the project.
            string temporaryFile = Path.GetTempFileName();
            SaveToFile(temporaryFile);
            project.StoreResFile(addin, "ProjectSettings.xml", temporaryFile);
        }

        private void LoadFromFile(string path)
        {
            // Elements missing from the file fall back to constructor defaults.
            var xDoc = XDocument.Load(path);

            //Initial default values.
            var defaults = new ProjectSettings();

            IsDiscardComments = GetBoolValue(
                xDoc, @"Settings/DiscardComments", defaults.IsDiscardComments);

            UseResjsonComments = GetBoolValue(
                xDoc, @"Settings/RESJSONComments", defaults.UseResjsonComments);
        }

        private void SaveToFile(string path)
        {
            XDocument xDoc = new XDocument(
                new XComment("  JSON Parser Settings - Configuration File  "),
                new XElement("Settings",
                    new XComment("Do not write comments to target files"),
                    new XElement("DiscardComments", IsDiscardComments),
                    new XComment("Import RESJSON-style comments from JSON files"),
                    new XElement("RESJSONComments", UseResjsonComments)
                ));

            xDoc.Save(path);
        }

        private static bool GetBoolValue(XDocument xDoc, string xPath, bool defaultValue)
        {
            XElement element = xDoc.XPathSelectElement(xPath);
            if (element == null)
            {
                return defaultValue;
            }

            // Any text other than "true" in any case, including empty, reads as false.
            return element.Value.Equals("true", StringComparison.CurrentCultureIgnoreCase);
        }
    }
}

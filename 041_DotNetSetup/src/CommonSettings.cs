using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Pass.AddIn.Core;

namespace DotNetSetup
{
    /// <summary>
    /// Settings shared by all projects, kept in CommonSettings.xml in the add-in's data folder.
    /// Modified decides whether the dialog saves them.
    /// </summary>
    public class CommonSettings
    {
        public List<string> ExternalReferencesPaths { get; set; }

        /// <summary>
        /// Log file of the .NET side; null or empty leaves logging off.
        /// </summary>
        public string LogFile { get; set; }

        public bool DisableStringIDFix { get; set; }
        public bool ShowStringIDChanges { get; set; }

        public bool Modified { get; set; }

        private const string FileName = "CommonSettings.xml";

        public CommonSettings()
        {
            ExternalReferencesPaths = new List<string>();
        }

        /// <summary>
        /// Reads the add-in's file; a missing file leaves the defaults. Returns false if the XML
        /// cannot be read.
        /// </summary>
        public bool Load(CPAIAddIn addin)
        {
            Modified = false;
            string path = Path.Combine(addin.GetDataFolder(), FileName);
            if (!File.Exists(path))
                return true;
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.Load(path);
                ExternalReferencesPaths = ReadExternalReferences(xdoc, "/CommonSettings/ExternalReferences/Path/@value");
                XmlNode node = xdoc.SelectSingleNode("/CommonSettings/Logging/@file");
                LogFile = node == null ? null : node.Value;
                node = xdoc.SelectSingleNode("/CommonSettings/StringIDs/@disableFix");
                DisableStringIDFix = node != null && node.Value == "true";
                node = xdoc.SelectSingleNode("/CommonSettings/StringIDs/@showChanges");
                ShowStringIDChanges = node != null && node.Value == "true";
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Save(CPAIAddIn addin)
        {
            string path = Path.Combine(addin.GetDataFolder(), FileName);
            XmlTextWriter writer = new XmlTextWriter(path, new UTF8Encoding(false));
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteStartElement("CommonSettings");
            writer.WriteStartElement("ExternalReferences");
            WriteExternalReferences(writer, ExternalReferencesPaths);
            writer.WriteEndElement();
            writer.WriteStartElement("Logging");
            if (!string.IsNullOrEmpty(LogFile))
                writer.WriteAttributeString("file", LogFile);
            writer.WriteEndElement();
            writer.WriteStartElement("StringIDs");
            writer.WriteAttributeString("disableFix", DisableStringIDFix ? "true" : "false");
            writer.WriteAttributeString("showChanges", ShowStringIDChanges ? "true" : "false");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
            Modified = false;
            return true;
        }

        /// <summary>
        /// The values of the nodes the XPath selects, in document order.
        /// </summary>
        public static List<string> ReadExternalReferences(XmlDocument xdoc, string xpath)
        {
            List<string> paths = new List<string>();
            foreach (XmlNode node in xdoc.SelectNodes(xpath))
                paths.Add(node.Value);
            return paths;
        }

        /// <summary>
        /// One Path element per path, inside the element the caller has opened.
        /// </summary>
        public static void WriteExternalReferences(XmlTextWriter writer, List<string> paths)
        {
            foreach (string path in paths)
            {
                writer.WriteStartElement("Path");
                writer.WriteAttributeString("value", path);
                writer.WriteEndElement();
            }
        }
    }
}

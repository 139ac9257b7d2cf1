/*
 * Holds the APK signing options and stores them as a small XML document named ProjectSettings.xml.
 * Load reads the copy kept among the project's resource files if it exists, and otherwise reads a
 * template of the same name next to the running assembly. Save writes the XML to a temporary file
 * and passes that file to the project's resource store. Reading uses XPath queries and writing
 * uses matching element and attribute names, so the two sides must change together. Modified is
 * only reset here; setup pages set it after editing.
 */
using System;
using System.Text;
using System.Xml;
using System.Reflection;
using System.IO;


namespace BelviVel
{
    public class ProjectSettings
    {
        public ProjectSettings()
        {
            // Only the setup page's GetData sets this to true.
            Modified = false;
        }

        public Boolean SignApk { get; set; }
        public String SigningJDKPath { get; set; }
        public String SigningKeystorePath { get; set; }
        public String SigningKeystorePassword { get; set; }
        public String SigningKeyAlias { get; set; }
        public String SigningKeyPassword { get; set; }
        public bool Modified { get; set; }
        public bool Load(Pass.AddIn.Core.CPAIAddIn addin, Pass.AddIn.Core.CPAIProject project)
        {
            // Try to load current project settings first
            String path = project.GetResFile(addin, "ProjectSettings.xml");
            // An existing project file that cannot be parsed returns false. It does not fall back
            // to the defaults.
            if (File.Exists(path))
                return LoadFromFile(path);

            // The project does not have any settings yet - load defaults
            return LoadDefaults();
        }

        public bool LoadDefaults()
        {
            // Load project settings from template
            String assemblyPath = Assembly.GetExecutingAssembly().Location;
            // The template is expected in the same directory as the executing assembly.
            String defaultsPath = Path.Combine(Path.GetDirectoryName(assemblyPath), "ProjectSettings.xml");

            return LoadFromFile(defaultsPath);
        }

        public bool Save(Pass.AddIn.Core.CPAIAddIn addin, Pass.AddIn.Core.CPAIProject project)
        {
            // GetTempFileName creates an empty file, and SaveToFile then overwrites it.
            String tempPath = Path.GetTempFileName();

            bool bRet = SaveToFile(tempPath);

            // SaveToFile catches nothing, so a write error reaches the caller as an exception
            // rather than as false.
            if (!bRet)
                return false;

            project.StoreResFile(addin, "ProjectSettings.xml", tempPath);
            return true;
        }

        private bool LoadFromFile(String path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the loader does not fetch external resources such as DTDs that
                // the file references.
                doc.XmlResolver = null;
                doc.Load(path);

                // A missing attribute gives false for the flag and String.Empty for text. Path
                // entries use a "location" attribute and the rest use "value", as WriteSigningData
                // writes them.
                this.SignApk = ReadBoolValue(doc, "/ProjectSettings/Signing/Property[@name='SignApk']/@value");
                this.SigningJDKPath = ReadStringValue(doc, "/ProjectSettings/Signing/Property[@name='JDKPath']/@location");
                this.SigningKeystorePath = ReadStringValue(doc, "/ProjectSettings/Signing/Property[@name='KeystorePath']/@location");
                this.SigningKeystorePassword = ReadStringValue(doc, "/ProjectSettings/Signing/Property[@name='KeystorePassword']/@value");
                this.SigningKeyAlias = ReadStringValue(doc, "/ProjectSettings/Signing/Property[@name='KeyAlias']/@value");
                this.SigningKeyPassword = ReadStringValue(doc, "/ProjectSettings/Signing/Property[@name='KeyPassword']/@value");

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool SaveToFile(String path)
        {
            // UTF8Encoding(false) writes no byte-order mark. The constructor creates the file or
            // replaces it.
            XmlTextWriter writer = new XmlTextWriter(path, new System.Text.UTF8Encoding(false));
            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();
            writer.WriteStartElement("ProjectSettings");
            WriteSigningData(writer);
            writer.WriteEndElement();
            // The first WriteEndElement closes the Signing element, which WriteSigningData leaves
            // open. This one closes ProjectSettings.
            writer.WriteEndElement();

            writer.Flush();
            writer.Close();

            return true;
        }

        /// <summary>
        /// Each option becomes a Property element with a name attribute and a value or location
        /// attribute. The Signing element stays open for SaveToFile to close.
        /// </summary>
        private void WriteSigningData(XmlTextWriter writer)
        {
            writer.WriteStartElement("Signing");

            writer.WriteStartElement("Property");
            writer.WriteStartAttribute("name");
            writer.WriteValue("SignApk");
            // Starting a second attribute automatically closes the open "name" attribute.
            writer.WriteStartAttribute("value");
            // A Boolean is written as "true" or "false", the form ReadBoolValue compares against.
            writer.WriteValue(this.SignApk);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("Property");
            writer.WriteStartAttribute("name");
            writer.WriteValue("JDKPath");
            writer.WriteStartAttribute("location");
            writer.WriteValue(this.SigningJDKPath);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("Property");
            writer.WriteStartAttribute("name");
            writer.WriteValue("KeystorePath");
            writer.WriteStartAttribute("location");
            writer.WriteValue(this.SigningKeystorePath);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("Property");
            writer.WriteStartAttribute("name");
            writer.WriteValue("KeystorePassword");
            writer.WriteStartAttribute("value");
            writer.WriteValue(this.SigningKeystorePassword);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("Property");
            writer.WriteStartAttribute("name");
            writer.WriteValue("KeyAlias");
            writer.WriteStartAttribute("value");
            writer.WriteValue(this.SigningKeyAlias);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("Property");
            writer.WriteStartAttribute("name");
            writer.WriteValue("KeyPassword");
            writer.WriteStartAttribute("value");
            writer.WriteValue(this.SigningKeyPassword);
            writer.WriteEndAttribute();
            writer.WriteEndElement();
        }

        private Boolean ReadBoolValue(XmlDocument doc, String xpath, Boolean defaultValue = false)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node == null)
                return defaultValue;
            // Only the exact lowercase "true" counts, so "True" or "1" reads as false.
            return node.Value == "true" ? true : false;
        }

        private String ReadStringValue(XmlDocument doc, String xpath)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            // After a successful load, every string property is non-null.
            if (node == null)
                return String.Empty;
            return node.Value;
        }
    }
}
